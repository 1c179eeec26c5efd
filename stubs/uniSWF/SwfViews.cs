// Stand-in for uniSWF's loading of exported SWF files. There are no .swf files here: each SWF file a
// prefab or the code names is a JSON view, read once, that lists per symbol just what the code
// looks up.
//
// File: the SWF name with ".swf" dropped, under Assets/Resources: "swf/ExitConfirmPopup.swf" is
// Assets/Resources/swf/ExitConfirmPopup.json. It is one object: symbol name -> clip. Comments
// (// and /* */) are allowed.
//
// clip     = { "labels": { LABEL: label, ... },   timeline order; frame 1 is the first label's
//              "bounds": [x, y, width, height],    the clip's extent in its own space (default: the
//                                                  union of its children's; none: empty)
//              "children": [ child, ... ] }        bottom to top
// label    = FRAMES                                a label that runs that many frames,
//          | [FRAMES, "event", ...]                ... and dispatches these events on its last frame,
//          | { "frames": FRAMES, "events": ["event", ...], "then": LABEL }
//                                                  ... and then plays LABEL (itself: a loop) instead
//                                                  of stopping. A label that stops dispatches
//                                                  "complete" after its events.
// child    = "name"                                a child with nothing but its name and kind
//          | { "name": "...",
//              "kind": "clip" | "button" | "scrollArea" | "text" | "sprite",
//                                                  default by name: button… is "button", scrollArea…
//                                                  is "scrollArea", txt… is "text", else "clip"
//              "symbol": "Name",                   the clip's symbol (linkage) name; if the file
//                                                  defines that symbol, the child is made from it,
//                                                  else from the labels/bounds/children given here
//              "x": 0, "y": 0, "visible": true, "text": "...", "bounds": [...],
//              "labels": {...}, "children": [...] }
//
// A clip is made as the class registered with MovieClipPlayer.registerGlobalLinkage under its kind
// ("button" -> "SWFButton", "scrollArea" -> "SWFScrollArea") or else under its symbol name; with
// none registered it is a plain MovieClip. A "text" child is a TextField, a "sprite" a Sprite. The
// clip's movieClipInfo.className is its symbol name ("" when none is given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace pumpkin.swf
{
    internal static class SwfViews
    {
        sealed class Node
        {
            public string name, kind, symbol, text;
            public float x, y;
            public bool visible = true;
            public Rect? bounds;
            public readonly List<MovieClipAssetInfo.Segment> labels = new List<MovieClipAssetInfo.Segment>();
            public readonly List<Node> children = new List<Node>();
            /// <summary>Made once, shared by the clips made from this node.</summary>
            public MovieClipAssetInfo info;
        }

        sealed class SwfFile
        {
            public string swf;
            public SwfAssetContext context;
            public readonly Dictionary<string, Node> symbols = new Dictionary<string, Node>();
        }

        /// <summary>By view file, so a game started on another Assets folder reads its own.</summary>
        static readonly Dictionary<string, SwfFile> files = new Dictionary<string, SwfFile>();
        internal static readonly Dictionary<string, SwfAssetContext> contexts = new Dictionary<string, SwfAssetContext>();

        /// <summary>A clip of the symbol, as the class its linkage names. uri: "file.swf:Symbol".</summary>
        internal static MovieClip CreateSymbol(string uri)
        {
            int colon = uri.LastIndexOf(':');
            SwfFile file = load(uri.Substring(0, colon));
            string symbol = uri.Substring(colon + 1);
            if (!file.symbols.ContainsKey(symbol)) throw new ArgumentException("Symbol " + symbol + " not found in " + file.swf);
            return (MovieClip)create(file, new Node { symbol = symbol, kind = "clip" });
        }

        /// <summary>Makes an existing clip one of the symbol (for the MovieClip constructors).</summary>
        internal static void Fill(MovieClip clip, string swf, string symbol)
        {
            SwfFile file = load(swf);
            Node def;
            if (!file.symbols.TryGetValue(symbol, out def)) throw new ArgumentException("Symbol " + symbol + " not found in " + swf);
            fill(clip, file, def);
        }

        static DisplayObject create(SwfFile file, Node node)
        {
            string kind = node.kind ?? defaultKind(node.name);
            DisplayObject d;
            if (kind == "text") d = new TextField { text = node.text ?? "" };
            else if (kind == "sprite") d = new global::Sprite();
            else if (kind == "clip" || kind == "button" || kind == "scrollArea")
            {
                Node def;
                if (node.symbol == null || !file.symbols.TryGetValue(node.symbol, out def)) def = node;
                string linkage = kind == "button" ? "SWFButton" : kind == "scrollArea" ? "SWFScrollArea" : node.symbol;
                var clip = (MovieClip)Activator.CreateInstance(MovieClipPlayer.linkageFor(linkage) ?? typeof(MovieClip));
                fill(clip, file, def);
                d = clip;
            }
            else throw new FormatException("Unknown kind '" + kind + "' of " + node.name + " in " + file.swf);
            d.name = node.name;
            d.x = node.x;
            d.y = node.y;
            d.visible = node.visible;
            if (node.bounds != null) d.localBounds = node.bounds;
            return d;
        }

        static string defaultKind(string name)
        {
            if (name == null) return "clip";
            if (name.StartsWith("button")) return "button";
            if (name.StartsWith("scrollArea")) return "scrollArea";
            if (name.StartsWith("txt")) return "text";
            return "clip";
        }

        static void fill(MovieClip clip, SwfFile file, Node def)
        {
            if (def.info == null) def.info = infoOf(file, def);
            clip.setSymbol(def.info, new SwfURI(file.swf));
            clip.localBounds = def.bounds;
            foreach (Node child in def.children) clip.addChild(create(file, child));
        }

        static MovieClipAssetInfo infoOf(SwfFile file, Node def)
        {
            var info = new MovieClipAssetInfo { className = def.symbol ?? "", assetContext = file.context };
            foreach (MovieClipAssetInfo.Segment s in def.labels)
            {
                info.labels[s.name] = s.start;
                info.segments.Add(s);
            }
            int frames = def.labels.Count == 0 ? 1 : def.labels[def.labels.Count - 1].end;
            for (int i = 0; i < frames; i++) info.frames.Add(null);
            return info;
        }

        static SwfFile load(string swf)
        {
            SwfFile file;
            string view = Path.Combine(Application.dataPath, "Resources", swf.EndsWith(".swf") ? swf.Substring(0, swf.Length - 4) : swf) + ".json";
            if (files.TryGetValue(view, out file)) return file;
            if (!File.Exists(view)) throw new FileNotFoundException("No view for the SWF file " + swf, view);
            file = new SwfFile { swf = swf };
            file.context = new SwfAssetContext
            {
                swfPrefix = swf + "/",
                version = 1f,
                resourceLoader = MovieClipPlayer.rootResourceLoader,
                textureManager = TextureManager.instance
            };
            foreach (JProperty symbol in JObject.Parse(File.ReadAllText(view)).Properties())
            {
                Node def = parse(symbol.Value);
                def.symbol = symbol.Name;
                def.info = infoOf(file, def);
                def.info.cid = file.context.exports.Count + 1;
                file.context.exports[def.info.cid] = def.info;
                file.symbols[symbol.Name] = def;
            }
            file.context.stringTable = file.symbols.Keys.ToArray();
            files[view] = file;
            contexts[swf] = file.context;
            return file;
        }

        static Node parse(JToken token)
        {
            if (token.Type == JTokenType.String) return new Node { name = (string)token };
            var o = (JObject)token;
            var node = new Node
            {
                name = (string)o["name"],
                kind = (string)o["kind"],
                symbol = (string)o["symbol"],
                text = (string)o["text"],
                x = (float?)o["x"] ?? 0f,
                y = (float?)o["y"] ?? 0f,
                visible = (bool?)o["visible"] ?? true
            };
            if (o["bounds"] is JArray b) node.bounds = new Rect((float)b[0], (float)b[1], (float)b[2], (float)b[3]);
            if (o["labels"] is JObject labels)
                foreach (JProperty p in labels.Properties())
                {
                    var s = new MovieClipAssetInfo.Segment { name = p.Name };
                    int frames;
                    if (p.Value is JArray a)
                    {
                        frames = (int)a[0];
                        s.events = a.Skip(1).Select(e => (string)e).ToArray();
                    }
                    else if (p.Value is JObject lo)
                    {
                        frames = (int?)lo["frames"] ?? 1;
                        if (lo["events"] is JArray events) s.events = events.Select(e => (string)e).ToArray();
                        s.then = (string)lo["then"];
                    }
                    else frames = (int)p.Value;
                    s.start = node.labels.Count == 0 ? 1 : node.labels[node.labels.Count - 1].end + 1;
                    s.end = s.start + Math.Max(frames, 1) - 1;
                    node.labels.Add(s);
                }
            if (o["children"] is JArray children)
                foreach (JToken child in children) node.children.Add(parse(child));
            return node;
        }
    }
}
