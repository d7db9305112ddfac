/*
 * Opens a window with a two-column tree list that starts with no nodes, so it shows its empty text
 * and link. Clicking the link runs Fill, which adds two expanded parents of eight children each
 * between one BeginUpdate and EndUpdate pair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;

namespace Melnotro.Controls.Tree.Example
{
    /// <summary>
    /// A window holding one ExTreeListControl; it starts empty, and its action link fills it.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var form = new Form { Text = "ExTreeListControl", ClientSize = new Size(420, 300) };
            var tree = new ExTreeListControl { Dock = DockStyle.Fill, EmptyText = "No parts yet", EmptyActionText = "Add the parts" };
            tree.Columns.Add(new TreeListColumn { Caption = "Part", Width = 220 });
            tree.Columns.Add(new TreeListColumn { Caption = "Value", Width = 160 });
            // The lambda captures tree, so the link's action fills the same control that shows the
            // link.
            tree.EmptyAction = () => Fill(tree);
            form.Controls.Add(tree);
            Application.Run(form);
        }

        private static void Fill(ExTreeListControl tree)
        {
            tree.BeginUpdate();
            foreach (string unit in new[] { "kOhm", "nF" })
            {
                // The unit chooses each parent's caption and each child's prefix: "nF" gives
                // Capacitors with C1 to C8, and any other unit gives Resistors with R1 to R8.
                var node = tree.Nodes.Add(unit == "nF" ? "Capacitors" : "Resistors", string.Empty);
                for (int i = 1; i <= 8; i++)
                {
                    // The second text runs from 10 to 80 in steps of ten, so i = 3 with "kOhm"
                    // gives R3 and "30 kOhm".
                    node.Nodes.Add((unit == "nF" ? "C" : "R") + i, i * 10 + " " + unit);
                }
                node.Expanded = true;
            }
            tree.EndUpdate();
        }
    }
}
