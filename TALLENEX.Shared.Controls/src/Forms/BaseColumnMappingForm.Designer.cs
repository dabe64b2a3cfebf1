namespace TALLENEX.Shared.Controls.Forms
{
    partial class BaseColumnMappingForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseColumnMappingForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.lstListBox = new System.Windows.Forms.ListBox();
            this.mGraphicBanner = new ACGraphicBanner();
            this.acUltraLabel1 = new ACUltraLabel();
            this.txtMapping = new ACUltraTextBox();
            this.btnOK = new ACUltraButton();
            this.btnCancel = new ACUltraButton();
            this.btnAdd = new ACUltraButton();
            this.btnClear = new ACUltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.txtMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // lstListBox
            // 
            resources.ApplyResources(this.lstListBox, "lstListBox");
            this.lstListBox.FormattingEnabled = true;
            this.lstListBox.Name = "lstListBox";
            this.lstListBox.DoubleClick += new System.EventHandler(this.lstListBox_DoubleClick);
            // 
            // mGraphicBanner
            // 
            this.mGraphicBanner.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.mGraphicBanner, "mGraphicBanner");
            this.mGraphicBanner.FontSize = 12;
            this.mGraphicBanner.IconImage = ((System.Drawing.Image)(resources.GetObject("mGraphicBanner.IconImage")));
            this.mGraphicBanner.Name = "mGraphicBanner";
            this.mGraphicBanner.TextColor = System.Drawing.Color.Empty;
            // 
            // acUltraLabel1
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.acUltraLabel1.Appearance = appearance1;
            resources.ApplyResources(this.acUltraLabel1, "acUltraLabel1");
            this.acUltraLabel1.Name = "acUltraLabel1";
            // 
            // txtMapping
            // 
            resources.ApplyResources(this.txtMapping, "txtMapping");
            this.txtMapping.BindingColumnName = "";
            this.txtMapping.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.txtMapping.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.VisualStudio2005;
            this.txtMapping.IsEmailAddress = false;
            this.txtMapping.Name = "txtMapping";
            this.txtMapping.Watermark = "";
            this.txtMapping.WatermarkColor = System.Drawing.Color.Silver;
            this.txtMapping.WatermarkItalic = false;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // BaseColumnMappingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtMapping);
            this.Controls.Add(this.acUltraLabel1);
            this.Controls.Add(this.mGraphicBanner);
            this.Controls.Add(this.lstListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "BaseColumnMappingForm";
            ((System.ComponentModel.ISupportInitialize)(this.txtMapping)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListBox lstListBox;
        private ACGraphicBanner mGraphicBanner;
        private ACUltraLabel acUltraLabel1;
        private ACUltraTextBox txtMapping;
        private ACUltraButton btnOK;
        private ACUltraButton btnCancel;
        private ACUltraButton btnAdd;
        private ACUltraButton btnClear;
    }
}
