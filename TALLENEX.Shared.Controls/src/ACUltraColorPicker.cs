/*
 * A colour-picker editor that can be embedded in grid cells, starting with a transparent colour
 * and a borderless 144 by 17 layout. CreateColumnCellEditor attaches this instance to one cell of
 * a row, and StringToColor turns text produced by Color.ToString() back into a Color.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using TALLENEX.Shared.Controls;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraColorPicker : UltraColorPicker, ICellEditor
    {
        #region Private Fields

        private string mBindingColumnName = string.Empty;
        private System.ComponentModel.IContainer components = null;
        
        #endregion

        #region Constructors

        public ACUltraColorPicker()
        {
            InitializeComponent();
            // Set after InitializeComponent so a new picker always shows Transparent rather than
            // the base control's default colour.
            this.Color = System.Drawing.Color.Transparent;
        }
      
        #endregion
      
        #region Properties

        public string BindingColumnName
        {
            get { return mBindingColumnName; }
            set { mBindingColumnName = value; }
        }

        /// <summary>
        /// Converts colorString computed from Color.ToString() method to corresponding color.
        /// </summary>
        public static System.Drawing.Color StringToColor(string colorString)
        {
            // Returned unchanged whenever parsing throws, including a null colorString, which
            // fails at the first Replace.
            Color newColor = Color.Red;//Default

            try
            {
                // Strips the "Color", brackets and spaces, e.g. "Color [A=255, R=10, G=20, B=30]"
                // becomes "A=255,R=10,G=20,B=30" and "Color [Red]" becomes "Red".
                string color = colorString.Replace("Color", String.Empty);
                color = color.Replace("[", String.Empty);
                color = color.Replace("]", String.Empty);
                color = color.Replace(" ", String.Empty);

                // Comma text holds A, R, G, B in that order, so indexes 1 to 3 pick R, G and B;
                // alpha at index 0 is dropped and the result is opaque, e.g. the text above gives
                // RGB 10, 20, 30.
                if (colorString.Contains(","))
                {
                    newColor = Color.FromArgb(Int32.Parse(color.Split(',')[1].Replace("R=", String.Empty).Trim()), //Trimming required as parse function doesn't like "+ value"
                     Int32.Parse(color.Split(',')[2].Replace("G=", String.Empty).Trim()),
                     Int32.Parse(color.Split(',')[3].Replace("B=", String.Empty).Trim()));
                }
                else if (colorString.Contains(";"))
                {
                    newColor = Color.FromArgb(Int32.Parse(color.Split(';')[1].Replace("R=", String.Empty).Trim()), //Trimming required as parse function doesn't like "+ value"
                     Int32.Parse(color.Split(';')[2].Replace("G=", String.Empty).Trim()),
                     Int32.Parse(color.Split(';')[3].Replace("B=", String.Empty).Trim()));
                }
                else //Color.FromName - for pre-defined colors
                {
                    // Reached for named colours such as "Red" or "Transparent".
                    newColor = Color.FromName(color);
                }
            }
            catch
            {

            }

            return newColor;
        }
        
        #endregion
      
        #region ICellEditor Members

        /// <summary>
        /// Makes disabled text in the row black, sets the VisualStudio2005 display style and OS
        /// theming, then attaches this instance to the cell under columnKey with the Color cell
        /// style.
        /// </summary>
        public void CreateColumnCellEditor(UltraGridRow row, string columnKey)
        {
            row.CellAppearance.ForeColorDisabled = System.Drawing.Color.Black;
            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.VisualStudio2005;
            this.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            row.Cells[columnKey].EditorControl = this;
            row.Cells[columnKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Color;
        }

        #endregion
      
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
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.VisualStudio2005;
            this.Size = new System.Drawing.Size(144, 17);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
