// Stand-in for the host CAD program's SDK (namespaces DXP and SCH): the host that loads the
// supplier plug-in is not rebuilt. It holds the members the plug-in calls, the public calls the
// host makes on them, and the Reported event through which a host receives what a search reports.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DXP;

namespace DXP
{
    public interface IClient
    {
    }

    public interface IClientAPI_Interface
    {
        string GetPrevSettings_SpecialKey_SoftwareMelnotroAppDXP(int previousVersionIndex);
    }

    public static class IClientHelper
    {
        public static IClientAPI_Interface GetClientAPI(IClient client)
        {
            return client as IClientAPI_Interface;
        }
    }

    public interface IOptionsPage
    {
        IOptionsFormDataManager DataManager { get; }
        void SetDefaultState();
        void SetReadOnly(bool readOnly);
        bool GetModified();
        void GetStateControls();
    }

    public interface IOptionsFormDataManager
    {
        void LoadSettingsFromPreviousVersion(int previousVersionIndex);
    }

    public class OptionsFormDataManager : IOptionsFormDataManager
    {
        public void LoadSettingsFromPreviousVersion(int previousVersionIndex)
        {
            LoadSettingsFromPreviousVersionImpl(previousVersionIndex);
        }

        protected virtual void LoadSettingsFromPreviousVersionImpl(int previousVersionIndex)
        {
        }
    }
}

namespace SCH
{
    public interface ISupplierEntry
    {
        object CreateSupplier(IClient client);
    }

    public interface ITransportSet
    {
    }

    public interface ISupplierCategory
    {
    }

    public interface ISupplierCategoryParameters
    {
    }

    public interface ISupplierSourceRelationship
    {
        string SupplierPartNumber { get; }
    }

    public interface ISupplierSearchResults : IReadOnlyList<ISupplierSourceRelationship>
    {
    }

    public class SupplierSearchResults : List<ISupplierSourceRelationship>, ISupplierSearchResults
    {
    }

    public class SupplierSearchStatistics
    {
        public SupplierSearchStatistics(string supplierName)
        {
        }

        public int RecordCount { get; private set; }
        public int SearchResultCount { get; private set; }

        public void SetState_RecordCount(int value)
        {
            RecordCount = value;
        }

        public void SetState_SearchResultCount(int value)
        {
            SearchResultCount = value;
        }
    }

    public abstract class SupplierSourceRelationship : ISupplierSourceRelationship
    {
        public abstract string SupplierName { get; }
        public abstract string SupplierSource { get; }
        public string SupplierPartNumber { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerPartNumber { get; set; }
        public string Category { get; set; }
        public string RoHS { get; set; }
        public string ProductPhotoURL { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public List<KeyValuePair<string, int>> Availability { get; } = new List<KeyValuePair<string, int>>();
        public List<KeyValuePair<string, string>> Parameters { get; } = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<int, string>> Pricing { get; } = new List<KeyValuePair<int, string>>();
    }

    public abstract class SupplierSearchHandler
    {
        protected SupplierSearchHandler(string supplierName)
        {
            SupplierName = supplierName;
        }

        /// <summary>
        /// Raised for every report of a search: its handle, the kind of report and what it carries.
        /// </summary>
        public event Action<uint, string, object> Reported;

        public string SupplierName { get; private set; }

        public abstract ISupplierSourceRelationship SearchBySupplierPartNumber(string argSupplierPartNumber, ITransportSet argSkipOptions, uint argHandle);
        public abstract ISupplierSearchResults SearchByManufacturerPartNumber(string argManufacturerPartNumber, uint argHandle);
        public abstract ISupplierSearchResults SearchByKeyword(string argKeywords, int argRecordCount, int argStartRecord, ITransportSet argSearchFilters, object argCategory, object argParametricFilters, uint argHandle);
        public abstract ISupplierCategoryParameters GetCategoryParameters(ISupplierCategory argCategory, uint argHandle);

        protected void ReportSearchResult(ISupplierSourceRelationship result, uint handle)
        {
            Report(handle, "Result", result);
        }

        protected void ReportSearchStatistics(SupplierSearchStatistics statistics, uint tickCount, uint handle)
        {
            Report(handle, "Statistics", statistics);
        }

        protected void ReportSearchCompleted(uint handle, bool success)
        {
            Report(handle, "Completed", success);
        }

        protected void ReportEndSearchByKeyWord(uint handle)
        {
            Report(handle, "End", null);
        }

        protected void ReportNoSearchResult(uint handle)
        {
            Report(handle, "No result", null);
        }

        protected void ReportSearchError(string message, uint handle)
        {
            Report(handle, "Error", message);
        }

        private void Report(uint handle, string kind, object data)
        {
            Reported?.Invoke(handle, kind, data);
        }
    }

    public abstract class Supplier
    {
        private readonly string sourceName;
        private SupplierSearchHandler searchHandler;

        protected Supplier(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public string SourceName()
        {
            return sourceName;
        }

        public SupplierSearchHandler GetSearchHandler()
        {
            return searchHandler ?? (searchHandler = CreateSupplierSearchHandler());
        }

        public string GetSearchUrl(string partNumber)
        {
            return DoGetSearchUrl(partNumber);
        }

        public IOptionsPage GetOptionsPage()
        {
            return GetOptionsPageImpl();
        }

        public void SetState_Options(string value)
        {
            SetState_OptionsImpl(value);
        }

        protected abstract SupplierSearchHandler CreateSupplierSearchHandler();
        protected abstract string DoGetSearchUrl(string partNumber);

        protected virtual IOptionsPage GetOptionsPageImpl()
        {
            return null;
        }

        protected virtual void SetState_OptionsImpl(string value)
        {
        }
    }

    /// <summary>
    /// An options page of the host's preferences dialog: the host calls the public members.
    /// </summary>
    public class SupplierOptionsForm : UserControl, IOptionsPage
    {
        private IOptionsFormDataManager dataManager;

        public string Caption { get; set; }

        public IOptionsFormDataManager DataManager
        {
            get { return dataManager ?? (dataManager = CreateDataManager()); }
        }

        public void SetDefaultState()
        {
            SetDefaultStateImpl();
        }

        public void SetReadOnly(bool readOnly)
        {
            SetReadOnlyImpl(readOnly);
        }

        public bool GetModified()
        {
            return GetModifiedImpl();
        }

        public void GetStateControls()
        {
            GetStateControlsImpl();
        }

        protected virtual void SetDefaultStateImpl()
        {
        }

        protected virtual void SetReadOnlyImpl(bool argReadOnly)
        {
        }

        protected virtual bool GetModifiedImpl()
        {
            return false;
        }

        protected virtual void GetStateControlsImpl()
        {
        }

        protected virtual IOptionsFormDataManager CreateDataManager()
        {
            return new OptionsFormDataManager();
        }
    }
}
