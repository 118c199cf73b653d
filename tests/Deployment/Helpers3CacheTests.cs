using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Deployment
{
    /// <summary>
    /// The deployment lists the editors and converters read through Helpers3 come from the service
    /// once and stay in Cache until a save clears them.
    /// </summary>
    public class Helpers3CacheTests
    {
        public Helpers3CacheTests()
        {
            Fakes.Use(typeof(IDeployment3), typeof(FakeDeployment3));
            Cache.SessionToken = "deploy-token";
            Helpers3.ClearCache();
        }

        [Fact]
        public void ListsAreReadOnceUntilClearCache()
        {
            int reads = FakeDeployment3.AllDeploymentsCalls;
            var first = Helpers3.GetAllDeployments();
            Assert.Same(first, Helpers3.GetAllDeployments());
            Assert.Equal(reads + 1, FakeDeployment3.AllDeploymentsCalls);

            Helpers3.ClearCache();
            Assert.NotSame(first, Helpers3.GetAllDeployments());
            Assert.Equal(reads + 2, FakeDeployment3.AllDeploymentsCalls);
        }
    }
}
