/*
 * A SOAP client proxy for the parts service and the data types it returns. Each method passes its
 * arguments to SoapHttpClientProtocol.Invoke under the operation's name and casts the first
 * returned element to the result type. The SoapDocumentMethod attributes build each action from
 * Namespace plus the method name. The data types are public fields, which XmlSerializer fills from
 * the response elements of the same names.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using SDKSupplier.Properties;

namespace SDKSupplier.RSServiceProxy
{
    /// <summary>
    /// Client proxy of the RS parts web service (SOAP 1.1, document/literal); its address is the
    /// Supplier_RS_RSServiceProxy_RS setting.
    /// </summary>
    [WebServiceBinding(Name = "RSSoap", Namespace = Namespace)]
    public class RS : SoapHttpClientProtocol
    {
        /// <summary>
        /// Namespace serves both as the binding's XML namespace and as the prefix of every action,
        /// so changing it changes every call.
        /// </summary>
        public const string Namespace = "http://webservices-rs.com/";

        public RS()
        {
            // The address is read when the proxy is constructed, so a setting changed later
            // reaches only proxies made after the change.
            Url = Settings.Default.Supplier_RS_RSServiceProxy_RS;
        }

        [SoapDocumentMethod(Namespace + "OpenSession", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public string OpenSession(string userId, AuthAlgorithmType algorithm)
        {
            // Invoke returns the return value first, followed by any out parameters, so [0] is the
            // result.
            return (string)Invoke("OpenSession", new object[] { userId, algorithm })[0];
        }

        [SoapDocumentMethod(Namespace + "IsValidCredential", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public bool IsValidCredential(string sessionId)
        {
            return (bool)Invoke("IsValidCredential", new object[] { sessionId })[0];
        }

        [SoapDocumentMethod(Namespace + "GetSessionTimeout", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public int GetSessionTimeout()
        {
            // The empty array matches an operation that takes no parameters.
            return (int)Invoke("GetSessionTimeout", new object[0])[0];
        }

        [SoapDocumentMethod(Namespace + "GetProducts", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public ProductsList GetProducts(string sessionId, string keywords, string categoryId, int pageNumber, int pageSize, string sortBy, SortByType sortType)
        {
            // Invoke matches these values to the method's parameters by position, so the array
            // must keep the signature's order.
            return (ProductsList)Invoke("GetProducts", new object[] { sessionId, keywords, categoryId, pageNumber, pageSize, sortBy, sortType })[0];
        }

        [SoapDocumentMethod(Namespace + "GetProduct", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public Product GetProduct(string sessionId, string reference, bool withDocuments, bool withAccessories)
        {
            return (Product)Invoke("GetProduct", new object[] { sessionId, reference, withDocuments, withAccessories })[0];
        }

        [SoapDocumentMethod(Namespace + "GetExtendedProductInfo", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public ProductExtendedInfo GetExtendedProductInfo(string sessionId, string reference)
        {
            return (ProductExtendedInfo)Invoke("GetExtendedProductInfo", new object[] { sessionId, reference })[0];
        }
    }

    /// <summary>
    /// None is the only algorithm the proxy can send.
    /// </summary>
    public enum AuthAlgorithmType { None }

    public enum SortByType { Asc, Desc }

    /// <summary>
    /// XmlSerializer writes and reads enum values by their names, so these names must match the
    /// service's values.
    /// </summary>
    public enum RoHSStatus { None, Compliant, NoCompliant }

    public class ProductsList
    {
        public Product[] Items;
        public int TotalRows;
    }

    public class Product
    {
        public string Reference;
        public string Manufacturer;
        public string ManufacturerReference;
        public string StockNumber;
        public string ImageUrl;
        public string[] Categories;
        public RoHSStatus RoHSStatus;
        public Price[] Prices;
        public Attribute[] Attributes;
    }

    public class Price
    {
        public Stock Availability;
    }

    public class Stock
    {
        public string ValueAsString;
        public string StatusCode;
        public int PartialStockQuantity;
        public string FutureStockDate;
    }

    public class Attribute
    {
        public string Name;
        public string Value;
    }

    public class ProductExtendedInfo
    {
        public string Currency;
        public string Description;
        /// <summary>
        /// Prices are decimal, so amounts are kept exactly rather than in binary floating point.
        /// </summary>
        public decimal CustomerPrice;
        public decimal CataloguePrice;
        public Stock Stock;
        public int MinimumOrderQuantity;
    }
}
