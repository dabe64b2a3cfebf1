/*
 * A check-box editor with a transparent background and 8.25-point Segoe UI font that can be
 * embedded in grid cells. The owner calls CreateColumnCellEditor once per row and column key, and
 * this single instance becomes the editor control of each cell it is attached to, so all those
 * cells share its settings.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using TALLENEX.Shared.Controls;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraCheckBox : UltraCheckEditor, ICellEditor
    {
        #region Private Fields
        
        /// <summary>
        /// Only stored and returned through BindingColumnName; starts as an empty string, not null.
        /// </summary>
        private string mBindingColumnName = string.Empty;
        private System.ComponentModel.IContainer components = null;
        
        #endregion
      
        #region Constructors

        public ACUltraCheckBox() 
        {
            this.InitializeComponent();
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BackColor = System.Drawing.Color.Transparent;
        }
        
        #endregion
      
        #region Properties

        public string BindingColumnName
        {
            get { return mBindingColumnName; }
            set { mBindingColumnName = value; }
        }
        
        #endregion
      
        #region ICellEditor Members

        /// <summary>
        /// Makes disabled text in the row black, turns on OS theming for this editor, then attaches
        /// this instance to the cell under columnKey and sets that cell's style to CheckBox.
        /// </summary>
        public void CreateColumnCellEditor(UltraGridRow row, string columnKey)
        {
            row.CellAppearance.ForeColorDisabled = System.Drawing.Color.Black;
            this.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
            row.Cells[columnKey].EditorControl = this;
            row.Cells[columnKey].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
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
            this.components = new System.ComponentModel.Container();
        }
    }
}
