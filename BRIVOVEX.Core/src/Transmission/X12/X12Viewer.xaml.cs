/*
 * Parses X12 into SegmentData items for display. A caller gives a file, a list of segment strings
 * or raw bytes; each segment is split on the element delimiter and gets the metadata list
 * registered for its segment ID, if any. The resulting collection goes through the cvsData
 * CollectionViewSource, and RawSegments keeps the unsplit strings. MetadataDict must be set before
 * SetData for any metadata to attach. The context menu handlers set ShowMeta on every item, and
 * each item raises PropertyChanged so bound views update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace BRIVOVEX.Core.Transmission.X12
{
    public class SegmentData : INotifyPropertyChanged
    {
        #region Properties

        public String Name { get; set; }
        public ObservableCollection<String> Elements { get; set; }
        public List<ElementMetadata> MetaData { get; set; }
        /// <summary>
        /// ShowMeta raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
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
                OnPropertyChanged("ShowMeta");
            }
        }

        #endregion //Properties

        #region NotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps it from turning null between the check and the call
            // if a listener unsubscribes.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion //NotifyPropertyChanged Implementation

        #region Constructor
        /// <summary>
        /// The element collection and metadata list are stored as given, not copied.
        /// </summary>
        public SegmentData(String Name, ObservableCollection<String> Elements, List<ElementMetadata> MetaData) 
        {
            this.Name = Name;
            this.Elements = Elements;
            this.MetaData = MetaData;
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for X12Viewer.xaml
    /// </summary>
    public partial class X12Viewer : UserControl
    {
        #region Properties

        private CollectionViewSource _cvsData;
        private ObservableCollection<Object> _data;
        /// <summary>
        /// Set-only; assigning also makes the collection the source of cvsData, which replaces what
        /// is shown.
        /// </summary>
        private ObservableCollection<Object> Data
        {
            set
            {
                _data = value;
                _cvsData.Source = _data;
            }
        }
        /// <summary>
        /// When null, every segment gets null MetaData.
        /// </summary>
        private Dictionary<String, List<ElementMetadata>> _metadataDict = null;
        public Dictionary<String, List<ElementMetadata>> MetadataDict
        {
            set
            {
                _metadataDict = value;
            }
        }
        public ItemCollection Segments
        {
            get { return icSegments.Items; }
        }
        public List<String> RawSegments { get; private set; }

        #endregion //Properties

        #region Constructor

        public X12Viewer()
        {
            InitializeComponent();
            // FindResource throws if the XAML defines no cvsData resource.
            _cvsData = (CollectionViewSource)FindResource("cvsData");
        }

        #endregion //Constructor

        #region UpdateData

        // SetData(filePath)
        // SetData(segList)
        // SetData(rawData)
        public void SetData(String filePath, Char elementDelimiter = '*')
        {
            try
            {
                // The finally block resets the wait cursor even if reading or parsing throws.
                Mouse.OverrideCursor = Cursors.Wait;

                // Each file line is one segment; a missing file gives an empty list.
                RawSegments = ReadFile(filePath);

                // An empty list leaves the previous Data and display in place.
                if (RawSegments.Any())
                    Data = CreateSegments(RawSegments, elementDelimiter);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public void SetData(List<String> segs, Char elementDelimiter = '*')
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                RawSegments = segs;

                if (RawSegments.Any())
                    Data = CreateSegments(RawSegments, elementDelimiter);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public void SetData(Byte[] rawData, Utility.EncodingType encoding = Utility.EncodingType.ASCII, Char segmentDelimiter = '~', Char elementDelimiter = '*')
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                String x12 = Utility.ByteConversions.ConvertBytesToString(rawData, encoding);
                // A trailing segment delimiter leaves a final empty string, which becomes a
                // segment with one empty element.
                RawSegments = x12.Split(segmentDelimiter).ToList();

                if (RawSegments.Any())
                    Data = CreateSegments(RawSegments, elementDelimiter);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public ItemCollection GetData()
        {
            return icSegments.Items;
        }

        #endregion //UpdateData

        #region Context Menu
        private void ShowMeta_Click(Object sender, RoutedEventArgs e)
        {
            foreach (SegmentData sd in icSegments.Items)
                sd.ShowMeta = true;
        }

        private void HideMeta_Click(Object sender, RoutedEventArgs e)
        {
            foreach (SegmentData sd in icSegments.Items)
                sd.ShowMeta = false;
        }
        #endregion

        #region Private Methods

        private ObservableCollection<Object> CreateSegments(List<String> segs, Char elementDelimiter)
        {
            ObservableCollection<Object> pData = new ObservableCollection<Object>();

            // Create segment based on data delimiter
            foreach (String seg in segs)
            {
                List<String> segElements = seg.Split(elementDelimiter).ToList();

                // String.Split returns at least one item, so an empty segment passes as a single
                // empty element named "".
                if (segElements.Count() > 0)
                {
                    // Element 0 is the segment ID and the dictionary key; all segments with that
                    // ID share the same metadata list instance.
                    if (_metadataDict != null && _metadataDict.ContainsKey(segElements[0]))
                    {
                        ObservableCollection<String> oelements = new ObservableCollection<String>();
                        segElements.ForEach(x => oelements.Add(x));
                        pData.Add(new SegmentData(segElements[0], oelements, _metadataDict[segElements[0]]));
                    }
                    else
                    {
                        ObservableCollection<String> oelements = new ObservableCollection<String>();
                        segElements.ForEach(x => oelements.Add(x));
                        pData.Add(new SegmentData(segElements[0], oelements, null));
                    }
                }
            }

            return pData;
        }

        private List<String> ReadFile(String filePath)
        {
            // Create Data collection based on file content
            List<String> file = new List<String>();

            if (File.Exists(filePath))
            {
                String line;

                using (StreamReader sr = new StreamReader(filePath))
                {
                    // ReadLine strips line endings, so no CR or LF reaches the elements.
                    while ((line = sr.ReadLine()) != null)
                        file.Add(line);
                }
            }

            return file;
        }

        #endregion //Private Methods
    }
}
