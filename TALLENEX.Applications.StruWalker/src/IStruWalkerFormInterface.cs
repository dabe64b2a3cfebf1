/*
 * Contract the host form offers to controls and tools: access to the StruWalker control and the
 * form, the selected model, display of drawings and CAM files, clash results, viewpoints,
 * attribute animation, the welding environment and key forwarding.
 */
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker
{
    public interface IStruWalkerFormInterface
    {
        Controls.StruWalkerControl StruWalkerControl { get; }
        Form Form { get; }
        Controls.StruWalkerModel GetSelectedModel();

        void ShowDrawing(string path);
        void PrintDrawing(string path, bool dialog);

        void ShowCamFile(string path);

        void ClashJobsChanged();

        void ShowClashes();

        void ResetIsolateClashResult();

        void RefreshResultGridRowsAfterDelete(string identifier);

        void EnableViewPointTool(bool enable);

        void ActivateViewPoint(Controls.ViewPoints.ViewPoint viewPoint, bool newViewpoint);

        void ViewViewPoint(Controls.ViewPoints.ViewPoint viewPoint);

        void StopAttributeSequenceAnimation();

        /// <summary>
        /// When called with no argument, selectedAssembly is null.
        /// </summary>
        void OpenWeldingEnvironment(Controls.Assembly selectedAssembly = null);

        void KeyDown(Keys key);
    }
}
