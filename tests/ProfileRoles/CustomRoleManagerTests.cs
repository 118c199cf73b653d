/*
 * Tests the custom role manager's change check and its lock release on close, with a fake role
 * service registered by type and a session token set in the cache. The constructor runs before
 * each test, so each test starts with the fake's static record of released locks cleared. The
 * first test edits a role dataset bound to the manager and compares the dataset's own change flag
 * with the manager's. The second test closes read-only and editable managers and checks which lock
 * tokens reach the service.
 */
using System;
using System.Collections.Generic;
using BRIVOVEX.Core.CustomRole;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.ProfileRoles
{
    /// <summary>
    /// The custom role editor's paths that run without WPF: whether closing asks to save, and the
    /// release of the server lock on close.
    /// </summary>
    public class CustomRoleManagerTests
    {
        public CustomRoleManagerTests()
        {
            Fakes.Use(typeof(ICustomRole), typeof(FakeCustomRole));
            Cache.SessionToken = "custom-role-token";
            // The list is static and shared by every test, so tokens recorded by an earlier test
            // would otherwise still be in it.
            FakeCustomRole.Unlocked.Clear();
        }

        [Fact]
        public void KeysStampedBackUnchangedAreNoChangeAndAReadOnlyCopyNeverHasChanges()
        {
            var data = new dsdCustomRole();
            // The values are added in the table's column order.
            var role = (dsdCustomRole.CustomRoleRow)data.CustomRole.Rows.Add(5L, "Clerks", "", 3L);
            var manager = new CustomRoleManager();
            manager.Payload.Data = data;
            var systemRole = manager.AddCustomRoleSystemRoleRow(data.CustomRoleSystemRole, role);
            systemRole.SystemRoleKey = "OrderEntry";
            // After this the current values count as the originals, so later assignments are
            // compared against "OrderEntry".
            data.AcceptChanges();

            // The editor stamps the key on the rows it links to its tree.
            systemRole.SystemRoleKey = "OrderEntry";
            // Writing the same value again still marks the row modified, so the dataset reports a
            // change; the manager does not, so its check goes beyond row state.
            Assert.True(data.HasChanges());
            Assert.False(manager.HasChanges());

            role.Name = "Senior clerks";
            Assert.True(manager.HasChanges());
            manager.ReadOnly = true;
            // The name edit is still in the dataset, but a read-only manager reports no changes at
            // all.
            Assert.False(manager.HasChanges());
        }

        [Fact]
        public void CloseReleasesOnlyTheLockOfAnEditableCopyAndOnlyOnce()
        {
            var manager = new CustomRoleManager();
            manager.Payload.LockToken = "read-only-lock";
            manager.ReadOnly = true;
            manager.Close();
            // Although a lock token is set, a read-only close asks the service to release nothing.
            Assert.Empty(FakeCustomRole.Unlocked);

            manager.ReadOnly = false;
            manager.Payload.LockToken = "lock-7";
            manager.Close();
            // The second close records nothing more, so exactly one token is expected.
            manager.Close();
            Assert.Equal(new[] { "lock-7" }, FakeCustomRole.Unlocked.ToArray());
        }
    }

    /// <summary>A custom role service recording the lock tokens it was asked to release.</summary>
    public class FakeCustomRole : ICustomRole
    {
        /// <summary>
        /// The test registers only the type, never an instance, so the record has to be static for
        /// the test to read it.
        /// </summary>
        public static readonly List<string> Unlocked = new List<string>();

        /// <summary>
        /// Only the lock token is recorded; the session token is ignored.
        /// </summary>
        public void UnlockCustomRole(string Token, string LockToken) { Unlocked.Add(LockToken); }

        /// <summary>
        /// Every other member throws, so any call the tests do not expect makes them fail.
        /// </summary>
        public dsdCustomRole LoadCustomRolesWithSystemRole(string token, string systemRoleKey) { throw new NotSupportedException(); }
        public dsdCustomRole LoadCustomRoleList(string token) { throw new NotSupportedException(); }
        public dsdCustomRole LoadCustomRoleListByProfileTree(string token, long profileID) { throw new NotSupportedException(); }
        public CustomRolePayload LoadCustomRole(string Token, long CustomRoleID, bool ReadOnly) { throw new NotSupportedException(); }
        public CustomRolePayload SaveCustomRole(string Token, CustomRolePayload Payload, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void DeleteCustomRole(string Token, long CustomRoleID) { throw new NotSupportedException(); }
        public CustomRolePayload DeleteCustomRoleSystemRole(string token, long customRoleID, string systemRoleKey) { throw new NotSupportedException(); }
    }
}
