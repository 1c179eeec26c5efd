// Stand-in for uniSWF's MovieClip (pumpkin.display): a timeline of frame labels as the clip's SWF
// view lists them. Playing a label runs its frames, one a frame of the game; at the label's last
// frame the clip dispatches the label's events, then either plays the label the view names next or
// stops and dispatches "complete". A new clip stands still on frame 1.
using System;
using pumpkin.events;
using pumpkin.swf;
using UnityEngine;

namespace pumpkin.display
{
    /// <summary>The SWF file a clip was made from.</summary>
    public class SwfURI
    {
        public string swf;

        public SwfURI(string swf) { this.swf = swf; }
    }

    public class MovieClip : Sprite
    {
        MovieClipAssetInfo info;
        int frame = 1;
        MovieClipAssetInfo.Segment playing;
        int gotoCount;

        /// <summary>An empty clip; a linkage class made by the player is filled from its symbol afterwards.</summary>
        public MovieClip() { }

        /// <summary>uri: "file.swf:Symbol".</summary>
        public MovieClip(string uri)
        {
            int colon = uri.LastIndexOf(':');
            SwfViews.Fill(this, uri.Substring(0, colon), uri.Substring(colon + 1));
        }

        public MovieClip(string swf, string symbolName) { SwfViews.Fill(this, swf, symbolName); }

        public MovieClipAssetInfo movieClipInfo { get { return info; } }
        public SwfURI swfUri { get; private set; }
        public string exportedSymbolName { get { return info == null ? null : info.className; } }
        public Color colorTransform { get; set; } = new Color(1, 1, 1, 1);
        public int currentFrame { get { return frame; } }
        public int totalFrames { get { return info == null ? 1 : info.frames.Count; } }
        /// <summary>0 stopped, 1 playing.</summary>
        public int playState { get; private set; }
        public bool isPlaying { get { return playState != 0; } }

        /// <summary>The label whose frames hold the playhead, or null.</summary>
        public string currentLabel { get { return segmentAt(frame).name; } }

        public string getSymbolName() { return exportedSymbolName; }

        internal void setSymbol(MovieClipAssetInfo info, SwfURI uri)
        {
            this.info = info;
            swfUri = uri;
        }

        /// <summary>The first frame of the label; an unknown label is reported and gives the current frame.</summary>
        public int getFrameLabel(string label)
        {
            int f;
            if (info != null && info.labels.TryGetValue(label, out f)) return f;
            Debug.LogWarning("Frame label " + label + " not found in " + (name ?? exportedSymbolName));
            return frame;
        }

        public void gotoAndPlay(string label)
        {
            if (hasLabel(label)) gotoAndPlay(info.labels[label]);
        }

        public void gotoAndStop(string label)
        {
            if (hasLabel(label)) gotoAndStop(info.labels[label]);
        }

        /// <summary>Plays on to the end of the label that holds the frame.</summary>
        public void gotoAndPlay(int frameNumber)
        {
            seek(frameNumber);
            playing = segmentAt(frame);
            playState = 1;
        }

        public void gotoAndStop(int frameNumber)
        {
            seek(frameNumber);
            playing = null;
            playState = 0;
        }

        bool hasLabel(string label)
        {
            if (info != null && info.labels.ContainsKey(label)) return true;
            Debug.LogWarning("Frame label " + label + " not found in " + (name ?? exportedSymbolName));
            return false;
        }

        void seek(int frameNumber)
        {
            frame = Math.Max(1, Math.Min(frameNumber, totalFrames));
            gotoCount++;
        }

        MovieClipAssetInfo.Segment segmentAt(int f)
        {
            if (info != null)
                foreach (MovieClipAssetInfo.Segment s in info.segments)
                    if (f >= s.start && f <= s.end) return s;
            return MovieClipAssetInfo.Segment.Single;
        }

        /// <summary>One frame of the game: the playhead moves on; on the label's last frame the
        /// label ends. A listener that moves the playhead takes over from there.</summary>
        internal void advance()
        {
            if (playState == 0) return;
            if (frame < playing.end)
            {
                frame++;
                return;
            }
            MovieClipAssetInfo.Segment ended = playing;
            playState = 0;
            playing = null;
            int gotos = gotoCount;
            foreach (string e in ended.events)
            {
                dispatchEvent(new CEvent(e));
                if (gotoCount != gotos) return;
            }
            if (ended.then != null) gotoAndPlay(ended.then);
            else dispatchEvent(new CEvent("complete"));
        }
    }
}
