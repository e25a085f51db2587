namespace AlvoZa.Crm.ExternalView.Service.Properties
{
    using System.Configuration;

    /// <summary>
    /// Mono's settings provider reads the host program's own .config file, where IIS hands it
    /// Web.config; the application-scoped values are taken from the running configuration instead
    /// (under Mono's ASP.NET, GetSection needs MONO_ASPNET_INHIBIT_SETTINGSMAP=1).
    /// </summary>
    internal sealed partial class Settings
    {
        public Settings()
        {
            this.SettingsLoaded += (sender, e) =>
            {
                var section = ConfigurationManager.GetSection("applicationSettings/" + typeof(Settings).FullName) as ClientSettingsSection;
                if (section == null)
                {
                    return;
                }

                foreach (SettingElement setting in section.Settings)
                {
                    var value = this.PropertyValues[setting.Name];
                    if (value != null)
                    {
                        value.PropertyValue = setting.Value.ValueXml.InnerText;
                    }
                }
            };
        }
    }
}
