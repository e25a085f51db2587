using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Crm.Sdk;
using Microsoft.Crm.Sdk.Query;
using AlvoZa.Crm.ExternalView.Service.Crm;
using AlvoZa.Crm.ExternalView.Service.Properties;
using AlvoZa.Crm.ExternalView.Service.Settings;
using Ixrelor.Crm.ViewProxy.Service.Common;
using Ixrelor.Crm.ViewProxy.Service.Model;
using AlvoZaViewManager = AlvoZa.Crm.ExternalView.Service.Crm.ExternalViewManager;

namespace Ixrelor.Crm.ViewProxy.Service.Crm
{
    /// <summary>
    /// Fetches the external views that are assigned to CRM users
    /// </summary>
    public class ExternalViewManager
    {
        /// <summary>
        /// Queries CRM Online
        /// </summary>
        private CrmOnlineQueryManager queryManager = new CrmOnlineQueryManager();

        /// <summary>
        /// Checks if the CRM Online settings are set
        /// </summary>
        /// <returns>true if the user, password and organization are set; otherwise false</returns>
        public bool IsParametersValid()
        {
            return !Config.CrmOnlineUserId.IsNullOrEmpty() &&
                   !Config.CrmOnlinePassword.IsNullOrEmpty() &&
                   !Config.CrmOnlineOrganization.IsNullOrEmpty();
        }

        /// <summary>
        /// Checks if the external view is owned by the CRM user
        /// </summary>
        /// <param name="username">Domain name of the CRM user</param>
        /// <param name="viewName">External view unique name</param>
        /// <returns>true if the user owns the view; otherwise false</returns>
        public bool CanFetchView(string username, string viewName)
        {
            if (username.IsNullOrEmpty() || viewName.IsNullOrEmpty()) return false;
            //Find the CRM user by domain name
            QueryExpression userQuery = NewQuery("systemuser");
            userQuery.Criteria.AddCondition("domainname", ConditionOperator.Equal, username);
            List<DynamicEntity> users = queryManager.Query(userQuery);
            if (users.IsNullOrEmpty()) return false;
            //Find the external view assigned to the user
            QueryExpression viewQuery = NewQuery(ExternalView.LogicalName);
            viewQuery.Criteria.AddCondition(ExternalView.UniqueNameAttribute, ConditionOperator.Equal, viewName);
            viewQuery.Criteria.AddCondition("ownerid", ConditionOperator.Equal, users[0].GetPropertyValue<Guid>("systemuserid"));
            return !queryManager.Query(viewQuery).IsNullOrEmpty();
        }

        /// <summary>
        /// Fetches the first page of the view
        /// </summary>
        /// <param name="viewName">External view unique name</param>
        /// <returns>The view result</returns>
        public XElement FetchView(string viewName)
        {
            return FetchView(viewName, 1, Config.CrmQueryRecordLimit);
        }

        /// <summary>
        /// Fetches a page of the system view that the active external view names
        /// </summary>
        /// <param name="viewName">External view unique name</param>
        /// <param name="pageNo">Page number</param>
        /// <param name="recordLimit">Records per page</param>
        /// <returns>The view result; null past the last page</returns>
        public XElement FetchView(string viewName, int pageNo, int recordLimit)
        {
            //Find the active external view
            QueryExpression viewQuery = NewQuery(ExternalView.LogicalName);
            viewQuery.Criteria.AddCondition(ExternalView.UniqueNameAttribute, ConditionOperator.Like, viewName.CrmCleanString());
            viewQuery.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0);
            List<DynamicEntity> views = queryManager.Query(viewQuery);
            if (views.IsNullOrEmpty()) return ConstructErrorMessage(Resources.INVALIDVIEW_MESSAGE);
            //Find the system view it names
            QueryExpression savedQuery = NewQuery("savedquery");
            savedQuery.Criteria.AddCondition("inproduction", ConditionOperator.Equal, true);
            savedQuery.Criteria.AddCondition("querytype", ConditionOperator.Equal, 0);
            savedQuery.Criteria.AddCondition("name", ConditionOperator.Like, views[0].GetPropertyValue<string>(ExternalView.ViewNameAttribute));
            List<DynamicEntity> savedQueries = queryManager.Query(savedQuery);
            string fetchXml = savedQueries.IsNullOrEmpty() ? null : savedQueries[0].GetPropertyValue<string>("fetchxml");
            if (fetchXml.IsNullOrEmpty()) return ConstructErrorMessage(Resources.INVALIDVIEW_MESSAGE);
            //Fetch the page and return it as a view result, as the external view service does
            return AlvoZaViewManager.ConstructResultXml(queryManager.FetchXml(fetchXml, pageNo, recordLimit));
        }

        /// <summary>
        /// Constructs the error view result
        /// </summary>
        /// <param name="message">Error message</param>
        /// <returns>The error view result</returns>
        public XElement ConstructErrorMessage(string message)
        {
            return new XElement("viewresult", new XAttribute("error", message ?? string.Empty));
        }

        /// <summary>
        /// Creates a query of all columns with an And filter
        /// </summary>
        /// <param name="entityName">Entity logical name</param>
        /// <returns>The query</returns>
        private static QueryExpression NewQuery(string entityName)
        {
            return new QueryExpression(entityName)
            {
                ColumnSet = new AllColumns(),
                Criteria = new FilterExpression { FilterOperator = LogicalOperator.And }
            };
        }
    }
}
