/*
 * A drop-down button preset to Segoe UI 8.25pt and the Office2013 button style. The constructor
 * applies both after InitializeComponent, which only creates the component container that Dispose
 * later releases.
 */
using System;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraDropDownButton : Infragistics.Win.Misc.UltraDropDownButton
    {
        private System.ComponentModel.IContainer components = null;

        public ACUltraDropDownButton()
        {
            this.InitializeComponent();

            // Set after InitializeComponent, so these values replace any font or style the base
            // constructor or the designer init supplied.
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

            this.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2013Button;
        }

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
