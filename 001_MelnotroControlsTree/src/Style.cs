using System.Drawing;

namespace Melnotro.Controls.Tree
{
    /// <summary>
    /// Drawing resources shared by the tree controls.
    /// </summary>
    public static class Style
    {
        public static Pen DefaultBorderPen = new Pen(Color.FromArgb(171, 173, 179));
    }
}
