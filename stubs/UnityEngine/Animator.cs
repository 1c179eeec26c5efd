// Stand-in for Unity's Animator. There are no clips: the prefab placeholder gives the animator a
// table of what its controller does when a trigger is set: which state a layer enters, and which
// animation event the clip raises, after how many seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int nameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>One row of the controller table: on Trigger, Layer enters State (a full
        /// "Layer.State" name); Event, if given, is sent to the object's scripts after Delay seconds.</summary>
        [Serializable]
        public class Transition
        {
            public string Trigger;
            public int Layer;
            public string State;
            public string Event;
            public float Delay;
        }

        public List<Transition> Controller = new List<Transition>();

        [NonSerialized] readonly Dictionary<int, int> states = new Dictionary<int, int>();
        [NonSerialized] readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public static int StringToHash(string name)
        {
            // FNV-1a: the same name always gives the same id.
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) hash = (hash ^ b) * 16777619;
            return (int)hash;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id)
        {
            foreach (var row in Controller.Where(r => StringToHash(r.Trigger) == id))
            {
                Transition entered = row;
                HeadlessPlayer.After(entered.Delay, () =>
                {
                    if (this == null) return;
                    if (!string.IsNullOrEmpty(entered.State)) states[entered.Layer] = StringToHash(entered.State);
                    if (!string.IsNullOrEmpty(entered.Event)) gameObject.SendMessage(entered.Event);
                });
            }
        }

        public void SetInteger(string name, int value) { integers[name] = value; }

        public void Play(string stateName) { Play(StringToHash(stateName)); }

        /// <summary>Enters the state on the layer the table gives it, else on the base layer.</summary>
        public void Play(int stateNameHash)
        {
            var row = Controller.FirstOrDefault(r => r.State != null && StringToHash(r.State) == stateNameHash);
            states[row == null ? 0 : row.Layer] = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            states.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { nameHash = hash };
        }
    }
}
