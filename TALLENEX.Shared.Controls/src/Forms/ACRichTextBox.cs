using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    /// <summary>
    /// Rich text box with the binding column name of the other wrapper controls. When Transparent
    /// is set it takes its parent's background colour, since a rich text box cannot draw a
    /// transparent background.
    /// </summary>
    public class ACRichTextBox : RichTextBox
    {
        private string mBindingColumnName = string.Empty;
        private bool mbTransparent = false;

        public ACRichTextBox()
        {
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        [Category("Custom"), Description("The column from the datasource that this control should bind to"), Browsable(true)]
        public string BindingColumnName
        {
            get { return mBindingColumnName; }
            set { mBindingColumnName = value; }
        }

        public bool Transparent
        {
            get { return mbTransparent; }
            set
            {
                mbTransparent = value;
                UpdateBackColor();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdateBackColor();
        }

        protected override void OnParentBackColorChanged(EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            UpdateBackColor();
        }

        private void UpdateBackColor()
        {
            if (mbTransparent && Parent != null && Parent.BackColor.A == 255)
            {
                BackColor = Parent.BackColor;
            }
        }
    }
}
