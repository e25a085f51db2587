// Stand-in for the Dynamics CRM 4.0 SDK's web service proxy (Microsoft.Crm.SdkTypeProxy). CrmService
// reads the organization's records from its Url, authenticated by the CRM ticket, and evaluates
// queries and FetchXML on them itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Crm.Sdk;
using Microsoft.Crm.Sdk.Query;

namespace Microsoft.Crm.SdkTypeProxy
{
    public abstract class Request { }
    public abstract class Response { }

    public class WhoAmIRequest : Request { }

    /// <summary>
    /// The real WhoAmIResponse also carries BusinessUnitId and OrganizationId. This stub sets only
    /// UserId, taken from the systemuser whose domain name matches the ticket's user, and
    /// Guid.Empty when none matches.
    /// </summary>
    public class WhoAmIResponse : Response
    {
        public Guid UserId { get; set; }
    }

    public class RetrieveMultipleRequest : Request
    {
        public QueryBase Query { get; set; }
        public bool ReturnDynamicEntities { get; set; }
    }

    public class RetrieveMultipleResponse : Response
    {
        public BusinessEntityCollection BusinessEntityCollection { get; set; }
    }

    public class CrmService
    {
        private const int DefaultFetchCount = 5000;

        public string Url { get; set; }
        public CrmAuthenticationToken CrmAuthenticationTokenValue { get; set; }

        public Response Execute(Request request)
        {
            XElement organization = ReadOrganization();

            if (request is WhoAmIRequest)
            {
                XElement user = organization.Elements("systemuser")
                    .FirstOrDefault(u => Same((string)u.Element("domainname"), (string)organization.Attribute("user")));
                return new WhoAmIResponse { UserId = user == null ? Guid.Empty : new Guid((string)user.Element("systemuserid")) };
            }

            // The real service executes many request types and also takes QueryByAttribute
            // queries. Here any request other than WhoAmI must be a RetrieveMultipleRequest
            // holding a QueryExpression, or the casts throw InvalidCastException.
            var query = (QueryExpression)((RetrieveMultipleRequest)request).Query;
            var collection = new BusinessEntityCollection { EntityName = query.EntityName };
            // ColumnSet and ReturnDynamicEntities are ignored, so every attribute of each matching
            // record comes back as a DynamicEntity. The real service returns only the requested
            // columns, and typed entities unless dynamic ones are asked for.
            foreach (XElement record in organization.Elements(query.EntityName).Where(r => Matches(r, query.Criteria)))
            {
                collection.BusinessEntities.Add(ToDynamicEntity(record));
            }
            return new RetrieveMultipleResponse { BusinessEntityCollection = collection };
        }

        public string Fetch(string fetchXml)
        {
            XElement organization = ReadOrganization();
            XElement fetch = XElement.Parse(fetchXml);
            XElement entity = fetch.Element("entity");
            bool allAttributes = entity.Element("all-attributes") != null;
            var attributes = entity.Elements("attribute").Select(a => (string)a.Attribute("name")).ToList();
            var conditions = entity.Elements("filter").Elements("condition").ToList();
            // Real FetchXML also takes or-filters, other operators, link-entities and ordering.
            // This stub rejects the first two and silently passes over link-entity and order
            // elements.
            if (entity.Elements("filter").Any(f => (string)f.Attribute("type") == "or") ||
                conditions.Any(c => (string)c.Attribute("operator") != "eq"))
            {
                throw new NotSupportedException("Only an and-filter of eq conditions is supported.");
            }

            var rows = organization.Elements((string)entity.Attribute("name"))
                .Where(r => conditions.All(c => Same((string)r.Element((string)c.Attribute("attribute")), (string)c.Attribute("value"))))
                .ToList();
            int count = (int?)fetch.Attribute("count") ?? DefaultFetchCount;
            int page = (int?)fetch.Attribute("page") ?? 1;

            var resultSet = new XElement("resultset",
                new XAttribute("morerecords", rows.Count > page * count ? 1 : 0),
                new XAttribute("paging-cookie", new XElement("cookie", new XAttribute("page", page)).ToString()),
                rows.Skip((page - 1) * count).Take(count).Select(r => new XElement("result",
                    r.Elements()
                        .Where(e => allAttributes || attributes.Contains(e.Name.LocalName))
                        .Select(e => new XElement(e.Name, e.Attributes().Where(a => a.Name != "type" && a.Name != "entity"), e.Value)))));
            return resultSet.ToString(SaveOptions.DisableFormatting);
        }

