// Stand-in for the DevExpress WinForms library (the control vendor's, which no registry here
// serves): only the members this project calls, on plain WinForms controls. Appearance, option
// and attribute types hold their values; the tree list is in TreeList.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, Style3D }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }
}

namespace DevExpress.Utils.Design
{
    public class InheritableCollectionAttribute : Attribute
    {
    }

    public class ImageCollectionImagesConverter : TypeConverter
    {
    }
}

namespace DevExpress.Utils.Serializing
{
    public enum XtraSerializationVisibility { Visible, Content }

    public enum XtraSerializationFlags { None, Cached }

    public class XtraSerializablePropertyAttribute : Attribute
    {
        public XtraSerializablePropertyAttribute()
        {
        }

        public XtraSerializablePropertyAttribute(XtraSerializationVisibility visibility, XtraSerializationFlags flags)
        {
        }

        public XtraSerializablePropertyAttribute(bool collection, bool create, bool destroy)
        {
        }
    }

    public class XtraSerializablePropertyIdAttribute : Attribute
    {
        public XtraSerializablePropertyIdAttribute(int id)
        {
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl
    {
    }

    public class VScrollBar : System.Windows.Forms.VScrollBar
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }

        /// <summary>
        /// This stub only holds the appearance values, and the WinForms Label never paints with
        /// them, whereas DevExpress's LabelControl draws its text with its Appearance.
        /// </summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>
    /// This stub derives ComboBoxEdit from the WinForms ComboBox, and Properties.Items returns that
    /// ComboBox's ObjectCollection. In DevExpress, ComboBoxEdit is an editor of its own, and
    /// Properties.Items is a ComboBoxItemCollection.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; private set; }
    }
}

namespace DevExpress.XtraEditors.Container
{
    /// <summary>
    /// Base of the controls that host in-place editors: holds their repository and look and feel.
    /// </summary>
    public class EditorContainer : Control
    {
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { NoBorder, Simple, Default }

    public enum ButtonPredefines { DropDown, Ellipsis }

    public enum TextEditStyles { Standard, DisableTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
    }

    /// <summary>
    /// The combo box's settings; its items are the combo box's own, and EndInit applies the text
    /// style and font.
    /// </summary>
    public class RepositoryItemComboBox : RepositoryItem, ISupportInitialize
    {
        private readonly ComboBox owner;

        public RepositoryItemComboBox(ComboBox owner)
        {
            this.owner = owner;
        }

        public ComboBox.ObjectCollection Items
        {
            get { return owner.Items; }
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public TextEditStyles TextEditStyle { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            owner.DropDownStyle = TextEditStyle == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            if (Appearance.Options.UseFont)
            {
                owner.Font = Appearance.Font;
            }
        }
    }
}
