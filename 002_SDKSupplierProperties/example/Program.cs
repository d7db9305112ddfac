/*
 * A command-line host builds the supplier through SupplierEntry with a small Client and subscribes
 * Print to the search handler's Reported event. It then runs each argument in order as name=value:
 * the searches report through Print, url prints the search address, options shows the options page
 * in a dialog, and import gives the client a folder before the page's data manager loads the
 * settings of a previous version. No arguments, or an unknown command, stop the program with exit
 * code 2.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DXP;
using SCH;

namespace SDKSupplier.Example
{
    /// <summary>
    /// The host's part: it loads the RS supplier through SupplierEntry, runs the commands it is
    /// given in turn and prints every report the plug-in makes.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: SDKSupplier.Example.exe (keyword=WORDS | mpn=NUMBER | spn=NUMBER | url=NUMBER | options | import=FOLDER)...");
                return 2;
            }
            var client = new Client();
            var supplier = (Supplier)new SupplierEntry().CreateSupplier(client);
            SupplierSearchHandler searchHandler = supplier.GetSearchHandler();
            searchHandler.Reported += Print;
            foreach (string arg in args)
            {
                // A count of 2 keeps any further '=' inside the value, so "keyword=a=b" gives
                // "keyword" and "a=b"; an argument without '=' gets an empty value.
                string[] command = arg.Split(new[] { '=' }, 2);
                string value = command.Length > 1 ? command[1] : string.Empty;
                switch (command[0])
                {
                    case "keyword": searchHandler.SearchByKeyword(value, 10, 0, null, null, null, 1); break;
                    case "mpn": searchHandler.SearchByManufacturerPartNumber(value, 2); break;
                    case "spn": searchHandler.SearchBySupplierPartNumber(value, null, 3); break;
                    case "url": Console.WriteLine(supplier.GetSearchUrl(value)); break;
                    case "options": ShowOptions(supplier.GetOptionsPage()); break;
                    case "import":
                        // The folder is stored before the load because
                        // LoadSettingsFromPreviousVersion gets it back from the client through
                        // GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP.
                        client.PreviousSettingsFolder = value;
                        supplier.GetOptionsPage().DataManager.LoadSettingsFromPreviousVersion(0);
                        break;
                    default: Console.WriteLine("unknown command " + command[0]); return 2;
                }
            }
            return 0;
        }

        private static void Print(uint handle, string kind, object data)
        {
            // A result is printed on one line, with its price and availability pairs joined by
            // commas and its parameters by semicolons. Statistics print their found and asked
            // counts, other data is printed after the kind, and null data prints the kind alone.
            var result = data as SupplierSourceRelationship;
            if (result != null)
            {
                Console.WriteLine("Result: {0} | {1} {2} | {3} | RoHS {4} | {5} | {6} {7} | {8}", result.SupplierPartNumber, result.ManufacturerName,
                                  result.ManufacturerPartNumber, result.Category, result.RoHS, result.Description, result.Currency,
                                  string.Join(", ", result.Pricing.Select(p => p.Key + " x " + p.Value).Concat(result.Availability.Select(a => a.Key + " " + a.Value))),
                                  string.Join("; ", result.Parameters.Select(p => p.Key + ": " + p.Value)));
            }
            else
            {
                var statistics = data as SupplierSearchStatistics;
                Console.WriteLine(kind + (statistics != null ? ": " + statistics.RecordCount + " found, " + statistics.SearchResultCount + " asked"
                                                             : data == null ? string.Empty : ": " + data));
            }
        }

        /// <summary>
        /// Shows the page as the host's preferences dialog does, and applies it on OK when it was changed.
        /// </summary>
        private static void ShowOptions(IOptionsPage page)
        {
            // The cast holds only because the options page object is itself the WinForms control;
            // a page of any other type throws InvalidCastException here.
            var control = (SupplierOptionsForm)page;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var form = new Form { Text = control.Caption, ClientSize = new Size(400, 260), AcceptButton = ok };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Controls.Add(ok);
            // OK with no change leaves the settings as they were, because GetStateControls runs
            // only when GetModified is true.
            if (form.ShowDialog() == DialogResult.OK && page.GetModified())
            {
                page.GetStateControls();
                Console.WriteLine("Options applied");
            }
        }

        /// <summary>
        /// Answers the previous-settings query with whatever folder import stored, whatever the
        /// version index; until import runs, the answer is null.
        /// </summary>
        private class Client : IClient, IClientAPI_Interface
        {
            public string PreviousSettingsFolder { get; set; }

            public string GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(int previousVersionIndex)
            {
                return PreviousSettingsFolder;
            }
        }
    }
}
