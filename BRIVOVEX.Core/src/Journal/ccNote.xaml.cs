/*
 * User control that shows one journal note from the parent ppJournal's list in a rich text box and
 * lets the user edit or delete it. On load it binds to the current row of its view. It enables
 * editing and deletion only when the row's journal type is editable and the parent window is not
 * read-only. It then loads the note's RTF into the box. Losing focus writes the box back to the
 * row as RTF, and Delete flags the row in the parent's data set and saves that set through the
 * IJournal service.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Journal;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.RichTextBoxUI;

namespace BRIVOVEX.Core.Journal
{
    /// <summary>
    /// Interaction logic for Note.xaml
    /// </summary>
    public partial class ccNote : UserControl
    {
        /// <summary>
        /// Resource declared in the XAML, whose current item is the journal row this control
        /// displays.
        /// </summary>
        private System.Windows.Data.CollectionViewSource _cvsJournal;
        /// <summary>
        /// Copied from the row on load, so ppJournal.SaveNote can match this control to its row.
        /// </summary>
        private Int64 _journalID = 0;
        private dsdJournal.Journal_JournalRow _jRow;

        public Int64 JournalID
        {
            get
            {
                return _journalID;
            }
        }

        public ccNote()
        {
            InitializeComponent();
            _cvsJournal = (System.Windows.Data.CollectionViewSource)FindResource("cvsJournal");
        }

        private void Note_Loaded(object sender, RoutedEventArgs e)
        {
            DataSetHelper.SetPartView(this, _cvsJournal);
            // Requires a current item in the view, because a null item would fail when its row is
            // read.
            _jRow = (dsdJournal.Journal_JournalRow)((System.Data.DataRowView)_cvsJournal.View.CurrentItem).Row;
            _journalID = _jRow.JournalID;

            dsdJournalReference refData = JournalCache.ReferenceData;

            //Disable the controls depending on editable properties.
            ppJournal parent = (ppJournal)UIHelper.TryFindParent<ppJournal>(this);
            rtbNote.IsEnabled = refData.Journal_JournalType.Where(i => i.JournalTypeID.Equals(_jRow.JournalTypeID)).First().IsEditable && !parent.ReadOnly;
            cmdDelete.IsEnabled = refData.Journal_JournalType.Where(i => i.JournalTypeID.Equals(_jRow.JournalTypeID)).First().IsEditable && !parent.ReadOnly;

            // Initialize RadRichTextBox with the contents of the note
            rtbNote.Document = ImportRtf(_jRow.Note);

            // Only the note just created by the parent's add button gets focus, not every added
            // row.
            if (_jRow.RowState == System.Data.DataRowState.Added && _journalID == parent.JournalAddedID)
                rtbNote.Focus();
        }

        private void LoadExtensibleUIComponents(RadRichTextBox radRichTextBox)
        {
            radRichTextBox.ContextMenu = new Telerik.Windows.Controls.RichTextBoxUI.ContextMenu();
            radRichTextBox.SelectionMiniToolBar = new Telerik.Windows.Controls.RichTextBoxUI.SelectionMiniToolBar();
        }

        public Telerik.Windows.Documents.Model.RadDocument ImportRtf(string content)
        {
            // An empty note gives a blank document. A null note would throw on Length.
            if (content.Length == 0)
                return new Telerik.Windows.Documents.Model.RadDocument();
            else
            {
                Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider formatProvider = new Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider();
                return formatProvider.Import(content);
            }
        }

        /// <summary>
        /// The inverse of ImportRtf, used by rtbNote_LostFocus to store the edited note.
        /// </summary>
        public string ExportRtf(Telerik.Windows.Documents.Model.RadDocument document)
        {
            Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider formatProvider = new Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider();
            return formatProvider.Export(document);
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            ppJournal parent = (ppJournal)UIHelper.TryFindParent<ppJournal>(this);

            // Picks the permission key by the first match across all lookup rows, checking for
            // names containing ACI, then ACE, then FTZ. For example, rows containing both ACI and
            // FTZ give ACIDeleteNotes. With no match the key stays empty and Roles.HasAccess
            // decides on that.
            string lk = string.Empty;
            if (parent.JournalData.Journal_JournalLookup.Any(c => c.LookupName.Contains("ACI")))
                lk = "ACIDeleteNotes";
            else if (parent.JournalData.Journal_JournalLookup.Any(c => c.LookupName.Contains("ACE")))
                lk = "ACEDeleteNotes";
            else if (parent.JournalData.Journal_JournalLookup.Any(c => c.LookupName.Contains("FTZ")))
                lk = "FTZDeleteNotes";

            if (!BRIVOVEX.Core.Utility.Roles.HasAccess(lk))
            {
                BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("This profile does not have permission to delete notes.", "Delete Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show(parent, "Do you want to delete this Note?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                dsdJournal.Journal_JournalRow jRow = (dsdJournal.Journal_JournalRow)((System.Data.DataRowView)_cvsJournal.View.CurrentItem).Row;
                IJournal client = WCF.Create<IJournal>();

                dsdJournal ds = parent.JournalData;

                // The row is found again by JournalID in the parent's set and the whole set is
                // sent to Save, so any other pending changes in it are saved too.
                var j = ds.Journal_Journal.Where(j2 => j2.JournalID.Equals(jRow.JournalID)).First();
                j.IsDeleted = true;

                client.Save(Cache.SessionToken, ds);
            }
        }

        private void cmdEdit_Click(object sender, RoutedEventArgs e)
        {
            ppJournal parent = (ppJournal)UIHelper.TryFindParent<ppJournal>(this);

            dsdJournal.Journal_JournalRow jRow = (dsdJournal.Journal_JournalRow)((System.Data.DataRowView)_cvsJournal.View.CurrentItem).Row;
            // Passes the row itself and the parent window to the modal editor.
            ccNoteEditor ce = new ccNoteEditor(jRow);
            ce.ParentJournal = parent;
            ce.Title = "Edit Note";
            ce.Icon = new BitmapImage(new Uri("pack://application:,,,/BRIVOVEX.Core;component/Icons/Small/Edit.png"));
            ce.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ce.ShowDialog();
        }

        private void rtbNote_LostFocus(object sender, RoutedEventArgs e)
        {
            // The RTF is written back on every focus loss, even without edits. SaveNote later
            // compares the original and current Note text to find real changes.
            if (_cvsJournal.View.CurrentItem != null)
            {
                dsdJournal.Journal_JournalRow jRow = (dsdJournal.Journal_JournalRow)((System.Data.DataRowView)_cvsJournal.View.CurrentItem).Row;
                jRow.Note = this.ExportRtf(this.rtbNote.Document);
            }
        }
    }
}
