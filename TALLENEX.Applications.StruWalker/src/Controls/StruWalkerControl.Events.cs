using System;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        // The handlers of the control's events; each event adds to and removes from its field.
        private EventHandler ur, us, ut, ux, ve, vf, vk, vm;
        private EventHandler<AnnotationEventArgs> uu, uv, uw;
        private EventHandler<MarkUpEventArgs> uy, uz, va, vb, vc, vd;
        private EventHandler<TaskEventArgs> vg;
        private EventHandler<LoadFileEventArgs> vh, vi;
        private EventHandler<ClashResultEventArgs> vj;
        private EventHandler<ModelImportCompleteEventArgs> vl;

        /// <summary>
        /// Raised when the units, or the precision lengths are shown in, change.
        /// </summary>
        public event EventHandler DocumentUnitsChanged;

        /// <summary>
        /// Section properties (lengths to a power) are shown in millimetres or inches, as lengths
        /// are.
        /// </summary>
        public UnitsOfNthPower UnitsOfNthPower
        {
            get { return Units == UnitsOfMeasurement.Metric ? UnitsOfNthPower.MillimetersToPowerN : UnitsOfNthPower.InchesToPowerN; }
        }
    }
}
