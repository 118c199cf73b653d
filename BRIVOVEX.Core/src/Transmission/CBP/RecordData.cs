/*
 * Holds one record's element texts and metadata and raises PropertyChanged only for ShowMeta;
 * Elements and MetaData are plain properties, so replacing either notifies no binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BRIVOVEX.Core.Transmission.CBP
{
    /// <summary>
    /// One CBP record as the Record control shows it: its element texts, their metadata (null when
    /// none is known) and whether the metadata view is shown.
    /// </summary>
    public class RecordData : INotifyPropertyChanged
    {
        #region Properties

        public ObservableCollection<String> Elements { get; set; }
        public List<ElementMetadata> MetaData { get; set; }
        private Boolean _showMeta;
        public Boolean ShowMeta
        {
            get
            {
                return this._showMeta;
            }
            set
            {
                this._showMeta = value;
                // The event fires on every set, even when the value does not change.
                OnPropertyChanged("ShowMeta");
            }
        }

        #endregion //Properties

        #region NotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion //NotifyPropertyChanged Implementation

        #region Constructor
        /// <summary>
        /// Both arguments are stored as passed, not copied, so later changes the caller makes to
        /// them show through.
        /// </summary>
        public RecordData(ObservableCollection<String> Elements, List<ElementMetadata> MetaData)
        {
            this.Elements = Elements;
            this.MetaData = MetaData;
        }
        #endregion
    }
}
