using System;
using System.Data;
using System.Windows;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.Module
{
    /// <summary>
    /// Editor manager for one module: loads it by module key through IModule, shows ppModule for
    /// its session SQL scripts, saves it and releases its server lock.
    /// </summary>
    public class ModuleManager : ManagerBase, ISupportClose, ISupportSave, ISupportOpen
    {
        private ModulePayload _payload = new ModulePayload();

        public ModuleManager()
        {
        }

        /// <summary>
        /// The payload ppModule reads when it loads.
        /// </summary>
        public ModulePayload Payload
        {
            get { return _payload; }
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            if (_payload.Data != null)
            {
                ppModule part = new ppModule();
                part.Manager = this;
                part.IsNewRow = _payload.Data.Module[0].RowState == DataRowState.Added;
                part.DataContext = _payload.Data.Module[0];
                Viewer.Show(part);
            }
        }

        public override bool Close()
        {
            // Only a lock this editor holds is released.
            if (!ReadOnly && _payload.LockToken != null && _payload.LockToken.Length > 0)
                WCF.Create<IModule>().UnlockModule(Cache.SessionToken, _payload.LockToken);
            // Resetting the payload lets this manager be opened again.
            _payload = new ModulePayload();
            return true;
        }

        #region ISupportSave members
        public bool ReadOnly { get; set; }

        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MsgBox.Show("This module is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            // The lock stays held after the save, so the editor can keep saving.
            ModulePayload result = WCF.Create<IModule>().SaveModule(Cache.SessionToken, _payload, _payload.LockToken, false);

            if (result.dsValidation != null)
            {
                if (!ValidationDialog.CheckValidations(result.dsValidation))
                    return false;
            }

            DataSetMerge.MergeTables(result.Data.Module, _payload.Data.Module, MergeType.MergeExclusive);
            _payload.LockToken = result.LockToken;
            _payload.Data.AcceptChanges();

            MsgBox.Show("The module has been saved.", "Module Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return true;
        }

        public bool HasChanges()
        {
            // A read-only copy never reports changes, so closing it never asks to save.
            if (ReadOnly == false)
                return _payload.Data.HasChanges();
            else
                return false;
        }
        #endregion

        /// <summary>
        /// Args[0] is the module key. A module locked by someone else may be opened as a read-only
        /// copy.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_payload.Data != null && _payload.Data.Module.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            if (Args.Length == 0)
                return;

            ReadOnly = OpenForReadOnly;
            IModule svc = WCF.Create<IModule>();

            try
            {
                _payload = svc.LoadModule(Cache.SessionToken, Args[0].ToString(), OpenForReadOnly);
                foreach (dsdValidation.ValidationRow vr in _payload.dsValidation.Validation)
                {
                    if (vr.Name == "Locked")
                    {
                        if (MsgBox.Show("The module requested is currently locked for editing. Do you wish to open a read-only copy of it?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        {
                            _payload = new ModulePayload();
                            return;
                        }

                        _payload = svc.LoadModule(Cache.SessionToken, Args[0].ToString(), true);
                        ReadOnly = true;
                        break;
                    }
                }

                // Loaded rows read as Unchanged, so HasChanges reports only later edits.
                _payload.Data.AcceptChanges();
            }
            catch (Exception ex)
            {
                MsgBox.Show("Error: " + ex.Message);
                return;
            }

            LaunchViewer();
        }
    }
}
