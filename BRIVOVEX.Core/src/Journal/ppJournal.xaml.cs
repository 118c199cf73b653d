/*
 * Window listing the journal notes attached to one lookup name/value pair, where the user can add,
 * print and save them. On load it fetches the journal data set for that pair and the cached
 * reference data, then binds the non-deleted notes to the list, newest first. Adding a note
 * creates a journal row and its lookup row, then opens ccNoteEditor. Each ccNote in the list reads
 * JournalData, ReadOnly and JournalAddedID from this window. SaveNote works out which rows
 * changed, stores a plain-text digest of each note as an UnformattedText lookup, saves through
 * IJournal and rebinds the list.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;

using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Journal;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core;
using BRIVOVEX.Core.Viewer;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BRIVOVEX.Core.Journal
{
    /// <summary>
    /// Interaction logic for ppJournal.xaml
    /// </summary>
    public partial class ppJournal : Window
    {
        private System.Windows.Data.CollectionViewSource _cvsJournal;
        private System.Windows.Data.CollectionViewSource _cvsJournalRef;
        private string _lookupName;
        private string _lookupValue;
        private dsdJournal _dsJournal = null;
        private dsdJournalReference _refData;
        private Boolean _readonly = false;
        /// <summary>
        /// JournalID of the last row added by btnAdd_Click. ccNote focuses the note whose ID
        /// matches it.
        /// </summary>
        private long _journalAddedID;
        /// <summary>
        /// Set by SaveNote when a note is new or changed, and never set back to false in this
        /// window.
        /// </summary>
        private Boolean _hasChanges = false;

        public dsdJournal JournalData
        {
            get
            {
                return _dsJournal;
            }
        }

        public Boolean ReadOnly
        {
            get
            {
                return _readonly;
            }
        }

        public Int64 JournalAddedID
        {
            get
            {
                return _journalAddedID;
            }
        }

        public Boolean HasChanges
        {
            get
            {
                return _hasChanges;
            }
        }

        /// <summary>
        /// A handler sets handled to true to take over printing.
        /// </summary>
        public delegate void delBeforePrint(object sender, ref Boolean handled);
        public event delBeforePrint BeforePrint;

        public ppJournal(string lookupName, string lookupValue, Boolean readOnly = false)
        {
            InitializeComponent();

            _lookupName = lookupName;
            _lookupValue = lookupValue;
            _readonly = readOnly;

            _cvsJournal = (System.Windows.Data.CollectionViewSource)FindResource("cvsJournal");
            _cvsJournalRef = (System.Windows.Data.CollectionViewSource)FindResource("cvsJournalRef");

            // When a viewer is found, its main window owns this one, which centres on it and stays
            // off the taskbar.
            ViewerBase vb = UIHelper.TryFindViewer(this);
            if (vb != null)
            {
                this.Owner = vb.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.ShowInTaskbar = false;
            }
            else
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        }

        private void Journal_Loaded(object sender, RoutedEventArgs e)
        {
            // The service is queried with a single name/value pair.
            Tuple<string, string>[] lookupFields = {Tuple.Create(_lookupName, _lookupValue)};

            IJournal client = WCF.Create<IJournal>();
            _dsJournal = client.LoadJournalByLookupFields(Cache.SessionToken, lookupFields);

            _refData = JournalCache.ReferenceData;
            DataSetHelper.SetDataSource(_cvsJournalRef, _refData.Journal_JournalType.AsDataView());

            SetJournalDataSource();
        }

        private void SetJournalDataSource()
        {
            // Deleted rows are filtered out before the view is built, so a row flagged by ccNote's
            // delete leaves the list only when this runs again.
            DataView dv = _dsJournal.Journal_Journal.Where(j => j.IsDeleted.Equals(false)).AsDataView();
            dv.Sort = "CreatedOn DESC";
            DataSetHelper.SetDataSource(_cvsJournal, dv);
        }

        /// <summary>
        /// Nothing follows the event, so without a handler the button has no effect.
        /// </summary>
        private void btnPrint_Click(object sender, System.EventArgs e)
        {
            if (BeforePrint != null)
            {
                bool handled = false;
                BeforePrint(sender, ref handled);
                if (handled) return;
            }
        }
        
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The lookup row ties the new note to this window's name/value pair.
            dsdJournal.Journal_JournalRow jr = JournalHelper.AddJournalRow(_dsJournal.Journal_Journal, 2);
            dsdJournal.Journal_JournalLookupRow jrl = JournalHelper.AddJournalLookupRow(_dsJournal.Journal_JournalLookup, jr);
            jrl.LookupName = _lookupName;
            jrl.LookupValue = _lookupValue;

            // Kept so the matching ccNote can focus the new note once it appears in the list.
            _journalAddedID = jr.JournalID;

            ccNoteEditor ce = new ccNoteEditor(jr);
            ce.Title = "New Note";
            ce.Icon = new BitmapImage(new Uri("pack://application:,,,/BRIVOVEX.Core;component/Icons/Small/New.png"));
            ce.ParentJournal = this;
            ce.Owner = this;
            ce.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ce.ShowInTaskbar = false;
            ce.ShowDialog();
        }

        public void SaveNote(dsdJournal.Journal_JournalRow jr)
        {
            //Mark notes as modified.
            foreach (var item in lstNotes.ItemsSource)
            {
                ContentPresenter container = (ContentPresenter)(lstNotes.ItemContainerGenerator.ContainerFromItem(item));
                ccNote cn = (ccNote)UIHelper.FindVisualChild<ccNote>(container);
                if (cn != null)
                {
                    dsdJournal.Journal_JournalRow j = _dsJournal.Journal_Journal.FirstOrDefault(j2 => j2.JournalID.Equals(cn.JournalID));
                    if (j == null)
                        _hasChanges = true;
                    else
                        if (j.RowState != System.Data.DataRowState.Added && j["Note", System.Data.DataRowVersion.Original].ToString() == j["Note", System.Data.DataRowVersion.Current].ToString()){
                            // AcceptChanges also discards any other column changes on that row,
                            // since only Note is compared.
                            j.AcceptChanges();
                        }
                        else
                            _hasChanges = true;
                }
            }

            if (_hasChanges)
            {
                // Runs over every journal row, including rows flagged deleted, not only the
                // changed ones.
                foreach (dsdJournal.Journal_JournalRow j in _dsJournal.Journal_Journal)
                {
                    // A WPF RichTextBox turns the note's RTF into plain text.
                    RichTextBox rtb = new RichTextBox();
                    byte[] rtfBytes = Encoding.UTF8.GetBytes(j.Note);
                    string x;
                    using (MemoryStream ms = new MemoryStream(rtfBytes))
                    {
                        ms.Position = 0;
                        rtb.SelectAll();
                        rtb.Selection.Load(ms, DataFormats.Rtf);
                        rtb.SelectAll();
                        x = rtb.Selection.Text;
                    }

                    // For example, "Line one\r\nLine two" becomes "Line one  Line two" after the
                    // character replacements. One pass of the double-space replacement then gives
                    // "Line one Line two", and the result is cut to 250 characters.
                    x = x.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " ").Trim();
                    if (x.Length > 250)
                        x = x.Substring(0, 250);

                    // Adds the UnformattedText lookup the first time. After that it overwrites the
                    // value of the first such row.
                    if (j.GetJournal_JournalLookupRows().Where(x2 => x2.LookupName == "UnformattedText").Count() <= 0)
                    {
                        _dsJournal.Journal_JournalLookup.AddJournal_JournalLookupRow(j, "UnformattedText", x);
                    }
                    else
                    {
                        j.GetJournal_JournalLookupRows().Where(x2 => x2.LookupName == "UnformattedText").FirstOrDefault<dsdJournal.Journal_JournalLookupRow>().LookupValue = x;
                    }
                }
            }
            IJournal client = WCF.Create<IJournal>();
            // The returned set replaces the local one, and AcceptChanges clears its row states so
            // the next save starts with no pending changes.
            _dsJournal = client.Save(Cache.SessionToken, _dsJournal);
            _dsJournal.AcceptChanges();

            DataSetHelper.SetDataSource(_cvsJournalRef, _refData.Journal_JournalType.AsDataView());

            // The journal view is rebuilt because _dsJournal now refers to the set returned by
            // Save.
            SetJournalDataSource();
            DataSetHelper.RefreshViewSource(_cvsJournal);
        }
    }
}
