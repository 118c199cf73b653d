/*
 * Edits one data dictionary in a popup viewer. Open loads it through IDataDictionary, offering a
 * read-only copy when the server reports it locked, and LaunchViewer shows its Dictionary row in
 * ppDictionary with the server's validations and change tracking. ShowPartByDataRow opens the cc*
 * part that matches a child row's type. Save sends the data with the held lock token, merges the
 * server's copy into the bound data set and keeps the new token. Close releases that token unless
 * the editor is read-only.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    /// <summary>
    /// Editor manager of one data dictionary: loads it by DictionaryID through IDataDictionary,
    /// shows its tables in ppDictionary and a table's fields, roles, relations and relation fields
    /// in the cc* parts, saves it and releases its lock.
    /// </summary>
    public class DictionaryManager : ManagerBase, ISupportData<dsdDictionary>, ISupportClose, ISupportSave, ISupportOpen, ISupportDelete
    {
        /// <summary>
        /// Holds the loaded data, its lock token and the server's validations; each successful load
        /// replaces it.
        /// </summary>
        private DictionaryData _payload = new DictionaryData();

        public dsdDictionary Data
        {
            get { return _payload.Data; }
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);

            ppDictionary part = new ppDictionary();
            part.Manager = this;
            part.DataContext = _payload.Data.Dictionary[0];
            Viewer.SetValidationData(_payload.dsValidation, true);

            Viewer.Show(part);
            // Change tracking is bound to the same data set that Save later merges into.
            Viewer.DirtyMainWindow(_payload.Data);
            Viewer.SetWatermark(ReadOnly ? "READ ONLY" : "");
        }

        public override bool Close()
        {
            // Only a lock this editor holds is released.
            if (!ReadOnly && _payload.LockToken != null && _payload.LockToken.Length > 0)
                WCF.Create<IDataDictionary>().Unlock(Cache.SessionToken, _payload.LockToken);
            return true;
        }

        /// <summary>
        /// Args[0] is the DictionaryID. A dictionary locked by someone else may be opened as a
        /// read-only copy.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (Args.Length == 0)
                return;

            try
            {
                // The wait cursor is cleared in finally, also when the user declines the read-only
                // copy and Open returns early.
                Mouse.OverrideCursor = Cursors.Wait;
                ReadOnly = OpenForReadOnly;
                long dictionaryID = Convert.ToInt64(Args[0]);
                IDataDictionary service = WCF.Create<IDataDictionary>();
                _payload = service.Load(Cache.SessionToken, ReadOnly, dictionaryID);

                if (_payload.dsValidation != null)
                {
                    foreach (DataManager.dsdValidation.ValidationRow vr in _payload.dsValidation.Validation)
                    {
                        // Only the first Locked validation is acted on; if the user declines, Open
                        // returns without showing a viewer.
                        if (vr.Name == "Locked")
                        {
                            if (MsgBox.Show(vr.Description + "\r\n\r\nDo you wish to open a read-only copy of the dictionary?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return;

                            // Reloaded read-only with ReadOnly set, so Close sends no Unlock for
                            // this copy.
                            _payload = service.Load(Cache.SessionToken, true, dictionaryID);
                            ReadOnly = true;
                            break;
                        }
                    }
                }

                LaunchViewer();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        #region ISupportSave members

        public bool ReadOnly { get; set; }

        /// <summary>
        /// Errors from the service leave the user's edits in place; otherwise the saved data is
        /// merged into the bound data set and the new lock token kept.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MsgBox.Show("This dictionary is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Viewer.IsBusy = true;

                // Passes false for UnlockAfterSave; the token returned replaces the held one only
                // after a successful save.
                DictionaryData result = WCF.Create<IDataDictionary>().Save(Cache.SessionToken, _payload.Data, _payload.LockToken, false);
                // Validations are shown whatever the outcome. Only Error type validations stop the
                // save, and then the user's edits stay unmerged and the lock token unchanged.
                Viewer.SetValidationData(result.dsValidation, true);
                if (result.dsValidation != null && result.dsValidation.HasValidationErrors())
                {
                    MsgBox.Show("The changes cannot be saved with Error Type validations.", "Changes Not Saved!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                Viewer.SaveViewSourcePositions();
                // Tracking is unbound around the merge and AcceptChanges so that the merged rows
                // do not mark the window dirty, then bound again to the same data set. Positions
                // saved before the merge are restored after it.
                Viewer.UnDirtyMainWindow();
                DataSetMerge.MergeDataSet(result.Data, _payload.Data);
                _payload.Data.AcceptChanges();
                Viewer.DirtyMainWindow(_payload.Data);
                Viewer.RestoreViewSourcePositions();

                _payload.LockToken = result.LockToken;
                return true;
            }
            finally
            {
                Viewer.IsBusy = false;
                Mouse.OverrideCursor = null;
            }
        }

        public bool HasChanges()
        {
            if (ReadOnly || _payload.Data == null)
                return false;
            // A read-only editor never reports changes; otherwise any added, modified or deleted
            // row counts.
            return _payload.Data.HasChanges();
        }

        #endregion

        /// <summary>
        /// Args[0] is the DictionaryID.
        /// </summary>
        public void Delete(params object[] Args)
        {
            // Deletes by ID on the server without loading or locking the dictionary and without
            // asking the user; Dashboard asks before it calls this.
            WCF.Create<IDataDictionary>().Delete(Cache.SessionToken, Convert.ToInt64(Args[0]));
        }

        /// <summary>
        /// Shows the part of the row's type over the dictionary editor; other rows show nothing.
        /// </summary>
        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
            BRIVOVEX.Core.Part.IPart part = null;
            // Only these four child row types have a part; for any other row, such as the
            // Dictionary row, nothing is shown.
            if (Row is dsdDictionary.DictionaryTableFieldRow)
                part = new ccDictionaryTableField();
            else if (Row is dsdDictionary.DictionaryTableRoleRow)
                part = new ccDictionaryTableRole();
            else if (Row is dsdDictionary.DictionaryTableRelationRow)
                part = new ccDictionaryTableRelation();
            else if (Row is dsdDictionary.DictionaryTableRelationFieldRow)
                part = new ccDictionaryTableRelationField();

            if (part == null)
                return;

            part.Manager = this;
            part.IsNewRow = IsNewRow;
            ((FrameworkElement)part).DataContext = Row;
            // Shown with OK and Cancel over the dictionary editor and bound to the row itself, so
            // edits land in the data set that Save sends.
            Viewer.ShowPart(part, MessageBoxButton.OKCancel, MessageBoxResult.None, false);
        }
    }
}
