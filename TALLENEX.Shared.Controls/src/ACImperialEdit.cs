/*
 * Configures a masked editor for a length entry with feet, inches and a fraction, separated by
 * foot-mark, space, slash and inch-mark literals. IncludeLiterals keeps those literal characters
 * in the displayed text. Both constructors apply the same mask settings.
 */
using System.ComponentModel;
using System.Windows.Forms;

using TALLENEX.Shared.Utility;
using Infragistics.Win.UltraWinMaskedEdit;

namespace TALLENEX.Shared.Controls
{
    public class ACImperialEdit : UltraMaskedEdit
    {
        public ACImperialEdit() : base()
        {
            InitializeMaskedEditSettings();
        }
        public ACImperialEdit(object owner)
            : base(owner)
        {
            InitializeMaskedEditSettings();
        }

        private void InitializeMaskedEditSettings()
        {
            this.DisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
            this.InputMask = "-nnnnn' nn nn/nn\"";
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.VisualStudio2005;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
