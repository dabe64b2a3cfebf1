/*
 * Sets up a masked edit control, derived from ACUltraMaskedEdit, for numeric entry. The
 * constructor first applies the designer's border and display style, then makes the control edit
 * values as doubles in raw data mode, right-aligned, with a maximum of 999999999.0.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win.UltraWinMaskedEdit;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraMaskedNumericEdit : ACUltraMaskedEdit
    {

        private System.ComponentModel.IContainer components = null;

        public ACUltraMaskedNumericEdit()
        {
            InitializeComponent();
            this.EditAs = Infragistics.Win.UltraWinMaskedEdit.EditAsType.Double;
            this.DataMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            this.Appearance.TextHAlign = Infragistics.Win.HAlign.Right;
            this.MaxValue = 999999999.0;
        }
            
        protected override void Dispose(bool disposing)
        {
            // components is null unless something assigns it, so the check skips disposal in that
            // case.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ACUltraMaskedNumericEdit
            // 
            this.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.ResumeLayout(false);

        }
    }
}
