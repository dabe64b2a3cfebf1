/*
 * Wraps the Infragistics group box so that it starts in the library's common font and owns a
 * component container, which is released when the control is disposed.
 */
namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Group box of the suite in the application font.
    /// </summary>
    public class ACUltraGroupBox : Infragistics.Win.Misc.UltraGroupBox
    {
        private System.ComponentModel.IContainer components = null;

        public ACUltraGroupBox()
        {
            this.InitializeComponent();
            // Set after InitializeComponent; a Font assigned later by a form's designer code still
            // replaces it.
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
