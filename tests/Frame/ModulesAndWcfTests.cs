/*
 * Checks two Utility helpers: Modules.GetModulesSupporting, which is expected to return the
 * concrete types that implement every interface passed, and the WCF binding builders, which refuse
 * unknown URL schemes and apply the cached proxy settings. The proxy test writes the static
 * Cache.ProxyServer and Cache.ProxyAuthType and clears them in finally, so later tests see no
 * proxy even when an assertion fails.
 */
using System;
using System.ServiceModel;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Frame
{
    /// <summary>
    /// Module discovery over the program's assemblies, and the WCF binding chosen per address.
    /// </summary>
    public class ModulesAndWcfTests
    {
        [Fact]
        public void FindsTheConcreteTypesOfTheModuleAssembliesThatImplementAllInterfaces()
        {
            var types = Modules.GetModulesSupporting(typeof(ICacheStorage));

            Assert.Contains(typeof(StaticCacheStorage), types);
            // The interface itself must not appear in the result, only concrete types.
            Assert.DoesNotContain(typeof(ICacheStorage), types);
            // Adding IDisposable empties the result, so a type has to implement every interface
            // given, not just one of them.
            Assert.Empty(Modules.GetModulesSupporting(typeof(ICacheStorage), typeof(IDisposable)));
        }

        [Fact]
        public void UnknownSchemeIsRefused()
        {
            var ex = Assert.Throws<ArgumentException>(() => WCF.Create<ISession>("ftp://localhost/BRIVOVEX/"));
            Assert.Contains("Unknown protocol", ex.Message);
        }

        [Fact]
        public void ProxyOverrideRequiresHttpsAndSetsTheProxyCredentialType()
        {
            Cache.ProxyServer = "http://localhost:3128";
            Cache.ProxyAuthType = "2";
            try
            {
                // With the proxy set, a false first argument makes the builder throw, and a true
                // one gives Transport security with the proxy address and the credential type that
                // "2" selects.
                Assert.Throws<ApplicationException>(() => WCF.CreateHTTPBasicBinding(false, false));
                var binding = WCF.CreateHTTPBasicBinding(true, false);
                Assert.Equal(BasicHttpSecurityMode.Transport, binding.Security.Mode);
                Assert.Equal(HttpProxyCredentialType.Digest, binding.Security.Transport.ProxyCredentialType);
                Assert.Equal(new Uri("http://localhost:3128"), binding.ProxyAddress);
            }
            finally
            {
                Cache.ProxyServer = "";
                Cache.ProxyAuthType = "";
            }
        }
    }
}
