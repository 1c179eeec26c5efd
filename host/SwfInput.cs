using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// The host's touch on the uniSWF clips, which have no art to hit-test: a display object is
    /// named by its PATH and gets the mouse event a touch on it would send; and the screen, printed
    /// as the visible display trees with their texts.
    ///
    /// PATH is the dotted instance names from a clip behaviour's root clip down, e.g. "buttonYes01"
    /// or "pubSlot01.pubLevelInfoX.buttonUpGrade01". The live clip behaviours are searched topmost
    /// first (lowest z, the nearest to the camera; among equals the one made last) and the first
    /// that has the path takes the event. "NAME:PATH" searches only the behaviours on GameObjects
    /// named NAME (e.g. "ExitConfirmPopup(Clone):buttonYes01").
    /// </summary>
    public static class SwfInput
    {
        /// <summary>The live clip behaviours, topmost first.</summary>
        static List<MovieClipBehaviour> Behaviours()
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(MovieClipBehaviour)).Cast<MovieClipBehaviour>()
                .Select((b, order) => new { b, order })
                .OrderBy(x => x.b.transform.position.z).ThenByDescending(x => x.order)
                .Select(x => x.b).ToList();
        }

        /// <summary>
        /// Sends a MouseEvent of the type (it bubbles up to the stage) to the object at the path.
        /// Returns null when sent, else why not: not found, hidden (it or a parent), or taking no
        /// input (its behaviour is not interactive or has enableTouch off, or it or a parent is
        /// mouse-disabled, as a disabled SWFButton is).
        /// </summary>
        public static string Send(string path, string type)
        {
            string owner = null;
            int colon = path.IndexOf(':');
            if (colon >= 0)
            {
                owner = path.Substring(0, colon);
                path = path.Substring(colon + 1);
            }
            foreach (MovieClipBehaviour behaviour in Behaviours())
            {
                if (owner != null && behaviour.name != owner) continue;
                DisplayObject target = Find(behaviour, path);
                if (target == null) continue;
                for (DisplayObject d = target; d != null; d = d.parent)
                    if (!d.visible) return "hidden";
                var interactive = behaviour as InteractiveMovieClipBehaviour;
                if (interactive == null || !interactive.enableTouch) return "takes no input";
                for (DisplayObject d = target; d != null; d = d.parent)
                    if (!d.mouseEnabled) return "takes no input";
                try { target.dispatchEvent(new MouseEvent(type)); }
                catch (Exception e) { Debug.LogException(e); }
                return null;
            }
            return "not found";
        }

        static DisplayObject Find(MovieClipBehaviour behaviour, string path)
        {
            if (behaviour.stage == null) return null;
            for (int i = 0; i < behaviour.stage.numChildren; i++)
            {
                DisplayObject d = behaviour.stage.getChildAt(i);
                foreach (string name in path.Split('.'))
                {
                    d = d.getChildByName(name);
                    if (d == null) break;
                }
                if (d != null) return d;
            }
            return null;
        }

        /// <summary>
        /// The screen: per live clip behaviour, topmost first, a header
        ///   == GAMEOBJECT (SWF:SYMBOL) [@LABEL] [playing] [touch off]
        /// then its visible display objects, indented two spaces a level:
        ///   NAME KIND [@LABEL] [playing] [disabled] ["TEXT"]
        /// KIND is text, clip, sprite, or the class a linkage made (SWFButton, SWFScrollArea, ...);
        /// @LABEL is the frame label the clip stands on; disabled marks a mouse-disabled object;
        /// an unnamed object shows as "-". Then the board's tiles or the map's nodes (BoardScreen).
        /// </summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            foreach (MovieClipBehaviour behaviour in Behaviours())
            {
                if (behaviour.stage == null || behaviour.stage.numChildren == 0) continue;
                var interactive = behaviour as InteractiveMovieClipBehaviour;
                for (int i = 0; i < behaviour.stage.numChildren; i++)
                {
                    DisplayObject root = behaviour.stage.getChildAt(i);
                    text.Append("== ").Append(behaviour.name).Append(" (").Append(behaviour.swf).Append(':').Append(behaviour.symbolName).Append(')');
                    text.Append(State(root));
                    if (interactive != null && !interactive.enableTouch) text.Append(" touch off");
                    text.Append('\n');
                    if (root.visible && root is DisplayObjectContainer container)
                        for (int c = 0; c < container.numChildren; c++) Print(container.getChildAt(c), 1, text);
                }
            }
            return text.Append(BoardScreen.Print()).ToString();
        }

        static void Print(DisplayObject d, int depth, StringBuilder text)
        {
            if (!d.visible) return;
            text.Append(' ', depth * 2).Append(string.IsNullOrEmpty(d.name) ? "-" : d.name).Append(' ').Append(Kind(d)).Append(State(d));
            if (!d.mouseEnabled) text.Append(" disabled");
            if (d is TextField field) text.Append(" \"").Append((field.text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n")).Append('"');
            text.Append('\n');
            if (d is DisplayObjectContainer container)
                for (int i = 0; i < container.numChildren; i++) Print(container.getChildAt(i), depth + 1, text);
        }

        static string Kind(DisplayObject d)
        {
            if (d is TextField) return "text";
            if (d.GetType() == typeof(MovieClip)) return "clip";
            if (d is pumpkin.display.Sprite && !(d is MovieClip)) return "sprite";
            return d.GetType().Name;
        }

        static string State(DisplayObject d)
        {
            var clip = d as MovieClip;
            if (clip == null) return "";
            string label = clip.currentLabel;
            return (label == null ? "" : " @" + label) + (clip.isPlaying ? " playing" : "");
        }
    }
}
