/*
 * These xUnit tests host an ExTreeListControl with one column on a shown 300 by 200 form and check
 * its scroll bar, its empty-area text and link, the settings it passes to its inner TreeList, and
 * hit testing. They reach protected handlers by reflection through Call. After each change, Draw
 * refreshes the control and pumps messages so that layout and bar state are current before the
 * assertions. xUnit makes a new instance for each test, so each test gets a fresh form, which
 * Dispose releases.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace Melnotro.Controls.Tree.Tests
{
    public class ExTreeListControlTests : IDisposable
    {
        private readonly Form form = new Form { ClientSize = new Size(300, 200) };
        private readonly ExTreeListControl control = new ExTreeListControl { Dock = DockStyle.Fill };
        private readonly TreeListColumn column = new TreeListColumn { Caption = "Part", Width = 150 };

        public ExTreeListControlTests()
        {
            control.Columns.Add(column);
            form.Controls.Add(control);
            // The form is shown so that the control gets window handles and its docked size before
            // any layout is checked.
            form.Show();
            Draw();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private ScrollBar Bar
        {
            // Single throws unless the control holds exactly one ScrollBar child, so every use of
            // Bar also checks that there is just one.
            get { return control.Controls.OfType<ScrollBar>().Single(); }
        }

        private void Draw()
        {
            control.Refresh();
            Application.DoEvents();
        }

        private static void Call(object target, string method, EventArgs e)
        {
            // GetMethod looks for a non-public instance overload whose one parameter is exactly
            // the runtime type of e, so a KeyEventArgs selects OnKeyDown(KeyEventArgs) rather than
            // an overload taking EventArgs.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });
        }

        /// <summary>
        /// Adds one parent named Resistors with children R0 to n-1 and expands it, so 30 children
        /// give 31 visible rows.
        /// </summary>
        private TreeListNode AddNodes(int children)
        {
            TreeListNode parent = control.Nodes.Add("Resistors");
            for (int i = 0; i < children; i++)
            {
                parent.Nodes.Add("R" + i);
            }
            parent.Expanded = true;
            Draw();
            return parent;
        }

        private Bitmap Picture()
        {
            // Only the inner TreeList is rendered, so pixel coordinates are in its client space,
            // which is also what the handlers called through Call take.
            var bitmap = new Bitmap(control.TreeList.Width, control.TreeList.Height);
            control.TreeList.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            return bitmap;
        }

        [Fact]
        public void BarShowsWhileNodesOutnumberRowsAndGoesAfterCollapse()
        {
            Assert.False(Bar.Visible);
            TreeListNode parent = AddNodes(30);
            Assert.True(Bar.Visible);
            // While the bar shows, the list is narrowed by the bar's width plus one pixel. With 31
            // rows, whose top indices run from 0 to 30, the bar's Maximum is 30 and one page
            // equals the visible row count.
            Assert.Equal(control.Width - Bar.Width - 1, control.TreeList.Width);
            Assert.Equal(30, Bar.Maximum);
            Assert.Equal(control.TreeList.ViewInfo.VisibleRowCount, Bar.LargeChange);
            parent.Expanded = false;
            Draw();
            Assert.False(Bar.Visible);
            Assert.Equal(control.Width, control.TreeList.Width);
        }

        [Fact]
        public void WheelKeysAndThumbScrollInStep()
        {
            AddNodes(30);
            // A wheel delta of -120 is one notch down. The test expects it to move the top row by
            // three and the bar to follow the list.
            Call(control.TreeList, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 40, -120));
            Assert.Equal(3, control.TreeList.TopVisibleNodeIndex);
            Assert.Equal(3, Bar.Value);
            // A thumb drag to 10 checks the other direction, where the bar moves the list.
            Call(Bar, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbTrack, 10));
            Assert.Equal(10, control.TreeList.TopVisibleNodeIndex);
            Call(control.TreeList, "OnKeyDown", new KeyEventArgs(Keys.End));
            // The End key brings the last page into view: the 31 rows minus the visible rows give
            // the last top index, so with 12 visible rows it is 19.
            int last = 31 - control.TreeList.ViewInfo.VisibleRowCount;
            Assert.Equal(last, control.TreeList.TopVisibleNodeIndex);
            Assert.Equal(last, Bar.Value);
        }

        [Fact]
        public void EmptyListShowsItsTextAndLinkWhichRunsTheAction()
        {
            int runs = 0;
            control.EmptyText = "No parts";
            control.EmptyActionText = "Add parts";
            control.EmptyColor = Color.Yellow;
            control.EmptyAction = () => runs++;
            Bitmap picture = Picture();
            // A pixel near the bottom-left corner lies below the text and the link, so it shows
            // only the EmptyColor fill.
            Assert.Equal(Color.Yellow.ToArgb(), picture.GetPixel(5, picture.Height - 5).ToArgb());
            // Scans every pixel for exact Color.Blue, the colour ExTreeList draws the link in; the
            // middle match lies on the link, and a click there must run the action once.
            Point[] link = Enumerable.Range(0, picture.Width * picture.Height).Select(i => new Point(i % picture.Width, i / picture.Width))
                                     .Where(p => picture.GetPixel(p.X, p.Y).ToArgb() == Color.Blue.ToArgb()).ToArray();
            Assert.NotEmpty(link);
            Point onLink = link[link.Length / 2];
            Call(control.TreeList, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, onLink.X, onLink.Y, 0));
            Assert.Equal(1, runs);
            AddNodes(1);
            // Once a node exists, the same click must not run the action, because ExTreeList runs
            // it only while Nodes is empty.
            Call(control.TreeList, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, onLink.X, onLink.Y, 0));
            Assert.Equal(1, runs);
        }

        [Fact]
        public void SettingsMadeThroughTheControlReachTheListAndShow()
        {
            AddNodes(3);
            control.TreeList.Focus();
            control.Font = new Font(FontFamily.GenericSansSerif, 20);
            control.Appearance.Row.BackColor = Color.Red;
            control.FocusedNode = control.Nodes[0];
            Bitmap picture = Picture();
            Assert.Equal(control.Font.Height + 4, control.TreeList.ViewInfo.RowHeight);
            // The y value is the middle of the first data row, just below the column panel; the x
            // value, 5 pixels from the right edge, stays clear of the cell text.
            int row = control.ColumnPanelRowHeight + control.TreeList.ViewInfo.RowHeight / 2;
            // The focused first row is expected in the selection blue, and the second row in the
            // red row background set through the control.
            Assert.Equal(Color.FromArgb(51, 153, 255).ToArgb(), picture.GetPixel(picture.Width - 5, row).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), picture.GetPixel(picture.Width - 5, row + control.TreeList.ViewInfo.RowHeight).ToArgb());
            control.ClearNodes();
            Assert.Null(control.FocusedNode);
            Assert.Equal(0, control.TreeList.VisibleNodesCount);
        }

        [Fact]
        public void ClickFocusesAndSelectsTheNodeThatHitTestingFinds()
        {
            TreeListNode parent = AddNodes(5);
            int rowHeight = control.TreeList.ViewInfo.RowHeight;
            // Row 0 is the parent, so the third row (offset 2) is its second child, Nodes[1]; the
            // extra 3 pixels keep the point inside that row.
            var point = new Point(60, control.ColumnPanelRowHeight + 2 * rowHeight + 3);
            // The point is converted from TreeList client coordinates through screen coordinates
            // into the control's own, since CalcHitInfo is called on the control.
            var hitInfo = control.CalcHitInfo(control.PointToClient(control.TreeList.PointToScreen(point)));
            Assert.Same(parent.Nodes[1], hitInfo.Node);
            Assert.Same(column, hitInfo.Column);
            Call(control.TreeList, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
            Assert.Same(parent.Nodes[1], control.FocusedNode);
            Assert.Equal(new[] { parent.Nodes[1] }, control.Selection);
            Assert.Same(column, control.TreeList.FocusedColumn);
            control.ClearFocusedColumn();
            Assert.Null(control.TreeList.FocusedColumn);
            // The test expects a left press at x = 5 on the parent's row, the first one under the
            // column panel, to collapse the parent.
            Call(control.TreeList, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, control.ColumnPanelRowHeight + 3, 0));
            Assert.False(parent.Expanded);
        }
    }
}
