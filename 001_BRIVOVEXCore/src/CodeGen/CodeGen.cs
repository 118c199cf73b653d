// Kept only so that PortalController's first-commit field and handler for Code Gen compile: the
// first commit has no Code Gen view and nothing says what it shows, so no button opens it.
using System.Windows.Controls;

namespace BRIVOVEX.Core.CodeGen
{
    public class CodeGen : UserControl
    {
    }
}
