/*
 * Validates deployment datasets by walking each deployment row, then its file rows, then each
 * file's role rows, skipping rows marked deleted at every level. Findings go into a new
 * dsdValidation and are then written back onto the dataset rows through SetRowErrors. All old
 * errors are cleared first, so each run reflects only the current data. Validate and Validate2
 * follow the same path for the dsdDeployment and dsdDeployment2 dataset types. Each file row is
 * checked for having at least one role row.
 */
using System.Linq;
using System.ComponentModel.DataAnnotations;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public class DeploymentValidationClient
    {
        public dsdValidation Validate(dsdDeployment data, bool isServer)
        {
            // Clearing first removes errors left from earlier runs, including errors on rows that
            // now pass.
            DataSetHelper.ClearAllDataSetErrors(data);
            dsdValidation validationData = new dsdValidation();

            foreach (dsdDeployment.DeploymentRow DeploymentRow in data.Deployment)
                ValidateDeployment(DeploymentRow, validationData, isServer);

            // Copies the collected validation entries back onto the matching dataset rows.
            validationData.SetRowErrors(data, true);
            return validationData;
        }

        public dsdValidation Validate2(dsdDeployment2 data, bool isServer)
        {
            DataSetHelper.ClearAllDataSetErrors(data);
            dsdValidation validationData = new dsdValidation();

            foreach (dsdDeployment2.DeploymentRow DeploymentRow in data.Deployment)
                ValidateDeployment2(DeploymentRow, validationData, isServer);

            validationData.SetRowErrors(data, true);
            return validationData;
        }


        private void ValidateDeployment(dsdDeployment.DeploymentRow deploymentRow, dsdValidation validationData, bool isServer)
        {
            // Deleted rows are skipped before any of their child rows are read.
            if (deploymentRow.RowState == System.Data.DataRowState.Deleted) return;

            foreach (dsdDeployment.DeploymentFileRow fileRow in deploymentRow.GetDeploymentFileRows())
            {
                ValidateFiles(fileRow, validationData, isServer);
            }
        }

        private void ValidateDeployment2(dsdDeployment2.DeploymentRow deploymentRow, dsdValidation validationData, bool isServer)
        {
            if (deploymentRow.RowState == System.Data.DataRowState.Deleted) return;

            foreach (dsdDeployment2.DeploymentFileRow fileRow in deploymentRow.GetDeploymentFileRows())
            {
                ValidateFiles2(fileRow, validationData, isServer);
            }
        }


        private void ValidateFiles(dsdDeployment.DeploymentFileRow fileRow, dsdValidation validationData, bool isServer)
        {
            if (fileRow.RowState == System.Data.DataRowState.Deleted) return;

            // The file-level role check runs even when the file has no role rows, which is the
            // case the loop below cannot catch.
            ValidateRoles_AnyExist(fileRow, validationData);

            foreach (dsdDeployment.DeploymentFileRoleRow roleRow in fileRow.GetDeploymentFileRoleRows())
                ValidateRoles(roleRow, validationData, isServer);
        }

        private void ValidateFiles2(dsdDeployment2.DeploymentFileRow fileRow, dsdValidation validationData, bool isServer)
        {
            if (fileRow.RowState == System.Data.DataRowState.Deleted) return;

            ValidateRoles_AnyExist2(fileRow, validationData);

            foreach (dsdDeployment2.DeploymentFileRoleRow roleRow in fileRow.GetDeploymentFileRoleRows())
                ValidateRoles2(roleRow, validationData, isServer);
        }


        private void ValidateRoles(dsdDeployment.DeploymentFileRoleRow roleRow, dsdValidation validationData, bool isServer)
        {
            //no action for deleted roles
            if (roleRow.RowState == System.Data.DataRowState.Deleted)
            {
                 return;
            }
        }
        private void ValidateRoles2(dsdDeployment2.DeploymentFileRoleRow roleRow, dsdValidation validationData, bool isServer)
        {
            //no action for deleted roles
            if (roleRow.RowState == System.Data.DataRowState.Deleted)
            {
                return;
            }
        }


        public bool ValidateRoles_AnyExist(dsdDeployment.DeploymentFileRow fileRow, dsdValidation validationData)
        {
            // Both the row's own Title error and any earlier validation entry for that column are
            // cleared first, so a file that has gained a role since the last check loses its
            // error.
            fileRow.SetColumnError("Title", null);
            validationData.ClearValidation(fileRow, "Title");

            // A file with zero role rows adds one Error entry and a Title column error and returns
            // false. One or more roles returns true and leaves Title cleared.
            if (fileRow.GetDeploymentFileRoleRows().Count() <= 0)
            {
                validationData.AddValidation(ValidationType.Error, "Role is required", "Add a role for the deployment file.", fileRow, "Title");
                fileRow.SetColumnError("Title", "A role is required");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Same check as ValidateRoles_AnyExist, applied to dsdDeployment2 file rows.
        /// </summary>
        public bool ValidateRoles_AnyExist2(dsdDeployment2.DeploymentFileRow fileRow, dsdValidation validationData)
        {
            fileRow.SetColumnError("Title", null);
            validationData.ClearValidation(fileRow, "Title");

            if (fileRow.GetDeploymentFileRoleRows().Count() <= 0)
            {
                validationData.AddValidation(ValidationType.Error, "Role is required", "Add a role for the deployment file.", fileRow, "Title");
                fileRow.SetColumnError("Title", "A role is required");
                return false;
            }
            else
                return true;
        }
    }
}
