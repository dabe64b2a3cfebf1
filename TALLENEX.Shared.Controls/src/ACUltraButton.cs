/*
 * Wraps the Infragistics button so every instance starts with hot tracking on and a regular
 * 8.25-point Segoe UI font, set in the constructor after InitializeComponent so these values win
 * over anything set there.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Infragistics.Win.Misc;
using Infragistics.Win;

using TALLENEX.Shared.Controls;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraButton : UltraButton 
    {
        #region Fields

        private System.ComponentModel.IContainer components = null;
        
        #endregion

        #region Constructors

        public ACUltraButton()
        {
            this.InitializeComponent();
            this.UseHotTracking = DefaultableBoolean.True;
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }
       
        #endregion


        /// <summary>
        /// Disposes the components container only on an explicit dispose (disposing true) and only
        /// if it was created, then lets the base button release its own resources.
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
        }
    }

}
