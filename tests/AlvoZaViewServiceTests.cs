/*
 * Exercises the AlvoZa view service against the shared CrmOnline fixture. Each test calls
 * GetViewData or GetPagedViewData with a password and a view name, then checks the XML string that
 * comes back. A successful result goes through CrmOnlineFixture.Parse, which yields the root
 * element and the full names of its rows. Refusals and unknown views are compared whole as a
 * single error element.
 */
using AlvoZa.Crm.ExternalView.Service;
using AlvoZa.Crm.ExternalView.Service.Properties;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the same collection share one started fixture and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("CrmOnline")]
    public class AlvoZaViewServiceTests
    {
        /// <summary>
        /// Successful results and the unknown-view error start with this declaration, but the
        /// password and settings errors are expected without it.
        /// </summary>
        private const string Declaration = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>";
        private readonly ViewService service = new ViewService();

        [Fact]
        public void GetViewDataReturnsTheFirstPageOfTheSavedQuery()
        {
            string data = service.GetViewData("letmein", "contacts", null);

            string[] names;
            var result = CrmOnlineFixture.Parse(data, out names);
            // This is checked on the raw string because the parsed root no longer carries the
            // declaration.
            Assert.StartsWith(Declaration + "<viewresult", data);
            Assert.Equal(new[] { "Alice Brown", "Bob Green" }, names);
            // Two rows come back while more remain, so morerecords is true and recordcount is 2,
            // the page size.
            Assert.Equal("true", (string)result.Attribute("morerecords"));
            Assert.Equal("2", (string)result.Attribute("recordcount"));
        }

        /// <summary>
        /// Both EXAMPLE and example match the same rows, with page 1 showing morerecords true and
        /// page 2 false, so the filter ignores case. Page 2 of allcontacts has one row, and page 3
        /// of contacts is empty.
        /// </summary>
        [Theory]
        [InlineData("contacts", "", 2, "Carol White,Eve Grey", "false")]
        [InlineData("allcontacts", "", 2, "Eve Grey", "false")]
        [InlineData("contacts", "", 3, "", "false")]
        [InlineData("contacts", "EXAMPLE", 1, "Alice Brown,Bob Green", "true")]
        [InlineData("contacts", "example", 2, "Carol White,Eve Grey", "false")]
        [InlineData("contacts", "email", 1, "Alice Brown,Carol White", "false")]
        [InlineData("contacts", "harbour", 1, "Alice Brown", "false")]
        [InlineData("contacts", "ae1e0c3e", 1, "", "false")]
        public void GetPagedViewDataPagesTheRowsThatMatchTheFilter(string view, string filter, int page, string names, string moreRecords)
        {
            string data = service.GetPagedViewData("letmein", view, filter, page);

            string[] found;
            var result = CrmOnlineFixture.Parse(data, out found);
            // Joining an empty array gives "", which matches the cases that expect no rows.
            Assert.Equal(names, string.Join(",", found));
            Assert.Equal(moreRecords, (string)result.Attribute("morerecords"));
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            Assert.Equal("<viewresult error=\"" + Resources.INVALIDPASSWORD_MESSAGE + "\" />",
                service.GetPagedViewData("guess", "contacts", null, 1));
        }

        [Fact]
        public void AViewWhoseSystemViewIsUnknownIsReported()
        {
            Assert.Equal(Declaration + "<viewresult error=\"" + Resources.INVALIDVIEW_MESSAGE + "\" />",
                service.GetViewData("letmein", "leads", null));
        }

        [Fact]
        public void MissingCrmOnlineSettingsAreReported()
        {
            // WithAppSetting blanks the organization setting in a separate application domain. The
            // ViewService is built inside the lambda so that it reads the edited configuration
            // there.
            Assert.Equal("<viewresult error=\"" + Resources.NOTCONFIGURED_MESSAGE + "\" />",
                CrmOnlineFixture.WithAppSetting("CrmOnlineOrganization", "", () => new ViewService().GetViewData("letmein", "contacts", null)));
        }
    }
}
