using System;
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
    }

    public class WCFCacheTests
    {
        [Fact]
        public void AnEntryIsGoneOnceItExpires()
        {
            WCFCache.Current.Insert("live", "value", DateTime.Now.AddMinutes(1));
            WCFCache.Current.Insert("expired", "value", DateTime.Now.AddSeconds(-1));

            Assert.Equal("value", WCFCache.Current["live"]);
            Assert.Null(WCFCache.Current["expired"]);
        }
    }
}
