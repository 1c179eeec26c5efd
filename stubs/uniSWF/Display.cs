// Stand-in for uniSWF's display tree (pumpkin.display): display objects with stored position,
// scale, visibility and bounds, containers with real child lists, the stage each clip behaviour
// owns, and sprites whose graphics keep their draw operations. Nothing is drawn.
using System;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.geom;
using UnityEngine;

namespace pumpkin.display
{
    public class DisplayObject : EventDispatcher
    {
        public string name { get; set; }
        public float x { get; set; }
        public float y { get; set; }
        public float scaleX { get; set; } = 1f;
        public float scaleY { get; set; } = 1f;
        public float rotation { get; set; }
        public float alpha { get; set; } = 1f;
        public bool visible { get; set; } = true;
        /// <summary>False: the object takes no mouse events (a disabled button).</summary>
        public bool mouseEnabled { get; set; } = true;
        public object userData { get; set; }
        public DisplayObjectContainer parent { get; internal set; }

        /// <summary>The object's own extent, where the view gives one.</summary>
        internal Rect? localBounds;

        public Stage stage
        {
            get
            {
                DisplayObject d = this;
                while (d != null && !(d is Stage)) d = d.parent;
                return (Stage)d;
            }
        }

        public float width { get { return getBounds(parent ?? this).width; } }
        public float height { get { return getBounds(parent ?? this).height; } }

        /// <summary>Only containers have children.</summary>
        public virtual DisplayObject getChildAt(int index) { throw new ArgumentOutOfRangeException("index"); }
        public virtual DisplayObject getChildByName(string name) { return null; }

        public Matrix getMatrix()
        {
            double radians = rotation * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            return new Matrix(cos * scaleX, sin * scaleX, -sin * scaleY, cos * scaleY, x, y);
        }

        /// <summary>From this object's space to the stage's.</summary>
        public Matrix getFullMatrix()
        {
            Matrix m = getMatrix();
            for (DisplayObject d = parent; d != null; d = d.parent) m = d.getMatrix().concat(m);
            return m;
        }

        /// <summary>The extent in this object's own space: the view's bounds, else the union of the children's.</summary>
        internal virtual Rect? ownBounds() { return localBounds; }

        /// <summary>The extent in the space of targetCoordinateSpace (null: this object's own space).</summary>
        public Rectangle getBounds(DisplayObject targetCoordinateSpace)
        {
            Rect r = ownBounds() ?? new Rect(0, 0, 0, 0);
            DisplayObject target = targetCoordinateSpace ?? this;
            Matrix m = target == this ? new Matrix(1, 0, 0, 1, 0, 0) : target.getFullMatrix().invert().concat(getFullMatrix());
            return boundsOf(r, m);
        }

        internal static Rectangle boundsOf(Rect r, Matrix m)
        {
            Vector2[] corners = { m.transformPoint(new Vector2(r.x, r.y)), m.transformPoint(new Vector2(r.x + r.width, r.y)),
                m.transformPoint(new Vector2(r.x, r.y + r.height)), m.transformPoint(new Vector2(r.x + r.width, r.y + r.height)) };
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Vector2 p in corners)
            {
                minX = Math.Min(minX, p.x); minY = Math.Min(minY, p.y);
                maxX = Math.Max(maxX, p.x); maxY = Math.Max(maxY, p.y);
            }
            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>Bubbling events go on to the parents after this object's listeners.</summary>
        public override bool dispatchEvent(CEvent e)
        {
            base.dispatchEvent(e);
            if (e.bubbles && parent != null) parent.dispatchEvent(e);
            return true;
        }
    }

    public class DisplayObjectContainer : DisplayObject
    {
        readonly List<DisplayObject> children = new List<DisplayObject>();

        public int numChildren { get { return children.Count; } }

        public DisplayObject addChild(DisplayObject child)
        {
            if (child.parent != null) child.parent.removeChild(child);
            children.Add(child);
            child.parent = this;
            return child;
        }

        public DisplayObject removeChild(DisplayObject child)
        {
            if (!children.Remove(child)) throw new ArgumentException("The supplied DisplayObject must be a child of the caller.");
            child.parent = null;
            return child;
        }

        public DisplayObject removeChildAt(int index) { return removeChild(getChildAt(index)); }

        public override DisplayObject getChildAt(int index) { return children[index]; }
        public T getChildAt<T>(int index) where T : class { return getChildAt(index) as T; }

        /// <summary>The first direct child of that instance name, or null.</summary>
        public override DisplayObject getChildByName(string name) { return children.Find(c => c.name == name); }
        public T getChildByName<T>(string name) where T : class { return getChildByName(name) as T; }

        internal override Rect? ownBounds()
        {
            if (localBounds != null || children.Count == 0) return localBounds;
            Rectangle all = null;
            foreach (DisplayObject child in children)
            {
                Rect? own = child.ownBounds();
                if (own == null) continue;
                Rectangle r = boundsOf(own.Value, child.getMatrix());
                if (all == null) { all = r; continue; }
                float right = Math.Max(all.x + all.width, r.x + r.width), bottom = Math.Max(all.y + all.height, r.y + r.height);
                all.x = Math.Min(all.x, r.x);
                all.y = Math.Min(all.y, r.y);
                all.width = right - all.x;
                all.height = bottom - all.y;
            }
            return all == null ? (Rect?)null : all.rect;
        }
    }

    public class Sprite : DisplayObjectContainer
    {
        public Graphics graphics { get; } = new Graphics();
    }

    /// <summary>The root of a clip behaviour's display tree; its child is the behaviour's clip.</summary>
    public class Stage : DisplayObjectContainer { }

    /// <summary>Code-drawn content of a sprite, kept as a list of operations.</summary>
    public class Graphics
    {
        public List<GraphicsDrawOP> drawOPs = new List<GraphicsDrawOP>();

        public void clear() { drawOPs.Clear(); }

        /// <summary>Draws the uv part of the texture into rect.</summary>
        public void drawRectUV(Texture texture, Rect uv, Rect rect)
        {
            drawOPs.Add(new GraphicsDrawOP
            {
                x = rect.x, y = rect.y, drawWidth = rect.width, drawHeight = rect.height, color = new Color(1, 1, 1, 1),
                material = new Material(null) { mainTexture = texture, name = texture == null ? null : texture.name }
            });
        }
    }

    public class GraphicsDrawOP
    {
        public float x;
        public float y;
        public float drawWidth;
        public float drawHeight;
        public Color color;
        public Material material;
        public Matrix matrix;
    }

    /// <summary>Builds the mesh a clip behaviour renders with; headless, the mesh is empty.</summary>
    public class GraphicsMeshGenerator
    {
        readonly Mesh mesh;

        public GraphicsMeshGenerator(string name) { mesh = new Mesh { name = name }; }

        public Mesh applyToMeshRenderer(MeshRenderer renderer) { return mesh; }
    }
}
