/*
 * Builds a deployment data set in memory with three files: one that has a role, one that has none,
 * and one deleted after AcceptChanges. It then runs DeploymentValidationClient3.Validate twice.
 * The first run must give a single "Role is required" finding, with the error on the role-less
 * file's Title column. After a role is added, the second run must give no findings and leave that
 * row without errors.
 */
using System;
using System.Data;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Deployment.Admin;
using Xunit;

namespace BRIVOVEX.Tests.Deployment
{
    /// <summary>
    /// The deployment editor's validation (DeploymentManager.Val): every file needs a role
    /// (permission); the error points at the file's Title and is cleared once a role is added.
    /// </summary>
    public class DeploymentValidationTests
    {
        [Fact]
        public void FileWithoutRoleIsAnErrorOnItsTitleUntilARoleIsAdded()
        {
            var data = new dsdDeployment3();
            var deployment = data.Deployment.AddDeploymentRow(5, "Client", "", true, "", "1.0.0.0", DateTime.Today, DateTime.Now, "jdoe", DateTime.Now, "jdoe", false, "", "", false, "");
            // A fixed date used for both date columns of every file row below.
            var date = new DateTime(1753, 1, 1);
            var withRole = data.DeploymentFile.AddDeploymentFileRow(deployment, 1, "a.dll", "", "a.dll", "a.dll", 0, date, "", "", true, false, true, false, date);
            data.DeploymentFilePermission.AddDeploymentFilePermissionRow(withRole, "Public");
            var withoutRole = data.DeploymentFile.AddDeploymentFileRow(deployment, 1, "b.dll", "", "b.dll", "b.dll", 0, date, "", "", true, false, true, false, date);
            var deleted = data.DeploymentFile.AddDeploymentFileRow(deployment, 1, "c.dll", "", "c.dll", "c.dll", 0, date, "", "", true, false, true, false, date);
            // AcceptChanges comes before Delete so that the third file stays in the table as a row
            // in Deleted state instead of being removed outright.
            data.AcceptChanges();
            deleted.Delete();

            var client = new DeploymentValidationClient3();
            var validation = client.Validate(data, false);

            Assert.True(validation.HasValidationErrors());
            Assert.Equal(1, validation.Validation.Count);
            Assert.Equal("Role is required", validation.Validation[0].Name);
            Assert.Equal("", withRole.GetColumnError("Title"));
            Assert.NotEqual("", withoutRole.GetColumnError("Title"));

            // Adding the missing role and validating again must reset HasErrors on the row, so
            // Validate clears the column error that an earlier run set.
            data.DeploymentFilePermission.AddDeploymentFilePermissionRow(withoutRole, "Public");
            validation = client.Validate(data, false);
            Assert.False(validation.HasValidationErrors());
            Assert.False(withoutRole.HasErrors);
        }
    }
}
