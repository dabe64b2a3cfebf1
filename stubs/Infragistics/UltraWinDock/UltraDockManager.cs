// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinDock): the dock manager of a
// form and the areas it keeps for unpinned and auto-hidden panes. The stand-in docks no panes; the areas are empty
// controls owned by the manager.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinDock
{
    public class UltraDockManager : Component, ISupportInitialize
    {
        public UltraDockManager(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public bool AnimationEnabled { get; set; }

        public ContainerControl HostControl { get; set; }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    public class UnpinnedTabArea : Control
    {
        public UltraDockManager Owner { get; set; }
    }

    public class AutoHideControl : Control
    {
        public UltraDockManager Owner { get; set; }
    }
}
