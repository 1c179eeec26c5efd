// Stand-in for uniSWF's text fields (pumpkin.text.TextField and pumpkin.display.BitmapTextField):
// display objects that keep the text set on them.
namespace pumpkin.text
{
    public class TextField : pumpkin.display.DisplayObject
    {
        public string text { get; set; } = "";
    }
}

namespace pumpkin.display
{
    /// <summary>A text field drawn with a bitmap font.</summary>
    public class BitmapTextField : pumpkin.text.TextField { }
}
