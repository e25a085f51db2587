/*
 * Both services' Utils.GetPropertyValue<int> must read a contact's status property as its integer
 * value, 2, not as its name.
 */
using Microsoft.Crm.Sdk;
using Xunit;

namespace Tests
{
    public class UtilsTests
    {
        [Fact]
        public void GetPropertyValueReadsAStatusCodeAsAnInteger()
        {
            var entity = new DynamicEntity("contact");
            entity.Properties.Add(new StatusProperty { Name = "statuscode", Value = new Status { Value = 2, name = "Inactive" } });

            Assert.Equal(2, AlvoZa.Crm.ExternalView.Service.Common.Utils.GetPropertyValue<int>(entity, "statuscode"));
            Assert.Equal(2, Ixrelor.Crm.ViewProxy.Service.Common.Utils.GetPropertyValue<int>(entity, "statuscode"));
        }
    }
}
