// Stand-in for CRM Online, which can't be had here: a small HTTP server on loopback that answers the
// discovery service's Execute (RetrievePolicyRequest, RetrieveCrmTicketRequest) and serves each
// organization's records, read from one plain XML file, to the CRM ticket it issued.
// Usage: CrmOnlineServer.exe http://127.0.0.1:5555/ data.xml [ticket lifetime in minutes]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace CrmOnlineStandIn
{
    public class CrmOnlineServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Discovery = "http://schemas.microsoft.com/crm/2007/CrmDiscoveryService";

        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly string dataPath;
        private readonly double ticketMinutes;
        private readonly Dictionary<string, Tuple<string, string, DateTime>> tickets = new Dictionary<string, Tuple<string, string, DateTime>>();

        public CrmOnlineServer(string baseUrl, string dataPath, double ticketMinutes)
        {
            this.baseUrl = baseUrl.TrimEnd('/') + "/";
            this.dataPath = dataPath;
            this.ticketMinutes = ticketMinutes;
        }

        public static void Main(string[] args)
        {
            var server = new CrmOnlineServer(args[0], args[1], args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 60);
            server.Start();
            Console.WriteLine("CRM Online stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/CrmDiscoveryService.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    Reply(context, 200, Envelope(Execute(XElement.Load(context.Request.InputStream))));
                }
                else if (path.EndsWith("/CrmService.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    // The real CrmService.asmx is a SOAP service that runs each request, such as
                    // RetrieveMultiple or Fetch, on the server. Here any request to it returns the
                    // organization's whole record set for the ticket's user, minus the logins, and
                    // the CrmService stub evaluates the queries itself.
                    Reply(context, 200, Records(path.Trim('/').Split('/')[0], context.Request.Headers["CrmTicket"]));
                }
                else
                {
                    Reply(context, 404, new XElement("notfound"));
                }
            }
            catch (Exception exception)
            {
                Reply(context, 500, Envelope(new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Server"),
                    new XElement("faultstring", "Server was unable to process request."),
                    new XElement("detail", new XElement("error", new XElement("description", exception.Message))))));
            }
        }

        private XElement Execute(XElement envelope)
        {
            XElement request = envelope.Descendants(Discovery + "Request").Single();
            string type = ((string)request.Attribute(Xsi + "type")).Split(':').Last();
            var response = new XElement(Discovery + "Response", new XAttribute(XNamespace.Xmlns + "d", Discovery));
            if (type == "RetrievePolicyRequest")
            {
                response.Add(new XAttribute(Xsi + "type", "d:RetrievePolicyResponse"), new XElement(Discovery + "Policy", "MBI_SSL"));
                return new XElement(Discovery + "ExecuteResponse", response);
            }
            if (type != "RetrieveCrmTicketRequest")
            {
                throw new NotSupportedException("Unsupported request " + type + ".");
            }

            var organizationName = (string)request.Element(Discovery + "OrganizationName");
            XElement organization = Organization(organizationName);
            // The real service checks a Windows Live ID passport ticket. Here the ticket is the
            // plain XML that the LiveIdTicketAcquirer stub builds, and its username and password
            // are matched against the organization's login elements.
            XElement passport = XElement.Parse((string)request.Element(Discovery + "PassportTicket"));
            var username = (string)passport.Attribute("username");
            if (!organization.Elements("login").Any(l => (string)l.Attribute("username") == username &&
                                                        (string)l.Attribute("password") == (string)passport.Attribute("password")))
            {
                throw new UnauthorizedAccessException("The account or password is not valid for organization " + organizationName + ".");
            }

            string crmTicket = Guid.NewGuid().ToString("N");
            DateTime expiry = DateTime.Now.AddMinutes(ticketMinutes);
            lock (tickets)
            {
                tickets[crmTicket] = Tuple.Create(organizationName, username, expiry);
            }
            response.Add(new XAttribute(Xsi + "type", "d:RetrieveCrmTicketResponse"),
                new XElement(Discovery + "OrganizationDetail",
                    new XElement(Discovery + "OrganizationName", organizationName),
                    new XElement(Discovery + "CrmServiceUrl", baseUrl + organizationName + "/MSCRMServices/2007/CrmService.asmx")),
                new XElement(Discovery + "CrmTicket", crmTicket),
                new XElement(Discovery + "ExpirationDate", expiry.ToString("s")));
            return new XElement(Discovery + "ExecuteResponse", response);
        }

        private XElement Records(string organizationName, string crmTicket)
        {
            Tuple<string, string, DateTime> session;
            lock (tickets)
            {
                tickets.TryGetValue(crmTicket ?? string.Empty, out session);
            }
            if (session == null || session.Item1 != organizationName || session.Item3 < DateTime.Now)
            {
                throw new UnauthorizedAccessException("The CRM ticket is not valid for organization " + organizationName + ".");
            }

            var organization = new XElement(Organization(organizationName));
            organization.Elements("login").Remove();
            organization.SetAttributeValue("user", session.Item2);
            return organization;
        }

        private XElement Organization(string name)
        {
            XElement organization = XElement.Load(dataPath).Elements("organization").FirstOrDefault(o => (string)o.Attribute("name") == name);
            if (organization == null)
            {
                throw new UnauthorizedAccessException("Unknown organization " + name + ".");
            }
            return organization;
        }

        private static XElement Envelope(XElement body)
        {
            return new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                new XElement(Soap + "Body", body));
        }

        private static void Reply(HttpListenerContext context, int status, XElement body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
