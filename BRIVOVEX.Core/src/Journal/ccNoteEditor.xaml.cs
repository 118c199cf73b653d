/*
 * Edits the rich-text note of one journal row in a window. The row constructor binds the row and
 * imports its RTF Note into the rich text box. On load, the box takes focus and the whole document
 * is selected, and each time the box loses focus the document is exported back to the row as RTF.
 * OK hands the row to the parent journal's SaveNote. Cancel first undoes the row's changes, or
 * deletes the row and its child rows if it is new, and then hands it on the same way.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Model;

namespace BRIVOVEX.Core.Journal
{
    /// <summary>
    /// Interaction logic for ccNoteEditor.xaml
    /// </summary>
    public partial class ccNoteEditor : Window
    {
        /// <summary>
        /// The row being edited, set only by the row constructor; every handler below reads it.
        /// </summary>
        dsdJournal.Journal_JournalRow _journalRow;
        public ppJournal ParentJournal { get; set; }
        public ccNoteEditor()
        {
            InitializeComponent();

        }

        public ccNoteEditor(dsdJournal.Journal_JournalRow jr)
        {

            this.InitializeComponent();

            _journalRow = jr;
            DataContext = _journalRow;

            // A null or empty note skips the import, and a failing import is swallowed, so the box
            // keeps its default document either way.
            try
            {
                if (_journalRow.Note != null && _journalRow.Note.Length > 0)
                    this.rrtbMessage.Document = new RtfFormatProvider().Import(_journalRow.Note);
            }
            catch
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            rrtbMessage.Focus();

            RadDocument document = rrtbMessage.Document;
            // One position object marks both ends: it is added as the selection start while still
            // at the beginning, then moved to the end and added as the selection end, selecting
            // the whole document.
            DocumentPosition dposition = new DocumentPosition(document);
            document.Selection.AddSelectionStart(dposition);
            dposition.MoveToLastPositionInDocument();
            document.Selection.AddSelectionEnd(dposition);
        }

        private void rrtbMessage_LostFocus(object sender, RoutedEventArgs e)
        {
            // The row's Note is refreshed only here, so SaveNote sees the text as it was when the
            // box last lost focus.
            _journalRow.Note = new RtfFormatProvider().Export(this.rrtbMessage.Document);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ParentJournal.SaveNote(_journalRow);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A row added in this session is removed together with its lookup and metadata child
            // rows. An existing row that is not detached gets its original values back.
            if (_journalRow.RowState == System.Data.DataRowState.Added)
            {
                foreach (dsdJournal.Journal_JournalLookupRow jrow in _journalRow.GetJournal_JournalLookupRows())
                    jrow.Delete();

                foreach (dsdJournal.Journal_JournalMetadataRow jrow in _journalRow.GetJournal_JournalMetadataRows())
                    jrow.Delete();

                _journalRow.Delete();
            }
            else if (_journalRow.RowState != System.Data.DataRowState.Detached)
                _journalRow.RejectChanges();

            // SaveNote is still called on cancel, so the parent journal receives the row in its
            // reverted or deleted state.
            ParentJournal.SaveNote(_journalRow);
            Close();
        }

    }
}
