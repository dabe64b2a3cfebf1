namespace TALLENEX.Shared.Controls.Forms
{
    using Infragistics.Win.UltraWinToolbars;

    /// <summary>
    /// The part of BaseRibbonForm that its designer code wires up.
    /// </summary>
    public partial class BaseRibbonForm
    {
        /// <summary>
        /// Keeps the user's quick access toolbar: the layout is saved on every change so that
        /// LoadToolBarLayout brings the same tools back next time.
        /// </summary>
        private void mToolbarsManager_QuickAccessToolbarModified(object sender, QuickAccessToolbarModifiedEventArgs e)
        {
            SaveToolBarLayout();
        }
    }
}
