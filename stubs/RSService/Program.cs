// Stand-in for the RS parts web service, which can't be reached from here: a small HttpListener
// program that answers the plug-in proxy's SOAP 1.1 calls on 127.0.0.1 from catalogue.xml beside
// it, and writes a line for each call it answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace RSService
{
    internal static class Program
    {
        private const int SessionTimeoutMinutes = 30;
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://webservices-rs.com/";
        private static readonly Dictionary<string, DateTime> Sessions = new Dictionary<string, DateTime>();
        private static XElement[] products;

        private static void Main(string[] args)
        {
            products = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml")).Elements(Ns + "Product").ToArray();
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8089/");
            listener.Start();
            Console.WriteLine("RS service stand-in on " + listener.Prefixes.First());
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XElement call = XElement.Load(context.Request.InputStream).Element(Soap + "Body").Elements().First();
                string operation = call.Name.LocalName;
                string[] values = call.Elements().Select(e => e.Value).ToArray();
                Console.WriteLine(operation + " " + values.FirstOrDefault());
                XElement answer;
                try
                {
                    answer = new XElement(Ns + (operation + "Response"), new XElement(Ns + (operation + "Result"), Answer(operation, values)));
                }
                catch (Exception exception)
                {
                    context.Response.StatusCode = 500;
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", exception.Message));
                }
                context.Response.ContentType = "text/xml; charset=utf-8";
                using (var writer = new StreamWriter(context.Response.OutputStream))
                {
                    new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer)).Save(writer);
                }
            }
        }

        private static object Answer(string operation, string[] values)
        {
            switch (operation)
            {
                case "OpenSession":
                    if (string.IsNullOrEmpty(values[0]))
                    {
                        throw new Exception("A user id is needed to open a session");
                    }
                    string session = Guid.NewGuid().ToString("N");
                    Sessions[session] = DateTime.Now.AddMinutes(SessionTimeoutMinutes);
                    return session;
                case "IsValidCredential":
                    return IsValid(values[0]);
                case "GetSessionTimeout":
                    return SessionTimeoutMinutes;
            }
            if (!IsValid(values[0]))
            {
                throw new Exception("The session is not valid");
            }
            switch (operation)
            {
                case "GetProducts":
                    // sessionId, keywords, categoryId, pageNumber, pageSize, sortBy, sortType: the plug-in sorts by no field
                    string[] keywords = values[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    XElement[] found = products.Where(p => keywords.All(k => p.Value.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0))
                                               .OrderBy(p => (string)p.Element(Ns + "Reference"), StringComparer.Ordinal).ToArray();
                    int pageSize = int.Parse(values[4]);
                    return new object[]
                    {
                        new XElement(Ns + "Items", found.Skip(int.Parse(values[3]) * pageSize).Take(pageSize).Select(p => new XElement(Ns + "Product", Summary(p)))),
                        new XElement(Ns + "TotalRows", found.Length)
                    };
                case "GetProduct":
                    return Summary(Find(values[1]));
                case "GetExtendedProductInfo":
                    return Find(values[1]).Element(Ns + "ExtendedInfo").Elements();
            }
            throw new Exception("Unknown operation " + operation);
        }

        private static bool IsValid(string session)
        {
            DateTime expiry;
            return session != null && Sessions.TryGetValue(session, out expiry) && expiry > DateTime.Now;
        }

        private static XElement Find(string reference)
        {
            return products.FirstOrDefault(p => (string)p.Element(Ns + "Reference") == reference)
                   ?? throw new Exception("No product has the reference " + reference);
        }

        /// <summary>
        /// The product's fields without its extended info.
        /// </summary>
        private static IEnumerable<XElement> Summary(XElement product)
        {
            return product.Elements().Where(e => e.Name != Ns + "ExtendedInfo");
        }
    }
}
