/*
 * A text editor with a watermark, an e-mail check and a file picker. While the watermark shows, it
 * is held in the base Text and mbShowingWatermark is set; the Text override then reports an empty
 * string. Entering the box hides the watermark, while leaving it, setting Text or changing a
 * watermark property may bring it back. Showing the watermark saves the text colour and applies
 * the watermark colour and italics; hiding it restores them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Infragistics.Win.UltraWinEditors;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Text editor of the suite with a binding column name, a watermark shown while the box is
    /// empty and not focused, an optional e-mail address check and a file picker.
    /// </summary>
    public class ACUltraTextBox : UltraTextEditor
    {
        #region Fields

        private static readonly Regex EmailAddressRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        private string mBindingColumnName = string.Empty;
        private bool mbIsEmailAddress = false;
        private string mWatermark = string.Empty;
        private Color mWatermarkColor = Color.Silver;
        private bool mbWatermarkItalic = false;
        private bool mbShowingWatermark = false;
        /// <summary>
        /// Holds the text colour saved when the watermark is shown, so HideWatermark can restore
        /// it.
        /// </summary>
        private Color mTextForeColor = Color.Empty;

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors

        public ACUltraTextBox()
        {
            this.InitializeComponent();
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        }

        #endregion

        #region Properties

        [Category("Custom"), Description("The column from the datasource that this control should bind to"), Browsable(true)]
        public string BindingColumnName
        {
            get { return mBindingColumnName; }
            set { mBindingColumnName = value; }
        }

        /// <summary>
        /// When set, leaving the box with text that is not an e-mail address is refused.
        /// </summary>
        public bool IsEmailAddress
        {
            get { return mbIsEmailAddress; }
            set { mbIsEmailAddress = value; }
        }

        /// <summary>
        /// Prompt shown in the box while it is empty and does not have the focus.
        /// </summary>
        public string Watermark
        {
            get { return mWatermark; }
            // Null is stored as empty, so UpdateWatermark can always read the Length.
            set { mWatermark = value ?? string.Empty; UpdateWatermark(); }
        }

        public Color WatermarkColor
        {
            get { return mWatermarkColor; }
            set { mWatermarkColor = value; UpdateWatermark(); }
        }

        public bool WatermarkItalic
        {
            get { return mbWatermarkItalic; }
            set { mbWatermarkItalic = value; UpdateWatermark(); }
        }

        /// <summary>
        /// The typed text; the watermark never counts as text.
        /// </summary>
        public override string Text
        {
            get { return mbShowingWatermark ? string.Empty : base.Text; }
            set
            {
                // The watermark is hidden first so the new value replaces it with the saved colour
                // and font. An empty value shows it again when the box is not focused.
                HideWatermark();
                base.Text = value;
                UpdateWatermark();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lets the user pick a file and puts its full path into the box. The dialog starts in
        /// the folder of the path already in the box, when there is one.
        /// </summary>
        public void LaunchFileDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.CheckFileExists = false;
                // This reads the Text override, so a shown watermark never seeds the dialog.
                string current = Text;
                if (!string.IsNullOrEmpty(current))
                {
                    try
                    {
                        // Path methods throw ArgumentException on malformed paths; the dialog then
                        // opens without a starting folder or name.
                        dialog.InitialDirectory = System.IO.Path.GetDirectoryName(current);
                        dialog.FileName = System.IO.Path.GetFileName(current);
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    // Setting this through the Text override hides any watermark first.
                    Text = dialog.FileName;
                }
            }
        }

        #endregion

        #region Overridden Methods

        protected override void OnEnter(EventArgs e)
        {
            // The watermark is hidden before base handling, so Enter handlers see the real, empty
            // text.
            HideWatermark();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            UpdateWatermark();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            // A shown watermark reads as empty here, so an empty box passes the e-mail check.
            string text = Text;
            if (mbIsEmailAddress && !string.IsNullOrEmpty(text) && !EmailAddressRegex.IsMatch(text))
            {
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void UpdateWatermark()
        {
            // While the watermark shows, the base text is the watermark itself, so
            // mbShowingWatermark keeps it counted as empty.
            bool show = mWatermark.Length > 0 && !Focused && (mbShowingWatermark || base.Text.Length == 0);
            // Leaving early when nothing changes stops a second show from saving the watermark
            // colour as the text colour.
            if (show == mbShowingWatermark)
            {
                return;
            }

            if (show)
            {
                // The colour is saved before it is replaced, so HideWatermark can restore it.
                mTextForeColor = ForeColor;
                mbShowingWatermark = true;
                base.Text = mWatermark;
                ForeColor = mWatermarkColor;
                if (mbWatermarkItalic)
                {
                    Font = new Font(Font, Font.Style | FontStyle.Italic);
                }
            }
            else
            {
                HideWatermark();
            }
        }

        private void HideWatermark()
        {
            // Does nothing unless the watermark is showing, so the saved colour and font are
            // applied only once per show.
            if (mbShowingWatermark)
            {
                mbShowingWatermark = false;
                base.Text = string.Empty;
                ForeColor = mTextForeColor;
                if (mbWatermarkItalic)
                {
                    Font = new Font(Font, Font.Style & ~FontStyle.Italic);
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
