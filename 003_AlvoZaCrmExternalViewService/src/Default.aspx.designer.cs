namespace AlvoZa.Crm.ExternalView.Service
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Panel uxConfiguration;

        protected global::System.Web.UI.WebControls.TextBox uxUsername;

        protected global::System.Web.UI.WebControls.TextBox uxPassword;

        protected global::System.Web.UI.WebControls.TextBox uxOrganisation;

        protected global::System.Web.UI.WebControls.Button uxValidate;

        protected global::System.Web.UI.WebControls.Label uxMessage;
    }
}
