using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DXP;
using SCH;
using SDKSupplier.RSServiceProxy;
using SupplierPreferences;
using Attribute = SDKSupplier.RSServiceProxy.Attribute;

namespace SDKSupplier.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        [DefaultSettingValue("http://de.webservices-rs.com/RS.asmx")]
        [SpecialSetting(SpecialSetting.WebServiceUrl)]
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        public string Supplier_RS_RSServiceProxy_RS
        {
            get
            {
                return ((string)(this["Supplier_RS_RSServiceProxy_RS"]));
            }
        }

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        private static Settings defaultInstance = ((Settings)(SettingsBase.Synchronized(new Settings())));
    }
}

namespace SDKSupplier
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class RSSupplier : Supplier
    {
        public const string SupplierName = "RS-Components";
        private readonly IClient client;
        private readonly RS.RSPreferences preferences;

        public RSSupplier(string sourceName, IClient client)
            : base(sourceName)
        {
            this.client = client;
            preferences = new RS.RSPreferences(client);
            preferences.Load();
        }

        protected override SupplierSearchHandler CreateSupplierSearchHandler()
        {
            return new RS.RSSearchHandler(SourceName(), preferences);
        }

        protected override string DoGetSearchUrl(string partNumber)
        {
            return string.Format("http://fr.rs-online.com/web/c/?searchTerm={0}", Uri.EscapeDataString(partNumber));
        }

        protected override IOptionsPage GetOptionsPageImpl()
        {
            return new RS.RSOptionsForm(preferences, client);
        }

        protected override void SetState_OptionsImpl(string argValue)
        {
            base.SetState_OptionsImpl(argValue);
            if (!string.IsNullOrEmpty(argValue))
            {
                preferences.LoadFromString(argValue);
            }
            else
            {
                preferences.Load();
            }
        }
    }
}

namespace SDKSupplier.RS
{
    public class ComboboxItem
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public ComboboxItem()
        {
        }

        public ComboboxItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    internal class OptionsFormDataManagerSuppliersRS : OptionsFormDataManager
    {
        private readonly RSPreferences preferences;
        private readonly IClient client;

        public OptionsFormDataManagerSuppliersRS(RSPreferences preferences, IClient client)
            : base()
        {
            this.preferences = preferences;
            this.client = client;
        }

        protected override void LoadSettingsFromPreviousVersionImpl(int previousVersionIndex)
        {
            base.LoadSettingsFromPreviousVersionImpl(previousVersionIndex);
            IClientAPI_Interface clientApi = DXP.IClientHelper.GetClientAPI(client);
            if (clientApi == null)
            {
                return;
            }

            string previousSettingsFolder = clientApi.GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(previousVersionIndex);
            if (string.IsNullOrEmpty(previousSettingsFolder))
            {
                return;
            }

            previousSettingsFolder = previousSettingsFolder + "\\Preferences\\IntegratedLibrary";
            preferences.Load(previousSettingsFolder);
        }
    }

    public class RSOptionsForm : SupplierOptionsForm
    {
        private readonly IClient client;
        private RSPreferences preferences;
        private System.ComponentModel.IContainer components;
        private LabelControl labelCaption;
        private ComboBoxEdit comboBoxRegion;

        public RSOptionsForm(RSPreferences preferences, IClient client)
        {
            this.InitializeComponent();
            this.preferences = preferences;
            if (this.preferences != null)
            {
                this.preferences.Load();
            }

            comboBoxRegion.Properties.Items.Clear();
            comboBoxRegion.Properties.Items.Add(new ComboboxItem("Germany", "RS_ACCESS_TOKEN_DE"));

            comboBoxRegion.Properties.Items.Add(new ComboboxItem("France", "RS_ACCESS_TOKEN_FR"));
            foreach (var item in comboBoxRegion.Properties.Items)
            {
                var comboboxItem = item as ComboboxItem;
                if (comboboxItem != null)
                    if (comboboxItem.Name.Equals(preferences.Region) || comboboxItem.Value.Equals(preferences.Region))
                    {
                        comboBoxRegion.SelectedItem = item;
                        break;
                    }
            }

            this.client = client;
        }

