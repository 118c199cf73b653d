// Stand-in for ICSharpCode.AvalonEdit (Highlighting, Highlighting.Xshd), written from this
// program's calls: `HighlightingLoader.Load(xmlReader, HighlightingManager.Instance)` reads the
// embedded sql.xshd and the result is assigned to TextEditor.SyntaxHighlighting (ppModule,
// ppAutoReport, ccAutoReportQuery). The loader checks that the XML is a syntax definition and keeps
// its name; no colouring rules are built.
using System;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>A loaded syntax definition.</summary>
    public interface IHighlightingDefinition
    {
        /// <summary>The definition's name (the name attribute of the .xshd root element).</summary>
        string Name { get; }
    }

    /// <summary>The shared registry the loader is given to resolve references to other definitions.</summary>
    public sealed class HighlightingManager
    {
        private static readonly HighlightingManager _instance = new HighlightingManager();

        private HighlightingManager()
        {
        }

        public static HighlightingManager Instance
        {
            get { return _instance; }
        }
    }

    internal sealed class XshdHighlightingDefinition : IHighlightingDefinition
    {
        public XshdHighlightingDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>
        /// Reads an .xshd document from the reader (to the end of its root element). The root
        /// element must be SyntaxDefinition; its name attribute becomes the definition's Name.
        /// Malformed XML throws XmlException, another root element throws XmlException too.
        /// </summary>
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            reader.MoveToContent();
            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "SyntaxDefinition")
                throw new XmlException("Not a syntax highlighting definition (.xshd): the root element is '" + reader.LocalName + "', not 'SyntaxDefinition'.");

            string name = reader.GetAttribute("name") ?? "";
            // Read the rest so that malformed XML is reported here, as a loader that builds rules
            // would.
            int depth = reader.Depth;
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                        break;
                }
            }
            return new XshdHighlightingDefinition(name);
        }
    }
}