        private XElement ReadOrganization()
        {
            using (var client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                client.Headers["CrmTicket"] = CrmAuthenticationTokenValue.CrmTicket;
                try
                {
                    return XElement.Parse(client.DownloadString(Url));
                }
                catch (WebException exception)
                {
                    if (exception.Response == null) throw;
                    string body = new StreamReader(exception.Response.GetResponseStream()).ReadToEnd();
                    throw ToSoapException(body);
                }
            }
        }

        private SoapException ToSoapException(string faultEnvelope)
        {
            XElement fault = XElement.Parse(faultEnvelope).Descendants().First(e => e.Name.LocalName == "Fault");
            var document = new XmlDocument();
            document.LoadXml(fault.Element("detail").ToString());
            return new SoapException((string)fault.Element("faultstring"), SoapException.ServerFaultCode, Url, document.DocumentElement);
        }

        private static bool Matches(XElement record, FilterExpression filter)
        {
            if (filter == null) return true;
            var results = filter.Conditions.Select(c => Matches(record, c));
            return filter.FilterOperator == LogicalOperator.And ? results.All(r => r) : results.Any(r => r);
        }

        private static bool Matches(XElement record, ConditionExpression condition)
        {
            var value = (string)record.Element(condition.AttributeName);
            switch (condition.Operator)
            {
                case ConditionOperator.Null:
                    return string.IsNullOrEmpty(value);
                case ConditionOperator.Like:
                    string pattern = "^" + Regex.Escape(Text(condition.Values[0])).Replace("%", ".*").Replace("_", ".") + "$";
                    return value != null && Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                default:
                    return Same(value, Text(condition.Values[0]));
            }
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Compares as CRM's database does: case-insensitively, and identifiers whatever their braces.
        private static bool Same(string value, string other)
        {
            Guid first, second;
            if (Guid.TryParse(value, out first) && Guid.TryParse(other, out second)) return first == second;
            return value != null && string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        private static DynamicEntity ToDynamicEntity(XElement record)
        {
            var entity = new DynamicEntity(record.Name.LocalName);
            foreach (XElement attribute in record.Elements())
            {
                entity.Properties.Add(ToProperty(attribute));
            }
            return entity;
        }

        private static Property ToProperty(XElement attribute)
        {
            string value = attribute.Value;
            var name = (string)attribute.Attribute("name");
            var culture = CultureInfo.InvariantCulture;
            Property property;
            switch ((string)attribute.Attribute("type"))
            {
                case "key": property = new KeyProperty { Value = new Key { Value = new Guid(value) } }; break;
                case "number": property = new CrmNumberProperty { Value = new CrmNumber { Value = int.Parse(value, culture) } }; break;
                case "boolean": property = new CrmBooleanProperty { Value = new CrmBoolean { Value = bool.Parse(value) } }; break;
                case "datetime": property = new CrmDateTimeProperty { Value = new CrmDateTime { UserTime = DateTime.Parse(value, culture) } }; break;
                case "decimal": property = new CrmDecimalProperty { Value = new CrmDecimal { Value = decimal.Parse(value, culture) } }; break;
                case "float": property = new CrmFloatProperty { Value = new CrmFloat { Value = double.Parse(value, culture) } }; break;
                case "money": property = new CrmMoneyProperty { Value = new CrmMoney { Value = decimal.Parse(value, culture) } }; break;
                case "picklist": property = new PicklistProperty { Value = new Picklist { Value = int.Parse(value, culture), name = name } }; break;
                case "status": property = new StatusProperty { Value = new Status { Value = int.Parse(value, culture), name = name } }; break;
                case "state": property = new StateProperty { Value = name }; break;
                case "entityname": property = new EntityNameReferenceProperty { Value = new EntityNameReference { Value = value } }; break;
                case "lookup":
                    property = new LookupProperty { Value = new Lookup { Value = new Guid(value), name = name, type = (string)attribute.Attribute("entity") } };
                    break;
                case "customer":
                    property = new CustomerProperty { Value = new Customer { Value = new Guid(value), name = name, type = (string)attribute.Attribute("entity") } };
                    break;
                default: property = new StringProperty { Value = value }; break;
            }
            property.Name = attribute.Name.LocalName;
            return property;
        }
    }
}