        protected override void SetDefaultStateImpl()
        {
            base.SetDefaultStateImpl();
            this.comboBoxRegion.SelectedIndex = -1;
        }

        protected override void SetReadOnlyImpl(bool argReadOnly)
        {
            base.SetReadOnlyImpl(argReadOnly);
            this.comboBoxRegion.Enabled = !argReadOnly;
        }

        protected override void GetStateControlsImpl()
        {
            base.GetStateControlsImpl();
            var comboboxItem = this.comboBoxRegion.SelectedItem as ComboboxItem;
            if (comboboxItem != null)
            {
                preferences.Token = comboboxItem.Value;
                preferences.Region = comboboxItem.Name;
            }
            preferences.Save();
        }

        protected override IOptionsFormDataManager CreateDataManager()
        {
            return new OptionsFormDataManagerSuppliersRS(this.preferences, this.client);
        }

        protected override bool GetModifiedImpl()
        {
            var comboboxItem = comboBoxRegion.SelectedItem as ComboboxItem;
            if (comboboxItem != null)
                return !comboboxItem.Value.Equals(preferences.Token??string.Empty)||!comboboxItem.Name.Equals(preferences.Region??string.Empty);
            else
            {
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelCaption = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxRegion = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxRegion.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCaption
            // 
            this.labelCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelCaption.Appearance.ForeColor = System.Drawing.Color.Black;
            this.labelCaption.Location = new System.Drawing.Point(24, 32);
            this.labelCaption.Margin = new System.Windows.Forms.Padding(0);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(71, 13);
            this.labelCaption.TabIndex = 6;
            this.labelCaption.Text = "Select a region";
            // 
            // comboBoxRegion
            // 
            this.comboBoxRegion.Location = new System.Drawing.Point(24, 61);
            this.comboBoxRegion.Name = "comboBoxRegion";
            this.comboBoxRegion.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBoxRegion.Properties.Appearance.Options.UseFont = true;
            this.comboBoxRegion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
            this.comboBoxRegion.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxRegion.Size = new System.Drawing.Size(256, 20);
            this.comboBoxRegion.TabIndex = 10;
            // 
            // RSOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Caption = "RS-components Options";
            this.ClientSize = new System.Drawing.Size(400, 233);
            this.Controls.Add(this.comboBoxRegion);
            this.Controls.Add(this.labelCaption);
            this.Name = "RSOptionsForm";
            this.Text = "TMEOptionsForm";
            this.Controls.SetChildIndex(this.labelCaption, 0);
            this.Controls.SetChildIndex(this.comboBoxRegion, 0);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxRegion.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public class RSPreferences : SupplierPreferences.SupplierPreferences
    {
        public const string IniFileName = "LibraryBrowser.INI";
        public const string AccessTokenKey = "AccessToken";
        public const string RegionKey = "Region";
        public const string DefaultRegion = "France";
        public const string DefaultToken = "RS_ACCESS_TOKEN_FR";
        private static readonly object LockObj = new object();
        private readonly IClient client;
        private string region;

        public RSPreferences(IClient client)
            : base(client, null, null)
        {
            this.client = client;
        }

        public string Token
        {
            get;
            set;
        }

        public string Region
        {
            get
            {
                if (!string.IsNullOrEmpty(region))
                    return region;
                return DefaultRegion;
            }
            set
            {
                region = value;
            }
        }

        public override string GetSupplierName()
        {
            return RSSupplier.SupplierName;
        }

        public override void Load(string path = null)
        {
            string file = Path.Combine(path ?? PreferencesFolder, IniFileName);
            LoadFromString(File.Exists(file) ? File.ReadAllText(file) : string.Empty);
        }

        public override void LoadFromString(string data)
        {
            lock (LockObj)
            {
                Token = GetPropertyFromIni(data, GetSupplierName(), AccessTokenKey, DefaultToken);
                Region = GetPropertyFromIni(data, GetSupplierName(), RegionKey, string.Empty);
            }
        }

        public override void Save()
        {
            lock (LockObj)
            {
                WriteIniSection(Path.Combine(PreferencesFolder, IniFileName), GetSupplierName(),
                                AccessTokenKey + "=" + Token + "\r\n" + RegionKey + "=" + Region + "\r\n");
            }
        }
    }

    public class RSSearchHandler : SupplierSearchHandler
    {
        private const int RowLimit = 50;
        private RSPreferences preferences;
        private DateTime loginTime;
        private int timeout;
        private string userToken = string.Empty;

        public RSSearchHandler(string argSupplierName, RSPreferences preferences)
            : base(argSupplierName)
        {
            this.preferences = preferences;
        }

        public override ISupplierSourceRelationship SearchBySupplierPartNumber(string argSupplierPartNumber, ITransportSet argSkipOptions, uint argHandle)
        {
            try
            {
                this.CheckSession();
                using var rs = new RSServiceProxy.RS();
                var product = rs.GetProduct(this.userToken, argSupplierPartNumber, false, false);
                var rssourceRelationship = new RSSourceRelationship(product, rs.GetExtendedProductInfo(userToken, product.Reference));
                base.ReportSearchResult(rssourceRelationship, argHandle);
                base.ReportSearchCompleted(argHandle, true);
                return rssourceRelationship;
            }
            catch (Exception exception)
            {
                base.ReportSearchError(exception.Message, argHandle);
                return null;
            }
        }

        public override ISupplierSearchResults SearchByManufacturerPartNumber(string argManufacturerPartNumber, uint argHandle)
        {
            return this.SearchByKeyword(argManufacturerPartNumber, 10, 0, null, null, null, argHandle);
        }

        public override ISupplierSearchResults SearchByKeyword(string argKeywords, int argRecordCount, int argStartRecord, ITransportSet argSearchFilters, object argCategory, object argParametricFilters, uint argHandle)
        {
            try
            {
                this.CheckSession();
                if (argRecordCount > RowLimit)
                {
                    argRecordCount = RowLimit;
                }
                var tickCount = (uint)Environment.TickCount;
                var pageNumber = argStartRecord/argRecordCount;
                using var rs = new RSServiceProxy.RS();
                var productsList = rs.GetProducts(this.userToken, argKeywords, string.Empty, pageNumber, argRecordCount, string.Empty, SortByType.Asc);
                if ((productsList == null) || (productsList.Items.Length == 0))
                {
                    base.ReportNoSearchResult(argHandle);
                    return null;
                }
                var list = new SupplierSearchResults();
                var statistics = new SupplierSearchStatistics(base.SupplierName);
                statistics.SetState_RecordCount(productsList.TotalRows);
                statistics.SetState_SearchResultCount(argRecordCount);
                base.ReportSearchStatistics(statistics, tickCount, argHandle);
                foreach (var productItem in productsList.Items)
                {
                    Product rsproduct = productItem;
                    ProductExtendedInfo productExtendedInfo = null; 
                    try
                    {
                        rsproduct = rs.GetProduct(userToken, productItem.Reference, false, false);
                        productExtendedInfo = rs.GetExtendedProductInfo(userToken, productItem.Reference);
                    }
                    catch (Exception)
                    {
                        //service unaccessible
                        //leave the product as is
                    }

                    rsproduct.ImageUrl = productItem.ImageUrl;
                    var rssourceRelationship = new RSSourceRelationship(rsproduct, productExtendedInfo);
                    base.ReportSearchResult(rssourceRelationship, argHandle); //по 1 записи
                    list.Add(rssourceRelationship);
                    Application.DoEvents();
                }
                base.ReportEndSearchByKeyWord(argHandle);
                return list;
            }
            catch (Exception exception)
            {
                base.ReportSearchError(exception.Message, argHandle);
                return null;
            }
        }

        public override ISupplierCategoryParameters GetCategoryParameters(ISupplierCategory argCategory, uint argHandle)
        {
            return null;
        }

        public void CheckSession()
        {
            using var rs = new RSServiceProxy.RS();
            if (!string.IsNullOrEmpty(userToken) && rs.IsValidCredential(userToken))
                return;

            var userId = string.IsNullOrEmpty(preferences.Token) ? RSPreferences.DefaultToken : preferences.Token;
            userToken = rs.OpenSession(userId, AuthAlgorithmType.None);
            loginTime = DateTime.Now;
            timeout = rs.GetSessionTimeout();
        }

    }

    public class RSSourceRelationship : SupplierSourceRelationship
    {
        public RSSourceRelationship(Product product, ProductExtendedInfo productExtendedInfo=null)
        {
            SupplierPartNumber = product.Reference;
            ManufacturerName = product.Manufacturer;
            ManufacturerPartNumber = product.ManufacturerReference;
            if (product.Categories.Length > 0)
                Category = product.Categories[0];
            RoHSStatus rohsStatus = product.RoHSStatus;
            if (rohsStatus != RoHSStatus.None)
            {
                if (rohsStatus != RoHSStatus.Compliant)
                {
                    if (rohsStatus == RoHSStatus.NoCompliant)
                        RoHS = "NoCompliant";
                }
                else
                    RoHS = "Compliant";
            }
            else
                RoHS = "None";
            ProductPhotoURL = product.ImageUrl;
            foreach (var price in product.Prices)
            {
                if (price.Availability != null && price.Availability.PartialStockQuantity > 0)
                    Availability.Add(new KeyValuePair<string, int>(price.Availability.ValueAsString, price.Availability.PartialStockQuantity));
            }

            foreach (Attribute attribute in product.Attributes)
                Parameters.Add(new KeyValuePair<string, string>(attribute.Name, attribute.Value));

            // Fill data from ProductExtendedInfo
            if (productExtendedInfo != null)
            {
                Currency = string.IsNullOrEmpty(productExtendedInfo.Currency) ? "EUR" : productExtendedInfo.Currency;
                Description = productExtendedInfo.Description;
                Parameters.Add(new KeyValuePair<string, string>("Currency", productExtendedInfo.Currency));
                if (productExtendedInfo.CustomerPrice > 0)
                    Parameters.Add(new KeyValuePair<string, string>("Customer Price", productExtendedInfo.CustomerPrice.ToString(CultureInfo.InvariantCulture)));

                if (productExtendedInfo.CataloguePrice > 0)
                    Parameters.Add(new KeyValuePair<string, string>("Catalogue Price", productExtendedInfo.CataloguePrice.ToString(CultureInfo.InvariantCulture)));

                if (Pricing.Count == 0)
                    Pricing.Add(productExtendedInfo.CustomerPrice > productExtendedInfo.CataloguePrice ? 
                        new KeyValuePair<int, string>(1, productExtendedInfo.CustomerPrice.ToString(CultureInfo.InvariantCulture))
                        : new KeyValuePair<int, string>(1, productExtendedInfo.CataloguePrice.ToString(CultureInfo.InvariantCulture)));

                // get stock info
                if (productExtendedInfo.Stock !=null)
                {
                    Parameters.Add(new KeyValuePair<string, string>("Product StockNumber", product.StockNumber));
                    Parameters.Add(new KeyValuePair<string, string>("Product Status", productExtendedInfo.Stock.StatusCode));
                    if (productExtendedInfo.Stock.PartialStockQuantity > 0)
                        Parameters.Add(new KeyValuePair<string, string>("Partial Stock Quantity", productExtendedInfo.Stock.PartialStockQuantity.ToString()));
                    Parameters.Add(new KeyValuePair<string, string>("Future Stock Date", productExtendedInfo.Stock.FutureStockDate));
                }
                if (productExtendedInfo.MinimumOrderQuantity > 0)
                    Parameters.Add(new KeyValuePair<string, string>("Minimum Order Quantity", productExtendedInfo.MinimumOrderQuantity.ToString()));
            }
        }

        public override string SupplierName
        {
            get
            {
                return RSSupplier.SupplierName;
            }
        }

        public override string SupplierSource
        {
            get
            {
                return RSSupplier.SupplierName;
            }
        }
    }
}

namespace SDKSupplier
{
    [ClassInterface(ClassInterfaceType.None)]
    public class SupplierEntry : ISupplierEntry
    {
        public object CreateSupplier(IClient client)
        {
            return new RSSupplier(RSSupplier.SupplierName, client);
        }
    }
}
