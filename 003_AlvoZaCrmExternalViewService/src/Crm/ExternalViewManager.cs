namespace AlvoZa.Crm.ExternalView.Service.Crm
{
    using System.Xml.Linq;
    using Microsoft.Crm.Sdk;
    using Microsoft.Crm.Sdk.Query;
    using AlvoZa.Crm.ExternalView.Service.Common;
    using AlvoZa.Crm.ExternalView.Service.Model;
    using AlvoZa.Crm.ExternalView.Service.Properties;
    using AlvoZa.Crm.ExternalView.Service.Settings;

    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Resolves an external view record to a saved system view, runs its fetch XML and returns a
    /// viewresult element. Lookup problems come back as a viewresult with an error attribute.
    /// </summary>
    public class ExternalViewManager
    {
        private static readonly ILog log = LogManager.GetLogger("EventLog");

        public ExternalViewManager()
        {
            QueryManager = new CrmOnlineQueryManager();
        }

        protected CrmOnlineQueryManager QueryManager { get; private set; }

        /// <summary>
        /// True only when a record matches the exact name and password. A failed query also yields
        /// false.
        /// </summary>
        public bool CanFetchView(string password, string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                return false;
            }

            var query = new QueryExpression(ExternalView.LogicalName)
                {
                    ColumnSet = new AllColumns(),
                    Criteria = new FilterExpression() { FilterOperator = LogicalOperator.And}
                };

            query.Criteria.AddCondition(ExternalView.UniqueNameAttribute, ConditionOperator.Equal, viewName);

            if (string.IsNullOrEmpty(password))
            {
                // A missing or empty password matches only records with no password set.
                query.Criteria.AddCondition(ExternalView.PasswordAttribute, ConditionOperator.Null);
            }
            else
            {
                query.Criteria.AddCondition(ExternalView.PasswordAttribute, ConditionOperator.Equal, password);
            }

            var result = QueryManager.Query(query);
            return !Utils.IsNullOrEmpty(result);
        }
        
        public XElement FetchView(string viewName, string filter)
        {
            return FetchView(viewName, 1, filter);
        }

        public XElement FetchView(string viewName, int pageNo, string filter)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                return null;
            }

            //Ensure the page starts in the positive value
            pageNo = pageNo < 1 ? 1 : pageNo; 

            //Remove any weird values that might break CRM
            viewName = Utils.CrmCleanString(viewName);

            //Find the matching External View we are looking for
            var query = new QueryExpression(ExternalView.LogicalName)
                {
                    ColumnSet = new AllColumns(),
                    Distinct = true,
                    Criteria = new FilterExpression() { FilterOperator = LogicalOperator.And}
                };

            // Only the first matching active record is used below.
            query.Criteria.AddCondition(ExternalView.UniqueNameAttribute, ConditionOperator.Like, viewName);
            //Only the active records please.
            query.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0); 

            var viewResult = QueryManager.Query(query);
            if (Utils.IsNullOrEmpty(viewResult))
            {
                log.Warn(string.Format("Unable to find matching External View '{0}' in the system.", viewName));
                return ConstructErrorMessage(Resources.INVALIDVIEW_MESSAGE);
            }

            var savedQueryName = Utils.GetPropertyValue<string>(viewResult[0], ExternalView.ViewNameAttribute);
            var recordPerPage = Utils.GetPropertyValue<int>(viewResult[0], ExternalView.RecordPerPageAttribute);

            //Get the actual query stored in the system
            try
            {
                var fetchXml = this.GetSavedQueryFetchXml(savedQueryName);
                // A record-per-page value of 0 falls back to Config.CrmQueryRecordLimit.
                return FetchSavedQuery(fetchXml, filter, pageNo, recordPerPage == 0 ? Config.CrmQueryRecordLimit : recordPerPage);
            }
            catch (Exception ex)
            {
                // The exceptions from GetSavedQueryFetchXml carry only INVALIDVIEW_MESSAGE. The
                // detail goes to the log.
                return ConstructErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Throws when no view matches or the matched view has empty fetch XML. Only the first
        /// match is used.
        /// </summary>
        private string GetSavedQueryFetchXml(string savedQueryName)
        {
            //Find the matching System View
            var query = new QueryExpression("savedquery")
            {
                ColumnSet = new AllColumns(),
                Criteria = new FilterExpression()
                {
                    FilterOperator = LogicalOperator.And
                }
            };

            //Only the system views
            query.Criteria.AddCondition("inproduction", ConditionOperator.Equal, true);
            query.Criteria.AddCondition("querytype", ConditionOperator.Equal, 0);

            //Name of the view
            query.Criteria.AddCondition("name", ConditionOperator.Like, savedQueryName);

            var savedQueryResult = QueryManager.Query(query);
            if (Utils.IsNullOrEmpty(savedQueryResult))
            {
                log.Warn(string.Format("Unable to find matching CRM System View '{0}'. Please check the External Views setting.", savedQueryName));
                throw new Exception(Resources.INVALIDVIEW_MESSAGE);
            }

            var fetchXml = Utils.GetPropertyValue<string>(savedQueryResult[0], "fetchxml");
            if (string.IsNullOrEmpty(fetchXml))
            {
                log.Warn(string.Format("For some reason, the View '{0}' is empty. Please add some columns to this view.", savedQueryName));
                throw new Exception(Resources.INVALIDVIEW_MESSAGE);
            }

            return fetchXml;
        }

        /// <summary>
        /// Without a filter this returns CRM's own page pageNo. With a filter it walks CRM pages,
        /// matches rows locally and re-pages the matches into pages of recordPerPage rows. For
        /// example, with 2 per page, pageNo 2 and matches m1 to m5: m3 and m4 are kept, m5 sets
        /// morerecords, and the loop stops. Returns null when nothing lands on the requested page.
        /// </summary>
        private XElement FetchSavedQuery(string viewFetchXml, string filter, int pageNo, int recordPerPage)
        {
            int filterRecordCount = 0;
            int realPageNo = 1;
            int filterPageNo = 1;
            bool hasMoreRecords = false;
            bool nofilter = string.IsNullOrEmpty(filter);
            List<string> resultSet = new List<string>();

            //Create a fetchxml
            var fetchXml = XElement.Parse(viewFetchXml);

            //We don't need the paging here, because we are going to create our own paging
            fetchXml.SetAttributeValue("count", recordPerPage);

            XElement entityElement = fetchXml.Element("entity");
            if (entityElement == null)
            {
                return null;
            }

            // Pages after the first are built from this fresh copy of the view's fetch XML.
            var currentFetchXml = XElement.Parse(viewFetchXml);
            var pagingCookie = string.Empty;
            var pagingCounter = 0;
            bool isLastPage = false;

            do
            {
                XElement result = null;
                pagingCounter = 0;

                if (realPageNo == 1) //Use FetchXml as is
                {
                    result = QueryManager.FetchXml(fetchXml.ToString());
                }
                else
                {
                    //Modify FetchXml to add paging cookie & page
                    currentFetchXml.SetAttributeValue("page", realPageNo);
                    currentFetchXml.SetAttributeValue("count", recordPerPage);
                    currentFetchXml.SetAttributeValue("paging-cookie", pagingCookie);

                    result = QueryManager.FetchXml(currentFetchXml.ToString());
                }

                // A failed fetch ends paging and returns whatever was collected so far.
                if (result == null) //No result
                {
                    break;
                }

                if (nofilter) //No filter applied
                {
                    if (realPageNo == pageNo) //This is the page we want data from - so return the result
                    {
                        return ConstructResultXml(result);
                    }
                }
                else //proceed with filter!
                {
                    var resultNodes = result.Elements("result");
                    var resultCount = resultNodes.Count();
                    // Reset for each CRM page so the previous page's morerecords flag is not
                    // mistaken for a following match.
                    hasMoreRecords = false; //set again below only when a match follows a full page

                    foreach (var resultNode in resultNodes)
                    {
                        pagingCounter++; //track the number of records we checked for the customer

                        bool matched = IsResultMatch(resultNode, filter);
                        if (matched) //we found something that matches the filter
                        {
                            filterRecordCount++; //count the number of records we found so far that match the filter

                            //Pagination - move to next page of filter result
                            if (isLastPage) //we are at the last page of the XML dataset
                            {
                                hasMoreRecords = true; //raise the flag that we got more records!
                            }

                            //Pagination
                            if (filterRecordCount > recordPerPage) //kick to next page of result!
                            {
                                // The match that overflows a page becomes the first record of the
                                // next filtered page.
                                filterRecordCount = 1;
                                filterPageNo++;
                            }
                            
                            //Track if we should add this item to the result set
                            if (filterPageNo == pageNo)
                            {
                                //add this to the result
                                resultSet.Add(resultNode.ToString(SaveOptions.DisableFormatting));

                                if (filterRecordCount == recordPerPage) //we reached the quota for the current page.
                                {
                                    isLastPage = true;
                                }
                            }
                        }
                    }
                }

                //If this page is full and another match follows it
                if (isLastPage && hasMoreRecords)
                {
                    // Stops once the requested page is full and at least one more match exists. No
                    // further CRM pages are read.
                    break;
                }

                //Get the paging cookie and check whether there are more records
                pagingCookie = Utils.GetAttributeValue(result, "paging-cookie");
                // Otherwise paging continues only while CRM reports morerecords as "1".
                hasMoreRecords = Utils.EqualsIgnoreCase(Utils.GetAttributeValue(result, "morerecords"), "1");

                realPageNo++;

            } while (hasMoreRecords); //Check if there is another page to check!

            return ConstructResultXml(resultSet, hasMoreRecords);
        }

        /// <summary>
        /// Case-insensitive substring match against every column. A lookup column, one whose name
        /// ends in "id" and holds a GUID, is compared by its name attribute, or never matches when
        /// that attribute is absent. A picklist is compared by its name attribute.
        /// </summary>
        private bool IsResultMatch(XElement result, string filter)
        {
            bool matched = false;
            filter = filter.ToLower();

            foreach (XElement resultDetail in result.Elements())
            {
                var data = resultDetail.Value;

                if (resultDetail.Name.ToString().EndsWith("id") && Utils.IsGuid(data)) //need to grab the name
                {
                    //Not all entities have formatted value.
                    if (resultDetail.Attribute("name") != null)
                    {
                        data = resultDetail.Attribute("name").Value;
                    }
                    else
                    {
                        data = string.Empty;
                    }
                }
                else if (Utils.IsPicklist(resultDetail))
                {
                    data = resultDetail.Attribute("name").Value;
                }

                matched = data.ToLower().Contains(filter);
                if (matched)
                {
                    break;
                }
            }

            return matched;
        }

        private XElement ConstructResultXml(List<string> resultSet, bool hasMoreRecords)
        {
            // An empty set gives null, not an empty viewresult.
            if (Utils.IsNullOrEmpty(resultSet))
            {
                return null;
            }

            var xml = new StringBuilder(500);
            xml.Append(string.Format("<viewresult morerecords=\"{0}\" recordcount=\"{1}\">", hasMoreRecords.ToString().ToLower(), resultSet.Count));
            foreach(var resultItem in resultSet)
            {
                xml.Append(resultItem);
            }
            xml.Append("</viewresult>");

            return XElement.Parse(xml.ToString());
        }
        
        /// <summary>
        /// Mutates the passed element in place. morerecords is read before RemoveAttributes clears
        /// it, then rewritten as "true" or "false". recordcount counts the result children.
        /// </summary>
        public static XElement ConstructResultXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            bool moreRecords = Utils.EqualsIgnoreCase(Utils.GetAttributeValue(element, "morerecords"), "1");
            var recordCount = element.Elements("result").Count();
            element.RemoveAttributes();
            element.Name = "viewresult";
            element.SetAttributeValue("morerecords", moreRecords.ToString().ToLower());
            element.SetAttributeValue("recordcount", recordCount);

            return element;
        }

        public XElement ConstructErrorMessage(string errorMessage)
        {
            // A null message becomes an empty attribute, because XAttribute rejects a null value.
            var xml = new XElement("viewresult", new XAttribute("error", errorMessage ?? string.Empty));
            return xml;
        }

        public bool IsParametersValid()
        {
            // All three connection settings must be non-empty.
            return !Utils.IsNullOrEmpty(Config.CrmOnlineUserId) &&
                   !Utils.IsNullOrEmpty(Config.CrmOnlinePassword) &&
                   !Utils.IsNullOrEmpty(Config.CrmOnlineOrganization);
        }
    }
}
