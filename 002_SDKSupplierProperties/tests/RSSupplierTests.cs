/*
 * xUnit tests drive the RS supplier plug-in end to end. They make a supplier through SupplierEntry
 * with a Client double, record the kind and data of each report from the Reported event in order,
 * and read the private preferences and session fields by reflection. The static constructor puts
 * the service address into the plug-in's settings once. Each instance points XDG_CONFIG_HOME at a
 * new temporary folder, so every test writes its preferences files to a folder of its own, which
 * Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.XtraEditors;
using DXP;
using SCH;
using SDKSupplier.RS;
using Xunit;

namespace SDKSupplier.Tests
{
    /// <summary>
    /// Runs against the RS service stand-in, which .ci/run starts on 127.0.0.1.
    /// </summary>
    public class RSSupplierTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each test instance gets a new
        /// folder name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly List<string> reports = new List<string>();
        private readonly List<object> reported = new List<object>();

        static RSSupplierTests()
        {
            // Mono's settings provider reads the entry assembly's config, and the tests' domain has
            // no entry assembly: hand the plug-in the URL from the tests' app.config as a host's would.
            const string name = "Supplier_RS_RSServiceProxy_RS";
            var section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/SDKSupplier.Properties.Settings");
            var settings = (ApplicationSettingsBase)typeof(RSSupplier).Assembly.GetType("SDKSupplier.Properties.Settings").GetProperty("Default").GetValue(null);
            // ApplicationSettingsBase's indexer sets the value in memory only. Doing this in the
            // static constructor puts the address in place before any test makes a supplier.
            settings[name] = section.Settings.Get(name).Value.ValueXml.InnerText;
        }

        public RSSupplierTests()
        {
            // The user's preferences folder lies below this one under Mono.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static Supplier CreateSupplier(IClient client = null)
        {
            // With no client given, a Client with no previous-settings folder is used.
            return (Supplier)new SupplierEntry().CreateSupplier(client ?? new Client());
        }

        private SupplierSearchHandler CreateSearchHandler()
        {
            SupplierSearchHandler searchHandler = CreateSupplier().GetSearchHandler();
            // Both lists grow together, so reports[i] is always the kind of reported[i].
            searchHandler.Reported += (handle, kind, data) =>
            {
                reports.Add(kind);
                reported.Add(data);
            };
            return searchHandler;
        }

        private static RSPreferences Preferences(Supplier supplier)
        {
            // The field is looked up on RSSupplier, so this works only on a supplier of that type.
            return (RSPreferences)typeof(RSSupplier).GetField("preferences", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(supplier);
        }

        [Fact]
        public void LoadingHandsOnTheSearchHandlerTheUrlAndTheDefaultPreferences()
        {
            Supplier supplier = CreateSupplier();
            Assert.IsType<RSSearchHandler>(supplier.GetSearchHandler());
            // The search address ends with the supplier part number it is given.
            Assert.Equal("http://fr.rs-online.com/web/c/?searchTerm=123-4567", supplier.GetSearchUrl("123-4567"));
            Assert.Equal(RSPreferences.DefaultToken, Preferences(supplier).Token);
            Assert.Equal(RSPreferences.DefaultRegion, Preferences(supplier).Region);
        }

        [Fact]
        public void KeywordSearchReportsStatisticsEachProductWithItsDetailsAndTheEnd()
        {
            ISupplierSearchResults results = CreateSearchHandler().SearchByKeyword("0805", 10, 0, null, null, null, 7);
            // A keyword search reports Statistics first, then one Result for each product, then
            // End; RecordCount 2 matches the two products.
            Assert.Equal(new[] { "Statistics", "Result", "Result", "End" }, reports);
            Assert.Equal(2, ((SupplierSearchStatistics)reported[0]).RecordCount);
            var first = (RSSourceRelationship)results[0];
            Assert.Equal(new[] { "123-4567", "264-4315" }, results.Select(r => r.SupplierPartNumber));
            Assert.Equal("Thick film resistor 100 kOhm 1% 0805", first.Description);
            Assert.Contains(new KeyValuePair<string, string>("Minimum Order Quantity", "50"), first.Parameters);
        }

        [Fact]
        public void KeywordWithoutMatchReportsNoResult()
        {
            // With no match, the search returns null and reports only "No result", with no
            // Statistics or End.
            Assert.Null(CreateSearchHandler().SearchByKeyword("flux capacitor", 10, 0, null, null, null, 7));
            Assert.Equal(new[] { "No result" }, reports);
        }

        [Fact]
        public void SupplierPartNumberSearchReportsTheProductAndCompletion()
        {
            SupplierSearchHandler searchHandler = CreateSearchHandler();
            Assert.Equal("264-4315", searchHandler.SearchBySupplierPartNumber("264-4315", null, 9).SupplierPartNumber);
            Assert.Equal(new[] { "Result", "Completed" }, reports);
            Assert.Equal("Ceramic capacitor X7R 100 nF 50 V 0805", ((RSSourceRelationship)reported[0]).Description);
            // The Completed report carries the boolean true as its data.
            Assert.Equal(true, reported[1]);
        }

        [Fact]
        public void UnknownSupplierPartNumberReportsTheError()
        {
            Assert.Null(CreateSearchHandler().SearchBySupplierPartNumber("999-0000", null, 9));
            Assert.Equal(new[] { "Error" }, reports);
            Assert.Contains("999-0000", (string)reported[0]);
        }

        [Fact]
        public void SessionOpensWithTheDefaultTokenWhenNoneIsSetAndIsReused()
        {
            Supplier supplier = CreateSupplier();
            // An empty token makes CheckSession open a session with the default token. The second
            // call must leave userToken as it was, which shows that the session is reused.
            Preferences(supplier).Token = string.Empty;
            var searchHandler = (RSSearchHandler)supplier.GetSearchHandler();
            FieldInfo userToken = typeof(RSSearchHandler).GetField("userToken", BindingFlags.Instance | BindingFlags.NonPublic);
            searchHandler.CheckSession();
            var session = (string)userToken.GetValue(searchHandler);
            Assert.NotEmpty(session);
            searchHandler.CheckSession();
            Assert.Equal(session, userToken.GetValue(searchHandler));
        }

        [Fact]
        public void OptionsPageStoresTheChosenRegionWhichANewSupplierLoads()
        {
            // The path comes from a first supplier's preferences folder, which lies below the
            // XDG_CONFIG_HOME folder set in the constructor.
            string file = Path.Combine(Preferences(CreateSupplier()).PreferencesFolder, RSPreferences.IniFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A foreign section is written first so that the test can check that saving keeps it
            // at the start of the file.
            File.WriteAllText(file, "[Other]\r\nKey=Value\r\n");
            IOptionsPage page = CreateSupplier().GetOptionsPage();
            ComboBoxEdit comboBox = ((RSOptionsForm)page).Controls.OfType<ComboBoxEdit>().Single();
            Assert.Equal(new[] { "Germany", "France" }, comboBox.Properties.Items.Cast<ComboboxItem>().Select(i => i.Name));
            Assert.Equal("France", comboBox.Text);
            Assert.False(page.GetModified());
            // Choosing Germany marks the page modified, and GetStateControls then saves it. A new
            // supplier then loads both the region and the token that goes with it.
            comboBox.SelectedIndex = 0;
            Assert.True(page.GetModified());
            page.GetStateControls();
            RSPreferences preferences = Preferences(CreateSupplier());
            Assert.Equal("Germany", preferences.Region);
            Assert.Equal("RS_ACCESS_TOKEN_DE", preferences.Token);
            // WriteIniSection removes only the supplier's own section and appends it again, so
            // [Other] stays at the front.
            Assert.StartsWith("[Other]\r\nKey=Value\r\n", File.ReadAllText(file));
            page = CreateSupplier().GetOptionsPage();
            comboBox = ((RSOptionsForm)page).Controls.OfType<ComboBoxEdit>().Single();
            Assert.Equal("Germany", comboBox.Text);
            page.SetReadOnly(true);
            Assert.False(comboBox.Enabled);
            // Returning to the default state clears the selection to -1 and leaves the page
            // unmodified.
            page.SetDefaultState();
            Assert.Equal(-1, comboBox.SelectedIndex);
            Assert.False(page.GetModified());
        }

        [Fact]
        public void HostOptionsStringReachesThePreferences()
        {
            Supplier supplier = CreateSupplier();
            // The host's string gives only Region, so the token stays the default. A null string
            // then brings the region back to its default.
            supplier.SetState_Options("[RS-Components]\r\nRegion=Germany\r\n");
            Assert.Equal("Germany", Preferences(supplier).Region);
            Assert.Equal(RSPreferences.DefaultToken, Preferences(supplier).Token);
            supplier.SetState_Options(null);
            Assert.Equal(RSPreferences.DefaultRegion, Preferences(supplier).Region);
        }

        [Fact]
        public void SettingsOfThePreviousVersionAreLoaded()
        {
            string previous = Path.Combine(folder, "previous");
            // Builds the Preferences/IntegratedLibrary layout below the previous folder; the INI
            // file goes there.
            Directory.CreateDirectory(Path.Combine(previous, "Preferences", "IntegratedLibrary"));
            File.WriteAllText(Path.Combine(previous, "Preferences", "IntegratedLibrary", RSPreferences.IniFileName),
                              "[RS-Components]\r\nAccessToken=RS_ACCESS_TOKEN_DE\r\nRegion=Germany\r\n");
            var client = new Client();
            Supplier supplier = CreateSupplier(client);
            supplier.GetOptionsPage().DataManager.LoadSettingsFromPreviousVersion(1);
            // While the client gives no folder, loading leaves the region at its default.
            Assert.Equal(RSPreferences.DefaultRegion, Preferences(supplier).Region);
            client.PreviousSettingsFolder = previous;
            supplier.GetOptionsPage().DataManager.LoadSettingsFromPreviousVersion(1);
            Assert.Equal("Germany", Preferences(supplier).Region);
            Assert.Equal("RS_ACCESS_TOKEN_DE", Preferences(supplier).Token);
        }

        private class Client : IClient, IClientAPI_Interface
        {
            public string PreviousSettingsFolder { get; set; }

            public string GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(int previousVersionIndex)
            {
                // Gives back the stored folder for any version index.
                return PreviousSettingsFolder;
            }
        }
    }
}
