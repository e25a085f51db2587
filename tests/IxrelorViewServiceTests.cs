/*
 * Tests the Ixrelor view proxy service, which is called with a username instead of a password,
 * against the shared CrmOnline fixture. The owner of the contacts view gets pages of at most three
 * rows. Non-owners and an empty username are refused with the invalid-user error. A blank
 * CrmOnlineUserId setting is reported as not configured.
 */
using AlvoZa.Crm.ExternalView.Service.Properties;
using Xunit;
using ViewService = Ixrelor.Crm.ViewProxy.Service.ViewService;

namespace Tests
{
    [Collection("CrmOnline")]
    public class IxrelorViewServiceTests
    {
        private readonly ViewService service = new ViewService();

        [Fact]
        public void GetViewDataReturnsTheOwnersViewAtTheRecordLimit()
        {
            string data = service.GetViewData("jsmith@alvoza.example", "contacts");

            string[] names;
            var result = CrmOnlineFixture.Parse(data, out names);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><viewresult", data);
            Assert.Equal(new[] { "Alice Brown", "Bob Green", "Carol White" }, names);
            Assert.Equal("true", (string)result.Attribute("morerecords"));
        }

        /// <summary>
        /// Page 1 holds three rows with more to come. Page 2 holds the single remaining row, with
        /// morerecords false. Page 3 has no rows and gives an empty viewresult.
        /// </summary>
        [Theory]
        [InlineData(2, "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><viewresult morerecords=\"false\" recordcount=\"1\">")]
        [InlineData(3, "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><viewresult />")]
        public void GetPagedViewDataPagesAtTheRecordLimit(int page, string start)
        {
            Assert.StartsWith(start, service.GetPagedViewData("jsmith@alvoza.example", "contacts", page));
        }

        [Theory]
        [InlineData("mjones@alvoza.example")]
        [InlineData("nobody@alvoza.example")]
        [InlineData("")]
        public void AUserWhoDoesNotOwnTheViewIsRefused(string username)
        {
            Assert.Equal("<viewresult error=\"" + Resources.INVALIDUSER_MESSAGE + "\" />",
                service.GetViewData(username, "contacts"));
        }

        [Fact]
        public void MissingCrmOnlineSettingsAreReported()
        {
            Assert.Equal("<viewresult error=\"" + Resources.NOTCONFIGURED_MESSAGE + "\" />",
                CrmOnlineFixture.WithAppSetting("CrmOnlineUserId", "", () => new ViewService().GetPagedViewData("jsmith@alvoza.example", "contacts", 1)));
        }
    }
}
