/*
 * Imports party records through the ISupportFFImport contract: it validates a party dataset on the
 * IParty service, creates rows for the import tables, and saves the imported parties back through
 * the service. SaveData sends party rows one at a time. It turns each row's returned "E"
 * validations into import errors tied to the mapped field, and it advances the progress display
 * after every row. The completion flags and error text that SaveData sets are read afterwards
 * through IsCompletePostProcessing, IsCompleteSave and GetErrorText.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;

using BRIVOVEX.Core.FFImport;
using BRIVOVEX.Core.FFImport.WizardControls;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Party
{
    public class FFImportRowAdder : ISupportFFImport
    {
        /// <summary>
        /// Set to true at the start of SaveData's try block, before any service call, so it reports
        /// that saving began rather than that it succeeded.
        /// </summary>
        private bool _isCompletePostProcessing = false;
        /// <summary>
        /// Becomes true only after every party row has gone through Save without an exception being
        /// thrown.
        /// </summary>
        private bool _isCompleteSave = false;

        /// <summary>
        /// Holds the message of the exception that stopped SaveData; it is reset to empty at the
        /// start of each SaveData call.
        /// </summary>
        private string _errortext = "";

        public long EntityID { get; set; }
        public IProgressContext Progress { get; set; }
        public DataSet DataToImport { get; set; }
        /// <summary>
        /// Used as the total in the "n/total" step text; RowCounterImportProgress is never reset
        /// here, so a second SaveData call continues counting from the previous value.
        /// </summary>
        public int RowCountToImport { get; set; }
        public int RowCounterImportProgress { get; set; }

        /// <summary>
        /// Sends the whole dataset in one payload to Validate and formats the returned list under
        /// "BRIVOVEX"/"Party"; the cast throws if dsData is not a dsdParty.
        /// </summary>
        public dsdValidation ValidateServerData(FFImport.FFImport Imp, DataSet dsData)
        {
            IParty proxy = WCF.Create<IParty>();
            var request = new PARTY_PAYLOAD();

            request.Data = (dsdParty)dsData;
            request.ValidationList = proxy.Validate(Cache.SessionToken, request);

            var validationHelper = new Validations.ValidationHelper();
            var dsValidation = validationHelper.FormatValidations(
                request.Data, request.ValidationList, "BRIVOVEX", "Party");

            return dsValidation;            
        }
        public int ValidationProgress()
        {
            IParty proxy = WCF.Create<IParty>();
            int progress = proxy.ValidationProgress();
            return progress;
        }
        public DataRow AddImportRow(FFImport.FFImport Imp, DataTable dt, DataRow drSource)
        {
          // Only the party table gets default values and the profile ID; rows for any other table
          // are plain NewRow results.
          if (dt is dsdParty.DG35Party_PartyDataTable)
          {
            var drNew = (dsdParty.DG35Party_PartyRow)DataSetHelper.DefaultRow(dt);

            // The profile ID comes from Imp.RowAdder, not from this instance's own EntityID.
            drNew.ProfileID = Imp.RowAdder.EntityID;
            dt.Rows.Add(drNew); 

            return drNew;
          }
          else
          {
            var drNew = dt.NewRow();
            dt.Rows.Add(drNew);   

            return drNew;  
          }
        }

        /// <summary>
        /// A row of a child table, under drParent; parties have none, so no defaults are set.
        /// </summary>
        public DataRow AddImportRow(FFImport.FFImport Imp, DataRow drParent, DataTable dt, DataRow drSource)
        {
            return DataSetHelper.AddRow(dt, drParent, false);
        }

        public void SaveData(FFImport.FFImport Imp)
        {
            _isCompletePostProcessing = false;
            _isCompleteSave = false;
            _errortext = "";

            try
            {
                _isCompletePostProcessing = true;                
                IParty proxy = WCF.Create<IParty>();


                Progress.UpdateProgress(0);
                Progress.UpdateStatus("Saving Data");                

                Progress.UpdateStep(string.Format("{0}/{1}", 0, RowCountToImport));

                // DataToImport must be a dsdParty, or the cast throws and the catch records the
                // message.
                var dsSave = (dsdParty)DataToImport;
                foreach (dsdParty.DG35Party_PartyRow drPostProcessing in dsSave.DG35Party_Party.Rows)
                {
                    var sendRequest = new PARTY_PAYLOAD();
                    // Each row is copied into a fresh dataset, so every Save call carries a single
                    // party; if the loop stops partway, rows sent earlier have already been saved.
                    DataSetMerge.CopyRow(drPostProcessing, (sendRequest.Data = new dsdParty()).DG35Party_Party.NewRow());

                    var perOwner = proxy.Save(Cache.SessionToken, sendRequest, true);

                    Validations.ValidationHelper valh = new Validations.ValidationHelper();
                    var dsValidation = valh.FormatValidations(perOwner.Data, perOwner.ValidationList, "BRIVOVEX", "Party");

                    if (dsValidation.HasValidationErrors())
                    {
                        foreach (dsdValidation.ValidationRow drValidation in dsValidation.Validation)
                        {
                            // Only validations of type "E" become import errors; other types are
                            // ignored.
                            if (drValidation.Type == "E")
                            {
                                foreach (dsdValidation.ValidationRefRow drValidationRef in drValidation.GetValidationRefRows())
                                {
                                    // First() throws when no definition has this column name,
                                    // which ends the whole save through the catch; errors are
                                    // logged with row number 0.
                                    var drSource = (FFImport.dsdFFImport.DataDefinitionRow)Imp.ImportDataDefinition.DataDefinition.Select(string.Format("FieldName='{0}'", drValidationRef.ColumnName)).First();
                                    Imp.Errors.AddErrorsRow(0, drValidation.Name, "Error", drSource.MappedField, drValidationRef.ColumnName);
                                    Imp.TotalErrors++;
                                }
                            }
                        }
                    }

                    // The counter advances even for rows that returned errors.
                    RowCounterImportProgress++;
                    Progress.UpdateProgress(RowCounterImportProgress);
                    Progress.UpdateStep(string.Format("{0}/{1}", RowCounterImportProgress, RowCountToImport));
                }

                Progress.UpdateStatus("Saved!");
                _isCompleteSave = true;

                Progress.Finish();
            }
            catch (Exception ex)
            {
                // On failure IsCompleteSave stays false and Progress.Finish is not called.
                _errortext = ex.Message;
                Imp.ErrorText = _errortext;
            }
        }

        public bool IsCompletePostProcessing()
        {
            return _isCompletePostProcessing;
        }

        public bool IsCompleteSave()
        {
            return _isCompleteSave;
        }
        public string GetErrorText()
        {
            return _errortext;
        }
    }
}
