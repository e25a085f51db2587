using Ixrelor.Crm.ViewProxy.Service.Crm;
using AlvoZa.Crm.ExternalView.Service.Settings;
using System.Xml.Linq;
using Ixrelor.Crm.ViewProxy.Service.Common;
using AlvoZa.Crm.ExternalView.Service.Properties;
using System.ServiceModel;
using System.Threading;

namespace Ixrelor.Crm.ViewProxy.Service
{
    /// <summary>
    /// Signature of the View Proxy Service to be exposed
    /// </summary>
    [ServiceContract]
    public interface IViewService
    {
        /// <summary>
        /// Gets the View data
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="viewName">External view name</param>
        /// <returns>XML string of the view data</returns>
        [OperationContract]
        string GetViewData(string username, string viewName);
        /// <summary>
        /// Gets the paged view data
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="viewName">External view name</param>
        /// <param name="pageNo">Page number</param>
        /// <returns>XML string of the view data</returns>
        [OperationContract]
        string GetPagedViewData(string username, string viewName, int pageNo);
    }

    /// <summary>
    /// Implementation of a View data retriever
    /// </summary>
    public class ViewService : IViewService
    {
        #region IViewService Members

        /// <summary>
        /// Gets the View data
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="viewName">External view name</param>
        /// <returns>XML string of the view data</returns>
        public string GetViewData(string username, string viewName)
        {
            ExternalViewManager mgr = new ExternalViewManager();
            //Validate proxy parameters
            if (!mgr.IsParametersValid())
            {
                // The configuration check runs before the user check, so a misconfigured proxy
                // answers at once without the delay. This error string skips Encode and carries no
                // XML declaration, unlike the success path.
                return mgr.ConstructErrorMessage(Resources.NOTCONFIGURED_MESSAGE).ToString();
            }
            //Validate username
            if (!mgr.CanFetchView(username, viewName))
            {
                // Every rejected username and view pair holds the request thread for 5 seconds
                // before replying. The paged method keeps the same delay so both operations
                // respond alike.
                System.Threading.Thread.Sleep(5000);
                return mgr.ConstructErrorMessage(Resources.INVALIDUSER_MESSAGE).ToString();
            }
            //Fetch user assigned view
            XElement fetchedView = mgr.FetchView(viewName);
            //Return as string
            return fetchedView.Encode("ISO-8859-1");
        }

        /// <summary>
        /// Gets the paged view data
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="viewName">External view name</param>
        /// <param name="pageNo">Page number</param>
        /// <returns>XML string of the view data</returns>
        public string GetPagedViewData(string username, string viewName, int pageNo)
        {
            // The page size comes from Config.CrmQueryRecordLimit, not from the caller. pageNo is
            // passed on unchecked.
            ExternalViewManager mgr = new ExternalViewManager();
            //Validate proxy parameters
            if (!mgr.IsParametersValid())
            {
                return mgr.ConstructErrorMessage(Resources.NOTCONFIGURED_MESSAGE).ToString();
            }
            //Validate username
            if (!mgr.CanFetchView(username, viewName))
            {
                System.Threading.Thread.Sleep(5000);
                return mgr.ConstructErrorMessage(Resources.INVALIDUSER_MESSAGE).ToString();
            }
            //Fetch user assigned view
            XElement fetchedView = mgr.FetchView(viewName, pageNo, Config.CrmQueryRecordLimit);
            //Return as string
            return fetchedView.Encode("ISO-8859-1");
        }

        #endregion
    }
}
