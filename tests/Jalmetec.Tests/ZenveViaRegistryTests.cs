using System.Net.Http;
using Microsoft.Win32;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.PersistentWebCall;
using Xunit;

namespace Jalmetec.Tests
{
    public class ZenveViaRegistryTests
    {
        private const string ZenveViaKey = @"SOFTWARE\ZenveViaTests\";
        private const string ProductKey = ZenveViaKey + @"Jalmetec\";

        public class Limits
        {
            public int Max { get; set; }
            public string Name { get; set; }
        }

        private class RegistryService : BrinefenRegistryServiceBase
        {
            public RegistryService() : base(ZenveViaRegistryTests.ProductKey, ZenveViaRegistryTests.ZenveViaKey, Registry.CurrentUser)
            {
            }

            public IProperty<Limits> LimitsProperty => CreateProperty<Limits>("Limits");
        }

        [Fact]
        public void TheUuidIsWrittenUnderTheNameTheInstallerReads()
        {
            try
            {
                Assert.True(new RegistryService().SetUuid("device-1").IsSuccess);

                // The installer reads "UUID"; Mono's registry tells value names apart by case.
                using (var key = Registry.CurrentUser.OpenSubKey(ProductKey))
                {
                    Assert.Equal("device-1", key.GetValue("UUID"));
                }

                Assert.Equal("device-1", new RegistryService().GetUuid().Value);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(ZenveViaKey, false);
            }
        }

        [Fact]
        public void ARetriedWebCallReplacesItsStoredEntry()
        {
            try
            {
                var service = new RegistryService();
                var call = new WebCall("http://127.0.0.1/device_api/device", HttpMethod.Put, "{}");
                Assert.True(service.PersistWebCall(call).IsSuccess);

                Assert.True(service.PersistWebCall(WebCall.IncreaseTimesTried(call)).IsSuccess);

                Assert.Equal(1, Assert.Single(service.GetPersistedWebCalls().Value).TimesTried);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(ZenveViaKey, false);
            }
        }

        [Fact]
        public void AJsonPropertyRoundTripsAndNullRemovesIt()
        {
            try
            {
                var property = new RegistryService().LimitsProperty;

                Assert.True(property.Set(new Limits { Max = 3, Name = "disk" }).IsSuccess);
                var read = property.Get();
                Assert.Equal(3, read.Value.Max);
                Assert.Equal("disk", read.Value.Name);

                Assert.True(property.Set(null).IsSuccess);
                Assert.True(property.Get().IsFailure);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(ZenveViaKey, false);
            }
        }
    }
}
