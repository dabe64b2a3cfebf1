/*
 * Styles one grid row as a bold header. The image given to the constructor is stretched behind the
 * label, value and secondary container cells, and the value cell is disabled. Border and text
 * colours follow the current Office 2007 colour scheme. With the parameterless constructor the
 * image stays null, so the cells get no background picture.
 */
using System.ComponentModel;                      
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using TALLENEX.Shared.StruCad;
using Constants = TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// CreateColumnCellEditor is called once per row that should look like a header. It can be
    /// called again on the same row, since it only overwrites appearance values.
    /// </summary>
    public class ACGridCellHeader : UserControl, ICellEditor
    {
        #region Private Members
        private Image mHeaderImage = null;
        #endregion

        #region Constructors
        public ACGridCellHeader()
        {
            InitializeComponent();
        }
        public ACGridCellHeader(Image headerImage)
        {
            InitializeComponent();

            mHeaderImage = headerImage;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true for the Black scheme as well as Blue, so both get the blue header and text
        /// colours. Silver and any other scheme fall to the silver border with black text.
        /// </summary>
        private static bool GetColorSchemeBlue()
        {
            if (Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black ||
                Office2007ColorTable.ColorScheme == Office2007ColorScheme.Blue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region ICellEditor Members

        /// <summary>
        /// The three cells are looked up by fixed keys from Constants.OptionColumns, so the row's
        /// band must contain all three columns.
        /// </summary>
        public void CreateColumnCellEditor(UltraGridRow row, string columnKey)
        {
            row.Cells[Constants.OptionColumns.LabelColumnKey].Appearance.ImageBackground = mHeaderImage;
            row.Cells[Constants.OptionColumns.ValueColumnKey].Appearance.ImageBackground = mHeaderImage;            
            row.Cells[Constants.OptionColumns.SecondaryControlContainerColumnKey].Appearance.ImageBackground = mHeaderImage;

            // Set once on the row's shared cell appearance, so each of the three per-cell images
            // fills its own cell.
            row.CellAppearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;

            row.CellAppearance.FontData.Name = Constants.UserInterface.DefaultApplicationFont;
            row.CellAppearance.FontData.SizeInPoints = Constants.UserInterface.DefaultApplicationFontSize;
            row.CellAppearance.FontData.Bold = DefaultableBoolean.True;

            // ForeColorDisabled is set below to the same colour as ForeColor, so the disabled
            // value cell keeps the header text colour.
            row.Cells[Constants.OptionColumns.ValueColumnKey].Activation = Activation.Disabled;

            if(GetColorSchemeBlue())
            {
                row.CellAppearance.BorderColor = Constants.UserInterface.DefaultBlueHeaderColour;
                row.CellAppearance.ForeColor = Constants.UserInterface.DefaultBlueTextColour;
                row.CellAppearance.ForeColorDisabled = Constants.UserInterface.DefaultBlueTextColour;
            }
            else
            {
                row.CellAppearance.BorderColor = Constants.UserInterface.DefaultSilverHeaderColour;
                row.CellAppearance.ForeColor = Color.Black;
                row.CellAppearance.ForeColorDisabled = Color.Black;
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Releases the designer container, then lets the base control dispose itself.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Designer Generated Code		
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }		
		#endregion
    }
}
