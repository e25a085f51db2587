/*
 * Web service that answers both contract operations the same way. Each call builds its own
 * ExternalViewManager, returns the not-configured message if its settings are invalid, then checks
 * the password against the view, and only then fetches and encodes the data. Error replies are the
 * bare message element's string, while successful replies carry an XML declaration added by
 * Encode.
 */
using System.Web;
using System.Web.Services;
using AlvoZa.Crm.ExternalView.Service.Crm;
using System.Xml.Linq;
using AlvoZa.Crm.ExternalView.Service.Common;
using AlvoZa.Crm.ExternalView.Service.Properties;

namespace AlvoZa.Crm.ExternalView.Service
{
    public class ViewService : IViewService
    {
        public string GetViewData(string password, string viewName, string filter)
        {
            ExternalViewManager externalServer = new ExternalViewManager();

            if (!externalServer.IsParametersValid())
            {
                return externalServer.ConstructErrorMessage(Resources.NOTCONFIGURED_MESSAGE).ToString();
            }

            if (!externalServer.CanFetchView(password, viewName))
            {
                // The calling thread is held five seconds before the invalid-password reply, so
                // every rejected call costs the caller at least that long.
                System.Threading.Thread.Sleep(5000);
                return externalServer.ConstructErrorMessage(Resources.INVALIDPASSWORD_MESSAGE).ToString();
            }

            XElement result = externalServer.FetchView(viewName, filter);
            // A null result from FetchView still yields a document, because Encode then supplies
            // an empty view result.
            return result.Encode("ISO-8859-1");
        }

        public string GetPagedViewData(string password, string viewName, string filter, int pageNo)
        {
            ExternalViewManager externalServer = new ExternalViewManager();

            if (!externalServer.IsParametersValid())
            {
                return externalServer.ConstructErrorMessage(Resources.NOTCONFIGURED_MESSAGE).ToString();
            }

            if (!externalServer.CanFetchView(password, viewName))
            {
                System.Threading.Thread.Sleep(5000);
                return externalServer.ConstructErrorMessage(Resources.INVALIDPASSWORD_MESSAGE).ToString();
            }

            // This overload of FetchView also gets the page number; in the code shown, pageNo is
            // passed on unchecked.
            XElement result = externalServer.FetchView(viewName, pageNo, filter);
            return result.Encode("ISO-8859-1");
        }
    }
}
