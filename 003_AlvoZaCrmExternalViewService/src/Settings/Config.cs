/*
 * Provides static read access to the CRM Online connection settings and the query record limit in
 * the application's appSettings. The three connection values are returned as stored, null when a
 * key is absent, while CrmQueryRecordLimit falls back to 2500.
 */
namespace AlvoZa.Crm.ExternalView.Service.Settings
{
    using System.Configuration;

    public class Config
    {
        private const int QUERYRECORDLIMIT_DEFAULT = 2500;

        public static string CrmOnlineUserId
        {
            get
            {
                return ConfigurationManager.AppSettings["CrmOnlineUserId"];
            }
        }

        public static string CrmOnlinePassword
        {
            get
            {
                return ConfigurationManager.AppSettings["CrmOnlinePassword"];
            }
        }

        public static string CrmOnlineOrganization
        {
            get
            {
                return ConfigurationManager.AppSettings["CrmOnlineOrganization"];
            }
        }

        /// <summary>
        /// Gets the maximum number of records to be retrieved from the database
        /// </summary>
        public static int CrmQueryRecordLimit
        {
            get
            {
                var limit = ConfigurationManager.AppSettings["CrmQueryRecordLimit"];
                int num;
                // A missing or non-numeric value gives 2500; any number that parses, zero or
                // negative included, is returned unchanged.
                if (!int.TryParse(limit, out num))
                {
                    return QUERYRECORDLIMIT_DEFAULT;
                }

                return num;
            }
        }
    }
}
