using System;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        // The handlers of the control's events; each event adds to and removes from its field.
        private EventHandler mSelectionChangedHandlers, mModelChangedHandlers, mModelLoadFailedHandlers, mAnnotationTranslationsChangedHandlers, mUnitsChangedHandlers, mDocumentImportedHandlers, mDrawCompleteHandlers, mCurrentModelChangedHandlers;
        private EventHandler<AnnotationEventArgs> mAnnotationAddedHandlers, mAnnotationRemovedHandlers, mAnnotationChangedHandlers;
        private EventHandler<MarkUpEventArgs> mMarkUpAddedHandlers, mMarkUpRemovedHandlers, mMarkUpChangedHandlers, mMarkUpCompletedHandlers, mRedLineDeletedHandlers, mMarkUpTextChangedHandlers;
        private EventHandler<TaskEventArgs> mTaskUpdatedHandlers;
        private EventHandler<LoadFileEventArgs> mShowDrawingFileHandlers, mShowCamFileHandlers;
        private EventHandler<ClashResultEventArgs> mClashResultEditedHandlers;
        private EventHandler<ModelImportCompleteEventArgs> mAlternateModelImportCompletedHandlers;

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
