/*
 * Service contract with two operations that return view data as a string, one whole and one for a
 * page.
 */
using System.ServiceModel;

namespace AlvoZa.Crm.ExternalView.Service
{
    [ServiceContract]
    public interface IViewService
    {
        [OperationContract]
        string GetViewData(string password, string viewName, string filter);

        [OperationContract]
        string GetPagedViewData(string password, string viewName, string filter, int pageNo);
    }
}
