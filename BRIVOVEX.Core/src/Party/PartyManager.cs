using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;

using BRIVOVEX.Core.Validations;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.PopupViewerLight;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Party
{
    /// <summary>
    /// Manages information about a Party.
    /// </summary>
    internal class PartyManager : Manager.ManagerBase, Manager.ISupportClose, Manager.ISupportOpen, Manager.ISupportCreate, Manager.ISupportSave
    {
        #region Private Members
        private PARTY_PAYLOAD _payload;
        // Use this validation client for internal validations (i.e. those usually involving database access)
        private PartyValidationClient _val;
        private bool _isShipper, _isConsignee, _isCarrier, _isBuyer, _isImporter, _isNotify, _isManufacturer, _isProducer, _isOwner, _isBillTo, _isDelivery, _isContact, _isFTZ;
        private bool _isDeleted = false;
        private bool _modal = false;
        /// <summary>
        /// The role is checked once, when the manager is built.
        /// </summary>
        private bool _openLockedDocs = Utility.Roles.HasAccess("CanOpenLockedDocuments");
        private string _iconPath = @"/BRIVOVEX.Core;component/Icons/Large/Parties_Portal.png";
        #endregion

        #region Validation Stuff
        #region Init/Clear Events
        internal void ClearValidationEvents()
        {
            // With no payload or no data there is nothing bound, so there is nothing to unbind.
            if (_payload == null || _payload.Data == null)
                return;

            Unbind_AllValidationEvents();
        }
        internal void InitValidationEvents()
        {
            // Unbinding first keeps the handler subscribed once, even if this runs again for the
            // same payload. Removing a handler that was never added does nothing.
            ClearValidationEvents();
            Bind_AllValidationEvents();
        }
        #endregion

        #region Column Events

        #region Bind All
        public void Bind_AllValidationEvents()
        {
            Bind_DG35Party_Party();
        }
        #endregion

        #region Unbind All
        public void Unbind_AllValidationEvents()
        {
            Unbind_DG35Party_Party();
        }
        #endregion

        #region DG35Party_Party
        public void Bind_DG35Party_Party()
        {
            _payload.Data.DG35Party_Party.ColumnChanged += new System.Data.DataColumnChangeEventHandler(DG35Party_Party_ColumnChanged);
        }
        public void Unbind_DG35Party_Party()
        {
            // A new delegate instance still removes the earlier one, because delegates compare by
            // target and method.
            _payload.Data.DG35Party_Party.ColumnChanged -= new System.Data.DataColumnChangeEventHandler(DG35Party_Party_ColumnChanged);
        }
        private void DG35Party_Party_ColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
        {
            // A non-nullable column set to DBNull is reset to its default first, so the validators
            // below never see a DBNull in a required column.
            if (!e.Column.AllowDBNull && e.Row[e.Column] == System.DBNull.Value)
                Utility.DataSetHelper.DefaultColumn(e.Row, e.Column, false);

            dsdParty.DG35Party_PartyRow row = (dsdParty.DG35Party_PartyRow)e.Row;

            // Only these four columns have client-side checks. Any other column returns early so
            // the viewer's validation list is not rebuilt on every edit.
            switch (e.Column.ColumnName)
            {
                case "Name":
                    Val.ValidateParty_Name(row, _payload.ValidationList);
                    break;
                case "Country":
                    Val.ValidateParty_Country(row, _payload.ValidationList, false);
                    break;
                case "State":
                    Val.ValidateParty_StateProvince(row, _payload.ValidationList, false);
                    break;
                case "Zipcode":
                    Val.ValidateParty_Zipcode(row, _payload.ValidationList);
                    break;
                default:
                    return;
            }

            // Reached only after one of the four validators has run and may have changed the list.
            ConvertAndSetViewerValidations();
        }
        #endregion

        #endregion

        #region Validating
        /// <summary>
        /// This is an 'on-demand intra-application' validation call, calls PartyManager.Validate()
        /// </summary>
        public void ValidateParty()
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                IParty serviceClient = BRIVOVEX.Core.Utility.WCF.Create<IParty>();
                // The server's result replaces the whole list, so any client-side items added by
                // the column handlers are dropped here.
                BRIVOVEX.Core.Validations.ValidationCollection tempValidationList = serviceClient.Validate(BRIVOVEX.Core.Utility.Cache.SessionToken, _payload);
                // Only update the master validation list, since we have to merge any current validations that aren't handled by this client
                _payload.ValidationList = tempValidationList;

                ConvertAndSetViewerValidations();
                // Manually refresh the viewer since errors are on/off switches, not a tally.
                // See BRIVOVEX.Core.Controls.DG35PartTextBox for explanation.
                this.Viewer.RefreshAllPartViewSources();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Initializes the Manager with the specified types of Party booleans.
        /// </summary>
        public PartyManager(bool isShipper = false, bool isConsignee = false, bool isCarrier = false, bool isBuyer = false, bool isImporter = false, bool isNotify = false, bool isManufacturer = false, bool isProducer = false, bool isOwner = false, bool isBillTo = false, bool isDelivery = false, bool isContact = false, bool isFTZ = false)
        {
            Viewer = new PopupViewerLight(this);
            _isShipper = isShipper;
            _isConsignee = isConsignee;
            _isCarrier = isCarrier;
            _isBuyer = isBuyer;
            _isImporter = isImporter;
            _isNotify = isNotify;
            _isManufacturer = isManufacturer;
            _isProducer = isProducer;
            _isOwner = isOwner;
            _isBillTo = isBillTo;
            _isDelivery = isDelivery;
            _isContact = isContact;
            _isFTZ = isFTZ;
        }

        #region Manager.ISupportCreate/Close/Open Methods
        /// <summary>
        /// Current opened Party ID
        /// </summary>
        public long CurrentOpenedID
        {
            get
            {
                // Returns -1 when there is no data, no row, or only a new row that has never been
                // saved, so a real ID is reported only after the first save.
                if (_payload.Data == null)
                    return -1;
                if (_payload.Data.DG35Party_Party.Count == 0)
                    return -1;
                if (_payload.Data.DG35Party_Party[0].RowState == System.Data.DataRowState.Added)
                    return -1;

                // A payload holds one party, so only the first row is read.
                return _payload.Data.DG35Party_Party[0].PartyID;
            }
        }

        /// <summary>
        /// If supplied, we can set alternat profile at creation time. This is generally set from the grid in the search portal. 
        /// We can't specify this at creation of the manager, as the manager is launched from the ribbon, well before the grid's filters have been set, and before profiles have been set.
        /// </summary>
        public long? GridProfileID { get; set; }

        /// <summary>
        /// If a party is deleted, this will be true. It will also be true if the party is not deleted but was opened read-only
        /// </summary>
        public bool IsDeleted
        {
            get { return _isDeleted; }
        }

        /// <summary>
        /// Gets the payload currently held by this manager.
        /// </summary>
        public PARTY_PAYLOAD Payload
        {
            get { return _payload; }
        }

        /// <summary>
        /// Shipping docuemnt portal option to override from the party control ivoked from the specific docuemnt manager being worked on.
        /// We'll use this to not show the popup party viewer on shipping docs.
        /// </summary>
        public bool Modal { get { return _modal; } set { _modal = value; } }

        public override void LaunchViewer()
        {
            // Each Modal instance requires it's own Viewer to maintain its WCF proxy seperately
            // this also keeps the Controls.DG35PartyControl's this.Viewer from getting mucked up
            Viewer = new PopupViewerLight(this);
            ConvertAndSetViewerValidations();

            ppParty pp = new ppParty();
            pp.Manager = this;
            pp.IsNewRow = _payload.Data.DG35Party_Party[0].RowState == System.Data.DataRowState.Added;
            pp.DataContext = _payload.Data.DG35Party_Party[0];

            // The cursor is cleared before showing. ShowDialog blocks, so the caller's finally
            // would not reset the cursor until the dialog closes.
            Mouse.OverrideCursor = null;

            // Holds at most one tag, and deleted wins over read-only. When neither applies the
            // joined text is empty, so there is no title suffix and no watermark text.
            List<string> r = new List<string>();
            if (IsDeleted)
                r.Add("DELETED");
            else if (ReadOnly)
                r.Add("READ ONLY");

            Viewer.SetIcon(_iconPath);
            if (_modal)
            {
                Mouse.OverrideCursor = null;
                Viewer.ShowDialog(pp, new System.Data.DataSet[] { _payload.Data }, String.Join(" ", r.ToArray()));
            }
            else
            {
                Viewer.Show(pp);
                Viewer.DirtyMainWindow(new System.Data.DataSet[] { _payload.Data });

                if (IsDeleted)
                {
                    WatermarkFormatting wf = new WatermarkFormatting(null, null, 120.0, 45.0, FlowDirection.LeftToRight);
                    // Alpha 40 of 255 gives a faint translucent red over the deleted record.
                    wf.Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 255, 0, 0));
                    Viewer.SetWatermark(String.Join(" ", r.ToArray()), wf);
                }
                else
                    Viewer.SetWatermark(String.Join(" ", r.ToArray()));

                Viewer.ResizeMainWindow();
                Viewer.MinimizeValidationWindow();
            }
        }

        public override bool Close()
        {
            // Unlock document (as long as it is a new doc or a read-only doc)
            if (!ReadOnly || (_payload.LockToken != null && _payload.LockToken.Length > 0))
                Utility.WCF.Create<IParty>().Unlock(Utility.Cache.SessionToken, _payload.LockToken);

            // Clear system-level validation events
            ClearValidationEvents();

            // Never vetoes closing. The payload is kept, so this manager will still refuse a later
            // Open.
            return true;
        }

        /// <summary>
        /// Saves this instance.
        /// <para>There is some complexity in the saving process (that's identical to the other Manager classes as well)</para>
        /// <para>1. We allow for DataException/ErrorList/FaultException to be thrown and caught only by the outermost calling Saving method (since its hooked to the button that is eventually calling this save method).</para>
        /// <para>2. If a DataException occurs, the user is (and should be) free to try and save again (to try and get a different KEY) since the duplicate key very well could be the only error.</para>
        /// <para>3. If the KEY is successfully found the second time (thereby allowing no more DataExceptions), we may end up with an Validations Errors that prevent the save from going through if the user is not allowed to ignore validation values.</para>
        /// </summary>
        /// <returns>False if DataExceptions/Validation.Error are encountered.</returns>
        public bool Save(bool IgnoreWarnings)
        {
            try
            {
                // Service faults are not caught here and reach the caller. The finally still
                // clears the busy state and the cursor.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                Viewer.IsBusy = true;

                // Create service channel
                IParty serviceClient = BRIVOVEX.Core.Utility.WCF.Create<IParty>();
                PARTY_PAYLOAD returnedPayload = serviceClient.Save(BRIVOVEX.Core.Utility.Cache.SessionToken, _payload, false);
                _payload.ValidationList = returnedPayload.ValidationList;

                // Always show validation list, but there may be additional validation to prevent the saving that the server didn't anticipate.
                // We will rely on the Saving method at the highest level calling Save to catch faults/exceptions.
                foreach (var item in _payload.ValidationList.ValidationItems)
                {
                    // The first Error-level item stops the save before the merge, leaving local
                    // data and the lock token untouched. Warnings alone do not stop it.
                    if (item.ValidationLevel == DataManager.ValidationType.Error)
                    {
                        ConvertAndSetViewerValidations();
                        this.Viewer.RefreshAllPartViewSources();
                        this.Viewer.ShowValidationWindow();
                        Utility.MsgBox.MsgBox.Show("The\u00A0changes cannot be saved with Error Type validations.", "Changes Not Saved!", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }

                // *** Save positions in ObservableCollections
                Viewer.SaveViewSourcePositions();

                // Merge data from server
                BRIVOVEX.Core.Utility.DataSetMerge.MergeDataSet(returnedPayload.Data, _payload.Data);

                // Reset value of ObservableCollections - must be done here since the merge re-points the rows to new objects
                Viewer.RestoreViewSourcePositions();

                // The server may issue a new lock token on save. Keeping it lets Close release the
                // right lock.
                _payload.LockToken = returnedPayload.LockToken;
                // This is the same list that was assigned to the payload above.
                if (returnedPayload.ValidationList.ValidationItems.Count == 0)
                    Viewer.MinimizeValidationWindow();
                else
                    Viewer.ShowValidationWindow();

                PartyIsSaved = true;

                // Read after the merge so a newly created party gets the ID the server assigned.
                PartyID = _payload.Data.DG35Party_Party[0].PartyID;

                return true;
            }
            finally
            {
                Viewer.IsBusy = false;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Determines whether [has changes].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [has changes]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasChanges()
        {
            // Before Create or Open there is no payload, which counts as no changes.
            if (_payload == null)
                return false;

            return BRIVOVEX.Core.Utility.DataSetHelper.HasChanges(_payload.Data);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="PartyManager"/> is read only.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets the val.
        /// </summary>
        /// <value>The val.</value>
        public PartyValidationClient Val
        {
            get
            {
                // Created on first use and reused afterward.
                if (_val == null)
                    _val = new PartyValidationClient();

                return _val;
            }
        }

        /// <summary>
        /// Gives a Party Row boolean values based on the Manager variables set in the constructor. Adds the party to the data table supplied.
        /// </summary>
        /// <param name="sourceTable">The source table.</param>
        /// <returns>Party Row created</returns>
        public dsdParty.DG35Party_PartyRow AddPartyRow(dsdParty.DG35Party_PartyDataTable sourceTable)
        {
            dsdParty.DG35Party_PartyRow row = (dsdParty.DG35Party_PartyRow)Utility.DataSetHelper.AddRow(sourceTable, null, false);
            // A profile chosen from the search grid takes precedence. Otherwise the first user row
            // in the session supplies it.
            if (GridProfileID.HasValue)
                row.ProfileID = GridProfileID.Value;
            else
                row.ProfileID = BRIVOVEX.Core.Utility.Cache.GetSessionInfo().User[0].ProfileID;

            return row;
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        public void Create()
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // Set up payload
                _payload = new PARTY_PAYLOAD();
                // A new party holds no lock yet.
                _payload.LockToken = "";
                _payload.Data = new dsdParty();

                _payload.ValidationList = new ValidationCollection();

                // Create a row with default values
                dsdParty.DG35Party_PartyRow newrow = AddPartyRow(_payload.Data.DG35Party_Party);
                // The role flags passed to the constructor are applied only to new rows. Open
                // takes them from the loaded record.
                newrow.IsShipper = _isShipper;
                newrow.IsConsignee = _isConsignee;
                newrow.IsCarrier = _isCarrier;
                newrow.IsBuyer = _isBuyer;
                newrow.IsImporter = _isImporter;
                newrow.IsNotify = _isNotify;
                newrow.IsManufacturer = _isManufacturer;
                newrow.IsProducer = _isProducer;
                newrow.IsOwner = _isOwner;
                newrow.IsBillTo = _isBillTo;
                newrow.IsDelivery = _isDelivery;
                newrow.IsContact = _isContact;
                newrow.IsFTZ = _isFTZ;

                // A new record is always editable and never deleted, whatever an earlier state
                // was.
                ReadOnly = false;
                _isDeleted = false;

                // Events are bound before the viewer opens, so edits made in it are validated.
                InitValidationEvents();
                LaunchViewer();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Use this method to open a document.
        /// </summary>
        /// <param name="Args">The args.</param>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            /// We only handle one doc per manager currently, so ensure this is the first time we've been through here.
            if (_payload != null)
            {
                // Close does not clear the payload, so each manager can open at most one record in
                // its lifetime.
                Utility.MsgBox.MsgBox.Show("Cannot open the Party since another order has not been closed.", "Open Party Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            /// No args have been passed in, we need an ID to do anything.
            if (!(Args.Count() > 0))
            {
                Utility.MsgBox.MsgBox.Show("No Party ID supplied - cannot open a Party.", "Open Party Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // Set before loading. A locked record may turn this to true below.
                ReadOnly = OpenForReadOnly;
                _payload = new PARTY_PAYLOAD();

                IParty serviceClient = BRIVOVEX.Core.Utility.WCF.Create<IParty>();
                _payload = serviceClient.Load(BRIVOVEX.Core.Utility.Cache.SessionToken, Convert.ToInt64(Args[0]), OpenForReadOnly);

                // If there was a validation regarding locked documents, take appropriate steps
                if (_payload.ValidationList.ValidationItems.Count > 0)
                {
                    foreach (Validations.ValidationPayload vp in _payload.ValidationList.ValidationItems)
                    {
                        // Only a "Locked" item triggers a prompt. Other load validations are shown
                        // later in the viewer.
                        if (vp.ValidationKey == "Locked")
                        {
                            // Try to reopen read-only, if allowed.
                            if (_openLockedDocs)
                            {
                                // YES and NO both reload with the read-only flag set on the
                                // service call. Only the ReadOnly property differs between them.
                                MessageBoxResult rdo = Utility.MsgBox.MsgBox.Show(vp.ValidationText + "\r\n\r\nWould you like to open it anyway?\r\n\r\nAnswer YES to open normally, NO to open a read-only copy, or CANCEL to not open the Party", "Open Normal / Read-Only / Cancel", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                if (rdo == MessageBoxResult.No)
                                {
                                    ReadOnly = true;
                                }
                                else if (rdo == MessageBoxResult.Cancel)
                                {
                                    // Returning leaves the locked payload in place and launches no
                                    // viewer, so this manager cannot open anything afterward.
                                    return;
                                }
                                _payload = serviceClient.Load(BRIVOVEX.Core.Utility.Cache.SessionToken, Convert.ToInt64(Args[0]), true);
                            }
                            // Try to reopen read-only
                            else
                            {
                                MessageBoxResult rdo = Utility.MsgBox.MsgBox.Show(vp.ValidationText + "\r\n\r\nDo you wish to open a read-only copy of the party?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (rdo == MessageBoxResult.Yes)
                                {
                                    ReadOnly = true;
                                    _payload = serviceClient.Load(BRIVOVEX.Core.Utility.Cache.SessionToken, Convert.ToInt64(Args[0]), true);
                                }
                                else
                                {
                                    // Same as cancel: the payload stays set and no viewer is
                                    // shown.
                                    return;
                                }
                            }
                        }
                    }
                }

                // Only the first row's flag is used. It drives the DELETED tag and the red
                // watermark.
                _isDeleted = _payload.Data.DG35Party_Party[0].IsDeleted;

                InitValidationEvents();
                LaunchViewer();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region Misc.
        #region Save
        public bool PartyIsSaved { get; set; }

        public long PartyID { get; set; }
        #endregion
        #endregion

        #region ValidationHelper
        BRIVOVEX.Core.Validations.ValidationHelper _valHelper = new BRIVOVEX.Core.Validations.ValidationHelper();

        /// <summary>
        /// Converts the and sets viewer validations.
        /// </summary>
        private void ConvertAndSetViewerValidations()
        {
            if (this.Viewer != null)
            {
                BRIVOVEX.Core.DataManager.dsdValidation dsdVal = new DataManager.dsdValidation();
                dsdVal = _valHelper.FormatValidations(_payload.Data, _payload.ValidationList, "BRIVOVEX", "Party", "");
                this.Viewer.SetValidationData(dsdVal, true);
            }
        }
        #endregion


    }

    #region Payload
    /// <summary>
    /// DataContractSerializer does not run constructors or field initializers. The defaults below
    /// apply only to payloads built on the client.
    /// </summary>
    [DataContract]
    public class PARTY_PAYLOAD
    {
        [DataMember]
        public ValidationCollection ValidationList = new ValidationCollection();
        [DataMember]
        public dsdParty Data = null;
        [DataMember]
        public string LockToken = "";

        public PARTY_PAYLOAD() { }
    }
    #endregion
}
