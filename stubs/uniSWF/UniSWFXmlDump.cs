// Stand-in for uniSWF's UniSWFXmlDump (pumpkin.swf): the XML writer behind its scene debugger.
// Nodes nest by indentation; a node is opened, given attributes, closed for children, then ended.
using System.Security;
using System.Text;
using pumpkin.geom;
using UnityEngine;

namespace pumpkin.swf
{
    public class UniSWFXmlDump
    {
        readonly StringBuilder xml = new StringBuilder();
        int depth;

        public string xmlStr { get { return xml.ToString(); } }

        void line(string text) { xml.Append(' ', depth * 2).Append(text).Append('\n'); }

        static string esc(string s) { return SecurityElement.Escape(s ?? ""); }

        public void beginNodeOpen(string n) { xml.Append(' ', depth * 2).Append('<').Append(n); }
        public void attr(string n, string v) { xml.Append(' ').Append(n).Append("=\"").Append(esc(v)).Append('"'); }

        public void beginNodeClose()
        {
            xml.Append(">\n");
            depth++;
        }

        public void beginNode(string n)
        {
            beginNodeOpen(n);
            beginNodeClose();
        }

        public void beginNodeWithAttr(string n, string a, string v)
        {
            beginNodeOpen(n);
            attr(a, v);
            beginNodeClose();
        }

        public void endNode(string n)
        {
            depth--;
            line("</" + n + ">");
        }

        public void addString(string n, string v) { line("<" + n + ">" + esc(v) + "</" + n + ">"); }
        public void addBool(string n, bool v) { addString(n, v ? "True" : "False"); }
        public void addFloat(string n, float v) { addString(n, v.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void addColor(string n, Color v) { addString(n, v.r + "," + v.g + "," + v.b + "," + v.a); }
        public void addRect(string n, Rect v) { addString(n, v.x + "," + v.y + "," + v.width + "," + v.height); }
        public void addVector2(string n, Vector2 v) { addString(n, v.x + "," + v.y); }
        public void addMatrix(string n, Matrix m) { addString(n, m == null ? "" : m.ToString()); }
        public void addShaderName(string n, Shader s) { addString(n, s == null ? "null" : s.name); }
        public void addObjectRef(string n, object o, string typeName) { addString(n, o == null ? "null" : typeName + ":" + o.GetType().Name); }
        public void addArray<T>(string n, T[] a) { addString(n, a == null ? "" : string.Join(",", a)); }
    }
}
