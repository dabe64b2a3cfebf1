/*
 * Adds no behaviour of its own; all selection handling comes from SelectionMultiPurpose.
 */
using TALLENEX.Shared;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls.UserTools
{
    public class MaterialsTool : SelectionMultiPurpose
    {
        /// <summary>
        /// Hands the view control unchanged to the base constructor and keeps no state.
        /// </summary>
        public MaterialsTool(View3DControl view3DControl)
            : base(view3DControl)
        {

        }
    }
}
