/*
 * Tests the CRM Online query manager and the WCF cache directly. Connect is tried with one
 * accepted set of credentials, then with a wrong password and with a wrong organization. The
 * success flag, the organization detail and the message must all agree. FetchXml is asked for
 * one-record pages of active contacts.
 */
using System;
using System.Xml.Linq;
using AlvoZa.Crm.ExternalView.Service.Caching;
using AlvoZa.Crm.ExternalView.Service.Crm;
using Xunit;

namespace Tests
{
    [Collection("CrmOnline")]
    public class CrmOnlineQueryManagerTests
    {
        [Theory]
        [InlineData("admin@alvoza.example", "Sample#2010", "AlvoZaSample", true)]
        [InlineData("admin@alvoza.example", "Sample#2011", "AlvoZaSample", false)]
        [InlineData("admin@alvoza.example", "Sample#2010", "Elsewhere", false)]
        public void ConnectAcceptsOnlyTheCredentialsCrmOnlineLists(string username, string password, string organization, bool accepted)
        {
            ConnectionResult result = new CrmOnlineQueryManager().Connect(username, password, organization);

            Assert.Equal(accepted, result.IsSuccess);
            Assert.Equal(accepted, result.OrgDetail != null);
            Assert.Equal(accepted, string.IsNullOrEmpty(result.Message));
        }

        /// <summary>
        /// With one record per page, page 4 still returns a contact and page 5 returns null. So
        /// there are four active contacts, and a request past the end gives no page.
        /// </summary>
        [Theory]
        [InlineData(1, "Alice Brown")]
        [InlineData(3, "Carol White")]
        [InlineData(4, "Eve Grey")]
        [InlineData(5, null)]
        public void FetchXmlPagesThroughThePagingCookies(int pageNo, string name)
        {
            const string fetchXml = "<fetch mapping=\"logical\"><entity name=\"contact\"><attribute name=\"fullname\" />" +
                "<filter type=\"and\"><condition attribute=\"statecode\" operator=\"eq\" value=\"0\" /></filter></entity></fetch>";

            XElement page = new CrmOnlineQueryManager().FetchXml(fetchXml, pageNo, 1);

            // A null page is passed through as null, so it can be compared with the expected null
            // name.
            Assert.Equal(name, page == null ? null : (string)page.Element("result").Element("fullname"));
        }
    }

    public class WCFCacheTests
    {
        [Fact]
        public void AnEntryIsGoneOnceItExpires()
        {
            WCFCache.Current.Insert("live", "value", DateTime.Now.AddMinutes(1));
            // This entry is inserted with an expiry already in the past, so the indexer must
            // return null for it.
            WCFCache.Current.Insert("expired", "value", DateTime.Now.AddSeconds(-1));

            Assert.Equal("value", WCFCache.Current["live"]);
            Assert.Null(WCFCache.Current["expired"]);
        }
    }
}
