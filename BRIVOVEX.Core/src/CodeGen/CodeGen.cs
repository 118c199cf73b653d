// Kept only so that PortalController's field and handler for Code Gen compile: there is no Code
// Gen view and nothing says what it shows, so no button opens it.
using System.Windows.Controls;

namespace BRIVOVEX.Core.CodeGen
{
    public class CodeGen : UserControl
    {
    }
}
