/*
 * Checks a deployment dataset on the client and reports problems as validation rows. Validate
 * first clears old row errors. It then walks each deployment row, its file rows and each file's
 * permission rows, skipping deleted rows at every level. The check that records anything requires
 * each file to have at least one permission row. A failure is stored both in the validation
 * dataset and as a column error on the file's Title column, and row errors are then reapplied from
 * the validation dataset.
 */
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public class DeploymentValidationClient3
    {
        /// <summary>
        /// Builds and returns a new validation dataset on each call; DeploymentManager stores it as
        /// the current validation data. Clearing first keeps errors from an earlier run from
        /// lingering on rows that now pass.
        /// </summary>
        public dsdValidation Validate(dsdDeployment3 data, bool isServer)
        {
            //2. Clear any row level errors.
            DataSetHelper.ClearAllDataSetErrors(data);

            //3. Pre-populate with dataset contents.
            dsdValidation validationData = new dsdValidation();

            //4. Since the validation may be complex, provide a method for each sub-dataset.
            foreach (dsdDeployment3.DeploymentRow row in data.Deployment)
                ValidateDeployment(row, validationData, isServer);

            //5. Assign row errors.
            validationData.SetRowErrors(data, true);

            //6. Return the validation dataset.
            return validationData;
        }
        private void ValidateDeployment(dsdDeployment3.DeploymentRow deploymentRow, dsdValidation validationData, bool isServer)
        {
            //0. Ignore deleted rows.
            if (deploymentRow.RowState == System.Data.DataRowState.Deleted) return;

            //1. Validate Files Section.
            foreach (var lineItem in deploymentRow.GetDeploymentFileRows())
            {
                ValidateFiles(lineItem, validationData, isServer);
            }
        }
        private void ValidateFiles(dsdDeployment3.DeploymentFileRow fileRow, dsdValidation validationData, bool isServer)
        {
            //0. Ignore deleted rows.
            if (fileRow.RowState == System.Data.DataRowState.Deleted) return;

            // The boolean result is not used here; the outcome is carried by the validation rows
            // and the column error.
            ValidateRoles_AnyExist3(fileRow, validationData);

            //2. Validate Roles Section.
            foreach (var roleRow in fileRow.GetDeploymentFilePermissionRows())
            {
                ValidateRoles(roleRow, validationData, isServer);
            }
        }
        private void ValidateRoles(dsdDeployment3.DeploymentFilePermissionRow roleRow, dsdValidation validationData, bool isServer)
        {
            //0. Ignore deleted rows.
            if (roleRow.RowState == System.Data.DataRowState.Deleted) return;
        }

        #region Validation Methods
        /// <summary>
        /// Clears both the column error and the validation entry for Title before checking, so a
        /// call made after a role is added removes the earlier error. A file with zero permission
        /// rows gets an Error-type entry and returns false; one or more rows returns true.
        /// </summary>
        public bool ValidateRoles_AnyExist3(dsdDeployment3.DeploymentFileRow fileRow, dsdValidation validationData)
        {
            //0. Clear previous errors.
            fileRow.SetColumnError("Title", null);
            validationData.ClearValidation(fileRow, "Title");

            //1. Validate
            if (fileRow.GetDeploymentFilePermissionRows().Count() <= 0)
            {
                validationData.AddValidation(ValidationType.Error, "Role is required",
                                   "Add a role for the deployment file.", fileRow, "Title");
                fileRow.SetColumnError("Title", "A role is required");
                return false;
            }
            return true;
        }
        #endregion
    }
}
