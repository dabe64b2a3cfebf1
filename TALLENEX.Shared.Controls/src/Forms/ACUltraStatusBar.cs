/*
 * Infragistics status bar that sets a fixed Segoe UI 8.25 point font as it is built, and disposes
 * its own component container along with the base control.
 */
namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Status bar of the suite in the application font, shared by the application forms.
    /// </summary>
    public class ACUltraStatusBar : Infragistics.Win.UltraWinStatusBar.UltraStatusBar
    {
        private System.ComponentModel.IContainer components = null;

        public ACUltraStatusBar()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, so every new instance starts with this font; a
            // designer or caller can still change it later.
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        protected override void Dispose(bool disposing)
        {
            // components is null until InitializeComponent has run, hence the check.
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
