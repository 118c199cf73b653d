/*
 * Manages the editing of one plugin XAML profile property through the IProfile service. Open loads
 * the record by property name and falls back to a read-only copy when the record is locked;
 * LaunchViewer then shows a ppPluginAdmin part bound to the record's first row. Save sends the
 * data through the save call that matches the property name and merges the server's result back.
 * Close releases the lock and resets the held data, and this must happen before Open can load
 * another record. All state lives in _pluginData, and most members work on ProfilePropertyrow 0.
 */
using System;
using System.Linq;
using System.Windows;
using BRIVOVEX.Core.Viewer.PopupViewerLight;
using BRIVOVEX.Core.Manager;
using System.Data;
using BRIVOVEX.Core.Profile;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Plugin
{
    public class PluginXamlManager : ManagerBase, ISupportClose, ISupportSave, ISupportOpen, ISupportDelete, ISupportData<BRIVOVEX.Core.Profile.dsdProfileProperty>
    {
        /// <summary>
        /// Holds the loaded dataset together with its validation results and lock token; the whole
        /// object is replaced on Open and on Close.
        /// </summary>
        private ProfilePropertyData _pluginData = new ProfilePropertyData();
        private bool _isLoaded = false;

        public PluginXamlManager()
        {
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            Viewer.Loaded += new EventHandler(Viewer_Loaded);
            if (_pluginData.Data!=null)
            {
                ppPluginAdmin part = new ppPluginAdmin();
                part.Manager = this;
                // A row still in the Added state was created locally by Open because the service
                // returned none, so the part treats it as new and CancelPart deletes it instead of
                // rolling it back.
                part.IsNewRow = _pluginData.Data.ProfileProperty[0].RowState == DataRowState.Added;
                part.DataContext = _pluginData.Data.ProfileProperty[0];
                Viewer.Show(part);
            }
        }

        void Viewer_Loaded(object sender, EventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;
        }

        /// <summary>
        /// Returns -1 when nothing is loaded, when the table is empty, or when the first row is
        /// unsaved (Added); otherwise it returns the first row's ProfilePropertyID.
        /// </summary>
        public long CurrentOpenedID
        {
            get
            {
                if (_pluginData.Data == null)
                    return -1;
                else if (_pluginData.Data.ProfileProperty.Count == 0)
                    return -1;
                else if (_pluginData.Data.ProfileProperty[0].RowState == DataRowState.Added)
                    return -1;
                else
                    return _pluginData.Data.ProfileProperty[0].ProfilePropertyID;
            }
        }
        
        /// <summary>
        /// Unlocks the record on the service when it was opened editable or a lock token is
        /// present, then discards the data so that a later Open passes its close-first check.
        /// Always returns true, so closing is never vetoed here.
        /// </summary>
        public override bool Close()
        {
            // only unlock if it is editable
            if (ReadOnly==false || (_pluginData.LockToken != null && _pluginData.LockToken.Length>0))
                WCF.Create<IProfile>().UnlockProfileProperty(Cache.SessionToken, _pluginData);
            _pluginData = new ProfilePropertyData();
            return true;
        }

        public BRIVOVEX.Core.Profile.dsdProfileProperty Data { get { return _pluginData.Data; } }

        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
            if (Row is BRIVOVEX.Core.Profile.dsdProfileProperty.ProfilePropertyRow)
            {
            }
        }

        #region ISupportSave members
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Read-only records are refused with a message. Otherwise the save goes ahead only if
        /// IgnoreWarnings is set or no validation entries are held. For example, IgnoreWarnings
        /// false with two entries shows the error and returns false. The property name picks the
        /// service call, and unknown names are refused.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MessageBox.Show("This record is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            IProfile svc = WCF.Create<IProfile>();
            if (IgnoreWarnings || _pluginData.DataValidation.Validation.Count == 0)
            {         
                ProfilePropertyData ppResult = null;
                switch (_pluginData.Data.ProfileProperty[0].PropertyName)
                {
                    case "TicketUDFCustomFields":
                        ppResult = svc.SaveTicketUDFCustomFieldsProfileProperty(Cache.SessionToken, _pluginData, true);
                        break;

                    case "TicketCustomerInfo":
                        ppResult = svc.SaveTicketCustomerInfoProfileProperty(Cache.SessionToken, _pluginData, true);
                        break;

                    default:
                        MessageBox.Show("The Plugin XAML data was not saved because the Profile Property name " + _pluginData.Data.ProfileProperty[0].PropertyName + " is not valid.", "Plugin XAML Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                }

                // Server-side validations go through the validation dialog; if it reports failure,
                // the server result is not merged and Save returns false.
                if (ppResult.DataValidation != null)
                {
                    if (!ValidationDialog.CheckValidations(ppResult.DataValidation))
                        return false;
                }

                // The server's rows are merged into the local table with MergeExclusive.
                // AcceptChanges then clears the change state, so HasChanges reports false until
                // the next edit.
                DataSetMerge.MergeTables(ppResult.Data.ProfileProperty, _pluginData.Data.ProfileProperty, MergeType.MergeExclusive);
                if (ppResult.DataValidation != null)
                    DataSetMerge.MergeTables(ppResult.DataValidation.Validation, _pluginData.DataValidation.Validation, MergeType.MergeExclusive);
                _pluginData.Data.AcceptChanges();
                _pluginData.DataValidation.AcceptChanges();
                MessageBox.Show("The Plugin XAML data has been saved.", "Plugin XAML Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show("The Plugin XAML data was not saved because of validation errors.\r\nPlease fix the errors and save again.", "Plugin XAML Not Saved", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        public bool HasChanges()
        {
            if (ReadOnly == false)
                return _pluginData.Data.HasChanges();
            else
                return false;
        }

        /// <summary>
        /// Args[0] is the profile property name, and its string form selects the load call. Opening
        /// while a record with rows is held throws, so callers must Close first. ReadOnly starts as
        /// OpenForReadOnly but is forced to true by the locked-record fallback.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_pluginData.Data != null && _pluginData.Data.ProfileProperty.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            ReadOnly = OpenForReadOnly;

            // no profile property name was passed
            if (Args.Length == 0)
            {
                MessageBox.Show("Called from menu, args.length = 0, TODO: show open dialog");
            }
            else
            {
                IProfile svc = WCF.Create<IProfile>();
                switch (Args[0].ToString())
                {
                    case "TicketUDFCustomFields":

                        try
                        {
                            // The first load passes false. If the first validation entry is
                            // "Locked", the user may load again with true as a read-only copy. If
                            // they decline, nothing opens.
                            _pluginData = svc.LoadTicketUDFCustomFieldsProfileProperty(Cache.SessionToken, false);
                            if (_pluginData.DataValidation.Validation.Count > 0)
                                if (_pluginData.DataValidation.Validation[0].Name == "Locked")
                                {
                                    if(MessageBox.Show("The record requested is currently locked for editing. Do you wish to open a read-only copy of the plugin XAML?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    {
                                        _pluginData = svc.LoadTicketUDFCustomFieldsProfileProperty(Cache.SessionToken, true);
                                        ReadOnly = true;
                                    }
                                    else
                                        return;
                                }

                            // When the service has no stored row for this property, a blank row is
                            // added for the user's profile. The row stays in the Added state, so
                            // the part treats it as new.
                            if (!(_pluginData.Data.ProfileProperty.Count > 0))
                            {
                                _pluginData.Data.ProfileProperty.AddProfilePropertyRow(Cache.GetSessionInfo().User[0].ProfileID, "TicketUDFCustomFields", "", true);
                            }

                            LaunchViewer();
                        }
                        catch (Exception ex)
                        {
                            // Load and viewer errors are shown and end the open; by this point
                            // _pluginData may already hold the load result.
                            MessageBox.Show("Error: " + ex.Message);
                            return;
                        }
                        break;

                    case "TicketCustomerInfo":

                        try
                        {
                            _pluginData = svc.LoadTicketCustomerInfoProfileProperty(Cache.SessionToken, false);
                            // Same lock handling as the TicketUDFCustomFields case, using the
                            // customer-info load calls.
                            if (_pluginData.DataValidation.Validation.Count > 0)
                                if (_pluginData.DataValidation.Validation[0].Name == "Locked")
                                {
                                    if(MessageBox.Show("The record requested is currently locked for editing. Do you wish to open a read-only copy of the plugin XAML?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    {
                                        _pluginData = svc.LoadTicketCustomerInfoProfileProperty(Cache.SessionToken, true);
                                        ReadOnly = true;
                                    }
                                    else
                                        return;
                                }

                            if (!(_pluginData.Data.ProfileProperty.Count > 0))
                            {
                                _pluginData.Data.ProfileProperty.AddProfilePropertyRow(Cache.GetSessionInfo().User[0].ProfileID, "TicketCustomerInfo", "", true);
                            }

                            LaunchViewer();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                            return;
                        }
                        break;

                    default:
                        // An unrecognized name only shows a message; nothing is loaded and no
                        // viewer opens.
                        MessageBox.Show("The Plugin XAML for property named " + Args[0].ToString() + " is not defined.");
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Blanks PropertyValue on every loaded row and saves while ignoring warnings, so the
        /// stored XAML is emptied and the row is kept. Does nothing when no data is held. In
        /// read-only mode Save refuses, and the blanked values stay in memory.
        /// </summary>
        public void Delete(params object[] Args)
        {
            if (_pluginData.Data != null)
            {
                foreach (BRIVOVEX.Core.Profile.dsdProfileProperty.ProfilePropertyRow r in _pluginData.Data.ProfileProperty)
                {
                    r.PropertyValue = "";
                }

                Save(true);              
            }
        }
    }
}
