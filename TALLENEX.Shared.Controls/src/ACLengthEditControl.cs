using System.Windows.Forms;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Editing companion of ACLengthControl. Forms only declare it; no member of its own is used.
    /// </summary>
    public class ACLengthEditControl : UserControl
    {
    }
}
