/*
 * Editor part for one plugin XAML profile property; its row is exposed through the cvsPluginXaml
 * view source, and a preview renders the XAML text against sample data. On first load the part
 * binds its view, starts a CancelTracker on the current row and renders an initial preview.
 * CancelPart later either deletes a new row or rolls tracked edits back, and ClosePart disposes
 * the tracker. A formatter re-indents the XAML text.
 */
using System;
using System.Linq;
using System.Text;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace BRIVOVEX.Core.Plugin
{
    /// <summary>
    /// Interaction logic for ppPluginAdmin.xaml
    /// </summary>
    public partial class ppPluginAdmin : UserControl, IPart
    {
        private PluginXamlManager _manager;
        private string _title = "Plugin XAML Manager";
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;
        /// <summary>
        /// Three sample rows of placeholder UDF values. The preview binds to the first row, so XAML
        /// bindings to UDF columns show text instead of blanks.
        /// </summary>
        private dsdDummyUDF _dummyData = new dsdDummyUDF();
        private bool _isLoaded = false;
        public ppPluginAdmin()
        {
            InitializeComponent();
            _dummyData.UDF.AddUDFRow("UDF1a", "UDF2a", "UDF3a", "UDF4a", "UDF5a", "UDF6a", "UDF7a", "UDF8a", "UDF9a", "UDF10a", "UDF11a", "UDF12a", "UDF13a", "UDF14a", "UDF15a", "UDF16a", "UDF17a", "UDF18a", "UDF19a", "UDF20a", "UDF21a", "UDF22a", "UDF23a", "UDF24a", "UDF25a", "UDF26a", "UDF27a", "UDF28a", "UDF29a", "UDF30a", "UDF31a", "UDF32a", "UDF33a", "UDF34a", "UDF35a", "UDF36a", "UDF37a", "UDF38a", "UDF39a", "UDF40a", "UDF41a", "UDF42a", "UDF43a", "UDF44a", "UDF45a", "UDF46a", "UDF47a", "UDF48a", "UDF49a", "UDF50a", "UDF51a", "UDF52a", "UDF53a", "UDF54a", "UDF55a", "UDF56a", "UDF57a", "UDF58a", "UDF59a", "UDF60a", "UDF61a", "UDF62a", "UDF63a", "UDF64a", "UDF65a", "UDF66a", "UDF67a", "UDF68a", "UDF69a", "UDF70a", "UDF71a", "UDF72a", "UDF73a", "UDF74a", "UDF75a", "UDF76a", "UDF77a", "UDF78a", "UDF79a", "UDF80a", "UDF81a", "UDF82a", "UDF83a", "UDF84a", "UDF85a", "UDF86a", "UDF87a", "UDF88a", "UDF89a", "UDF90a", "UDF91a", "UDF92a", "UDF93a", "UDF94a", "UDF95a", "UDF96a", "UDF97a", "UDF98a", "UDF99a", "UDF100a");
            _dummyData.UDF.AddUDFRow("UDF1b", "UDF2b", "UDF3b", "UDF4b", "UDF5b", "UDF6b", "UDF7b", "UDF8b", "UDF9b", "UDF10b", "UDF11b", "UDF12b", "UDF13b", "UDF14b", "UDF15b", "UDF16b", "UDF17b", "UDF18b", "UDF19b", "UDF20b", "UDF21b", "UDF22b", "UDF23b", "UDF24b", "UDF25b", "UDF26b", "UDF27b", "UDF28b", "UDF29b", "UDF30b", "UDF31b", "UDF32b", "UDF33b", "UDF34b", "UDF35b", "UDF36b", "UDF37b", "UDF38b", "UDF39b", "UDF40b", "UDF41b", "UDF42b", "UDF43b", "UDF44b", "UDF45b", "UDF46b", "UDF47b", "UDF48b", "UDF49b", "UDF50b", "UDF51b", "UDF52b", "UDF53b", "UDF54b", "UDF55b", "UDF56b", "UDF57b", "UDF58b", "UDF59b", "UDF60b", "UDF61b", "UDF62b", "UDF63b", "UDF64b", "UDF65b", "UDF66b", "UDF67b", "UDF68b", "UDF69b", "UDF70b", "UDF71b", "UDF72b", "UDF73b", "UDF74b", "UDF75b", "UDF76b", "UDF77b", "UDF78b", "UDF79b", "UDF80b", "UDF81b", "UDF82b", "UDF83b", "UDF84b", "UDF85b", "UDF86b", "UDF87b", "UDF88b", "UDF89b", "UDF90b", "UDF91b", "UDF92b", "UDF93b", "UDF94b", "UDF95b", "UDF96b", "UDF97b", "UDF98b", "UDF99b", "UDF100b");
            _dummyData.UDF.AddUDFRow("UDF1c", "UDF2c", "UDF3c", "UDF4c", "UDF5c", "UDF6c", "UDF7c", "UDF8c", "UDF9c", "UDF10c", "UDF11c", "UDF12c", "UDF13c", "UDF14c", "UDF15c", "UDF16c", "UDF17c", "UDF18c", "UDF19c", "UDF20c", "UDF21c", "UDF22c", "UDF23c", "UDF24c", "UDF25c", "UDF26c", "UDF27c", "UDF28c", "UDF29c", "UDF30c", "UDF31c", "UDF32c", "UDF33c", "UDF34c", "UDF35c", "UDF36c", "UDF37c", "UDF38c", "UDF39c", "UDF40c", "UDF41c", "UDF42c", "UDF43c", "UDF44c", "UDF45c", "UDF46c", "UDF47c", "UDF48c", "UDF49c", "UDF50c", "UDF51c", "UDF52c", "UDF53c", "UDF54c", "UDF55c", "UDF56c", "UDF57c", "UDF58c", "UDF59c", "UDF60c", "UDF61c", "UDF62c", "UDF63c", "UDF64c", "UDF65c", "UDF66c", "UDF67c", "UDF68c", "UDF69c", "UDF70c", "UDF71c", "UDF72c", "UDF73c", "UDF74c", "UDF75c", "UDF76c", "UDF77c", "UDF78c", "UDF79c", "UDF80c", "UDF81c", "UDF82c", "UDF83c", "UDF84c", "UDF85c", "UDF86c", "UDF87c", "UDF88c", "UDF89c", "UDF90c", "UDF91c", "UDF92c", "UDF93c", "UDF94c", "UDF95c", "UDF96c", "UDF97c", "UDF98c", "UDF99c", "UDF100c");
            Loaded += new RoutedEventHandler(ppPluginAdmin_Loaded);
        }

        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            _cancelTracker = null;

            _manager = null;

            return true;
        }

        void ppPluginAdmin_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Loaded can fire again when the part is re-attached, so the flag and the unsubscribe
            // together keep this setup to one run.
            Loaded -= new RoutedEventHandler(ppPluginAdmin_Loaded);

            DataSetHelper.SetPartView(this, FindResource("cvsPluginXaml"));
            
            if(_cancelTracker != null)
                _cancelTracker.Dispose();        
            
            // The tracker starts on the row the view source exposes at load time; CancelPart rolls
            // that row back when it is an existing row.
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            // Renders the initial preview from the stored XAML. The null sender is harmless
            // because the handler ignores its arguments.
            cmdGenerateControl_Click(null, new RoutedEventArgs());
        }

        public BRIVOVEX.Core.Profile.dsdProfileProperty.ProfilePropertyRow GetCurrentRow()
        {            
            return DataSetHelper.GetDataRowFromViewSource<BRIVOVEX.Core.Profile.dsdProfileProperty.ProfilePropertyRow>(FindResource("cvsPluginXaml"));
        }

        /// <summary>
        /// Rebuilds the preview and always clears the old content first, so empty text leaves an
        /// empty preview. The parsed root must be a FrameworkElement. Any parse or cast failure is
        /// caught and reported, and the preview stays empty.
        /// </summary>
        private void cmdGenerateControl_Click (object sender, RoutedEventArgs e)
        {
            ControlView.Children.Clear();
            if (txtXAMLCode.Text.Length > 0)
            {
                try
                {
                    string xaml = txtXAMLCode.Text;
                    object o = XamlReader.Parse(xaml);
                    ((FrameworkElement)o).DataContext = _dummyData.UDF[0];
                    ControlView.Children.Add((UIElement)o);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("The XAML specified is invalid:\r\n\r\n" + ex.Message);                
                }                    
            }        
        }
    
        #region IPart members

        public event EventHandler PartTitleChanged;
        public string PartTitle { get { return _title; } 
            set 
            { 
                _title = value;
                if (PartTitleChanged!=null)
                    PartTitleChanged(this, new EventArgs());
            } 
        }
        /// <summary>
        /// The setter casts to PluginXamlManager, so assigning any other ManagerBase throws
        /// InvalidCastException.
        /// </summary>
        public ManagerBase Manager {
            get { return _manager; }
            set { _manager = (PluginXamlManager)value; }
        }
        public bool IsNewRow { get; set; }
        /// <summary>
        /// A row created in Open is removed outright, and an existing row is restored by the
        /// tracker. The tracker exists only after the Loaded setup has run and before ClosePart.
        /// </summary>
        public void CancelPart()
        {
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        #endregion

        #region Misc private functions

        /// <summary>
        /// A formatting error shows the full exception text and leaves the editor text unchanged.
        /// </summary>
        private void btnFormat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtXAMLCode.Text = IndentXMLString(txtXAMLCode.Text.Trim());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error formatting the XAML:\r\n\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Pretty-prints the XAML by loading it into an XmlDocument and writing it back through an
        /// indenting writer. Colons are swapped for "___" before parsing, so prefixed names such as
        /// x:Name load as plain names without namespace declarations; they are swapped back
        /// afterwards. For example, &lt;Grid x:Name="a"/&gt; parses as x___Name and comes back as
        /// x:Name. The swap also applies to colons in attribute values and text.
        /// </summary>
        private string IndentXMLString(string xml)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(ms, Encoding.Unicode);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // A null resolver stops the document from fetching external resources that the XML
            // refers to.
            doc.XmlResolver = null;
            // Load the XmlDocument with the XML.
            doc.LoadXml(xml.Replace(":","___"));
            // Write the XML into a formatting XmlTextWriter
            xtw.Formatting = System.Xml.Formatting.Indented;
            doc.WriteContentTo(xtw);
            xtw.Flush();
            // The stream is rewound after flushing so the reader starts at the beginning of what
            // was written.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.StreamReader sr = new System.IO.StreamReader(ms);
            // Extract the text from the StreamReader.
            return sr.ReadToEnd().Replace("___",":");
        }
        #endregion

    }
}
