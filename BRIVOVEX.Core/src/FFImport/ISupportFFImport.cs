/*
 * Declares what a data handler must provide to an FFImport run: the DataSet to import, row
 * counters and an IProgressContext, creation of import rows with or without a parent row,
 * validation into a dsdValidation, saving, and completion and error checks.
 */
using System;
using System.Data;
using BRIVOVEX.Core.DataManager;
namespace BRIVOVEX.Core.FFImport
{
    public interface ISupportFFImport
    {
        bool IsCompletePostProcessing();
        bool IsCompleteSave();
        string GetErrorText();
        BRIVOVEX.Core.FFImport.WizardControls.IProgressContext Progress { get; set; }
        DataSet DataToImport { get; set; }
        DataRow AddImportRow(FFImport Imp, DataTable dt, DataRow drSource);
        DataRow AddImportRow(FFImport Imp, DataRow drParent, DataTable dt, DataRow drSource);
        void SaveData(FFImport Imp);
        dsdValidation ValidateServerData(FFImport Imp, DataSet dsData);
        int RowCountToImport { get; set; }
        int RowCounterImportProgress { get; set; }
        int ValidationProgress();
        Int64 EntityID { get; set; }
    }
}
