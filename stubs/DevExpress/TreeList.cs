// Stand-in for the DevExpress tree list (the control vendor's library, which no registry here
// serves): only the members this project calls. It holds a node tree, paints its visible rows,
// scrolls on the wheel and keys, focuses and expands on click and answers hit tests.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption { get; set; }
        public int Width { get; set; } = 100;
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : Collection<TreeListNode>
    {
        private readonly TreeList treeList;
        private readonly TreeListNode parentNode;

        internal TreeListNodes(TreeList treeList, TreeListNode parentNode)
        {
            this.treeList = treeList;
            this.parentNode = parentNode;
        }

        /// <summary>
        /// Adds a node whose cells hold the values in column order.
        /// </summary>
        public TreeListNode Add(params object[] values)
        {
            var node = new TreeListNode(treeList, parentNode, values);
            base.Add(node);
            treeList.LayoutChanged();
            return node;
        }
    }

    public class TreeListNode
    {
        private readonly TreeList treeList;
        private readonly object[] values;
        private bool expanded;

        internal TreeListNode(TreeList treeList, TreeListNode parentNode, object[] values)
        {
            this.treeList = treeList;
            this.values = values;
            ParentNode = parentNode;
            Nodes = new TreeListNodes(treeList, this);
        }

        public TreeListNode ParentNode { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public int SelectImageIndex { get; set; } = -1;

        public int Level
        {
            get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                treeList.LayoutChanged();
            }
        }

        public object GetValue(TreeListColumn column)
        {
            int index = treeList.Columns.IndexOf(column);
            return index >= 0 && index < values.Length ? values[index] : null;
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum ScrollVisibility { Never, Always, Auto }

    public enum TreeListDragNodesMode { None, Standard, Advanced }

    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell }

    public enum LineStyle { None, Percent50, Solid }

    public enum DrawFocusRectStyle { None, RowFocus, RowFullFocus }

    public class OptionsLayoutTreeList
    {
    }

    public class TreeListOptionsMenu
    {
    }

    /// <summary>
    /// These four option classes hold no settings here, while in DevExpress each carries many, such
    /// as Editable in the behavior options.
    /// </summary>
    public class TreeListOptionsBehavior
    {
    }

    public class TreeListOptionsCustomization
    {
    }

    public class TreeListOptionsSelection
    {
        /// <summary>
        /// Nothing here reads this, so the focused cell never gets its own appearance, as it does
        /// in DevExpress when this is true.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get; set; }
    }

    public class TreeListOptionsView
    {
        /// <summary>
        /// Stored only: the header height comes from ColumnPanelRowHeight or the row height,
        /// whereas DevExpress fits headers to their captions when this is true.
        /// </summary>
        public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
        /// <summary>
        /// Stored only: no focus rectangle is drawn for any style, while DevExpress draws one
        /// around the focused row or cell as the style says.
        /// </summary>
        public DrawFocusRectStyle FocusRectStyle { get; set; }
    }

    public class TreeListMultiSelection : Collection<TreeListNode>
    {
    }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
    }

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
    }

    public class TreeListViewInfo
    {
        private readonly TreeList treeList;

        internal TreeListViewInfo(TreeList treeList)
        {
            this.treeList = treeList;
        }

        /// <summary>
        /// Zero until the list is first painted.
        /// </summary>
        public int RowHeight { get; internal set; }

        /// <summary>
        /// The rows that fit whole below the caption panel.
        /// </summary>
        public int VisibleRowCount
        {
            get { return RowHeight == 0 ? 0 : Math.Max(0, (treeList.ClientSize.Height - treeList.ColumnPanelHeight) / RowHeight); }
        }
    }

    public class TreeList : EditorContainer, ISupportInitialize
    {
        private const int Indent = 18;
        private TreeListNode focusedNode;
        private int topVisibleNodeIndex;
        private int lockUpdate;

        public TreeList()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                     | ControlStyles.Selectable | ControlStyles.UserPaint, true);
            Nodes = new TreeListNodes(this, null);
            ViewInfo = new TreeListViewInfo(this);
        }

        public event EventHandler TopVisibleNodeIndexChanged;

        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public TreeListNodes Nodes { get; private set; }
        public TreeListMultiSelection Selection { get; } = new TreeListMultiSelection();
        public TreeListViewInfo ViewInfo { get; private set; }
        public OptionsLayoutTreeList OptionsLayout { get; } = new OptionsLayoutTreeList();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public BorderStyles BorderStyle { get; set; } = BorderStyles.Default;
        public int ColumnPanelRowHeight { get; set; } = -1;
        /// <summary>
        /// This, ShowButtonMode and VertScrollVisibility are stored but never read: nodes can't be
        /// dragged and no scroll bar appears, where DevExpress lets nodes be dragged in Standard
        /// mode and shows a vertical scroll bar as the setting says.
        /// </summary>
        public TreeListDragNodesMode DragNodesMode { get; set; } = TreeListDragNodesMode.Standard;
        public ShowButtonModeEnum ShowButtonMode { get; set; } = ShowButtonModeEnum.ShowForFocusedCell;
        public LineStyle TreeLineStyle { get; set; } = LineStyle.Percent50;
        public ScrollVisibility VertScrollVisibility { get; set; }
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public object SelectImageList { get; set; }
        public TreeListColumn FocusedColumn { get; set; }

        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                focusedNode = value;
                Selection.Clear();
                if (value != null)
                {
                    Selection.Add(value);
                }
                Invalidate();
            }
        }

        public int VisibleNodesCount
        {
            get { return GetVisibleNodes().Count; }
        }

        /// <summary>
        /// The index of the first row shown, kept between zero and the last index that still fills
        /// the rows.
        /// </summary>
        public int TopVisibleNodeIndex
        {
            get { return topVisibleNodeIndex; }
            set
            {
                value = Math.Max(0, Math.Min(value, VisibleNodesCount - Math.Max(ViewInfo.VisibleRowCount, 1)));
                if (value == topVisibleNodeIndex)
                {
                    return;
                }
                topVisibleNodeIndex = value;
                Invalidate();
                TopVisibleNodeIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal int ColumnPanelHeight
        {
            get { return ColumnPanelRowHeight > 0 ? ColumnPanelRowHeight : ViewInfo.RowHeight; }
        }

        public void BeginUpdate()
        {
            lockUpdate++;
        }

        public void EndUpdate()
        {
            lockUpdate--;
            LayoutChanged();
        }

        void ISupportInitialize.BeginInit()
        {
            BeginUpdate();
        }

        void ISupportInitialize.EndInit()
        {
            EndUpdate();
        }

        public void ClearNodes()
        {
            Nodes.Clear();
            FocusedNode = null;
            LayoutChanged();
        }

        /// <summary>
        /// Both arguments are ignored and the whole control is repainted, where DevExpress redraws
        /// just the given cell.
        /// </summary>
        public void RefreshCell(TreeListNode node, TreeListColumn column)
        {
            Invalidate();
        }

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            var hitInfo = new TreeListHitInfo();
            List<TreeListNode> nodes = GetVisibleNodes();
            int index = ViewInfo.RowHeight == 0 ? -1 : (point.Y - ColumnPanelHeight) / ViewInfo.RowHeight + TopVisibleNodeIndex;
            if (point.Y >= ColumnPanelHeight && index >= 0 && index < nodes.Count)
            {
                hitInfo.Node = nodes[index];
            }
            int left = 0;
            foreach (TreeListColumn column in Columns)
            {
                if (point.X >= left && point.X < left + column.Width)
                {
                    hitInfo.Column = column;
                }
                left += column.Width;
            }
            return hitInfo;
        }

        internal void LayoutChanged()
        {
            if (lockUpdate > 0)
            {
                return;
            }
            // Clamps the top row again, since the visible node count may have changed.
            TopVisibleNodeIndex = topVisibleNodeIndex;
            Invalidate();
        }

        /// <summary>
        /// Paints the row area below the caption panel while the list has no nodes.
        /// </summary>
        protected virtual void DrawEmptyArea(Graphics graphics, Rectangle bounds)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ViewInfo.RowHeight = Font.Height + 4;
            Graphics graphics = e.Graphics;
            graphics.Clear(GetBackColor(Appearance.Row));
            int left = 0;
            foreach (TreeListColumn column in Columns)
            {
                var bounds = new Rectangle(left, 0, column.Width, ColumnPanelHeight);
                ControlPaint.DrawButton(graphics, bounds, ButtonState.Normal);
                TextRenderer.DrawText(graphics, column.Caption, Font, bounds, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                left += column.Width;
            }
            if (Nodes.Count == 0)
            {
                DrawEmptyArea(graphics, new Rectangle(0, ColumnPanelHeight, ClientSize.Width, ClientSize.Height - ColumnPanelHeight));
            }
            List<TreeListNode> nodes = GetVisibleNodes();
            for (int i = TopVisibleNodeIndex, top = ColumnPanelHeight; i < nodes.Count && top < ClientSize.Height; i++, top += ViewInfo.RowHeight)
            {
                DrawRow(graphics, nodes[i], new Rectangle(0, top, ClientSize.Width, ViewInfo.RowHeight));
            }
            // Every style but NoBorder draws the same thin ControlDark line here, while DevExpress
            // draws each border style its own way.
            if (BorderStyle != BorderStyles.NoBorder)
            {
                ControlPaint.DrawBorder(graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
            base.OnPaint(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            List<TreeListNode> nodes = GetVisibleNodes();
            int index = nodes.IndexOf(FocusedNode);
            int page = Math.Max(ViewInfo.VisibleRowCount, 1);
            switch (e.KeyCode)
            {
                case Keys.Up: index--; break;
                case Keys.Down: index++; break;
                case Keys.PageUp: index -= page; break;
                case Keys.PageDown: index += page; break;
                case Keys.Home: index = 0; break;
                case Keys.End: index = nodes.Count - 1; break;
                case Keys.Left:
                case Keys.Right:
                    if (FocusedNode != null)
                    {
                        FocusedNode.Expanded = e.KeyCode == Keys.Right;
                    }
                    return;
                default: return;
            }
            if (nodes.Count == 0)
            {
                return;
            }
            index = Math.Max(0, Math.Min(index, nodes.Count - 1));
            FocusedNode = nodes[index];
            if (index < TopVisibleNodeIndex)
            {
                TopVisibleNodeIndex = index;
            }
            else if (index >= TopVisibleNodeIndex + page)
            {
                TopVisibleNodeIndex = index - page + 1;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            TreeListHitInfo hitInfo = CalcHitInfo(e.Location);
            if (hitInfo.Node == null)
            {
                return;
            }
            FocusedNode = hitInfo.Node;
            FocusedColumn = hitInfo.Column;
            // A click anywhere in the Indent-wide band at the node's level toggles Expanded, with
            // or without children, whereas DevExpress toggles only from the expand button.
            int buttonLeft = hitInfo.Node.Level * Indent;
            if (e.X >= buttonLeft && e.X < buttonLeft + Indent)
            {
                hitInfo.Node.Expanded = !hitInfo.Node.Expanded;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            TopVisibleNodeIndex -= e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
        }

        private void DrawRow(Graphics graphics, TreeListNode node, Rectangle bounds)
        {
            AppearanceObject appearance = node != FocusedNode ? (Selection.Contains(node) ? Appearance.SelectedRow : Appearance.Row)
                                              : ContainsFocus ? Appearance.FocusedRow : Appearance.HideSelectionRow;
            using (var brush = new SolidBrush(GetBackColor(appearance)))
            {
                graphics.FillRectangle(brush, bounds);
            }
            Color foreColor = appearance.Options.UseForeColor ? appearance.ForeColor : ForeColor;
            int indent = node.Level * Indent;
            int middle = bounds.Top + bounds.Height / 2;
            if (TreeLineStyle != LineStyle.None && node.Level > 0)
            {
                using (var pen = new Pen(SystemColors.GrayText) { DashStyle = TreeLineStyle == LineStyle.Solid ? DashStyle.Solid : DashStyle.Dot })
                {
                    graphics.DrawLine(pen, indent - Indent / 2, bounds.Top, indent - Indent / 2, middle);
                    graphics.DrawLine(pen, indent - Indent / 2, middle, indent, middle);
                }
            }
            if (node.Nodes.Count > 0)
            {
                var button = new Rectangle(indent + 4, middle - 4, 8, 8);
                graphics.DrawRectangle(SystemPens.GrayText, button);
                graphics.DrawLine(SystemPens.WindowText, button.Left + 2, middle, button.Right - 2, middle);
                if (!node.Expanded)
                {
                    graphics.DrawLine(SystemPens.WindowText, button.Left + 4, button.Top + 2, button.Left + 4, button.Bottom - 2);
                }
            }
            indent += Indent;
            // Only an ImageList is drawn, and SelectImageIndex shows on every row, whereas
            // DevExpress also takes its own image collections and shows SelectImageIndex just on
            // the focused node, ImageIndex on the rest.
            var imageList = SelectImageList as ImageList;
            if (imageList != null && node.SelectImageIndex >= 0 && node.SelectImageIndex < imageList.Images.Count)
            {
                imageList.Draw(graphics, indent, middle - imageList.ImageSize.Height / 2, node.SelectImageIndex);
                indent += imageList.ImageSize.Width + 2;
            }
            int left = 0;
            foreach (TreeListColumn column in Columns)
            {
                int textLeft = left == 0 ? indent : left;
                var cell = new Rectangle(textLeft, bounds.Top, left + column.Width - textLeft, bounds.Height);
                TextRenderer.DrawText(graphics, Convert.ToString(node.GetValue(column)), Font, cell, foreColor,
                                      TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                left += column.Width;
            }
        }

        private Color GetBackColor(AppearanceObject appearance)
        {
            return appearance.Options.UseBackColor ? appearance.BackColor : BackColor;
        }

        private List<TreeListNode> GetVisibleNodes()
        {
            var nodes = new List<TreeListNode>();
            AddVisibleNodes(Nodes, nodes);
            return nodes;
        }

        private static void AddVisibleNodes(TreeListNodes nodes, List<TreeListNode> visibleNodes)
        {
            foreach (TreeListNode node in nodes)
            {
                visibleNodes.Add(node);
                if (node.Expanded)
                {
                    AddVisibleNodes(node.Nodes, visibleNodes);
                }
            }
        }
    }
}
