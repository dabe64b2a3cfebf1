// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinTabbedMdi): the manager that
// shows the child forms of an MDI parent as tabs. The stand-in leaves the MDI children as plain windows.
using System.ComponentModel;

namespace Infragistics.Win.UltraWinTabbedMdi
{
    public class UltraTabbedMdiManager : Component
    {
    }
}
