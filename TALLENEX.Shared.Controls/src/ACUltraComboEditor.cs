/*
 * A borderless Office2007-style combo editor that keeps a bindable column name. On right-click it
 * walks up its parent chain to the nearest BaseForm and asks that form to launch its refresh-combo
 * context, but only when the form is an MDI child. InitializeComponent, called from the
 * constructor, wires the Click handler, so this behaviour is in place from construction.
 */
using System;
using System.ComponentModel;

using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.StruCad;
using Infragistics.Win;

namespace TALLENEX.Shared.Controls
{
    public class ACUltraComboEditor : UltraComboEditor, ICellEditor
    {
        /// <summary>
        /// Backing field for BindingColumnName. Nothing in this class reads it, so its meaning lies
        /// with whoever inspects the property.
        /// </summary>
        private string mBindingColumnName;

        private System.ComponentModel.IContainer components = null;

        public ACUltraComboEditor()
        {
            InitializeComponent();
        }

        [Category("Custom"), Description("The column from the datasource that this control should bind to"), Browsable(true)]
        public string BindingColumnName
        {
            get { return this.mBindingColumnName; }
            set { this.mBindingColumnName = value; }
        }

        private void ACUltraComboEditor_Click(object sender, EventArgs e)
        {
            // Click is raised with plain EventArgs, so the cast yields null for any click that
            // carries no mouse data, and such clicks are ignored.
            System.Windows.Forms.MouseEventArgs me = e as System.Windows.Forms.MouseEventArgs;

            if (me != null && me.Button == System.Windows.Forms.MouseButtons.Right)
            {
                System.Windows.Forms.Control parentControl = this.Parent;
                BaseForm baseForm = null;

                // Stops at the first BaseForm ancestor. If there is none, the loop ends when
                // Parent returns null at the top of the chain.
                while (parentControl != null && baseForm == null)
                {
                    baseForm = parentControl as BaseForm;
                    parentControl = parentControl.Parent;
                }

                // A BaseForm that is not an MDI child gets no call here.
                if (baseForm != null && baseForm.MdiParent != null)
                {
                    baseForm.LaunchRefreshComboContext();
                }
            }
        }

        public void CreateColumnCellEditor(UltraGridRow row, string columnKey)
        {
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
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // ACUltraComboEditor
            // 
            this.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.Size = new System.Drawing.Size(144, 17);
            this.Click += new System.EventHandler(this.ACUltraComboEditor_Click);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
