/*
 * Static names of a CRM entity and four of its attributes; the fields are static but not readonly.
 */
namespace AlvoZa.Crm.ExternalView.Service.Model
{
    public class ExternalView
    {
        public static string LogicalName = "ttp_externalview";

        public static string UniqueNameAttribute = "ttp_uniquename";
        public static string ViewNameAttribute = "ttp_viewname";
        public static string PasswordAttribute = "ttp_password";
        public static string RecordPerPageAttribute = "ttp_recordperpage";
    }

}
