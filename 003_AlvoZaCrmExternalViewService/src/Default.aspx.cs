/*
 * Code-behind for the CRM Online configuration page. On first load the configuration panel is
 * hidden when the organization, user id and password are all set in appSettings. The validate
 * button calls Connect with the entered values. On success it writes them into Web.config, saves
 * the file and queues an application restart; otherwise it shows an error message.
 */
namespace AlvoZa.Crm.ExternalView.Service
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using AlvoZa.Crm.ExternalView.Service.Common;
    using AlvoZa.Crm.ExternalView.Service.Crm;
    using AlvoZa.Crm.ExternalView.Service.Settings;

    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                SetConfigurationPanelVisibility();
            }
        }

        private void SetConfigurationPanelVisibility()
        {
            var validConfigDisplayed = !Utils.IsNullOrEmpty(Config.CrmOnlineOrganization) &&
                !Utils.IsNullOrEmpty(Config.CrmOnlineUserId) &&
                !Utils.IsNullOrEmpty(Config.CrmOnlinePassword);

            uxConfiguration.Visible = !validConfigDisplayed;
        }

        protected void uxValidate_Click(object sender, EventArgs e)
        {
            var manager = new CrmOnlineQueryManager();

            var result = manager.Connect(
                uxUsername.Text,
                uxPassword.Text,
                uxOrganisation.Text);

            // Only values that led to a successful connection are written to Web.config.
            if (result.IsSuccess)
            {
                // The three keys must already exist in appSettings, because the result of each
                // Settings indexer is used directly.
                var webConfig = WebConfigurationManager.OpenWebConfiguration("~");
                webConfig.AppSettings.Settings["CrmOnlineUserId"].Value = uxUsername.Text;
                webConfig.AppSettings.Settings["CrmOnlinePassword"].Value = uxPassword.Text;
                webConfig.AppSettings.Settings["CrmOnlineOrganization"].Value = uxOrganisation.Text;

                webConfig.Save();
                // Restart the application once this response is out, as IIS does when Web.config
                // changes, so that the saved settings take effect.
                System.Threading.ThreadPool.QueueUserWorkItem(state =>
                {
                    // The one-second wait gives the current request time to finish before the
                    // application domain is unloaded.
                    System.Threading.Thread.Sleep(1000);
                    HttpRuntime.UnloadAppDomain();
                });

                uxMessage.Text = "Setting saved";
                uxMessage.ForeColor = System.Drawing.Color.Blue;
            }
            else
            {
                uxMessage.Text = "Unable to connect to CRM Online. Please try again.";
                uxMessage.ForeColor = System.Drawing.Color.Red;
            }
        }
    }
}
