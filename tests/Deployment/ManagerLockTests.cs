/*
 * DeploymentManager and ReleaseManager each send the unlock to a different fake service. Each fake
 * stores its unlock calls in a static Unlocked list, one entry per call, written as the session
 * token and the lock token joined by "|". The tests clear these lists first because static lists
 * keep their contents from earlier tests.
 */
using System.Reflection;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Deployment.Admin;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Deployment
{
    /// <summary>
    /// Closing an editor releases the edit lock it holds, each through its own service. The
    /// managers build their WPF viewer in the constructor, so the tests take them without it and
    /// give them the data a load would have left.
    /// </summary>
    public class ManagerLockTests
    {
        public ManagerLockTests()
        {
            Fakes.Use(typeof(IDeployment3), typeof(FakeDeployment3));
            Fakes.Use(typeof(IRelease), typeof(FakeRelease));
            Cache.SessionToken = "lock-token";
        }

        /// <summary>
        /// GetUninitializedObject runs no constructor and no field initialisers, so only the named
        /// private field is set. The name must match exactly, because otherwise GetField returns
        /// null and SetValue throws.
        /// </summary>
        private static T Loaded<T>(string field, object data)
        {
            var manager = (T)FormatterServices.GetUninitializedObject(typeof(T));
            typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, data);
            return manager;
        }

        [Fact]
        public void DeploymentEditorUnlocksOnlyAnEditableDeployment()
        {
            FakeDeployment3.Unlocked.Clear();
            var readOnly = Loaded<DeploymentManager>("_deploymentData", new DeploymentData3 { Data = new dsdDeployment3(), LockToken = "D1" });
            // A read-only manager still reports a successful close but sends no unlock.
            readOnly.ReadOnly = true;
            Assert.True(readOnly.Close());
            Assert.Empty(FakeDeployment3.Unlocked);

            var editable = Loaded<DeploymentManager>("_deploymentData", new DeploymentData3 { Data = new dsdDeployment3(), LockToken = "D2" });
            Assert.True(editable.Close());
            // "lock-token" comes from Cache.SessionToken and "D2" from the loaded LockToken. Data
            // is null once the manager is closed.
            Assert.Equal(new[] { "lock-token|D2" }, FakeDeployment3.Unlocked);
            Assert.Null(editable.Data);
        }

        [Fact]
        public void ReleaseEditorUnlocksThroughTheReleaseService()
        {
            FakeDeployment3.Unlocked.Clear();
            FakeRelease.Unlocked.Clear();
            var manager = Loaded<ReleaseManager>("_releaseData", new ReleaseData { Data = new dsdRelease(), LockToken = "R1" });

            Assert.True(manager.Close());
            Assert.Equal(new[] { "lock-token|R1" }, FakeRelease.Unlocked);
            // The release unlock goes to FakeRelease only, and nothing reaches the deployment
            // service.
            Assert.Empty(FakeDeployment3.Unlocked);
            Assert.Null(manager.Data);
        }
    }
}
