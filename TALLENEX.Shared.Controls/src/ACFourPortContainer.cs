/*
 * Lays out up to five child controls in one UserControl: one that fills the area inside the border
 * in Single mode, or four placed in quadrants around a horizontal and a vertical splitter in
 * Multiple mode. Splitter positions are stored as ratios of the client height and width.
 * GetRectangle derives every port's bounds from those ratios, and ResizeControls reapplies the
 * bounds whenever the ratios, border, splitter width or control size change. A drag runs through
 * OnMouseDown, OnMouseMove and OnMouseUp: GetPosition picks the splitter under the cursor,
 * LimitPosition clamps the drag, and DrawSplitterMoveRectangle draws an XOR track that is erased
 * by drawing it again. The new ratio is committed only on mouse up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Imports;
using TALLENEX.Shared.Controls.Interfaces;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// A control container that can have four child controls, with splitter between them.
    /// </summary>
    public class ACFourPortContainer : UserControl
    {

        /// <summary>
        /// Values 0 to 4 are cast from integers in ResizeControls, so the member order and count
        /// must stay in step with that loop.
        /// </summary>
        private enum Port { Single, TopLeft, TopRight, BottomLeft, BottomRight };
        /// <summary>
        /// Which splitter a point or drag refers to; Both means the square where the two splitters
        /// cross.
        /// </summary>
        private enum Splitter { None, Horizontal, Vertical, Both };
        /// <summary>
        /// Single shows only the single port control; Multiple shows the four quadrant controls.
        /// </summary>
        public enum PortMode { Single, Multiple };

        /// <summary>
        /// Distance from the grab point to the splitter line, set on mouse down, so the splitter
        /// keeps its offset from the cursor instead of jumping to it; a split at 100 grabbed at y
        /// 98 gives 2.
        /// </summary>
        private Point mMouseDownOffset;
        /// <summary>
        /// Latest mouse position during a drag, after clamping by LimitPosition; adding
        /// mMouseDownOffset gives the tracked splitter line.
        /// </summary>
        private Point mCurrentPosition;

        private PortMode mPortMode = PortMode.Single;
       
        private int mBorder = 0;
        private Color mBorderColor = Color.White;

        /// <summary>
        /// Exclusive upper bound for SplitterWidth; the setter ignores 21 and above.
        /// </summary>
        private static readonly int MaximumSplitterWidth = 21;

        /// <summary>
        /// Fractions of the client height and width at which the horizontal and vertical splitters
        /// lie; keeping ratios rather than pixels lets the splits scale with the control on resize.
        /// </summary>
        private double mHorizontalRatio = 0.5;
        private double mVerticalRatio = 0.5;
        /// <summary>
        /// Each port stops this many pixels short of a split line on either side, so the default of
        /// 3 leaves a 6 pixel gap between quadrants.
        /// </summary>
        private int mSplitterWidth = 3;

        /// <summary>
        /// Control for each port, null when unassigned; all five keys are added in the constructor
        /// so the indexer reads elsewhere never miss a key.
        /// </summary>
        private Dictionary<Port, Control> mControl = new Dictionary<Port, Control>();

        /// <summary>
        /// Splitter being dragged, or None when no drag is in progress; the mouse handlers branch
        /// on it.
        /// </summary>
        private Splitter mSplitterMoving = Splitter.None;

        private System.ComponentModel.IContainer components = null;

        public ACFourPortContainer()
        {

            // Init
            mControl.Add(Port.Single, null);
            mControl.Add(Port.TopLeft, null);
            mControl.Add(Port.TopRight, null);
            mControl.Add(Port.BottomLeft, null);
            mControl.Add(Port.BottomRight, null);
            
            // Runs after the dictionary is filled because setting Size here raises OnSizeChanged,
            // which calls ResizeControls and reads every port.
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Clipping children keeps the border fill in OnPaint and the XOR drag track drawn
                // on this control from painting over the child controls.
                cp.Style |= 0x02000000;  // Turn on WS_CLIPCHILDREN
                return cp;
            }
        }

        [Browsable(true), Category("Custom"), Description("The size of the border around the container")]
        public int Border
        {
            get
            {
                return mBorder;
            }
            set
            {
                // A new border shrinks or grows every port, so they are laid out again; no repaint
                // is requested here.
                mBorder = value;
                ResizeControls();
            }
        }

        [Browsable(true), Category("Custom"), Description("Color of the border")]
        public Color BorderColor
        {
            get
            {
                return mBorderColor;
            }
            set
            {
                // Only stored; the new color shows at the next paint because nothing is
                // invalidated here.
                mBorderColor = value;
            }
        }

        [Browsable(true), Category("Custom"), Description("Relative position of the horizontal splitter")]
        public double HorizontalRatio
        {
            get
            {
                return mHorizontalRatio;
            }
            set
            {
                // Not range-checked; the splitter is placed at this fraction of the client height
                // as given.
                mHorizontalRatio = value;
                ResizeControls();
            }
        }

        [Browsable(true), Category("Custom"), Description("Relative position of the vertical splitter")]
        public double VerticalRatio
        {
            get
            {
                return mVerticalRatio;
            }
            set
            {
                mVerticalRatio = value;
                ResizeControls();
            }
        }

        [Browsable(false), Category("Custom"), Description("Position of the horizontal splitter")]
        public int HorizontalSplit
        {
            get
            {
                // Convert.ToInt32 rounds to the nearest pixel with ties to even, so a ratio of 0.5
                // on a 201 pixel height gives 100.
                return Convert.ToInt32(mHorizontalRatio * this.ClientRectangle.Height);
            }
            set
            {
                // Converts the pixel position back to a ratio of the current height, so the split
                // keeps its relative place on later resizes; 150 on a 200 pixel height gives 0.75.
                mHorizontalRatio = (double)value / (double)this.ClientRectangle.Height;
                ResizeControls();
            }

        }

        [Browsable(false), Category("Custom"), Description("Position of the vertical splitter")]
        public int VerticalSplit
        {
            get
            {
                return Convert.ToInt32(mVerticalRatio * this.ClientRectangle.Width);
            }
            set
            {
                mVerticalRatio = (double)value / (double)this.ClientRectangle.Width;
                ResizeControls();
            }
        }

        [Browsable(true), Category("Custom"), Description("Width of the splitter")]
        public int SplitterWidth
        {
            get
            {
                return mSplitterWidth;
            }
            set
            {
                // Values of 21 or more are ignored and leave the width and layout unchanged;
                // smaller values, including negatives, are accepted.
                if (value < MaximumSplitterWidth)
                {
                    mSplitterWidth = value;
                    ResizeControls();
                }
            }
        }
      

        [Browsable(true), Category("Child Controls"), Description("Single Control")]
        public Control SinglePortControl
        {
            get
            {
                return mControl[Port.Single];
            }
            set
            {
                // Assigning null only clears the slot; the control assigned before keeps its
                // parent and visibility.
                mControl[Port.Single] = value;
                if (value != null)
                {
                    // The control is placed from the current layout at once, so it sits in its
                    // port before any later resize.
                    Rectangle r = GetRectangle(Port.Single);
                    value.Location = r.Location;
                    value.Size = r.Size;
                    value.Parent = this;
                    // The single port control is shown only in Single mode; the four quadrant
                    // setters below use the opposite test.
                    value.Visible = (mPortMode == PortMode.Single);
                }
            }
        }

        [Browsable(true), Category("Child Controls"), Description("Top Left Control")]
        public Control TopLeftControl
        {
            get
            {
                return mControl[Port.TopLeft];
            }
            set
            {
                mControl[Port.TopLeft] = value;
                if (value != null)
                {
                    Rectangle r = GetRectangle(Port.TopLeft);
                    value.Location = r.Location;
                    value.Size = r.Size;
                    value.Parent = this;
                    value.Visible = (mPortMode == PortMode.Multiple);
                }
            }
        }

        [Browsable(true), Category("Child Controls"), Description("Top Right Control")]
        public Control TopRightControl
        {
            get
            {
                return mControl[Port.TopRight];
            }
            set
            {
                mControl[Port.TopRight] = value;
                if (value != null)
                {
                    Rectangle r = GetRectangle(Port.TopRight);
                    value.Location = r.Location;
                    value.Size = r.Size;
                    value.Parent = this;
                    value.Visible = (mPortMode == PortMode.Multiple);
                }
            }
        }

        [Browsable(true), Category("Child Controls"), Description("Bottom Left Control")]
        public Control BottomLeftControl
        {
            get
            {
                return mControl[Port.BottomLeft];
            }
            set
            {
                mControl[Port.BottomLeft] = value;
                if (value != null)
                {
                    Rectangle r = GetRectangle(Port.BottomLeft);
                    value.Location = r.Location;
                    value.Size = r.Size;
                    value.Parent = this;
                    value.Visible = (mPortMode == PortMode.Multiple);
                    
                }
            }
        }

        [Browsable(true), Category("Child Controls"), Description("Bottom Right Control")]
        public Control BottomRightControl
        {
            get
            {
                return mControl[Port.BottomRight];
            }
            set
            {
                mControl[Port.BottomRight] = value;
                if (value != null)
                {
                    Rectangle r = GetRectangle(Port.BottomRight);
                    value.Location = r.Location;
                    value.Size = r.Size;
                    value.Parent = this;
                    value.Visible = (mPortMode == PortMode.Multiple);
                }
            }
        }

        [Browsable(true), Category("Custom"), Description("Single or multiple view ports")]
        public PortMode Mode
        {
            get
            {
                return mPortMode;
            }
            set
            {
                if (mPortMode != value)
                {
                    mPortMode = value;

                    // Visibility is switched only when all five ports hold a control; otherwise
                    // only the stored mode changes, which later child setters and OnPaint read.
                    if (SinglePortControl != null && TopLeftControl != null && TopRightControl != null && BottomLeftControl != null && BottomRightControl != null)
                    {
                        // Toggle controls visibility
                        bool bVisible = (value == PortMode.Single);

                        if (bVisible) //single
                        {
                            // The single control is shown and painted synchronously with Update,
                            // then raised above the quadrants before they are hidden.
                            SinglePortControl.SendToBack();
                            SinglePortControl.Visible = true;
                            SinglePortControl.Update();
                            SinglePortControl.BringToFront();

                            TopLeftControl.Visible = false;
                            TopRightControl.Visible = false;
                            BottomLeftControl.Visible = false;
                            BottomRightControl.Visible = false;
                        }
                        else //multiple
                        {
                            // The quadrants are shown and painted while the single control is
                            // still in front, and only then is the single control sent back and
                            // hidden.
                            SinglePortControl.BringToFront();
                            TopLeftControl.Visible = true;
                            TopRightControl.Visible = true;
                            BottomLeftControl.Visible = true;
                            BottomRightControl.Visible = true;

                            TopLeftControl.Update();
                            TopRightControl.Update();
                            BottomLeftControl.Update();
                            BottomRightControl.Update();

                            SinglePortControl.SendToBack();
                            SinglePortControl.Visible = false;
                        }
                    }
                }
            }
        }

        private Rectangle GetRectangle(Port port)
        {
            Rectangle r = this.ClientRectangle;
            // Ports lie inside the border; inflating by a negative amount shrinks each side by
            // mBorder.
            r.Inflate(-mBorder, -mBorder);

            // The split positions come from the whole client area, not from the inset rectangle r.
            switch (port)
            {

                case Port.Single:
                    return r;
                // With a 400 by 200 client, no border, ratios of 0.5 and width 3, VerticalSplit is
                // 200 and HorizontalSplit 100, giving TopLeft (0, 0, 197, 97), TopRight (203, 0,
                // 197, 97), BottomLeft (0, 103, 197, 97) and BottomRight (203, 103, 197, 97).
                case Port.TopLeft:
                    return new Rectangle(r.X, r.Y, VerticalSplit - mSplitterWidth, HorizontalSplit - mSplitterWidth);
                case Port.TopRight:
                    return new Rectangle(VerticalSplit + mSplitterWidth, r.Y, r.Right - VerticalSplit - mSplitterWidth, HorizontalSplit - mSplitterWidth);
                case Port.BottomLeft:
                    return new Rectangle(r.X, HorizontalSplit + mSplitterWidth, VerticalSplit - mSplitterWidth, r.Height - HorizontalSplit - mSplitterWidth);
                case Port.BottomRight:
                    return new Rectangle(VerticalSplit + mSplitterWidth, HorizontalSplit + mSplitterWidth, r.Right - VerticalSplit - mSplitterWidth, r.Height - HorizontalSplit - mSplitterWidth);
            }

            // Reached only for a Port value outside the five named members.
            return r;
        }

        private void ResizeControls()
        {
            // Walks all five ports by integer value, relying on Port's members being numbered 0 to
            // 4.
            for (int p = 0; p < 5; p++)
            {
                Port port = (Port)p;

                if (mControl[port] != null)
                {
                    Rectangle r = GetRectangle(port);
                    mControl[port].Location = r.Location;
                    mControl[port].Size = r.Size;
                    mControl[port].Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            Rectangle r = this.ClientRectangle;
            // The whole client area is filled with the border color; WS_CLIPCHILDREN keeps the
            // fill off the child controls, so it shows in the border and in the gaps between
            // ports.
            g.FillRectangle(new SolidBrush(mBorderColor), this.ClientRectangle);

            Pen pen = new Pen(Color.Gray);
            r.Inflate(-mBorder, -mBorder);

            // The gray outlines follow the stored mode, not which controls are assigned.
            if (mPortMode == PortMode.Single)
            {
                g.DrawRectangle(pen, r);
            }
            else
            {
                Rectangle[] rects = new Rectangle[4];
                rects[0] = GetRectangle(Port.TopLeft);
                rects[1] = GetRectangle(Port.TopRight);
                rects[2] = GetRectangle(Port.BottomLeft);
                rects[3] = GetRectangle(Port.BottomRight);
                g.DrawRectangles(pen, rects);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Ratios are kept, so the splits move in proportion to the new size; Invalidate
            // repaints the border and outlines.
            ResizeControls();
            this.Invalidate();
        }

        /// <summary>
        /// Converts the track rectangles from this control's client coordinates to the child's
        /// through screen coordinates and passes them to the child's OnDrawSplitter, because the
        /// XOR track drawn here is clipped away over children; children without IDrawSplitterTrack
        /// get nothing.
        /// </summary>
        private void DrawSplitterOnControl(Port port, Rectangle[] rects)
        {
            if (mControl[port] != null)
            {
                if (mControl[port] is IDrawSplitterTrack)
                {
                    IDrawSplitterTrack ct = mControl[port] as IDrawSplitterTrack;
                    Rectangle[] rt = new Rectangle[rects.Length];
                    for (int i = 0; i < rects.Length; i++)
                        rt[i] = ct.RectangleToClient(this.RectangleToScreen(rects[i]));
                    ct.OnDrawSplitter(rt);
                }
            }
        }

        private void DrawSplitterMoveRectangle()
        {
            // Drawn in XOR pen mode on a fresh Graphics, so drawing the same rectangles a second
            // time restores the pixels beneath; the mouse handlers rely on this to erase the
            // previous track.
            Graphics g = this.CreateGraphics();
            IntPtr dc = g.GetHdc();

            Gdi32_DLL.BinaryRasterOperation obROP2 =
                        Gdi32_DLL.SetROP2(dc, Gdi32_DLL.BinaryRasterOperation.R2_XORPEN);

            switch (mSplitterMoving)
            {
                case Splitter.Horizontal:
                    // A band 2 * mSplitterWidth high centred on the projected split line, current
                    // Y plus offset, across the full width; with width 3 and the line at 122 it
                    // covers y 119 to 124.
                    Rectangle[] rectHoriz = new Rectangle[1]
                                        {new Rectangle(0, mCurrentPosition.Y - mSplitterWidth + mMouseDownOffset.Y,
                                        this.ClientRectangle.Width, 2 * mSplitterWidth)};

                    Gdi32_DLL.Rectangle(dc, rectHoriz[0].X, rectHoriz[0].Y, rectHoriz[0].Right, rectHoriz[0].Bottom);

                    // Only the quadrants on the side the track has moved to receive it; when the
                    // track sits exactly on the current split neither pair is told.
                    if (mCurrentPosition.Y + mMouseDownOffset.Y < this.HorizontalSplit)
                    {
                        DrawSplitterOnControl(Port.TopLeft, rectHoriz);
                        DrawSplitterOnControl(Port.TopRight, rectHoriz);
                    }
                    else if (mCurrentPosition.Y + mMouseDownOffset.Y > this.HorizontalSplit)
                    {
                        DrawSplitterOnControl(Port.BottomLeft, rectHoriz);
                        DrawSplitterOnControl(Port.BottomRight, rectHoriz);
                    }

                    break;
                // Mirror of the horizontal case on the x axis, with a full-height band.
                case Splitter.Vertical:

                    Rectangle[] rectVert = new Rectangle[1]
                                        {new Rectangle(mCurrentPosition.X - mSplitterWidth + mMouseDownOffset.X,
                                        0, 2 * mSplitterWidth, this.ClientRectangle.Height)};

                    Gdi32_DLL.Rectangle(dc, rectVert[0].X, rectVert[0].Y, rectVert[0].Right, rectVert[0].Bottom);

                    if (mCurrentPosition.X + mMouseDownOffset.X < VerticalSplit)
                    {
                        DrawSplitterOnControl(Port.TopLeft, rectVert);
                        DrawSplitterOnControl(Port.BottomLeft, rectVert);
                    }
                    else if (mCurrentPosition.X + mMouseDownOffset.X > VerticalSplit)
                    {
                        DrawSplitterOnControl(Port.TopRight, rectVert);
                        DrawSplitterOnControl(Port.BottomRight, rectVert);
                    }
                    break;
                // At the crossing both bands are drawn and all four quadrants receive both
                // rectangles.
                case Splitter.Both:
                    Rectangle[] rectBoth = new Rectangle[2]
                                        {new Rectangle(0, mCurrentPosition.Y - mSplitterWidth +mMouseDownOffset.Y,this.ClientRectangle.Width, 2 * mSplitterWidth),
                                        new Rectangle(mCurrentPosition.X - mSplitterWidth + mMouseDownOffset.X,0, 2 * mSplitterWidth, this.ClientRectangle.Height)};

                    Gdi32_DLL.Rectangle(dc, rectBoth[0].X, rectBoth[0].Y, rectBoth[0].Right, rectBoth[0].Bottom);
                    Gdi32_DLL.Rectangle(dc, rectBoth[1].X, rectBoth[1].Y, rectBoth[1].Right, rectBoth[1].Bottom);

                    DrawSplitterOnControl(Port.TopLeft, rectBoth);
                    DrawSplitterOnControl(Port.TopRight, rectBoth);
                    DrawSplitterOnControl(Port.BottomLeft, rectBoth);
                    DrawSplitterOnControl(Port.BottomRight, rectBoth);
                    break;
            }

            // Restores the previous raster mode before the device context is released.
            obROP2 = Gdi32_DLL.SetROP2(dc, obROP2);
           

            g.ReleaseHdc(dc);
            g.Flush();
            g.Dispose();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Any button starts a hit test; a press outside the bands yields None, for which no
            // offset is set and no track is drawn.
            mSplitterMoving = GetPosition(e.Location);

            switch (mSplitterMoving)
            {
                case Splitter.Horizontal:
                    mMouseDownOffset.X = 0;
                    // Pressing at y 98 with the split at 100 gives an offset of 2, so the line
                    // stays 2 pixels below the cursor throughout the drag.
                    mMouseDownOffset.Y = HorizontalSplit - e.Location.Y;
                    break;
                case Splitter.Vertical:
                    mMouseDownOffset.X = VerticalSplit - e.Location.X;
                    mMouseDownOffset.Y = 0;
                    break;
                case Splitter.Both:
                    mMouseDownOffset.X = VerticalSplit - e.Location.X;
                    mMouseDownOffset.Y = HorizontalSplit - e.Location.Y;
                    break;
            }
            mCurrentPosition = e.Location;
            // First XOR draw of the track; the next mouse move erases it by drawing it again.
            DrawSplitterMoveRectangle();

            // Capturing the mouse keeps move and up events coming to this control while the cursor
            // is over a child or outside.
            this.Capture = true;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Clamps the release point the same way as during the drag, so the committed split
            // stays within the limits.
            LimitPosition(e.Location);
            switch (mSplitterMoving)
            {
                case Splitter.Horizontal:
                    // The HorizontalSplit setter converts the pixel value to a ratio and lays out
                    // the ports; the next line sets the ratio again from the rounded getter value.
                    HorizontalSplit = mCurrentPosition.Y + mMouseDownOffset.Y;
                    mHorizontalRatio = (double)HorizontalSplit / (double)this.ClientRectangle.Height;
                    break;
                case Splitter.Vertical:
                    VerticalSplit = mCurrentPosition.X + mMouseDownOffset.X;
                    mVerticalRatio = (double)VerticalSplit / (double)this.ClientRectangle.Width;
                    break;
                case Splitter.Both:
                    VerticalSplit = mCurrentPosition.X + mMouseDownOffset.X;
                    HorizontalSplit = mCurrentPosition.Y + mMouseDownOffset.Y;
                    mVerticalRatio = (double)VerticalSplit / (double)this.ClientRectangle.Width;
                    mHorizontalRatio = (double)HorizontalSplit / (double)this.ClientRectangle.Height;
                    break;
            }

            // The drag state is cleared before layout and repaint; the full Invalidate also
            // repaints over the last XOR track.
            mSplitterMoving = Splitter.None;
            this.Capture = false;
            ResizeControls();
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // When not dragging, the cursor only shows which splitter is under it.
            if (mSplitterMoving == Splitter.None)
            {
                Splitter splitterSel = GetPosition(e.Location);
                switch (splitterSel)
                {
                    case Splitter.Both:
                        this.Cursor = Cursors.SizeAll;
                        break;
                    case Splitter.Horizontal:
                        this.Cursor = Cursors.SizeNS;
                        break;
                    case Splitter.Vertical:
                        this.Cursor = Cursors.SizeWE;
                        break;
                    default:
                        this.Cursor = Cursors.Default;
                        break;
                }
            }
            else
            {
                // Clear previous selection
                DrawSplitterMoveRectangle();

                // Clamps the new point, then draws the track there; this pairs with the erase just
                // above, so mCurrentPosition must not change between the two draws or a stale band
                // would stay on screen.
                LimitPosition(e.Location);
                DrawSplitterMoveRectangle();
            }
        }

        private void LimitPosition(Point point)
        {
            // Clamps only the axis being dragged, so that the split line, position plus offset,
            // stays between mSplitterWidth and the client size minus mSplitterWidth; on a 200
            // pixel height with width 3 the line ranges from 3 to 197.
            mCurrentPosition = point;

            // Limit horizontal movement
            if (mSplitterMoving == Splitter.Horizontal || mSplitterMoving == Splitter.Both)
            {
                if (mCurrentPosition.Y < mSplitterWidth - mMouseDownOffset.Y)
                    mCurrentPosition.Y = mSplitterWidth - mMouseDownOffset.Y;
                else if (mCurrentPosition.Y > this.ClientRectangle.Height - mSplitterWidth- mMouseDownOffset.Y)
                    mCurrentPosition.Y = this.ClientRectangle.Height - mSplitterWidth- mMouseDownOffset.Y;
            }

            // Limit vertical movement
            if (mSplitterMoving == Splitter.Vertical || mSplitterMoving == Splitter.Both)
            {
                if (mCurrentPosition.X < mSplitterWidth - mMouseDownOffset.X)
                    mCurrentPosition.X = mSplitterWidth - mMouseDownOffset.X;
                else if (mCurrentPosition.X > this.ClientRectangle.Width - mSplitterWidth - mMouseDownOffset.X)
                    mCurrentPosition.X = this.ClientRectangle.Width - mSplitterWidth- mMouseDownOffset.X;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving resets the cursor; capture is released only when no drag is running, so a
            // drag continues outside the control.
            this.Cursor = Cursors.Default;
            if (mSplitterMoving == Splitter.None)
                this.Capture = false;
        }

        private Splitter GetPosition(Point point)
        {
            // Hit bands are 2 * mSplitterWidth wide and centred on each split line; with the split
            // at 100 and width 3 they cover 97 to 102, which matches the gap GetRectangle leaves
            // between quadrants.
            Rectangle rectBoth = new Rectangle(VerticalSplit - mSplitterWidth,
                HorizontalSplit - mSplitterWidth, 2 * mSplitterWidth, 2 * mSplitterWidth);

            Rectangle rectHoriz = new Rectangle(this.ClientRectangle.X, HorizontalSplit - mSplitterWidth,
                this.ClientRectangle.Width, 2 * mSplitterWidth);

            Rectangle rectVert = new Rectangle(VerticalSplit - mSplitterWidth, this.ClientRectangle.Y,
                2 * mSplitterWidth, this.ClientRectangle.Height);

            Splitter pos = Splitter.None;
            // The crossing square is tested first, so points inside it report Both rather than a
            // single splitter; the bands are tested whatever the mode.
            if (rectBoth.Contains(point)) pos = Splitter.Both;
            else
                if (rectHoriz.Contains(point)) pos = Splitter.Horizontal;
                else
                    if (rectVert.Contains(point)) pos = Splitter.Vertical;
            return pos;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when called from Dispose rather than from a
            // finalizer.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ACFourPortContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ACFourPortContainer";
            this.Size = new System.Drawing.Size(400, 200);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
