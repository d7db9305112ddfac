using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;

namespace Melnotro.Controls.Tree
{
    /// <summary>
    /// A tree list that shows a text and an action link while it has no nodes, and can draw a
    /// one-pixel border of its own.
    /// </summary>
    public class ExTreeList : TreeList
    {
        public string EmptyText { get; set; }
        public Color EmptyTextColor { get; set; }
        public Font EmptyTextFont { get; set; }
        public Color EmptyColor { get; set; }
        public string EmptyActionText { get; set; }
        public Font EmptyActionFont { get; set; }
        public Action EmptyAction { get; set; }
        public bool DrawSingleBorder { get; set; }

        public void ClearFocusedColumn()
        {
            FocusedColumn = null;
        }

        /// <summary>
        /// Repaints the list with the resources Style holds now.
        /// </summary>
        public void UpdateStyle()
        {
            Invalidate();
        }

        protected override void DrawEmptyArea(Graphics graphics, Rectangle bounds)
        {
            using (var brush = new SolidBrush(EmptyColor))
            {
                graphics.FillRectangle(brush, bounds);
            }
            TextRenderer.DrawText(graphics, EmptyText, EmptyTextFont, GetEmptyTextBounds(), EmptyTextColor);
            using (var linkFont = new Font(EmptyActionFont, FontStyle.Underline))
            {
                TextRenderer.DrawText(graphics, EmptyActionText, linkFont, GetEmptyActionBounds(), Color.Blue);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DrawSingleBorder)
            {
                e.Graphics.DrawRectangle(Style.DefaultBorderPen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (Nodes.Count == 0 && EmptyAction != null && GetEmptyActionBounds().Contains(e.Location))
            {
                EmptyAction();
            }
        }

        /// <summary>
        /// The empty text stands centred just above the middle of the list, the action link just below.
        /// </summary>
        private Rectangle GetEmptyTextBounds()
        {
            Size size = TextRenderer.MeasureText(EmptyText, EmptyTextFont);
            return new Rectangle((ClientSize.Width - size.Width) / 2, ClientSize.Height / 2 - size.Height - 2, size.Width, size.Height);
        }

        private Rectangle GetEmptyActionBounds()
        {
            Size size = TextRenderer.MeasureText(EmptyActionText, EmptyActionFont);
            return new Rectangle((ClientSize.Width - size.Width) / 2, ClientSize.Height / 2 + 2, size.Width, size.Height);
        }
    }
}
