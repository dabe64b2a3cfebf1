using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.Constants;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// An ultrawingrid compatible button cell which may contain an icon
    /// </summary>
    public class ACGridCellButton : System.Windows.Forms.UserControl, ICellEditor
    {
        public ACGridCellButton()
        {
            InitializeComponent();
        }

        #region EVENTS
        #endregion ~EVENTS

        #region PROPERTIES
        #endregion ~PROPERTIES

        #region METHODS
        /// <summary>
        /// Checks the current colour scheme
        /// </summary>
        private static bool GetColorSchemeBlue()
        {
            // Aqua is grouped with Blue, the same grouping the banner uses for its background.
            return Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue ||
                   Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Aqua;
        }

        /// <summary>
        /// Styles one cell of one row, so it must be called for every row that needs the button.
        /// columnKey must name a column of the row's band.
        /// </summary>
        public void CreateColumnCellEditor(UltraGridRow row, string columnKey)
        {
            row.Cells[columnKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Button;
            //Create the Cell Editor
            row.Cells[columnKey].Activated = true;
            // The button face stays light grey under every scheme. Only the border colour follows
            // the theme.
            row.Cells[columnKey].ButtonAppearance.BackColor = Color.LightGray;
            row.Cells[columnKey].ButtonAppearance.TextHAlign = HAlign.Center; 
            row.Cells[columnKey].Appearance.TextHAlign = HAlign.Center;
            //Set table appearance
            if (GetColorSchemeBlue())
            {
                // This sets the border on the row's cell appearance, so it affects every cell in
                // the row, not just the button cell.
                row.CellAppearance.BorderColor = UserInterface.DefaultBlueHeaderColour;
            }
            else
            {
                // Every scheme other than Blue or Aqua, including Black, gets the silver header
                // colour.
                row.CellAppearance.BorderColor = UserInterface.DefaultSilverHeaderColour;
            }
        }

        #endregion ~METHODS

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion ~Component Designer generated code

        #region CONSTANTS
        #endregion ~CONSTANTS

        #region MEMBERS
        private System.ComponentModel.IContainer components = null;
        #endregion ~MEMBERS

        #region SUBCLASSES
        #endregion ~SUBCLASSES
    }
}
