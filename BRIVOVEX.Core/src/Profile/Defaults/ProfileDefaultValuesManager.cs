/*
 * Opens a popup editor for a profile's default values and saves them through the property service.
 * Open accepts a dictionary table ID only when no payload is already held. It builds the payload
 * and launches a PopupViewerLight showing a ppProfileDefaultValues part bound to this manager.
 * Save sends _fabData for the payload's SelectedProfileID and then resets PropCache. HasChanges
 * compares _fabData with a copy of itself that has its pending changes rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.PopupViewerLight;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Prop;

namespace BRIVOVEX.Core.Profile.Defaults
{
    internal class ProfileDefaultValuesManager : ManagerBase, ISupportClose, ISupportOpen, ISupportSave
    {
        /// <summary>
        /// A non-null payload means a set of defaults is open, and Open refuses to start another
        /// while it is set.
        /// </summary>
        internal ProfileDefaultValuesPayload _payload;
        internal bool _readOnly;
        /// <summary>
        /// This data set is what Save sends and what HasChanges inspects. It is created once, with
        /// the manager.
        /// </summary>
        internal dsdFabricatedData _fabData = new dsdFabricatedData();

        public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; } }
        /// <summary>
        /// Throws until Open has created a payload.
        /// </summary>
        public long CurrentOpenedID { get { return _payload.DictionaryTableID; } }
        public ProfileDefaultValuesPayload PayLoad { get { return _payload; } }

   
        public ProfileDefaultValuesManager()
        {
            Viewer = new PopupViewerLight(this);// Provides viewer necessary Manager when launching the first part
        }
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            
            if (_payload != null)
            {
                MsgBox.Show("Cannot open the Profile Default Values since another Profile Default Values has not been closed.", "Open Profile Default Values Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }

            // The (long) cast unboxes, so Args[0] must be a boxed long. A boxed int throws
            // InvalidCastException.
            if (Args.Count() > 0)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _readOnly = OpenForReadOnly;
                    _payload = new ProfileDefaultValuesPayload();
                    _payload.DictionaryID = 1;
                    _payload.DictionaryTableID = (long)Args[0];
                    LaunchViewer();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
            else
            {
                MsgBox.Show("No Dictionary Table ID supplied - cannot open an Profile Default Values.", "Open Profile Default Values Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
        public override void LaunchViewer()
        {
            // A new viewer replaces the one made in the constructor each time the viewer is
            // launched.
            Viewer = new PopupViewerLight(this);
            ppProfileDefaultValues Container = new ppProfileDefaultValues(true);
            // Manager is assigned before Show, so the part can reach this manager once it is
            // displayed.
            Container.Manager = this;
            Viewer.Show(Container);
            Viewer.MinimizeValidationWindow();

        }
        public override bool Close()
        {
            // Always allows the close and changes no state.
            return true; 
        }
        public bool Save(bool IgnoreWarnings)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var svc = WCF.Create<IProp>();
                // SelectedProfileID is 0 unless it is set on the payload before saving.
                svc.SetProfilePropertyDefaults(Cache.SessionToken, _payload.SelectedProfileID, _fabData);
                // The defaults cached for the profiles are read again after a save.
                PropCache.ResetCache();
                // Returns true whenever the call succeeds. A service exception propagates after
                // the cursor is reset, so false is never returned.
                return true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        public bool HasChanges()
        {
            var data = _fabData;
            System.Data.DataSet before = data.Copy();
            // The copy keeps pending changes, and RejectChanges turns it back into the original
            // values. For example, if a value was edited from A to B, the copy shows A, the XML
            // differs and the result is true. After AcceptChanges both match and the result is
            // false.
            before.RejectChanges();

            return (before.GetXml() != data.GetXml());
        }
    }


    /// <summary>
    /// Only the DataMember fields are serialized in the data contract. Unset fields keep the
    /// defaults of 0, null or "".
    /// </summary>
    [DataContract]
    public class ProfileDefaultValuesPayload
    {
        [DataMember] public long DictionaryID = 0;
        [DataMember] public long DictionaryTableID = 0;
        [DataMember] public long SelectedProfileID = 0;
        [DataMember] public dsdProfileProperty ProfilePropertyDataSet = null;
        [DataMember] public string DatabasePrefix = "";
        [DataMember] public string TableName = "";
    }
}
