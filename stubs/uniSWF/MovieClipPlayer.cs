// Stand-in for uniSWF's MovieClipPlayer and MovieClipLayout (pumpkin.display): the global linkage
// table (symbol name -> C# class), the root resource loader, the cache of loaded SWF files, and
// the playback of every live clip behaviour's display tree once a frame (the engine stand-in's
// ClipUpdate): playheads move on, then every object hears ENTER_FRAME.
using System;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.swf;
using UnityEngine;

namespace pumpkin.display
{
    public class MovieClipPlayer
    {
        static readonly Dictionary<string, Type> linkages = new Dictionary<string, Type>();
        static readonly List<MovieClipBehaviour> behaviours = new List<MovieClipBehaviour>();

        static MovieClipPlayer() { HeadlessPlayer.ClipUpdate += update; }

        public static BuiltinResourceLoader rootResourceLoader { get; set; } = new BuiltinResourceLoader();

        /// <summary>Symbols named as the class are made as that class.</summary>
        public static void registerGlobalLinkage(Type type) { linkages[type.Name] = type; }

        public static void registerGlobalLinkage(string symbolName, Type type) { linkages[symbolName] = type; }

        internal static Type linkageFor(string symbolName)
        {
            Type type;
            return symbolName != null && linkages.TryGetValue(symbolName, out type) ? type : null;
        }

        /// <summary>The loaded SWF files by name.</summary>
        public static Dictionary<string, SwfAssetContext> getGlobalContextCache() { return SwfViews.contexts; }

        internal static void play(MovieClipBehaviour behaviour) { behaviours.Add(behaviour); }

        /// <summary>Each clip behaviour that is live (enabled, on an active object) runs a frame of its
        /// tree; a listener's exception is logged and the frame goes on, as in Unity.</summary>
        static void update()
        {
            behaviours.RemoveAll(b => b == null);
            foreach (MovieClipBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour == null || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                var tree = new List<DisplayObject>();
                collect(behaviour.stage, tree);
                foreach (DisplayObject d in tree)
                    if (d is MovieClip clip) run(() => clip.advance());
                foreach (DisplayObject d in tree)
                    if (d.stage != null && d.hasEventListener(CEvent.ENTER_FRAME)) run(() => d.dispatchEvent(new CEvent(CEvent.ENTER_FRAME)));
            }
        }

        static void run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void collect(DisplayObject d, List<DisplayObject> tree)
        {
            tree.Add(d);
            if (d is DisplayObjectContainer container)
                for (int i = 0; i < container.numChildren; i++) collect(container.getChildAt(i), tree);
        }
    }

    /// <summary>How a clip behaviour's stage is scaled to the screen.</summary>
    public class MovieClipLayout
    {
        public bool enableAutoScaleStage;
        public Vector2 localScreenSize;
        public Vector2 baselineSize;
        public Vector2 screenSize;
    }
}
