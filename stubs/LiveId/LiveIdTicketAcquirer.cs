// Stand-in for the Windows Live ID sign-in helper, which can't be had here. Sign-in is not rebuilt:
// the ticket carries the credentials on, and the CRM Online stand-in accepts or refuses them.
using System.Xml.Linq;

namespace AlvoZa.Crm.ExternalView.Service.Crm
{
    public class LiveIdTicketAcquirer
    {
        public string GetWlidTicket(string username, string password, string partner, string policy, string environment)
        {
            return new XElement("wlid",
                new XAttribute("username", username ?? string.Empty),
                new XAttribute("password", password ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
