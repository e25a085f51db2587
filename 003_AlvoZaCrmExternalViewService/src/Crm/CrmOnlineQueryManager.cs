/*
 * Connects to CRM Online through its discovery service and runs queries against the organization's
 * CRM web service. Connect gets the discovery policy and uses it with the user name and password
 * to get a Live ID ticket from LiveIdTicketAcquirer. It then exchanges that ticket for a CRM
 * ticket and organization detail, which it keeps in WCFCache.Current until five minutes before the
 * ticket expires. CrmTicketNumber and OrgDetail read that cache first and call Connect when it is
 * empty. GetCrmService builds an authenticated CrmService from them for WhoAmI, Query and the
 * FetchXml methods, whose failures are logged as warnings and returned as null rather than thrown.
 */
namespace AlvoZa.Crm.ExternalView.Service.Crm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using Microsoft.Crm.Sdk;
    using AlvoZa.Crm.ExternalView.Service.Caching;
    using AlvoZa.Crm.ExternalView.Service.Common;
    using AlvoZa.Crm.ExternalView.Service.CrmOnlineDiscovery;
    using AlvoZa.Crm.ExternalView.Service.Settings;

    using CrmOnlineCrmService = global::Microsoft.Crm.SdkTypeProxy.CrmService;
    using CrmRequest = global::Microsoft.Crm.SdkTypeProxy.Request;
    using CrmWhoAmIResponse = global::Microsoft.Crm.SdkTypeProxy.WhoAmIResponse;
    using WhoAmIRequest = global::Microsoft.Crm.SdkTypeProxy.WhoAmIRequest;
    using QueryExpression = global::Microsoft.Crm.Sdk.Query.QueryExpression;
    using RetrieveMultipleRequest = global::Microsoft.Crm.SdkTypeProxy.RetrieveMultipleRequest;
    using RetrieveMultipleResponse = global::Microsoft.Crm.SdkTypeProxy.RetrieveMultipleResponse;
    using System.Xml.Linq;
    
    public class CrmOnlineQueryManager
    {
        private static readonly ILog log = LogManager.GetLogger("EventLog");
        private const string CRMONLINE_PARTNER = "crm.dynamics.com";
        private const string CRMONLINE_ENVIRONMENT = "PROD";
        /// <summary>
        /// Keys under which Connect stores the ticket and organization detail; both getters and
        /// Connect's early return test them, so all three places must use the same keys.
        /// </summary>
        private const string TICKET_CACHEKEY = "CrmTicket";
        private const string ORG_CACHEKEY = "CrmOrgDetail";

        /// <summary>
        /// Each manager instance owns one acquirer, created in the constructor and used only by
        /// Connect.
        /// </summary>
        private readonly LiveIdTicketAcquirer ticketAcquirer;

        public CrmOnlineQueryManager()
        {
            this.ticketAcquirer = new LiveIdTicketAcquirer();
        }

        /// <summary>
        /// Returns the cached ticket, or connects and returns the new one; a failed connection
        /// throws with Connect's message appended. Connect caches only when the expiry date parses,
        /// so if it never parses, every read connects again.
        /// </summary>
        public string CrmTicketNumber
        {
            get
            {
                if (WCFCache.Current[TICKET_CACHEKEY] != null)
                    return WCFCache.Current[TICKET_CACHEKEY].ToString();

                var result = Connect();
                if (result.IsSuccess)
                    return result.CrmTicket;

                throw new Exception("Unable to retrieve CRM Ticket." + Environment.NewLine + result.Message);
            }
        }

        /// <summary>
        /// Works like CrmTicketNumber; the cached object is read with 'as', so an entry of another
        /// type yields null instead of throwing.
        /// </summary>
        public OrganizationDetail OrgDetail
        {
            get
            {
                if (WCFCache.Current[ORG_CACHEKEY] != null)
                    return WCFCache.Current[ORG_CACHEKEY] as OrganizationDetail;

                var result = Connect();
                if (result.IsSuccess)
                    return result.OrgDetail;

                throw new Exception("Unable to retrieve Organization Detail." + Environment.NewLine + result.Message);
            }
        }

        /// <summary>
        /// Uses the user id, password and organization read from appSettings through Config.
        /// </summary>
        public ConnectionResult Connect()
        {
            return Connect(Config.CrmOnlineUserId, Config.CrmOnlinePassword, Config.CrmOnlineOrganization); 
        }

        /// <summary>
        /// Does not throw: SOAP faults and other exceptions become a failed result whose Message is
        /// the SOAP detail text when present, else the exception message.
        /// </summary>
        public ConnectionResult Connect(string username, string password, string organization)
        {
            try
            {
                // When both entries are cached it reports success at once without carrying the
                // ticket or detail, so callers must read them from the cache.
                if (WCFCache.Current[TICKET_CACHEKEY] != null && WCFCache.Current[ORG_CACHEKEY] != null) //kind of double checking
                {
                    return new ConnectionResult(true, string.Empty);
                }

                var discoveryService = new CrmDiscoveryService();
                var request = new RetrievePolicyRequest();

                // The policy returned here is an input to the Live ID ticket request below.
                var response = (RetrievePolicyResponse)discoveryService.Execute(request);

                string wlidTicket = this.ticketAcquirer.GetWlidTicket(
                    username,
                    password,
                    CRMONLINE_PARTNER, 
                    response.Policy,
                    CRMONLINE_ENVIRONMENT);

                // The discovery service swaps the Live ID ticket for a CRM ticket for the named
                // organization, together with the organization detail and the ticket's expiry.
                var crmOnlineCrmServiceResponse = (RetrieveCrmTicketResponse)discoveryService.Execute(new RetrieveCrmTicketRequest
                    {
                        OrganizationName = organization,
                        PassportTicket = wlidTicket
                    });

                string crmTicket = crmOnlineCrmServiceResponse.CrmTicket;
                OrganizationDetail orgDetail = crmOnlineCrmServiceResponse.OrganizationDetail;
                
                DateTime crmTicketExpiryDate;
                // Entries expire five minutes before the ticket does, so a cached ticket is not
                // handed out just as it lapses; an expiry of 12:00 gives a cache expiry of 11:55.
                if (DateTime.TryParse(crmOnlineCrmServiceResponse.ExpirationDate, out crmTicketExpiryDate))
                {
                    WCFCache.Current.Insert(TICKET_CACHEKEY, crmTicket, crmTicketExpiryDate.AddMinutes(-5));
                    WCFCache.Current.Insert(ORG_CACHEKEY, orgDetail, crmTicketExpiryDate.AddMinutes(-5));
                }

                // The fresh values are also returned directly, so the getters work even when the
                // expiry did not parse and nothing was cached.
                return new ConnectionResult(true, string.Empty, crmTicket, orgDetail);
            }
            catch (System.Web.Services.Protocols.SoapException exception)
            {
                log.Warn("CrmOnlineQueryManager.Connect() - Error occured" + Environment.NewLine + exception.Detail?.InnerText, exception);
                return new ConnectionResult(false, exception.Detail?.InnerText ?? exception.Message);
            }
            catch (Exception exception)
            {
                log.Warn("CrmOnlineQueryManager.Connect() - Error occured", exception);
                return new ConnectionResult(false, exception.Message);
            }
        }

        /// <summary>
        /// Builds a new proxy on each call. Reading OrgDetail and CrmTicketNumber may each call
        /// Connect and throw if it fails; WhoAmI, Query and FetchXml catch that.
        /// </summary>
        protected CrmOnlineCrmService GetCrmService()
        {
            var orgDetail = this.OrgDetail;
            var crmTicket = this.CrmTicketNumber;
            
            var token = new Microsoft.Crm.Sdk.CrmAuthenticationToken
            {
                AuthenticationType = 1,
                CrmTicket = crmTicket,
                OrganizationName = orgDetail.OrganizationName
            };
            return new Microsoft.Crm.SdkTypeProxy.CrmService
            {
                Url = orgDetail.CrmServiceUrl,
                CrmAuthenticationTokenValue = token
            };
        }

        /// <summary>
        /// Returns null on any failure, after logging it.
        /// </summary>
        public CrmWhoAmIResponse WhoAmI()
        {
            try
            {
                CrmOnlineCrmService crmService = GetCrmService();
                WhoAmIRequest request = new WhoAmIRequest();

                CrmWhoAmIResponse response = (CrmWhoAmIResponse)crmService.Execute(request);
                return response;
            }
            catch (System.Web.Services.Protocols.SoapException exception)
            {
                log.Warn("CrmOnlineQueryManager.WhoAmI() - Error occured" + Environment.NewLine + exception.Detail?.InnerText, exception);
            }
            catch (Exception exception)
            {
                log.Warn("CrmOnlineQueryManager.WhoAmI() - Error occured", exception);
            }

            return null;
        }

        /// <summary>
        /// Returns null on failure and also when Utils.IsNullOrEmpty judges the returned collection
        /// empty.
        /// </summary>
        public List<DynamicEntity> Query(QueryExpression query)
        {
            try
            {
                CrmOnlineCrmService crmService = GetCrmService();
                var request = new RetrieveMultipleRequest
                                  {
                                      Query = query,
                                      ReturnDynamicEntities = true
                                  };

                var response = (RetrieveMultipleResponse)crmService.Execute(request);

                if (!Utils.IsNullOrEmpty(response.BusinessEntityCollection))
                {
                    // Items are cast with 'as', so any that are not DynamicEntity appear as null
                    // entries; ReturnDynamicEntities above asks CRM for dynamic entities.
                    return
                    (from i in response.BusinessEntityCollection.BusinessEntities
                        select i as DynamicEntity).ToList();
                }
            }
            catch (System.Web.Services.Protocols.SoapException exception)
            {
                log.Warn("CrmOnlineQueryManager.Query() - Error occured" + Environment.NewLine + exception.Detail?.InnerText, exception);
                return null;
            }
            catch (Exception exception)
            {
                log.Warn("CrmOnlineQueryManager.Query() - Error occured", exception);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Runs raw FetchXML and parses the returned string into an XElement; returns null on a CRM
        /// fault or a result that does not parse.
        /// </summary>
        public XElement FetchXml(string fetchXml)
        {
            try
            {
                var crmService = GetCrmService();
                string resultXml = crmService.Fetch(fetchXml);

                return XElement.Parse(resultXml);
            }
            catch (System.Web.Services.Protocols.SoapException exception)
            {
                log.Warn("CrmOnlineQueryManager.FetchXml() - Error occured" + Environment.NewLine + exception.Detail?.InnerText, exception);
                return null;
            }
            catch (Exception exception)
            {
                log.Warn("CrmOnlineQueryManager.FetchXml() - Error occured", exception);
                return null;
            }
        }

        /// <summary>
        /// Returns one page of recordCount rows. CRM paging needs the paging cookie of the page
        /// before, so it walks pages 1 to pageNo-1 collecting cookies, then requests pageNo. For
        /// pageNo 3 and recordCount 50 it fetches page 1 and keeps its cookie, fetches page 2 with
        /// that cookie and keeps the new one, then fetches page 3. Returns null if the query has no
        /// entity element, an earlier page reports morerecords 0, or any step fails.
        /// </summary>
        public XElement FetchXml(string fetchXml, int pageNo, int recordCount)
        {
            try
            {
                var fetchTemplate = XElement.Parse(fetchXml);

                // The template carries the page size for page 1 and for the final request;
                // currentFetchXml is a separate parse used only for the middle pages.
                fetchTemplate.SetAttributeValue("count", recordCount);
                XElement entityElement = fetchTemplate.Element("entity");
                if (entityElement == null)
                {
                    return null;
                }

                int realPageNo = 1;
                var currentFetchXml = XElement.Parse(fetchXml);
                var pagingCookie = string.Empty;
                XElement result;

                do
                {
                    if (realPageNo == 1) //Use FetchXml as is
                    {
                        result = FetchXml(fetchTemplate.ToString());
                    }
                    else
                    {
                        currentFetchXml.SetAttributeValue("page", realPageNo);
                        currentFetchXml.SetAttributeValue("count", recordCount);
                        currentFetchXml.SetAttributeValue("paging-cookie", pagingCookie);

                        result = FetchXml(currentFetchXml.ToString());
                    }

                    // Page 1 needs no cookie, so the first result is returned as it is, even when
                    // null.
                    if (pageNo == 1)
                    {
                        return result;
                    }

                    // A missing morerecords or paging-cookie attribute throws here or below, ends
                    // in the catch and gives null.
                    if (result == null || Utils.EqualsIgnoreCase(result.Attribute("morerecords").Value, "0"))
                    {
                        return null;
                    }

                    pagingCookie = result.Attribute("paging-cookie").Value;
                    realPageNo++;

                } while (realPageNo < pageNo);

                // The final request reuses the template with the last cookie gathered in the loop.
                fetchTemplate.SetAttributeValue("page", pageNo);
                fetchTemplate.SetAttributeValue("count", recordCount);
                fetchTemplate.SetAttributeValue("paging-cookie", pagingCookie);

                return FetchXml(fetchTemplate.ToString());
            }
            catch (Exception exception)
            {
                log.Warn("CrmOnlineQueryManager.FetchXml() - Error occured", exception);
                return null;
            }
        }
    }

    /// <summary>
    /// Outcome of Connect: a success flag, a message and, on a fresh connection, the ticket and
    /// organization detail; the two-argument constructor leaves those two null.
    /// </summary>
    public class ConnectionResult
    {
        public ConnectionResult(bool isSuccess, string message) : this(isSuccess, message, null, null) { }

        public ConnectionResult(bool isSuccess, string message, string crmTicket, OrganizationDetail orgDetail)
        {
            this.IsSuccess = isSuccess;
            this.Message = message;
            this.CrmTicket = crmTicket;
            this.OrgDetail = orgDetail;
        }

        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string CrmTicket { get; set; }
        public OrganizationDetail OrgDetail { get; set; }
    }
}
