namespace TALLENEX.Shared.Controls {
    partial class ColourLegend {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColourLegend));
            this.mFlowLayoutManager = new Infragistics.Win.Misc.UltraFlowLayoutManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mFlowLayoutManager)).BeginInit();
            this.SuspendLayout();
            // 
            // mFlowLayoutManager
            // 
            this.mFlowLayoutManager.ContainerControl = this;
            this.mFlowLayoutManager.HorizontalAlignment = Infragistics.Win.Layout.DefaultableFlowLayoutAlignment.Center;
            // 
            // ColourLegend
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ColourLegend";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ColourLegend_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.mFlowLayoutManager)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
