// Stand-in for uniSWF's geometry types (pumpkin.geom): rectangles and 2D matrices of the display tree.
using UnityEngine;

namespace pumpkin.geom
{
    public class Rectangle
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect rect { get { return new Rect(x, y, width, height); } }
    }

    /// <summary>An affine matrix: (x, y) maps to (a*x + c*y + tx, b*x + d*y + ty).</summary>
    public class Matrix
    {
        public float a = 1, b, c, d = 1, tx, ty;

        public Matrix(float a, float b, float c, float d, float tx, float ty)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.tx = tx;
            this.ty = ty;
        }

        public Vector2 transformPoint(Vector2 p) { return new Vector2(a * p.x + c * p.y + tx, b * p.x + d * p.y + ty); }

        /// <summary>This matrix applied after m.</summary>
        public Matrix concat(Matrix m)
        {
            return new Matrix(a * m.a + c * m.b, b * m.a + d * m.b, a * m.c + c * m.d, b * m.c + d * m.d,
                a * m.tx + c * m.ty + tx, b * m.tx + d * m.ty + ty);
        }

        public Matrix invert()
        {
            float det = a * d - b * c;
            return new Matrix(d / det, -b / det, -c / det, a / det, (c * ty - d * tx) / det, (b * tx - a * ty) / det);
        }

        public override string ToString() { return string.Format("({0}, {1}, {2}, {3}, {4}, {5})", a, b, c, d, tx, ty); }
    }
}
