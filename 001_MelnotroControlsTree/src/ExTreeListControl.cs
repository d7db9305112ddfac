/*
 * Wraps an ExTreeList in a user control and swaps the tree's own vertical scrollbar for a separate
 * VScrollBar that this control places by hand. The constructor hooks up paint, scroll and resize
 * events. Every tree repaint and every resize runs RefreshScroll, which decides whether the bar is
 * shown and how wide the tree is. The tree's top visible node index and the bar's value are kept
 * in step in both directions. Most public members just pass through to the inner tree, so the
 * wrapper can stand in for the tree in code and in the designer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Utils.Serializing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace Melnotro.Controls.Tree
{
    public class ExTreeListControl : XtraUserControl, ISupportInitialize
    {
        private IContainer components;
        private ExTreeList exTreeList;
        private DevExpress.XtraEditors.VScrollBar vScrollBar;

        public ExTreeListControl()
        {
            // InitializeComponent creates exTreeList and vScrollBar, so it must run before the
            // event subscriptions below or they would hit null fields.
            InitializeComponent();
            exTreeList.Paint += ExTreeListPaint;
            exTreeList.TopVisibleNodeIndexChanged += TreeListTopVisibleNodeIndexChanged;
            vScrollBar.Scroll += VScrollBarScroll;
            Resize += ExTreeListControlResize;
            // Hides the tree's built-in vertical bar; from here on only vScrollBar scrolls
            // vertically, driven by RefreshScroll.
            exTreeList.VertScrollVisibility = ScrollVisibility.Never;
            // Double buffering reduces flicker from the border drawn on every paint.
            DoubleBuffered = true;

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Width and height are reduced by one because DrawRectangle with a one-pixel pen also
            // paints the pixel at x + width. For a 729x355 client area, the frame runs from 0,0 to
            // 728,354 and stays inside the control.
            var rect = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            e.Graphics.DrawRectangle(Style.DefaultBorderPen, rect);
        }

        public void RefreshCell(TreeListNode node, TreeListColumn column)
        {
            TreeList.RefreshCell(node, column);
        }

        public ExTreeList TreeList
        {
            get { return exTreeList; }
        }

        /// <summary>
        /// Hidden from the designer so the focused node is never written to designer-generated
        /// code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeListNode FocusedNode
        {
            get { return TreeList.FocusedNode; }
            set { TreeList.FocusedNode = value; }
        }

        /// <summary>
        /// Converts screen coordinates into the inner tree's client coordinates, not the wrapper's;
        /// the result is what CalcHitInfo expects. It hides Control.PointToClient instead of
        /// overriding it, so a caller holding a Control reference gets the wrapper's conversion.
        /// </summary>
        public Point PointToClient(Point point)
        {
            return TreeList.PointToClient(point);
        }

        public string EmptyText
        {
            get { return TreeList.EmptyText; }
            set { TreeList.EmptyText = value; }
        }

        /// <summary>
        /// The drop setting goes to the inner tree, which receives mouse input over its area; the
        /// wrapper's own base AllowDrop value is never changed.
        /// </summary>
        public override bool AllowDrop
        {
            get { return TreeList.AllowDrop; }
            set { TreeList.AllowDrop = value; }
        }

        [DefaultValue(BorderStyles.Default), XtraSerializableProperty, Category("Appearance")]
        public BorderStyles BorderStyle
        {
            get { return TreeList.BorderStyle; }
            set { TreeList.BorderStyle = value; }
        }

        [XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached),
         Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
         XtraSerializablePropertyId(1)]
        public TreeListAppearanceCollection Appearance
        {
            get { return TreeList.Appearance; }
        }

        [Localizable(true), XtraSerializableProperty, Category("Appearance"), DefaultValue(-1)]
        public int ColumnPanelRowHeight
        {
            get { return TreeList.ColumnPanelRowHeight; }
            set { TreeList.ColumnPanelRowHeight = value; }
        }

        [XtraSerializableProperty(true, true, true), Browsable(true),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeListColumnCollection Columns
        {
            get { return TreeList.Columns; }
        }

        [Category("Behavior"), DefaultValue(TreeListDragNodesMode.Standard)]
        public TreeListDragNodesMode DragNodesMode
        {
            get { return TreeList.DragNodesMode; }
            set { TreeList.DragNodesMode = value; }
        }

        public Action EmptyAction
        {
            get { return TreeList.EmptyAction; }
            set { TreeList.EmptyAction = value; }
        }

        public Font EmptyActionFont
        {
            get { return TreeList.EmptyActionFont; }
            set { TreeList.EmptyActionFont = value; }
        }

        public string EmptyActionText
        {
            get { return TreeList.EmptyActionText; }
            set { TreeList.EmptyActionText = value; }
        }

        public Color EmptyColor
        {
            get { return TreeList.EmptyColor; }
            set { TreeList.EmptyColor = value; }
        }

        public Color EmptyTextColor
        {
            get { return TreeList.EmptyTextColor; }
            set { TreeList.EmptyTextColor = value; }
        }

        public Font EmptyTextFont
        {
            get { return TreeList.EmptyTextFont; }
            set { TreeList.EmptyTextFont = value; }
        }

        [Category("Options"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OptionsLayoutTreeList OptionsLayout
        {
            get { return TreeList.OptionsLayout; }
        }

        [XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached),
         Category("Options"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeListOptionsMenu OptionsMenu
        {
            get { return TreeList.OptionsMenu; }
        }

        [XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached),
         Category("Options"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeListOptionsSelection OptionsSelection
        {
            get { return TreeList.OptionsSelection; }
        }

        [XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached),
         Category("Options"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeListOptionsView OptionsView
        {
            get { return TreeList.OptionsView; }
        }

        [XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached),
         Category("Options"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeListOptionsBehavior OptionsBehavior
        {
            get { return TreeList.OptionsBehavior; }
        }

        [XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached),
         Category("Options"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeListOptionsCustomization OptionsCustomization
        {
            get { return TreeList.OptionsCustomization; }
        }

        [TypeConverter("DevExpress.XtraTreeList.Design.TypeConverters.FieldNameTypeConverter, DevExpress.XtraTreeList.v14.2.Design"), Category("Data"),
         XtraSerializableProperty, DefaultValue("ParentID")]
        public string ParentFieldName
        {
            get { return TreeList.ParentFieldName; }
            set { TreeList.ParentFieldName = value; }
        }

        [XtraSerializableProperty, Localizable(true), Category("Appearance"), DefaultValue(ShowButtonModeEnum.ShowForFocusedCell)]
        public ShowButtonModeEnum ShowButtonMode
        {
            get { return TreeList.ShowButtonMode; }
            set { TreeList.ShowButtonMode = value; }
        }

        [XtraSerializableProperty, Category("Appearance"), DefaultValue(LineStyle.Percent50)]
        public LineStyle TreeLineStyle
        {
            get { return TreeList.TreeLineStyle; }
            set { TreeList.TreeLineStyle = value; }
        }

        /// <summary>
        /// Declared without override, so it hides Control.Font. Code that reads Font through a
        /// Control reference sees the wrapper's font, not the tree's.
        /// </summary>
        public Font Font
        {
            get { return TreeList.Font; }
            set { TreeList.Font = value; }
        }

        [DefaultValue("ID"), XtraSerializableProperty,
         TypeConverter("DevExpress.XtraTreeList.Design.TypeConverters.FieldNameTypeConverter, DevExpress.XtraTreeList.v14.2.Design"), Category("Data")]
        public string KeyFieldName
        {
            get { return TreeList.KeyFieldName; }
            set { TreeList.KeyFieldName = value; }
        }

        public void ClearNodes()
        {
            exTreeList.ClearNodes();
        }

        public void ClearFocusedColumn()
        {
            exTreeList.ClearFocusedColumn();
        }

        /// <summary>
        /// Pass-through only; each BeginUpdate still needs a matching EndUpdate on the tree,
        /// because this wrapper keeps no count of its own.
        /// </summary>
        public void BeginUpdate()
        {
            exTreeList.BeginUpdate();
        }

        public void EndUpdate()
        {
            exTreeList.EndUpdate();
        }


        public TreeListMultiSelection Selection
        {
            get { return exTreeList.Selection; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
         InheritableCollection]
        public RepositoryItemCollection RepositoryItems
        {
            get { return TreeList.RepositoryItems; }
        }

        [Category("Appearance"), DefaultValue(null),
         TypeConverter(typeof (ImageCollectionImagesConverter))]
        public object SelectImageList
        {
            get { return TreeList.SelectImageList; }
            set { TreeList.SelectImageList = value; }
        }

        public void UpdateStyle()
        {
            TreeList.UpdateStyle();
        }

        /// <summary>
        /// The number of rows that fit and the widths of the tree and bar depend on the control's
        /// size, so the scroll layout is recalculated on every resize.
        /// </summary>
        private void ExTreeListControlResize(object sender, EventArgs e)
        {
            RefreshScroll();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Data"), Browsable(true),
         Editor("DevExpress.XtraTreeList.Design.NodesEditor, DevExpress.XtraTreeList.v14.2.Design", typeof (UITypeEditor))]
        public TreeListNodes Nodes
        {
            get { return TreeList.Nodes; }
        }

        /// <summary>
        /// Draws the tree's border on the tree's own surface, using the wrapper's ClientSize for
        /// its coordinates. When the bar is shown, the right edge is left out because the bar sits
        /// there and the wrapper's OnPaint frames the outside.
        /// </summary>
        private void ExTreeListPaint(object sender, PaintEventArgs e)
        {
            if (vScrollBar.Visible)
            {
                e.Graphics.DrawLine(Style.DefaultBorderPen, new Point(0, 0), new Point(0, ClientSize.Height - 1));
                e.Graphics.DrawLine(Style.DefaultBorderPen, new Point(0, 0), new Point(ClientSize.Width - 1, 0));
                e.Graphics.DrawLine(Style.DefaultBorderPen, new Point(0, ClientSize.Height - 1),
                                    new Point(ClientSize.Width - 1, ClientSize.Height - 1));
            }
            else
            {
                var rect = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                e.Graphics.DrawRectangle(Style.DefaultBorderPen, rect);
            }
            // Recomputes the scroll layout on each tree repaint. Changes in the visible node
            // count, such as added, removed or expanded nodes, reach the bar at the next paint
            // without needing a separate event.
            RefreshScroll();
        }

        private void TreeListTopVisibleNodeIndexChanged(object sender, EventArgs e)
        {
            // Keeps the bar's thumb in place when the tree scrolls by itself, for example from the
            // keyboard or the mouse wheel.
            vScrollBar.Value = exTreeList.TopVisibleNodeIndex;
        }

        private void VScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // Dragging or clicking the bar moves the tree so the node at the bar's new value
            // becomes the top row.
            exTreeList.TopVisibleNodeIndex = e.NewValue;
        }

        /// <summary>
        /// Shows the bar only when more nodes are visible than rows fit. Example: with 40 visible
        /// nodes and 15 fitting rows, Maximum becomes 39 and LargeChange 15. Under the usual scroll
        /// bar rule, the highest reachable value is 39 - 15 + 1 = 25, which puts nodes 25 to 39 in
        /// view.
        /// </summary>
        private void RefreshScroll()
        {
            int count = exTreeList.VisibleNodesCount;
            int visibleRows = exTreeList.ViewInfo.VisibleRowCount;
            if (count > visibleRows)
            {
                vScrollBar.Show();
                // Clears the Right docking set in InitializeComponent; without this, the manual
                // Left, Top and Height below would be overridden by the layout engine.
                vScrollBar.Dock = DockStyle.None;
                // The one-pixel offsets keep the wrapper's border visible around the bar. With
                // Width 729 and a 17-pixel bar, Left is 711, the bar spans rows 1 to Height - 2,
                // and the tree is 711 pixels wide.
                vScrollBar.Left = Width - vScrollBar.Width - 1;
                vScrollBar.Top = 1;
                vScrollBar.Height = Height - 2;
                exTreeList.Width = Width - vScrollBar.Width - 1;
                // A row height of zero means the tree has not yet laid out its rows. The bar's
                // range is then left as it was, and a later paint sets it.
                if (exTreeList.ViewInfo.RowHeight != 0)
                {
                    vScrollBar.Maximum = count - 1;
                    vScrollBar.LargeChange = visibleRows;
                    vScrollBar.SmallChange = 1;
                }
            }
            else
            {
                // All nodes fit, so the tree takes the full width and its paint handler draws the
                // complete rectangle.
                vScrollBar.Hide();
                exTreeList.Width = Width;
            }
        }

        /// <summary>
        /// Expects a point in the tree's client coordinates, such as the result of PointToClient
        /// above.
        /// </summary>
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            return exTreeList.CalcHitInfo(point);
        }

        /// <summary>
        /// Both ISupportInitialize methods have empty bodies, so designer code that calls them has
        /// no effect on this control.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the two child controls. The tree is docked left at 706 pixels and the bar is
        /// docked right, until RefreshScroll replaces that layout. Focused and selected rows share
        /// one solid highlight color, and rows that keep their selection while the tree has no
        /// focus use ButtonFace.
        /// </summary>
        private void InitializeComponent()
        {
            exTreeList = new ExTreeList();
            vScrollBar = new DevExpress.XtraEditors.VScrollBar();
            ((ISupportInitialize) exTreeList).BeginInit();
            SuspendLayout();
            exTreeList.Appearance.FocusedRow.BackColor = Color.FromArgb(51, 153, 255);
            exTreeList.Appearance.FocusedRow.BackColor2 = Color.FromArgb(51, 153, 255);
            exTreeList.Appearance.FocusedRow.ForeColor = SystemColors.Window;
            exTreeList.Appearance.FocusedRow.Options.UseBackColor = true;
            exTreeList.Appearance.FocusedRow.Options.UseForeColor = true;
            exTreeList.Appearance.HideSelectionRow.BackColor = SystemColors.ButtonFace;
            exTreeList.Appearance.HideSelectionRow.BackColor2 = SystemColors.ButtonFace;
            exTreeList.Appearance.HideSelectionRow.ForeColor = SystemColors.WindowText;
            exTreeList.Appearance.HideSelectionRow.Options.UseBackColor = true;
            exTreeList.Appearance.HideSelectionRow.Options.UseForeColor = true;
            exTreeList.Appearance.Row.BackColor = SystemColors.Window;
            exTreeList.Appearance.Row.BackColor2 = SystemColors.Window;
            exTreeList.Appearance.Row.Options.UseBackColor = true;
            exTreeList.Appearance.SelectedRow.BackColor = Color.FromArgb(51, 153, 255);
            exTreeList.Appearance.SelectedRow.BackColor2 = Color.FromArgb(51, 153, 255);
            exTreeList.Appearance.SelectedRow.ForeColor = SystemColors.Window;
            exTreeList.Appearance.SelectedRow.Options.UseBackColor = true;
            exTreeList.Appearance.SelectedRow.Options.UseForeColor = true;
            exTreeList.BorderStyle = BorderStyles.NoBorder;
            exTreeList.ColumnPanelRowHeight = 19;
            exTreeList.Dock = DockStyle.Left;
            exTreeList.DrawSingleBorder = false;
            exTreeList.EmptyAction = null;
            exTreeList.EmptyActionFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point,
                                                  ((byte) (204)));
            exTreeList.EmptyActionText = "";
            exTreeList.EmptyColor = Color.White;
            exTreeList.EmptyText = "";
            exTreeList.EmptyTextColor = Color.FromArgb(96, 96, 96);
            exTreeList.EmptyTextFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point,
                                                ((byte) (204)));
            exTreeList.Location = new Point(0, 0);
            exTreeList.LookAndFeel.Style = LookAndFeelStyle.Flat;
            exTreeList.LookAndFeel.UseDefaultLookAndFeel = false;
            exTreeList.Name = "exTreeList";
            exTreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            exTreeList.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.False;
            exTreeList.OptionsView.FocusRectStyle = DrawFocusRectStyle.RowFullFocus;
            exTreeList.Size = new Size(706, 355);
            exTreeList.TabIndex = 0;
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.Location = new Point(712, 0);
            vScrollBar.Name = "vScrollBar";
            vScrollBar.Size = new Size(17, 355);
            vScrollBar.TabIndex = 1;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(vScrollBar);
            Controls.Add(exTreeList);
            Name = "ExTreeListControl";
            Size = new Size(729, 355);
            ((ISupportInitialize) exTreeList).EndInit();
            ResumeLayout(false);
        }
    }
}
