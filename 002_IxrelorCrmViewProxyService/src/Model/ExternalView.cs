using Microsoft.Crm.Sdk;
using Microsoft.Crm.SdkTypeProxy;
using Ixrelor.Crm.ViewProxy.Service.Crm;

namespace Ixrelor.Crm.ViewProxy.Service.Model
{
    /// <summary>
    /// Represents an itpro_externalview extendable record
    /// </summary>
    public class ExternalView
    {
        /// <summary>
        /// Entity logical name
        /// </summary>
        public static string LogicalName = "itpro_externalview";
        /// <summary>
        /// Unique Name attribute
        /// </summary>
        public static string UniqueNameAttribute = "itpro_uniquename";
        /// <summary>
        /// View Name attribute
        /// </summary>
        public static string ViewNameAttribute = "itpro_viewname";
    }
}
