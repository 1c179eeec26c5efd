// Stand-in for uniSWF's event model (pumpkin.events), which follows AS3: listeners kept per event
// type, dispatched in the order they were added with the event's currentTarget set to the
// dispatching object. Like uniSWF (and unlike AS3) adding the same listener twice keeps both.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.events
{
    public class CEvent
    {
        public const string ENTER_FRAME = "enterFrame";

        public CEvent(string type, bool bubbles = false)
        {
            this.type = type;
            this.bubbles = bubbles;
        }

        public string type { get; private set; }
        public bool bubbles { get; private set; }
        /// <summary>The object whose listeners are being called.</summary>
        public object currentTarget { get; internal set; }
    }

    /// <summary>Mouse events bubble: after the object under the pointer, its parents up to the stage hear them.</summary>
    public class MouseEvent : CEvent
    {
        public const string CLICK = "click";
        public const string MOUSE_DOWN = "mouseDown";
        public const string MOUSE_UP = "mouseUp";
        public const string MOUSE_LEAVE = "mouseLeave";

        public MouseEvent(string type) : base(type, true) { }
    }

    /// <summary>One registered listener.</summary>
    public class EventDelegate
    {
        public EventDispatcher.EventCallback delegateCallback;
        public int dispatchType;
        public string functionName;
        public GameObject gameObject;
        public object internalDelegate;
        public object targetObject;
        public bool useCapture;
    }

    public class EventDispatcher
    {
        public delegate void EventCallback(CEvent e);

        readonly Dictionary<string, List<EventDelegate>> listeners = new Dictionary<string, List<EventDelegate>>();

        public void addEventListener(string type, EventCallback listener)
        {
            List<EventDelegate> list;
            if (!listeners.TryGetValue(type, out list)) listeners[type] = list = new List<EventDelegate>();
            list.Add(new EventDelegate
            {
                delegateCallback = listener,
                functionName = listener.Method.Name,
                targetObject = listener.Target,
                gameObject = listener.Target is Component c ? c.gameObject : null
            });
        }

        public void removeEventListener(string type, EventCallback listener)
        {
            List<EventDelegate> list;
            if (listeners.TryGetValue(type, out list)) list.RemoveAll(d => d.delegateCallback == listener);
        }

        public void removeAllEventListeners(string type) { listeners.Remove(type); }

        public bool hasEventListener(string type)
        {
            List<EventDelegate> list;
            return listeners.TryGetValue(type, out list) && list.Count > 0;
        }

        public Dictionary<string, List<EventDelegate>> getEventListeners() { return listeners; }

        /// <summary>Calls this object's listeners for the event's type; those added or removed
        /// meanwhile take effect from the next dispatch.</summary>
        public virtual bool dispatchEvent(CEvent e)
        {
            e.currentTarget = this;
            List<EventDelegate> list;
            if (listeners.TryGetValue(e.type, out list))
                foreach (EventDelegate d in list.ToArray()) d.delegateCallback(e);
            return true;
        }
    }
}
