/*
 * Manages one ad hoc report template document at a time and shows it in a popup viewer. Create,
 * CreateFromCopy, Open and ShowReport each refuse to start while a template row is loaded, so
 * Close must reset the state before another document is loaded. Template data, lock token and
 * validation results live together in one holder that these calls replace and that Save updates.
 * Reports run on a copy of the template with a row limit added, and the result is shown in a grid
 * preview, written to a file, or passed to the report designer's preview.
 */
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility.Reports;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.PopupViewer;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    public class ReportManager : ManagerBase, ISupportClose, ISupportCreate, ISupportData<dsdAdhocReportTemplate>, ISupportSave, ISupportOpen, ISupportDelete, ISupportToolbar, ISupportAudit
    {
        /// <summary>
        /// Holds the open document's dataset, lock token and validation data. Create,
        /// CreateFromCopy, Open and ShowReport replace it, and Close replaces it after unlocking.
        /// </summary>
        private AdhocTemplateData _adhocTemplateData = new AdhocTemplateData();

        public ReportManager()
            : base()
        {
            // Each manager owns its own popup viewer, which shows the template part and the
            // preview and job parts.
            Viewer = new PopupViewer(this);
        }

        public override void LaunchViewer()
        {
            // Binds the editor to the first template row, so at least one row must exist before
            // this is called. A row still in the Added state marks the document as new.
            ppAdhocReportTemplate ctrl = new ppAdhocReportTemplate();
            ctrl.Manager = this;
            ctrl.IsNewRow = _adhocTemplateData.Data.AdhocReportTemplate[0].RowState == DataRowState.Added;
            ctrl.DataContext = _adhocTemplateData.Data.AdhocReportTemplate[0];
            Viewer.Show(ctrl);
        }

        /// <summary>
        /// Returns -1 when there is no data, no template row, or only an unsaved (Added) row;
        /// otherwise it returns the stored template ID. Open uses it to find a template already
        /// open elsewhere, and the toolbar uses it to require a saved template.
        /// </summary>
        public long CurrentOpenedID
        {
            get
            {
                if (_adhocTemplateData.Data == null) return -1;
                if (_adhocTemplateData.Data.AdhocReportTemplate.Count == 0) return -1;
                if (_adhocTemplateData.Data.AdhocReportTemplate[0].RowState == DataRowState.Added) return -1;
                return _adhocTemplateData.Data.AdhocReportTemplate[0].AdhocReportTemplateID;
            }
        }

        #region ISupportClose Methods
        public override bool Close()
        {
            // Unlocks only when the document was opened for editing and holds a non-empty lock
            // token. Only in that case is the data reset; the method always returns true.
            if (!ReadOnly)
                if (_adhocTemplateData.LockToken != null)
                    if (_adhocTemplateData.LockToken.Length > 0)
                    {
                        IAdhocReport service = WCF.Create<IAdhocReport>();
                        service.UnlockTemplate(Cache.SessionToken, _adhocTemplateData.LockToken);

                        _adhocTemplateData = new AdhocTemplateData();
                    }
            return true;
        }
        #endregion

        #region ISupportCreate Methods
        public void Create()
        {
            // A loaded template row blocks creation, so the current document must be closed first.
            if (_adhocTemplateData.Data != null)
                if (_adhocTemplateData.Data.AdhocReportTemplate.Rows.Count > 0)
                    throw new ApplicationException("You must close the current document prior to creating a new one.");

            _adhocTemplateData = new AdhocTemplateData();
            _adhocTemplateData.Data = new dsdAdhocReportTemplate();
            // Adds a single template row for the current AdhocReportID, owned by the session's
            // first user, with placeholder name and description. LaunchViewer then sees it as
            // Added and treats it as new.
            _adhocTemplateData.Data.AdhocReportTemplate.AddAdhocReportTemplateRow(AdhocReportID, 0, Cache.GetSessionInfo().User[0].UserID, "Default Name", "Default Description", false, 0);
            _adhocTemplateData.Data.AdhocReportTemplate[0].SetProfileIDNull();
            LaunchViewer();
        }

        public void CreateFromCopy(long AdhocReportTemplateID)
        {
            if (_adhocTemplateData.Data != null)
                if (_adhocTemplateData.Data.AdhocReportTemplate.Rows.Count > 0)
                    throw new ApplicationException("You must close the current document prior to creating a new one.");

            IAdhocReport service = WCF.Create<IAdhocReport>();

            // The template is loaded read-only, so no lock token is kept. Every table of the
            // loaded set is merged into a fresh dataset and its rows are marked new, so the copy
            // keeps its columns, filters and options and is saved as a new template.
            AdhocTemplateData LoadedData = service.LoadTemplate(Cache.SessionToken, true, AdhocReportTemplateID);

            _adhocTemplateData = new AdhocTemplateData();
            _adhocTemplateData.Data = new dsdAdhocReportTemplate();

            DataSetMerge.MergeDataSet(LoadedData.Data, _adhocTemplateData.Data);
            DataSetHelper.SetAdded(_adhocTemplateData.Data);

            LaunchViewer();
        }
        #endregion

        #region ISupportData Methods
        /// <summary>
        /// Set by the caller before Create, which stamps it onto the new template row.
        /// </summary>
        public long AdhocReportID { get; set; }

        public dsdAdhocReportTemplate Data
        {
            get { return _adhocTemplateData.Data; }
        }
        #endregion

        #region ISupportIndexNavigation Methods
        /// <summary>
        /// Does nothing; the method returns at once.
        /// </summary>
        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
            return;
        }
        #endregion

        #region ISupportSave Methods
        public bool Save(bool IgnoreWarnings)
        {
            // Pushes pending filter edits from any open template part into the dataset before it
            // is sent.
            ApplyFilters();
            IAdhocReport service = WCF.Create<IAdhocReport>();
            // Sends the whole dataset with the current lock token; the returned holder carries the
            // server's data, validations and a new lock token.
            AdhocTemplateData Result = service.SaveTemplate(Cache.SessionToken, _adhocTemplateData.Data, _adhocTemplateData.LockToken, false);
            if (Result.ValidationData != null)
            {
                // If the user does not accept the validation results, the method returns false
                // before any local data or token is changed.
                if (!ValidationDialog.CheckValidations(Result.ValidationData))
                {
                    return false;
                }
            }

            // Accepting local changes first means the rows merged from the server become the
            // committed state.
            _adhocTemplateData.Data.AcceptChanges();
            DataSetMerge.MergeTables(Result.Data.AdhocReportTemplate, _adhocTemplateData.Data.AdhocReportTemplate);

            // Keeps the first validation set as is and merges later ones into it.
            if (Result.ValidationData != null && _adhocTemplateData.ValidationData == null)
            {
                _adhocTemplateData.ValidationData = Result.ValidationData;
            }
            else if (Result.ValidationData != null)
            {
                DataSetMerge.MergeTables(Result.ValidationData.Validation, _adhocTemplateData.ValidationData.Validation);
            }
            // The server's returned token replaces the old one, so Close unlocks with the newest
            // token.
            _adhocTemplateData.LockToken = Result.LockToken;

            // Marks the merged result as unchanged, so HasChanges reports false right after a
            // successful save.
            _adhocTemplateData.Data.AcceptChanges();
            return true;
        }

        public bool ReadOnly { get; set; }
        #endregion

        #region Special Functions
        public bool HasChanges()
        {
            // Filters are applied first, so filter edits that are still only in the UI count as
            // changes.
            ApplyFilters();
            return _adhocTemplateData.Data.HasChanges();
        }

        private void ApplyFilters()
        {
            // Only ppAdhocReportTemplate parts have filters to push; any other open parts are
            // skipped.
            foreach (System.Windows.Controls.UserControl part in Viewer.OpenParts)
            {
                if (part is ppAdhocReportTemplate)
                {
                    ((ppAdhocReportTemplate)part).ApplyFilters();
                }
            }
        }
        #endregion

        #region ISupportOpen Methods
        public void Open(bool ReadOnly, params object[] Args)
        {
            if (_adhocTemplateData.Data != null)
                if (_adhocTemplateData.Data.AdhocReportTemplate.Rows.Count > 0)
                    throw new ApplicationException("You must close the current document prior to creating a new one.");

            // The property is only ever set to true here; a false argument keeps its existing
            // value.
            if (ReadOnly)
                this.ReadOnly = ReadOnly;

            // Only a boxed long counts as an ID; a boxed int does not match, so no template is
            // loaded in that case.
            if (Args.Length > 0 && Args[0] is long)
            {
                // If another report manager already has this template ID open, that viewer is
                // brought forward and nothing new is loaded.
                foreach (ViewerBase viewer in ViewerBase.RegisteredViewers)
                {
                    if (viewer.Manager is ReportManager)
                    {
                        if (((ReportManager)viewer.Manager).CurrentOpenedID == (Int64)Args[0])
                        {
                            if (viewer.Manager.Viewer != null)
                                viewer.Manager.Viewer.BringIntoView();
                            return;
                        }
                    }
                }
                IAdhocReport service = WCF.Create<IAdhocReport>();

                try
                {
                    // The parameter value, not the property, decides whether the server opens the
                    // template read-only. A load failure is shown to the user and leaves the
                    // viewer closed.
                    _adhocTemplateData = service.LoadTemplate(Cache.SessionToken, ReadOnly, (Int64)Args[0]);
                }
                catch (Exception ex)
                {
                    MsgBox.Show("Error: " + ex.Message);
                    return;
                }

                LaunchViewer();
            }
            else if (Args.Length == 0)
            {
                MsgBox.Show("Called from menu, args.length = 0, TODO: show open dialog");
            }
        }
        #endregion

        #region ISupportDelete Methods
        public void Delete(params object[] Args)
        {
            IAdhocReport service = WCF.Create<IAdhocReport>();
            // The template ID is taken from the first argument.
            service.DeleteTemplate(Cache.SessionToken, (Int64)Args[0]);
        }
        #endregion

        public void ShowReport(long AdhocReportTemplateID)
        {
            if (_adhocTemplateData.Data != null)
                if (_adhocTemplateData.Data.AdhocReportTemplate.Rows.Count > 0)
                    throw new ApplicationException("You must close the current document prior to creating a new one.");

            IAdhocReport service = WCF.Create<IAdhocReport>();
            try
            {
                // Loaded read-only, so no lock is taken for a report that is only shown.
                _adhocTemplateData = service.LoadTemplate(Cache.SessionToken, true, AdhocReportTemplateID);
            }
            catch (Exception ex)
            {
                MsgBox.Show("Error: " + ex.Message);
                return;
            }

            // Reads option type 3, the option that design_Save writes the layout into, and passes
            // it as the layout for the designer preview.
            string DefaultOutputType = _adhocTemplateData.Data.AdhocReportTemplateOption.Select("AdhocReportOptionTypeID = 3")[0]["OptionValue"].ToString();

            // Runs with a 100-row limit. A null result means the user cancelled the prompts, so
            // nothing is shown.
            DataSet DataSource = GetPreviewData(100);
            if (DataSource == null) return;
            ReportDesigner.Controller.PreviewReport(DefaultOutputType, DataSource);
        }

        public void PreviewReport()
        {
            // Uses a 250-row sample, flattens the result and binds its first table to a preview
            // part with OK and Cancel buttons.
            DataSet DataSource = GetPreviewData(250);
            if (DataSource == null) return;

            ccReportPreview ctrl = new ccReportPreview();
            ctrl.Manager = this;
            ctrl.DataContext = DataSetPlaner.FlattenData(DataSource, false).Tables[0];
            Viewer.ShowPart(ctrl, MessageBoxButton.OKCancel);
        }

        public DataSet GetPreviewData(int TopCount)
        {
            // Works on a copy so the row-limit change never reaches the template being edited.
            dsdAdhocReportTemplate templateData = (dsdAdhocReportTemplate)Data.Copy();

            // Swaps every type-1 (row limit) option for a single one. For example,
            // GetPreviewData(100) leaves exactly one type-1 row with value "100", whatever the
            // template had before.
            dsdAdhocReportTemplate.AdhocReportTemplateOptionRow[] optionRows = templateData.AdhocReportTemplateOption.Where(x => x.AdhocReportOptionTypeID == 1).ToArray();
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateOptionRow row in optionRows)
                row.Delete();
            templateData.AdhocReportTemplateOption.AddAdhocReportTemplateOptionRow(templateData.AdhocReportTemplate[0], 1, TopCount.ToString());

            // Commits the copy, so the deleted option rows are removed and only the new limit
            // remains.
            templateData.AcceptChanges();
            // Returns null when prompt filling fails; callers check for null and stop.
            if (!Helpers.PopulateUserPromptFields(templateData))
                return null;

            IAdhocReport service = WCF.Create<IAdhocReport>();
            DataSet DataSource = service.RunReport(Cache.SessionToken, templateData, TopCount, 0);

            return DataSource;
        }

        public void RunReport()
        {
            dsdAdhocReportTemplate templateData = (dsdAdhocReportTemplate)Data.Copy();

            var optionRows = templateData.AdhocReportTemplateOption.Where(x => x.AdhocReportOptionTypeID == 1);
            // The limit comes from the first type-1 option. It stays 0 when there is none or when
            // its value is not an integer; for example, "abc" gives 0.
            int Limit = 0;
            if (optionRows.Count() > 0)
            {
                if (!int.TryParse(optionRows.First().OptionValue, out Limit))
                    Limit = 0;
            }

            optionRows = templateData.AdhocReportTemplateOption.Where(x => x.AdhocReportOptionTypeID == 2);
            // The output type comes from the first type-2 option; with none it stays empty and,
            // like any value not listed below, falls through to the grid preview.
            string DefaultOutputType = "";
            if (optionRows.Count() > 0)
                DefaultOutputType = optionRows.First().OptionValue;

            templateData.AcceptChanges();
            if (!Helpers.PopulateUserPromptFields(templateData))
                return;

            IAdhocReport service = WCF.Create<IAdhocReport>();
            DataSet DataSource = service.RunReport(Cache.SessionToken, templateData, Limit, 0);

            SaveFileDialog Dlg = new SaveFileDialog();
            Dlg.AddExtension = true;
            Dlg.CheckFileExists = false;
            Dlg.CheckPathExists = true;
            Dlg.CreatePrompt = false;
            Dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Dlg.OverwritePrompt = true;
            Dlg.RestoreDirectory = false;
            Dlg.ValidateNames = true;
            Dlg.Title = "Save File";

            switch (DefaultOutputType)
            {
                // Grid leaves the switch and falls to the grid preview after it.
                case "Grid":
                    break;
                case "Pivot":
                    MsgBox.Show("Not implemented yet");
                    return;
                // Each file format offers a save dialog, removes an existing file at the chosen
                // path, and then writes. Cancelling the dialog or failing the delete writes
                // nothing.
                case "Excel":
                    Dlg.Filter = "Excel Files (*.xls)|*.xls|All Files (*.*)|*.*";
                    Dlg.DefaultExt = "xls";
                    if (Dlg.ShowDialog() == true)
                    {
                        if (!DeleteExistingFile(Dlg.FileName))
                            return;
                        DataSetPlaner.FlattenToExcel(Dlg.FileName, DataSource, true);
                    }
                    return;
                case "XML":
                case "DataSet":
                    Dlg.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
                    Dlg.DefaultExt = "xml";
                    if (Dlg.ShowDialog() == true)
                    {
                        if (!DeleteExistingFile(Dlg.FileName))
                            return;
                        // DataSet and XML share a dialog; DataSet writes the schema with the data,
                        // while XML writes the data only.
                        if (DefaultOutputType == "DataSet")
                            DataSource.WriteXml(Dlg.FileName, XmlWriteMode.WriteSchema);
                        else
                            DataSource.WriteXml(Dlg.FileName, XmlWriteMode.IgnoreSchema);
                    }
                    return;
                case "Tab":
                    Dlg.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
                    Dlg.DefaultExt = "txt";
                    if (Dlg.ShowDialog() == true)
                    {
                        if (!DeleteExistingFile(Dlg.FileName))
                            return;
                        File.WriteAllText(Dlg.FileName, DataSetPlaner.FlattenToTAB(DataSource, true));
                    }
                    return;
                case "CSV":
                    Dlg.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                    Dlg.DefaultExt = "csv";
                    if (Dlg.ShowDialog() == true)
                    {
                        if (!DeleteExistingFile(Dlg.FileName))
                            return;
                        File.WriteAllText(Dlg.FileName, DataSetPlaner.FlattenToCSV(DataSource, true));
                    }
                    return;
                // User hands the type-3 layout and the unflattened result to the designer preview.
                // If the template has no layout option, nothing is shown.
                case "User":
                    {
                        var layoutRows = templateData.AdhocReportTemplateOption.Where(x => x.AdhocReportOptionTypeID == 3);
                        if (layoutRows.Count() > 0)
                            ReportDesigner.Controller.PreviewReport(layoutRows.First().OptionValue, DataSource);
                    }
                    return;
                case "UserFlat":
                    {
                        var layoutRows = templateData.AdhocReportTemplateOption.Where(x => x.AdhocReportOptionTypeID == 3);
                        if (layoutRows.Count() > 0)
                            ReportDesigner.Controller.PreviewReport(layoutRows.First().OptionValue, DataSetPlaner.FlattenData(DataSource, true));
                    }
                    return;
            }

            // Reached for Grid, an empty output type or any value not handled above.
            ccReportPreview ctrl = new ccReportPreview();
            ctrl.Manager = this;
            ctrl.DataContext = DataSetPlaner.FlattenData(DataSource, false).Tables[0];
            Viewer.ShowPart(ctrl, MessageBoxButton.OKCancel);
        }

        /// <summary>
        /// Returns true when the file is absent or was deleted. If deletion throws, it shows the
        /// error and returns false so the caller skips writing.
        /// </summary>
        private static bool DeleteExistingFile(string FileName)
        {
            if (File.Exists(FileName))
            {
                try
                {
                    File.Delete(FileName);
                }
                catch (Exception ex)
                {
                    MsgBox.Show("Error deleting file: " + ex.Message);
                    return false;
                }
            }
            return true;
        }

        #region ISupportToolbar
        public ToolBarInfo[] GetToolbarInfo()
        {
            List<ToolBarInfo> rslt = new List<ToolBarInfo>();

            // Builds one toolbar with a single item. The item's name "AutogenAdmin" is what
            // ToolbarItemClicked matches on.
            ToolBarInfo tbMenu = new ToolBarInfo("AutogenMenu");
            ToolBarItem Mute_Report = new ToolBarItem("AutogenAdmin", "Setup Adhoc Autogenerated reports", "Setup Adhoc Autogenerated reports",
                                                "CTRL+A", "/BRIVOVEX.Core;component/Icons/Small/email_edit_16.png");
            tbMenu.ToolBarItems.Add(Mute_Report);
            rslt.Add(tbMenu);

            return rslt.ToArray();
        }

        public void ToolbarItemClicked(ToolBarItem Item)
        {
            switch (Item.Name)
            {
                case "AutogenAdmin":
                    {
                        long id = CurrentOpenedID;
                        // -1 means no saved template (see CurrentOpenedID), and a job needs a
                        // saved template.
                        if (id == -1)
                        {
                            MsgBox.Show("You must save your template first.");
                        }
                        else
                        {
                            Admin.ccAdhocAutogenAdmin ctrl = new Admin.ccAdhocAutogenAdmin();
                            ctrl.Manager = this;
                            // If the template has no job row yet, a default one is added for the
                            // template, with the session user's ProfileID and the current time.
                            // The part is always bound to the first job row.
                            ctrl.IsNewRow = _adhocTemplateData.Data.AdhocReportTemplateJob.Count == 0;
                            if (ctrl.IsNewRow)
                            {
                                _adhocTemplateData.Data.AdhocReportTemplateJob.AddAdhocReportTemplateJobRow(_adhocTemplateData.Data.AdhocReportTemplate[0],
                                    0, Cache.GetSessionInfo().User[0].ProfileID, 1, "", "", "", DateTime.Now, "", DateTime.Now);
                            }
                            ctrl.DataContext = _adhocTemplateData.Data.AdhocReportTemplateJob[0];
                            Viewer.ShowPart(ctrl, MessageBoxButton.OKCancel);
                        }
                    }
                    break;
            }
        }
        #endregion

        #region ISupportAudit Methods
        public void ShowAudit()
        {
            // Passes the whole current dataset to the audit report viewer.
            Audit.Viewer.ShowReport(Data);
        }
        #endregion
    }
}
