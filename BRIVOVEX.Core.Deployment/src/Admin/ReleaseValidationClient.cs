/*
 * Checks a release dataset and returns its findings as a ValidationCollection. Validate first
 * clears existing row errors, then passes every Release row to ValidateRelease. That method skips
 * deleted rows and records an Error-level ReleaseKey_Required item when the key is null or empty.
 * The lookup rows of each Release row are then visited, with deleted ones skipped.
 */
using BRIVOVEX.Core;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Validations;
using System;
using System.Data;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public class ReleaseValidationClient
    {
        public ValidationCollection Validate(dsdRelease Data, bool IsServer)
        {
            DataSetHelper.ClearAllDataSetErrors(Data);
            ValidationCollection ValidationData = new ValidationCollection();

            foreach (var customerRow in Data.Release)
                ValidateRelease(customerRow, ValidationData, IsServer);

            return ValidationData;
        }

        private void ValidateRelease(dsdRelease.ReleaseRow ReleaseRow, ValidationCollection ValidationData, bool IsServer)
        {
            if (ReleaseRow.RowState == DataRowState.Deleted)
                return;

            if (String.IsNullOrEmpty(ReleaseRow.ReleaseKey))
            {
                // The item is located by table name and row index, so a keyless second row yields
                // index 1.
                ValidationData.AddValidation("BRIVOVEX", "ReleaseAdmin", "ReleaseKey_Required",
                    ReleaseRow.Table.TableName, ReleaseRow.Table.Rows.IndexOf(ReleaseRow),
                    "ReleaseKey", ValidationType.Error, "");
            }

            foreach (var LookupRow in ReleaseRow.GetReleaseLookupRows())
            {
                ValidateLookupRows(LookupRow, ValidationData, IsServer);
            }
        }

        private void ValidateLookupRows(dsdRelease.ReleaseLookupRow LookupRow, ValidationCollection validationData, bool isServer)
        {
            if (LookupRow.RowState == DataRowState.Deleted)
                return;
        }
    }
}
