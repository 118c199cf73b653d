/*
 * Checks the rows of an automated report data set and records each problem in two places: as a
 * column error on the offending DataRow and as an entry in a dsdValidation. Validate walks report,
 * parameter, query, e-mail delivery and FTP delivery rows in that order, skips deleted ones and
 * calls one check per column. Each check clears the column or columns it tests before testing
 * them, so a rerun starts from a cleared state. Columns that depend on each other share a helper
 * or a check, so editing either one re-evaluates the pair.
 */
using System;
using System.Data;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// Checks an automated report: its name, profile, schedule and active period, the zip file
    /// name, the delivery e-mail addresses, the parameter names, the queries' output type and SQL,
    /// and the FTP deliveries' host, user and temporary suffix (required values, dates in order).
    /// Errors are written both as row column errors and as entries in the dsdValidation.
    /// </summary>
    public class AutoReportValidationClient
    {
        /// <summary>
        /// Errors from earlier runs are cleared first; deleted rows are skipped.
        /// </summary>
        public dsdValidation Validate(dsdAutoReport data, bool isServer)
        {
            DataSetHelper.ClearAllDataSetErrors(data);
            // A fresh set is made on each call, so the returned set holds only this run's entries,
            // while the rows keep their column errors after the method returns.
            dsdValidation validationData = new dsdValidation();

            // No check reads any row but its own, so the order of these loops does not change the
            // outcome.
            foreach (dsdAutoReport.Rpt_ReportRow reportRow in data.Rpt_Report)
            {
                // Reading column values of a deleted DataRow throws, so deleted rows must be
                // skipped before any check touches them.
                if (reportRow.RowState == DataRowState.Deleted) continue;
                // ActiveFrom and ActiveTo both run the shared period check. When ActiveFrom is
                // later than ActiveTo, the first call records the error on ActiveFrom. The second
                // call then clears both and records it on ActiveTo, so after Validate only
                // ActiveTo carries it.
                ValidateReport_ActiveFrom(reportRow, validationData);
                ValidateReport_ActiveTo(reportRow, validationData);
                ValidateReport_Description(reportRow, validationData);
                ValidateReport_ErrorEmailBody(reportRow, validationData);
                ValidateReport_ErrorEmailFrom(reportRow, validationData);
                ValidateReport_ErrorEmailSubject(reportRow, validationData);
                ValidateReport_ErrorEmailTo(reportRow, validationData);
                ValidateReport_IsEnabled(reportRow, validationData);
                // This runs the zip file name check, and the ZipfileName call below runs it again;
                // the second run clears the first's result before testing, so one entry remains.
                ValidateReport_IsOutputZipfile(reportRow, validationData);
                ValidateReport_IsRunning(reportRow, validationData);
                ValidateReport_LastCompletedOn(reportRow, validationData);
                ValidateReport_LastRunOn(reportRow, validationData);
                ValidateReport_Name(reportRow, validationData);
                ValidateReport_ProfileID(reportRow, validationData);
                ValidateReport_ScheduleID(reportRow, validationData);
                ValidateReport_ZipfileName(reportRow, validationData);
            }
            // Parameters are checked one row at a time with no comparison across rows, so two
            // parameters with the same name both pass.
            foreach (dsdAutoReport.Rpt_ReportParameterRow parameterRow in data.Rpt_ReportParameter)
            {
                if (parameterRow.RowState == DataRowState.Deleted) continue;
                ValidateReportParameter_IsPassedToQuery(parameterRow, validationData);
                ValidateReportParameter_ParameterName(parameterRow, validationData);
                ValidateReportParameter_ParameterValue(parameterRow, validationData);
            }
            // Of the query columns, only ReportOutputTypeKey and SQLQuery have rules.
            foreach (dsdAutoReport.Rpt_ReportQueryRow queryRow in data.Rpt_ReportQuery)
            {
                if (queryRow.RowState == DataRowState.Deleted) continue;
                ValidateReportQuery_FilePrefix(queryRow, validationData);
                ValidateReportQuery_FileSuffix(queryRow, validationData);
                ValidateReportQuery_ReportOutputTypeKey(queryRow, validationData);
                ValidateReportQuery_SheetCell(queryRow, validationData);
                ValidateReportQuery_SheetName(queryRow, validationData);
                ValidateReportQuery_SQLQuery(queryRow, validationData);
                ValidateReportQuery_SQLQueryConnectString(queryRow, validationData);
                ValidateReportQuery_SQLQueryTimeoutSeconds(queryRow, validationData);
                ValidateReportQuery_TemplateData(queryRow, validationData);
                ValidateReportQuery_UseUniqueFilename(queryRow, validationData);
            }
            // FromAddress and ToAddress must be non-blank; CCAddress and BCCAddress may be blank.
            foreach (dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow in data.Rpt_ReportDeliveryEmail)
            {
                if (emailRow.RowState == DataRowState.Deleted) continue;
                ValidateReportDeliveryEmail_AttachReport(emailRow, validationData);
                ValidateReportDeliveryEmail_BCCAddress(emailRow, validationData);
                ValidateReportDeliveryEmail_Body(emailRow, validationData);
                ValidateReportDeliveryEmail_CCAddress(emailRow, validationData);
                ValidateReportDeliveryEmail_FromAddress(emailRow, validationData);
                ValidateReportDeliveryEmail_Subject(emailRow, validationData);
                ValidateReportDeliveryEmail_ToAddress(emailRow, validationData);
            }
            // Host and Username are always required, and TempSuffix only with the temporary put
            // method; Port, Password and Folder have no rule.
            foreach (dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow in data.Rpt_ReportDeliveryFTP)
            {
                if (ftpRow.RowState == DataRowState.Deleted) continue;
                ValidateReportDeliveryFTP_Folder(ftpRow, validationData);
                ValidateReportDeliveryFTP_Host(ftpRow, validationData);
                ValidateReportDeliveryFTP_OverwriteExistingFile(ftpRow, validationData);
                ValidateReportDeliveryFTP_Password(ftpRow, validationData);
                ValidateReportDeliveryFTP_Port(ftpRow, validationData);
                ValidateReportDeliveryFTP_TempSuffix(ftpRow, validationData);
                ValidateReportDeliveryFTP_UsePassiveTransfer(ftpRow, validationData);
                ValidateReportDeliveryFTP_Username(ftpRow, validationData);
                // This repeats the TempSuffix check just made; the repeat clears before testing,
                // so the outcome and the single entry stay the same.
                ValidateReportDeliveryFTP_UseTempPutMethod(ftpRow, validationData);
            }
            // The set is returned whether or not errors were found. The checks' boolean results
            // are discarded here, so callers learn of failures from this set or from the row
            // column errors.
            return validationData;
        }

        /// <summary>
        /// Each check first clears its own column error and validation entry, so it can be run
        /// alone after an edit. Columns without a rule only clear.
        /// </summary>
        public bool ValidateReport_ActiveFrom(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            // This shares ValidateActivePeriod with ActiveTo, so an edit to either date
            // re-evaluates the pair; a failure found here is recorded on ActiveFrom.
            return ValidateActivePeriod(reportRow, validationData, "ActiveFrom");
        }

        public bool ValidateReport_ActiveTo(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            // This is the same period check, but a failure found here is recorded on ActiveTo.
            return ValidateActivePeriod(reportRow, validationData, "ActiveTo");
        }

        public bool ValidateReport_Description(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("Description", null);
            validationData.ClearValidation(reportRow, "Description");
            return true;
        }

        public bool ValidateReport_ErrorEmailBody(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("ErrorEmailBody", null);
            validationData.ClearValidation(reportRow, "ErrorEmailBody");
            return true;
        }

        public bool ValidateReport_ErrorEmailFrom(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            // With required false, ValidateAddresses returns true for blank and non-blank input
            // alike, so this check never records an error.
            return ValidateAddresses(reportRow, validationData, "ErrorEmailFrom", "Error Email From", reportRow.ErrorEmailFrom, false);
        }

        public bool ValidateReport_ErrorEmailSubject(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("ErrorEmailSubject", null);
            validationData.ClearValidation(reportRow, "ErrorEmailSubject");
            return true;
        }

        public bool ValidateReport_ErrorEmailTo(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            // This is optional in the same way, so it always returns true.
            return ValidateAddresses(reportRow, validationData, "ErrorEmailTo", "Error Email To", reportRow.ErrorEmailTo, false);
        }

        public bool ValidateReport_IsEnabled(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("IsEnabled", null);
            validationData.ClearValidation(reportRow, "IsEnabled");
            return true;
        }

        public bool ValidateReport_IsOutputZipfile(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            // The zip file name is required only while zip output is on, so switching it rechecks the name.
            return ValidateReport_ZipfileName(reportRow, validationData);
        }

        public bool ValidateReport_IsRunning(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("IsRunning", null);
            validationData.ClearValidation(reportRow, "IsRunning");
            return true;
        }

        public bool ValidateReport_LastCompletedOn(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("LastCompletedOn", null);
            validationData.ClearValidation(reportRow, "LastCompletedOn");
            return true;
        }

        public bool ValidateReport_LastRunOn(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("LastRunOn", null);
            validationData.ClearValidation(reportRow, "LastRunOn");
            return true;
        }

        public bool ValidateReport_Name(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("Name", null);
            validationData.ClearValidation(reportRow, "Name");

            // Null and empty both fail; a name of only spaces is not empty and passes.
            if (string.IsNullOrEmpty(reportRow.Name))
            {
                // The row and column given here are the same pair that the clearing calls at the
                // top of this check receive.
                validationData.AddValidation(ValidationType.Error, "Report Name is Required", "The Report Name cannot be blank.", reportRow, "Name");
                // The row carries only the short title; the longer text lives in the validation
                // entry alone.
                reportRow.SetColumnError("Name", "Report Name is Required");
                // Validate ignores this result; a caller running this one check after an edit can
                // act on it.
                return false;
            }
            return true;
        }

        public bool ValidateReport_ProfileID(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("ProfileID", null);
            validationData.ClearValidation(reportRow, "ProfileID");

            // Zero or a negative ID counts as no profile chosen; any positive ID passes without
            // any test of whether that profile exists.
            if (reportRow.ProfileID <= 0)
            {
                validationData.AddValidation(ValidationType.Error, "Profile is Required", "The Profile cannot be blank.", reportRow, "ProfileID");
                reportRow.SetColumnError("ProfileID", "Profile is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReport_ScheduleID(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            reportRow.SetColumnError("ScheduleID", null);
            validationData.ClearValidation(reportRow, "ScheduleID");

            // This follows the same rule as ProfileID: an ID of 0 fails and an ID of 1 passes.
            if (reportRow.ScheduleID <= 0)
            {
                validationData.AddValidation(ValidationType.Error, "Schedule is Required", "The Schedule cannot be blank.", reportRow, "ScheduleID");
                reportRow.SetColumnError("ScheduleID", "Schedule is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReport_ZipfileName(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData)
        {
            // ZipfileName is cleared even when the check was started from IsOutputZipfile, so
            // turning zip output off removes an earlier missing-name error.
            reportRow.SetColumnError("ZipfileName", null);
            validationData.ClearValidation(reportRow, "ZipfileName");

            // A name from the filename query replaces the typed one.
            if (reportRow.IsOutputZipfile && !reportRow.IsZipfileSql && string.IsNullOrEmpty(reportRow.ZipfileName))
            {
                // This is reached, for example, with IsOutputZipfile true, IsZipfileSql false and
                // ZipfileName empty. Setting IsZipfileSql to true lets the same blank name pass,
                // and with IsOutputZipfile false no name is needed at all.
                validationData.AddValidation(ValidationType.Error, "Zip Filename is Required", "The Zip Filename cannot be blank.", reportRow, "ZipfileName");
                reportRow.SetColumnError("ZipfileName", "Zip Filename is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportParameter_IsPassedToQuery(dsdAutoReport.Rpt_ReportParameterRow parameterRow, dsdValidation validationData)
        {
            parameterRow.SetColumnError("IsPassedToQuery", null);
            validationData.ClearValidation(parameterRow, "IsPassedToQuery");
            return true;
        }

        public bool ValidateReportParameter_ParameterName(dsdAutoReport.Rpt_ReportParameterRow parameterRow, dsdValidation validationData)
        {
            parameterRow.SetColumnError("ParameterName", null);
            validationData.ClearValidation(parameterRow, "ParameterName");

            // Blank names fail; the name's form and its uniqueness within the report are not
            // checked.
            if (string.IsNullOrEmpty(parameterRow.ParameterName))
            {
                // The title and text follow the pattern of every other required column: the label
                // plus "is Required", and "The" plus the label plus "cannot be blank".
                validationData.AddValidation(ValidationType.Error, "Parameter Name is Required", "The Parameter Name cannot be blank.", parameterRow, "ParameterName");
                parameterRow.SetColumnError("ParameterName", "Parameter Name is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportParameter_ParameterValue(dsdAutoReport.Rpt_ReportParameterRow parameterRow, dsdValidation validationData)
        {
            parameterRow.SetColumnError("ParameterValue", null);
            validationData.ClearValidation(parameterRow, "ParameterValue");
            return true;
        }

        public bool ValidateReportQuery_FilePrefix(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("FilePrefix", null);
            validationData.ClearValidation(queryRow, "FilePrefix");
            return true;
        }

        public bool ValidateReportQuery_FileSuffix(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("FileSuffix", null);
            validationData.ClearValidation(queryRow, "FileSuffix");
            return true;
        }

        public bool ValidateReportQuery_ReportOutputTypeKey(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("ReportOutputTypeKey", null);
            validationData.ClearValidation(queryRow, "ReportOutputTypeKey");

            // Only presence is checked: any non-empty key passes, whether or not it names a known
            // output type.
            if (string.IsNullOrEmpty(queryRow.ReportOutputTypeKey))
            {
                validationData.AddValidation(ValidationType.Error, "Output Type is Required", "The Output Type cannot be blank.", queryRow, "ReportOutputTypeKey");
                queryRow.SetColumnError("ReportOutputTypeKey", "Output Type is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportQuery_SheetCell(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("SheetCell", null);
            validationData.ClearValidation(queryRow, "SheetCell");
            return true;
        }

        public bool ValidateReportQuery_SheetName(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("SheetName", null);
            validationData.ClearValidation(queryRow, "SheetName");
            return true;
        }

        public bool ValidateReportQuery_SQLQuery(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("SQLQuery", null);
            validationData.ClearValidation(queryRow, "SQLQuery");

            // Only presence is checked; the SQL text is neither parsed nor run here.
            if (string.IsNullOrEmpty(queryRow.SQLQuery))
            {
                validationData.AddValidation(ValidationType.Error, "SQL Query is Required", "The SQL Query cannot be blank.", queryRow, "SQLQuery");
                queryRow.SetColumnError("SQLQuery", "SQL Query is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportQuery_SQLQueryConnectString(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("SQLQueryConnectString", null);
            validationData.ClearValidation(queryRow, "SQLQueryConnectString");
            return true;
        }

        public bool ValidateReportQuery_SQLQueryTimeoutSeconds(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("SQLQueryTimeoutSeconds", null);
            validationData.ClearValidation(queryRow, "SQLQueryTimeoutSeconds");
            // The timeout is not read, so zero or negative values pass.
            return true;
        }

        public bool ValidateReportQuery_TemplateData(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("TemplateData", null);
            validationData.ClearValidation(queryRow, "TemplateData");
            return true;
        }

        public bool ValidateReportQuery_UseUniqueFilename(dsdAutoReport.Rpt_ReportQueryRow queryRow, dsdValidation validationData)
        {
            queryRow.SetColumnError("UseUniqueFilename", null);
            validationData.ClearValidation(queryRow, "UseUniqueFilename");
            return true;
        }

        public bool ValidateReportDeliveryEmail_AttachReport(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            emailRow.SetColumnError("AttachReport", null);
            validationData.ClearValidation(emailRow, "AttachReport");
            return true;
        }

        public bool ValidateReportDeliveryEmail_BCCAddress(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            // BCC is optional, so this check returns true for any value.
            return ValidateAddresses(emailRow, validationData, "BCCAddress", "BCC Address", emailRow.BCCAddress, false);
        }

        public bool ValidateReportDeliveryEmail_Body(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            emailRow.SetColumnError("Body", null);
            validationData.ClearValidation(emailRow, "Body");
            return true;
        }

        public bool ValidateReportDeliveryEmail_CCAddress(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            return ValidateAddresses(emailRow, validationData, "CCAddress", "CC Address", emailRow.CCAddress, false);
        }

        public bool ValidateReportDeliveryEmail_FromAddress(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            // Required: a blank From address fails, and the label From Address produces the title
            // and text of the entry.
            return ValidateAddresses(emailRow, validationData, "FromAddress", "From Address", emailRow.FromAddress, true);
        }

        public bool ValidateReportDeliveryEmail_Subject(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            emailRow.SetColumnError("Subject", null);
            validationData.ClearValidation(emailRow, "Subject");
            return true;
        }

        public bool ValidateReportDeliveryEmail_ToAddress(dsdAutoReport.Rpt_ReportDeliveryEmailRow emailRow, dsdValidation validationData)
        {
            // Required like FromAddress; any non-empty text passes, whatever its form.
            return ValidateAddresses(emailRow, validationData, "ToAddress", "To Address", emailRow.ToAddress, true);
        }

        public bool ValidateReportDeliveryFTP_Folder(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("Folder", null);
            validationData.ClearValidation(ftpRow, "Folder");
            return true;
        }

        public bool ValidateReportDeliveryFTP_Host(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("Host", null);
            validationData.ClearValidation(ftpRow, "Host");

            // A blank host fails; the host name is not resolved or checked for form.
            if (string.IsNullOrEmpty(ftpRow.Host))
            {
                validationData.AddValidation(ValidationType.Error, "FTP Host is Required", "The FTP Host cannot be blank.", ftpRow, "Host");
                ftpRow.SetColumnError("Host", "FTP Host is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportDeliveryFTP_OverwriteExistingFile(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("OverwriteExistingFile", null);
            validationData.ClearValidation(ftpRow, "OverwriteExistingFile");
            return true;
        }

        public bool ValidateReportDeliveryFTP_Password(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("Password", null);
            validationData.ClearValidation(ftpRow, "Password");
            return true;
        }

        public bool ValidateReportDeliveryFTP_Port(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("Port", null);
            validationData.ClearValidation(ftpRow, "Port");
            // Port is not read, so any value passes.
            return true;
        }

        public bool ValidateReportDeliveryFTP_TempSuffix(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            // TempSuffix is cleared even when the check was started from UseTempPutMethod, so
            // turning that method off removes an earlier missing-suffix error.
            ftpRow.SetColumnError("TempSuffix", null);
            validationData.ClearValidation(ftpRow, "TempSuffix");

            // For example, UseTempPutMethod true with TempSuffix empty fails, while with
            // UseTempPutMethod false an empty suffix passes.
            if (ftpRow.UseTempPutMethod && string.IsNullOrEmpty(ftpRow.TempSuffix))
            {
                validationData.AddValidation(ValidationType.Error, "Temporary Suffix is Required", "The Temporary Suffix cannot be blank.", ftpRow, "TempSuffix");
                ftpRow.SetColumnError("TempSuffix", "Temporary Suffix is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportDeliveryFTP_UsePassiveTransfer(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("UsePassiveTransfer", null);
            validationData.ClearValidation(ftpRow, "UsePassiveTransfer");
            return true;
        }

        public bool ValidateReportDeliveryFTP_Username(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            ftpRow.SetColumnError("Username", null);
            validationData.ClearValidation(ftpRow, "Username");

            // A blank username fails; the password beside it has no rule.
            if (string.IsNullOrEmpty(ftpRow.Username))
            {
                validationData.AddValidation(ValidationType.Error, "FTP Username is Required", "The FTP Username cannot be blank.", ftpRow, "Username");
                ftpRow.SetColumnError("Username", "FTP Username is Required");
                return false;
            }
            return true;
        }

        public bool ValidateReportDeliveryFTP_UseTempPutMethod(dsdAutoReport.Rpt_ReportDeliveryFTPRow ftpRow, dsdValidation validationData)
        {
            // The temporary suffix is required only with the temporary put method, so switching it rechecks the suffix.
            return ValidateReportDeliveryFTP_TempSuffix(ftpRow, validationData);
        }

        /// <summary>
        /// An empty active period is allowed. When both dates are set, ActiveFrom must not be later
        /// than ActiveTo; changing either side clears both and records the error on that side.
        /// </summary>
        private bool ValidateActivePeriod(dsdAutoReport.Rpt_ReportRow reportRow, dsdValidation validationData, string column)
        {
            // If an error sits on ActiveFrom and the user then fixes ActiveTo, the ActiveTo check
            // clears ActiveFrom's error too, so no stale error stays on the column that was not
            // edited.
            reportRow.SetColumnError("ActiveFrom", null);
            validationData.ClearValidation(reportRow, "ActiveFrom");
            reportRow.SetColumnError("ActiveTo", null);
            validationData.ClearValidation(reportRow, "ActiveTo");

            // Both null tests come before the dates are read, so an unset side ends the check as
            // valid; the strict comparison lets equal dates pass.
            if (!reportRow.IsActiveFromNull() && !reportRow.IsActiveToNull() && reportRow.ActiveFrom > reportRow.ActiveTo)
            {
                validationData.AddValidation(ValidationType.Error, "Active Period is Invalid", "The Active From date must be earlier than the Active To date.", reportRow, column);
                reportRow.SetColumnError(column, "Active Period is Invalid");
                return false;
            }
            return true;
        }

        /// <summary>Blank is an error only when the field is required.</summary>
        private bool ValidateAddresses(DataRow row, dsdValidation validationData, string column, string label, string addresses, bool required)
        {
            // This takes a plain DataRow so report rows and e-mail delivery rows share it; column
            // and label only steer where the error lands and how it reads.
            row.SetColumnError(column, null);
            validationData.ClearValidation(row, column);

            // Null counts as blank too; text of only spaces is not blank, so it passes even when
            // required.
            if (string.IsNullOrEmpty(addresses))
            {
                if (!required) return true;
                // The messages are built from the label: the label To Address gives the title To
                // Address is Required and the text The To Address cannot be blank.
                validationData.AddValidation(ValidationType.Error, label + " is Required", "The " + label + " cannot be blank.", row, column);
                row.SetColumnError(column, label + " is Required");
                return false;
            }
            return true;
        }
    }
}
