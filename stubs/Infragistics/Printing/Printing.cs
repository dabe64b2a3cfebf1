// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.Printing and the grid's print
// document): print documents, the print preview control with its page thumbnails, and the preview dialog, over the
// framework's printing classes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace Infragistics.Win.Printing
{
    /// <summary>
    /// This enum holds only the four page moves, while the suite's preview action enum also has
    /// zoom and other actions.
    /// </summary>
    public enum UltraPrintPreviewControlAction { FirstPage, PreviousPage, NextPage, LastPage }

    public class UltraPrintDocument : PrintDocument
    {
        public UltraPrintDocument(IContainer container)
        {
            if (container != null) container.Add(this);
        }
    }

    /// <summary>
    /// Only Zoom is offered here, while the suite's preview settings also cover the zoom mode and
    /// the page layout of the preview.
    /// </summary>
    public class PreviewSettings
    {
        private readonly UltraPrintPreviewControl mControl;

        internal PreviewSettings(UltraPrintPreviewControl control) { mControl = control; }

        /// <summary>The zoom factor; 1 shows pages at full size.</summary>
        public double Zoom
        {
            get { return mControl.Zoom; }
            set
            {
                mControl.AutoZoom = false;
                mControl.Zoom = value;
            }
        }
    }

    /// <summary>Shows the pages of a document.</summary>
    public class UltraPrintPreviewControl : PrintPreviewControl, ISupportInitialize
    {
        private readonly PreviewSettings mSettings;

        public UltraPrintPreviewControl()
        {
            mSettings = new PreviewSettings(this);
        }

        public PreviewSettings Settings { get { return mSettings; } }

        public Color BackColorInternal
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        internal event EventHandler PreviewInvalidated;

        public void PerformAction(UltraPrintPreviewControlAction action)
        {
            switch (action)
            {
                case UltraPrintPreviewControlAction.FirstPage: StartPage = 0; break;
                case UltraPrintPreviewControlAction.PreviousPage: StartPage = Math.Max(0, StartPage - 1); break;
                case UltraPrintPreviewControlAction.NextPage: StartPage = StartPage + 1; break;
                // The preview keeps the start page within the pages it has.
                default: StartPage = int.MaxValue; break;
            }
        }

        public new void InvalidatePreview()
        {
            base.InvalidatePreview();
            PreviewInvalidated?.Invoke(this, EventArgs.Empty);
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    /// <summary>Small pages of the preview's document in a column; clicking one shows it in the preview.</summary>
    public class UltraPrintPreviewThumbnail : Control, ISupportInitialize
    {
        private const int PagesShown = 4;
        private readonly PrintPreviewControl mThumbnails = new PrintPreviewControl();
        private UltraPrintPreviewControl mPreviewControl;

        public UltraPrintPreviewThumbnail()
        {
            mThumbnails.Dock = DockStyle.Fill;
            mThumbnails.AutoZoom = true;
            mThumbnails.Columns = 1;
            mThumbnails.Rows = PagesShown;
            mThumbnails.Click += OnThumbnailsClick;
            Controls.Add(mThumbnails);
        }

        public UltraPrintPreviewControl PreviewControl
        {
            get { return mPreviewControl; }
            set
            {
                if (mPreviewControl != null) mPreviewControl.PreviewInvalidated -= OnPreviewInvalidated;
                mPreviewControl = value;
                if (mPreviewControl != null) mPreviewControl.PreviewInvalidated += OnPreviewInvalidated;
                OnPreviewInvalidated(this, EventArgs.Empty);
            }
        }

        public Color BackColorInternal
        {
            get { return mThumbnails.BackColor; }
            set { mThumbnails.BackColor = value; }
        }

        private void OnPreviewInvalidated(object sender, EventArgs e)
        {
            PrintDocument document = mPreviewControl == null ? null : mPreviewControl.Document;
            if (mThumbnails.Document != document) mThumbnails.Document = document;
            else if (document != null) mThumbnails.InvalidatePreview();
        }

        private void OnThumbnailsClick(object sender, EventArgs e)
        {
            if (mPreviewControl == null) return;
            Point p = mThumbnails.PointToClient(Cursor.Position);
            int row = Math.Max(0, Math.Min(PagesShown - 1, p.Y * PagesShown / Math.Max(1, mThumbnails.Height)));
            mPreviewControl.StartPage = mThumbnails.StartPage + row;
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }
    }

    /// <summary>A dialog that previews a document.</summary>
    public class UltraPrintPreviewDialog : Component
    {
        public UltraPrintPreviewDialog(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public PrintDocument Document { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Style is only stored, and ShowDialog shows the framework's plain preview dialog, whereas
        /// the suite's dialog draws its toolbars in this style.
        /// </summary>
        public ToolbarStyle Style { get; set; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = Document;
                dialog.Text = Name;
                return dialog.ShowDialog(owner);
            }
        }
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    using Infragistics.Win.Printing;

    /// <summary>Prints the visible rows of a grid as a table, the column captions heading every page.</summary>
    public class UltraGridPrintDocument : UltraPrintDocument
    {
        private List<UltraGridRow> mRows;
        private int mNext;

        public UltraGridPrintDocument(IContainer container) : base(container) { }

        public UltraGridBase Grid { get; set; }

        /// <summary>
        /// This document prints a plain table of column captions and cell texts, indenting each
        /// band by 12 units per depth level, instead of the grid's own print layout and appearances
        /// as the suite's grid print document does.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            mRows = Grid == null ? new List<UltraGridRow>() : Grid.VisibleRows();
            mNext = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            if (Grid == null || mRows == null)
            {
                e.HasMorePages = false;
                return;
            }
            Rectangle area = e.MarginBounds;
            Graphics g = e.Graphics;
            Font font = Grid.Font;
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                int lineHeight = (int)Math.Ceiling(font.GetHeight(g)) + 4;
                int y = area.Top;
                UltraGridBand headerBand = null;
                while (mNext < mRows.Count && y + 2 * lineHeight <= area.Bottom)
                {
                    UltraGridRow row = mRows[mNext];
                    List<UltraGridColumn> columns = row.Band.VisibleColumns;
                    float[] widths = Widths(columns, area.Width - row.Band.Depth * 12);
                    int x0 = area.Left + row.Band.Depth * 12;
                    if (row.Band != headerBand)
                    {
                        DrawLine(g, bold, x0, y, lineHeight, widths, columns.ConvertAll(c => c.Header.Caption));
                        y += lineHeight;
                        headerBand = row.Band;
                    }
                    DrawLine(g, font, x0, y, lineHeight, widths, columns.ConvertAll(c => row.Cells[c].Text));
                    y += lineHeight;
                    mNext++;
                }
            }
            e.HasMorePages = mNext < mRows.Count;
        }

        private static float[] Widths(List<UltraGridColumn> columns, int total)
        {
            float sum = 0;
            foreach (UltraGridColumn c in columns) sum += Math.Max(1, c.Width);
            float[] widths = new float[columns.Count];
            for (int i = 0; i < columns.Count; i++) widths[i] = total * Math.Max(1, columns[i].Width) / Math.Max(1f, sum);
            return widths;
        }

        private static void DrawLine(Graphics g, Font font, int x, int y, int height, float[] widths, List<string> texts)
        {
            float left = x;
            for (int i = 0; i < widths.Length; i++)
            {
                RectangleF cell = new RectangleF(left, y, widths[i], height);
                g.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                {
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.LineAlignment = StringAlignment.Center;
                    g.DrawString(texts[i] ?? string.Empty, font, Brushes.Black, RectangleF.Inflate(cell, -2, 0), format);
                }
                left += widths[i];
            }
        }
    }
}
