// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// How BRIVOVEX uses rich text (journal notes, system messages): a RadRichTextBox whose Document is
// filled from an RTF string (RtfFormatProvider.Import) and written back with Export on LostFocus;
// system messages also keep an HTML copy (HtmlFormatProvider.Export). Here RadDocument wraps a WPF
// FlowDocument, and RTF goes through WPF's own TextRange Load/Save.

using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A RichTextBox whose Document is a RadDocument (hiding the FlowDocument one). XAML: IsReadOnly,
    /// LostFocus; code: Document, IsEnabled, Focus(), ContextMenu, SelectionMiniToolBar.
    /// </summary>
    public class RadRichTextBox : RichTextBox
    {
        private RadDocument _document;

        public new RadDocument Document
        {
            get
            {
                if (_document == null || _document.FlowDocument != base.Document)
                    _document = new RadDocument(base.Document);
                _document.Owner = this;
                return _document;
            }
            set
            {
                _document = value ?? new RadDocument();
                _document.Owner = this;
                base.Document = _document.FlowDocument;
            }
        }

        /// <summary>Stored only; the stand-in shows no mini toolbar.</summary>
        public RichTextBoxUI.SelectionMiniToolBar SelectionMiniToolBar { get; set; }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    /// <summary>Assigned to RadRichTextBox.ContextMenu; an empty WPF context menu.</summary>
    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
    }

    /// <summary>Assigned to RadRichTextBox.SelectionMiniToolBar.</summary>
    public class SelectionMiniToolBar : System.Windows.Controls.ToolBar
    {
    }
}

namespace Telerik.Windows.Documents.Model
{
    /// <summary>A document: new RadDocument(), Selection. Wraps a FlowDocument.</summary>
    public class RadDocument
    {
        private readonly DocumentSelection _selection;

        public RadDocument() : this(new FlowDocument())
        {
        }

        internal RadDocument(FlowDocument flowDocument)
        {
            FlowDocument = flowDocument ?? new FlowDocument();
            _selection = new DocumentSelection(this);
        }

        internal FlowDocument FlowDocument { get; private set; }

        /// <summary>The box showing the document, if any; selections are applied there.</summary>
        internal RichTextBox Owner { get; set; }

        public DocumentSelection Selection
        {
            get { return _selection; }
        }
    }

    /// <summary>A place in a document: new DocumentPosition(document), MoveToLastPositionInDocument().</summary>
    public class DocumentPosition
    {
        public DocumentPosition(RadDocument document)
        {
            Document = document;
            Pointer = document.FlowDocument.ContentStart;
        }

        internal RadDocument Document { get; private set; }
        internal TextPointer Pointer { get; private set; }

        public void MoveToLastPositionInDocument()
        {
            Pointer = Document.FlowDocument.ContentEnd;
        }
    }

    /// <summary>RadDocument.Selection: AddSelectionStart then AddSelectionEnd selects the range in the box showing the document.</summary>
    public class DocumentSelection
    {
        private readonly RadDocument _document;
        private TextPointer _start;

        internal DocumentSelection(RadDocument document)
        {
            _document = document;
        }

        public void AddSelectionStart(DocumentPosition position)
        {
            _start = position.Pointer;
        }

        public void AddSelectionEnd(DocumentPosition position)
        {
            var box = _document.Owner;
            if (box != null && _start != null && box.Document == _document.FlowDocument)
                box.Selection.Select(_start, position.Pointer);
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Rtf
{
    /// <summary>RTF string to document (Import) and back (Export). Text that is not RTF is imported as plain text.</summary>
    public class RtfFormatProvider
    {
        public RadDocument Import(string input)
        {
            var document = new RadDocument();
            if (string.IsNullOrEmpty(input))
                return document;
            var range = new TextRange(document.FlowDocument.ContentStart, document.FlowDocument.ContentEnd);
            if (input.TrimStart().StartsWith(@"{\rtf", System.StringComparison.Ordinal))
            {
                try
                {
                    using (var stream = new MemoryStream(Encoding.Default.GetBytes(input)))
                        range.Load(stream, DataFormats.Rtf);
                    return document;
                }
                catch (System.ArgumentException)
                {
                }
            }
            range.Text = input;
            return document;
        }

        public string Export(RadDocument document)
        {
            var flow = document.FlowDocument;
            var range = new TextRange(flow.ContentStart, flow.ContentEnd);
            using (var stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Rtf);
                return Encoding.Default.GetString(stream.ToArray());
            }
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    /// <summary>Document to HTML (Export): one paragraph per block, text only.</summary>
    public class HtmlFormatProvider
    {
        public string Export(RadDocument document)
        {
            var html = new StringBuilder("<html><body>");
            foreach (var block in document.FlowDocument.Blocks)
            {
                var text = new TextRange(block.ContentStart, block.ContentEnd).Text;
                html.Append("<p>").Append(WebUtility.HtmlEncode(text).Replace("\r\n", "<br/>").Replace("\n", "<br/>")).Append("</p>");
            }
            html.Append("</body></html>");
            return html.ToString();
        }
    }
}
