/*
 * Lets the user resize and move a sectioning box around the model, either by dragging six arrows
 * drawn on the box faces or by editing size and centre-offset properties in a property grid. The
 * working box lives in mSectionBox, and every change goes through RebuildBox, which also writes it
 * back as the document's sectioning box. A mouse press runs a 12x12 custom pick.
 * Custom_PickDrawEvent draws the arrows as pick names, and Custom_PickResultEvent records the hit
 * arrow and its world position. Mouse moves while the button is down turn cursor travel along that
 * arrow's axis into a resize through OnBoundingBoxResized, then pick again. DrawAfter draws the
 * arrows, an outline and a translucent fill of the current box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;
using static TALLENEX.Shared.Graphics3D.Render;
using TALLENEX.Shared.Geometry;
using System.ComponentModel;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Tool for resizing the sectioning box of the model.
    /// </summary>
    public class SectioningTool : UserTool, IUnitsProvider
    {
        /// <summary>
        /// Outer pick name wrapped around all six arrows in Custom_PickDrawEvent;
        /// Custom_PickResultEvent looks up the arrow hits under this key in the pick result's
        /// children.
        /// </summary>
        private const int DrawArrowsPickID = 1;
        private const int DrawVerticesPickID = 2;

        /// <summary>
        /// Only Default exists; MouseMove, DrawAfter and the pick callbacks act on arrows only in
        /// this mode.
        /// </summary>
        public enum SectioningToolMode
        {
            Default,
        }

        private StruWalkerControl mStruWalkerControl;

        /// <summary>
        /// The values double as pick names pushed in DrawArrows, and are cast back from the nearest
        /// pick child. None is 0 and means no arrow is held.
        /// </summary>
        private enum ArrowSelection
        {
            None = 0,

            TranslateX,
            TranslateY,
            TranslateZ,

            TranslateNegX,
            TranslateNegY,
            TranslateNegZ
        }

        private ArrowSelection mSelectedArrow = ArrowSelection.None;
        private bool mMouseDown = false;

        /// <summary>
        /// The box being edited. The constructor replaces it with the document's box, and
        /// RebuildBox replaces it on every change.
        /// </summary>
        private Box mSectionBox = new Box();

        /// <summary>
        /// World point where the current drag step started. It is set from the arrow's pick depth
        /// and advanced by each move.
        /// </summary>
        private Vector3 mPickPosition;

        private Matrix4 mOriginalTransform;
        private SectioningToolMode mToolMode = SectioningToolMode.Default;

        /// <summary>
        /// Used by OnMouseMove to ignore move events that report the same location as the last one
        /// handled.
        /// </summary>
        private Point mLastMousePosition;

        public SectioningTool(StruWalkerControl control)
            : base(control.View3DControl)
        {
            mStruWalkerControl = control;

            // With no sectioning box defined yet, editing starts from the model's bounding box so
            // the whole model is inside it. The document's box is not written until the first
            // RebuildBox.
            if (!mStruWalkerControl.StruWalkerDocument.SectioningBox.IsDefined)
            {
                mSectionBox = mStruWalkerControl.StruWalkerDocument.BoundingBox;
            }
            else
            {
                mSectionBox = mStruWalkerControl.StruWalkerDocument.SectioningBox;
            }
            if (mStruWalkerControl.ParentForm is BaseRibbonForm)
            {
                ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToSectionCaption);
            }
        }

        [Browsable(false)]
        public StruWalkerControl StruWalkerControl
        {
            get { return mStruWalkerControl; }
        }


        #region Bounding Box properties

        [LocalizedCategory("BoundingBoxCentrePointCoordinateTranslationCaption")]
        [LocalizedDisplayName("XValueCaption")]
        [LocalizedDescription("BoundingBoxCentrePointXCoordinateTranslationDescriptionCaption")]
        public Length TranslateCentreX
        {
            // An offset from the model bounding box centre, not an absolute coordinate. For a box
            // centred at X 1200 on a model centred at X 1000, this reads 200. Each setter rebuilds
            // the box from the current values of the other five properties.
            get { return mSectionBox.Centre.X - mStruWalkerControl.StruWalkerDocument.BoundingBox.Centre.X; }
            set
            {
                RebuildBox(Length, Width, Height, value, TranslateCentreY, TranslateCentreZ);
            }
        }

        [LocalizedDisplayName("YValueCaption")]
        [LocalizedCategory("BoundingBoxCentrePointCoordinateTranslationCaption")]
        [LocalizedDescription("BoundingBoxCentrePointYCoordinateTranslationDescriptionCaption")]
        public Length TranslateCentreY
        {
            get { return mSectionBox.Centre.Y - mStruWalkerControl.StruWalkerDocument.BoundingBox.Centre.Y; }
            set
            {
                RebuildBox(Length, Width, Height, TranslateCentreX, value, TranslateCentreZ);
            }
        }

        [LocalizedDisplayName("ZValueCaption")]
        [LocalizedDescription("BoundingBoxCentrePointZCoordinateTranslationDescriptionCaption")]
        [LocalizedCategory("BoundingBoxCentrePointCoordinateTranslationCaption")]
        public Length TranslateCentreZ
        {
            get { return mSectionBox.Centre.Z - mStruWalkerControl.StruWalkerDocument.BoundingBox.Centre.Z; }
            set
            {
                RebuildBox(Length, Width, Height, TranslateCentreX, TranslateCentreY, value);
            }
        }

        [LocalizedDisplayName("BoxLengthCaption")]
        [LocalizedDescription("LengthCaption")]
        [LocalizedCategory("BoxLengthCategoryCaption")]

        public Length Length
        {
            // Length is the X extent, Width the Y extent and Height the Z extent. Math.Abs keeps
            // each one non-negative whichever corner holds the larger coordinate.
            get { return Math.Abs(mSectionBox.MaxPoint.X - mSectionBox.MinPoint.X); }
            set { RebuildBox(value, Width, Height, TranslateCentreX, TranslateCentreY, TranslateCentreZ); }
        }

        [LocalizedDescription("WidthCaption")]
        [LocalizedDisplayName("BoxWidthCaption")]
        [LocalizedCategory("BoxWidthCategoryCaption")]
        public Length Width
        {
            get { return Math.Abs(mSectionBox.MaxPoint.Y - mSectionBox.MinPoint.Y); }
            set { RebuildBox(Length, value, Height, TranslateCentreX, TranslateCentreY, TranslateCentreZ); }
        }

        [LocalizedDescription("HeightCaption")]
        [LocalizedDisplayName("BoxHeightCaption")]
        [LocalizedCategory("BoxHeightCategoryCaption")]
        public Length Height
        {
            get { return Math.Abs(mSectionBox.MaxPoint.Z - mSectionBox.MinPoint.Z); }
            set { RebuildBox(Length, Width, value, TranslateCentreX, TranslateCentreY, TranslateCentreZ); }
        }

        [Browsable(false)]
        public Box SectionBox
        {
            get { return mSectionBox; }
            set { mSectionBox = value; }
        }

        /// <summary>
        /// Builds a box of the given size centred on the origin, then translates it to the model
        /// bounding box centre plus the given offsets. The variable minPoint holds the positive
        /// half sizes and maxPoint the negative ones. They are passed as (maxPoint, minPoint), so
        /// the negative corner comes first. Example: length 4000, centreX 200 and a model centre X
        /// of 1000 give X from -2000 to 2000, moved to -800 to 3200.
        /// </summary>
        private void RebuildBox(double length, double width, double height, double centreX, double centreY, double centreZ)
        {
            double halfLength = length / 2.0;
            double halfWidth = width / 2.0;
            double halfHeight = height / 2.0;

            Vector3 minPoint = new Vector3(halfLength, halfWidth, halfHeight);
            Vector3 maxPoint = new Vector3(-halfLength, -halfWidth, -halfHeight);

            Vector3 newCentre = new Vector3(mStruWalkerControl.StruWalkerDocument.BoundingBox.Centre.X + centreX, mStruWalkerControl.StruWalkerDocument.BoundingBox.Centre.Y + centreY, mStruWalkerControl.StruWalkerDocument.BoundingBox.Centre.Z + centreZ);
            Matrix4 transform = Matrix4.TranslationMatrix(newCentre);
            Box newBox = new Box(maxPoint, minPoint);
            mSectionBox = newBox.GetTransformedBox(transform);

            // The view is invalidated and then the document's sectioning box is replaced, so the
            // model section follows every edit, whether it comes from a drag or from the property
            // grid.
            mStruWalkerControl.View3DControl.Invalidate();

            mStruWalkerControl.StruWalkerDocument.SectioningBox = mSectionBox;
        }

        #endregion

        /// <summary>
        /// This function gets called when the tool is activated.
        /// </summary>
        public override void OnToolActivate()
        {
            base.OnToolActivate();
            if (mStruWalkerControl.ParentForm is BaseRibbonForm)
            {
                ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToSectionCaption);
            }
        }

        /// <summary>
        /// This function gets called when the user presses a mouse button.
        /// </summary>
        /// <param name="e">the event arguments.</param>
        /// <returns>consume event if true, otherwise propogate event</returns>
        /// 
        public override bool OnMouseDown(MouseEventArgs e)
        {
            Point point = e.Location;
            // Mouse Y grows downward from the top of the client area, so it is flipped to count
            // from the bottom for the pick.
            point.Y = mControl.ClientRectangle.Height - point.Y;

            // The pick draws only the arrows, through Custom_PickDrawEvent. mMouseDown is still
            // false here, so the result handler treats the press as fresh.
            mStruWalkerControl.View3DControl.CustomPick(new Vector2(point.X, point.Y), new Vector2(12, 12),
                new PickDrawEventHandler(Custom_PickDrawEvent), new PickResultEventHandler(Custom_PickResultEvent));

            mMouseDown = true;
            return false;
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            mMouseDown = false;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // Skips moves with no change in position, which avoids a needless resize and re-pick.
            if (e.Location != mLastMousePosition)
            {
                MouseMove(e);
                mLastMousePosition = e.Location;
            }
        }

        private delegate void MouseMoveDelegate(MouseEventArgs e);

        private void MouseMove(MouseEventArgs e)
        {
            // Marshals to the control's thread; the invoked call re-enters with InvokeRequired
            // false and does the work.
            if (mControl.InvokeRequired)
            {
                mControl.Invoke(new MouseMoveDelegate(MouseMove), e);
                return;
            }

            if (mToolMode == SectioningToolMode.Default && mMouseDown)
            {
                if (mSelectedArrow != ArrowSelection.None)
                {
                    bool isNegative = false;
                    Vector3 offset;
                    // Maps the held arrow to its unit axis and marks the three arrows on the
                    // negative faces. None is excluded above, so the default branch is not reached
                    // from a valid selection.
                    switch (mSelectedArrow)
                    {
                        case ArrowSelection.TranslateX:
                            offset = Vector3.XAxis;
                            break;
                        case ArrowSelection.TranslateNegX:
                            offset = Vector3.XAxis;
                            isNegative = true;
                            break;
                        case ArrowSelection.TranslateY:
                            offset = Vector3.YAxis;
                            break;
                        case ArrowSelection.TranslateNegY:
                            offset = Vector3.YAxis;
                            isNegative = true;
                            break;
                        case ArrowSelection.TranslateZ:
                            offset = Vector3.ZAxis;
                            break;
                        case ArrowSelection.TranslateNegZ:
                            offset = Vector3.ZAxis;
                            isNegative = true;
                            break;
                        default:
                            throw new NotImplementedException();
                    }

                    Point point = e.Location;
                    point.Y = mControl.ClientRectangle.Height - point.Y;

                    Vector3 distanceMoved;
                    if (mSelectedArrow != ArrowSelection.None)
                    {
                        distanceMoved = GetDistanceMoved(point, offset, mPickPosition);
                        // The drag origin follows the movement, so it stays valid if the re-pick
                        // below misses the arrow.
                        mPickPosition = mPickPosition + distanceMoved;
                        // Negating makes outward drags on a negative-face arrow grow the box.
                        // Dragging the -X arrow so that the movement is (-100,0,0) gives
                        // (100,0,0), which OnBoundingBoxResized turns into Length + 100 with the
                        // centre moved 50 toward -X.
                        if (isNegative)
                        {
                            distanceMoved = -distanceMoved;
                        }
                        OnBoundingBoxResized(distanceMoved, isNegative);

                        // Picking again at the new cursor lets the result handler, with the button
                        // still down, keep the selection and reset mPickPosition from the arrow's
                        // depth when the arrow is still hit.
                        mStruWalkerControl.View3DControl.CustomPick(new Vector2(point.X, point.Y), new Vector2(12, 12),
                            new PickDrawEventHandler(Custom_PickDrawEvent), new PickResultEventHandler(Custom_PickResultEvent));
                    }
                }
            }
        }

        /// <summary>
        /// The axis is chosen from which components are zero, so a single-axis vector from
        /// MouseMove resizes exactly one extent. A zero vector takes the X branch and rebuilds the
        /// box unchanged.
        /// </summary>
        private void OnBoundingBoxResized(Vector3 offset, bool negative)
        {
            mControl.Refresh();

            if(offset.Y == 0.0 && offset.Z == 0.0)
            {
                // Grows the extent by the offset and shifts the centre by half of it toward the
                // moved face, so the opposite face stays put. For +X with Length 4000 and offset
                // 100: Length becomes 4100 and the centre moves +50, so the +X face moves 100 and
                // the -X face does not move.
                RebuildBox(Length + offset.X, Width, Height,
                    negative ? TranslateCentreX - offset.X / 2.0 : TranslateCentreX + offset.X / 2.0,
                TranslateCentreY, TranslateCentreZ);
            }
            else if (offset.X == 0.0 && offset.Z == 0.0)
            {
                RebuildBox(Length, Width + offset.Y, Height,
                    TranslateCentreX,
                negative ? TranslateCentreY - offset.Y / 2.0 : TranslateCentreY + offset.Y / 2.0, 
                TranslateCentreZ);
            }
            else
            {
                RebuildBox(Length, Width, Height + offset.Z,
                   TranslateCentreX, TranslateCentreY,
                negative ? TranslateCentreZ - offset.Z / 2.0 : TranslateCentreZ + offset.Z/ 2.0);
            }

            // Raised after the box and the document are both updated, so handlers read the new
            // size and offsets.
            if (BoundingBoxResized != null)
                BoundingBoxResized(this, new EventArgs());
        }

        public event EventHandler BoundingBoxResized;

        /// <summary>
        /// Arrows are drawn first, then a black outline, then a fill at alpha 32 in translucent
        /// blend mode. Render states are reset last so later drawing is not left blended.
        /// </summary>
        public override void DrawAfter(View3DControl view3DControl)
        {
            if (mToolMode == SectioningToolMode.Default)
            {
                DrawArrows();
            }

            Impl.DrawBoxOutline(mSectionBox, Color.Black);

            Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
            Impl.DrawBoxSolid(mSectionBox, Color.FromArgb(32, Color.Black));
            Impl.ResetRenderStates();
        }

        private void DrawArrows()
        {
            Box box = mSectionBox;
            Impl.SetLightingEnabled(true);

            // All arrow dimensions scale with the box size vector's length, so the handles stay
            // proportionate to the box. A size vector of length 5000 gives length 50,
            // sizeOfArrowRadius 500, sizeOfConeRadius 100 and sizeOfConeLength 200.
            double length = box.Size.Length() / 100;

            double sizeOfArrowRadius = length * 10;

            double sizeOfConeRadius = length * 2;
            double sizeOfConeLength = length * 4;

            Vector3 centre = box.Centre;
            Vector3 size = box.Size;

            // Each arrow sits at the centre of one face, points outward and is drawn under its
            // ArrowSelection value as pick name. X is red, Y green and Z blue.
            Impl.PushName((uint)ArrowSelection.TranslateX);
            Vector3 position = centre + Vector3.XAxis * (size.X / 2.0);
            Impl.Draw3DArrow(position, Vector3.XAxis, sizeOfArrowRadius, length, sizeOfConeRadius, sizeOfConeLength, Color.Red);
            Impl.PopName();

            Impl.PushName((uint)ArrowSelection.TranslateNegX);
            position = centre - Vector3.XAxis * (size.X / 2.0);
            Impl.Draw3DArrow(position, -Vector3.XAxis, sizeOfArrowRadius, length, sizeOfConeRadius, sizeOfConeLength, Color.Red);
            Impl.PopName();

            Impl.PushName((uint)ArrowSelection.TranslateY);
            position = centre + Vector3.YAxis * (size.Y / 2.0);
            Impl.Draw3DArrow(position, Vector3.YAxis, sizeOfArrowRadius, length, sizeOfConeRadius, sizeOfConeLength, Color.Green);
            Impl.PopName();

            Impl.PushName((uint)ArrowSelection.TranslateNegY);
            position = centre - Vector3.YAxis * (size.Y / 2.0);
            Impl.Draw3DArrow(position, -Vector3.YAxis, sizeOfArrowRadius, length, sizeOfConeRadius, sizeOfConeLength, Color.Green);
            Impl.PopName();

            Impl.PushName((uint)ArrowSelection.TranslateZ);
            position = centre + Vector3.ZAxis * (size.Z / 2.0);
            Impl.Draw3DArrow(position, Vector3.ZAxis, sizeOfArrowRadius, length, sizeOfConeRadius, sizeOfConeLength, Color.Blue);
            Impl.PopName();

            Impl.PushName((uint)ArrowSelection.TranslateNegZ);
            position = centre - Vector3.ZAxis * (size.Z / 2.0);
            Impl.Draw3DArrow(position, -Vector3.ZAxis, sizeOfArrowRadius, length, sizeOfConeRadius, sizeOfConeLength, Color.Blue);
            Impl.PopName();

            Impl.SetLightingEnabled(false);
        }

        /// <summary>
        /// Called at end of drawing to allow for any last-minute setup for viewport changes.
        /// </summary>
        /// <returns> true if the tool needs to track view changes; false otherwise.</returns>
        /// 
        public override bool AllowViewChange()
        {
            return true;
        }

        /// <summary>
        /// Switches the mode, clears the drag origin, updates the status bar text and redraws, so
        /// the arrows appear or disappear to match the mode.
        /// </summary>
        public void SetToolMoveMode(SectioningToolMode moveMode)
        {
            mToolMode = moveMode;
            mPickPosition = Vector3.Zero;
            if (mStruWalkerControl.ParentForm is BaseRibbonForm)
            {
                ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToMoveCaption);
            }
            mControl.Invalidate();
        }

        private void Custom_PickDrawEvent()
        {
            if (mToolMode == SectioningToolMode.Default)
            {
                // Nesting the six arrow names under this ID is what lets Custom_PickResultEvent
                // find them in result.Children[DrawArrowsPickID].
                Impl.PushName(DrawArrowsPickID);

                DrawArrows();

                Impl.PopName();
            }
        }

        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            PickResult result = eventArgs.PickResult;

            // A hover or a fresh press drops the previous selection. During a drag it is kept.
            // Outside a drag, with no arrow hit, the pick position falls back to depth 0.
            if (!mMouseDown)
            {
                mSelectedArrow = ArrowSelection.None;
                mPickPosition = Impl.Camera.GetWorldPickPosition(0.0);
            }

            PickResult arrowsResult;
            if (mToolMode == SectioningToolMode.Default && result.Children.TryGetValue(DrawArrowsPickID, out arrowsResult))
            {
                // The nearest arrow wins when several overlap the 12x12 region. The world point at
                // that arrow's depth under the cursor becomes the drag origin used by MouseMove.
                mSelectedArrow = (ArrowSelection)arrowsResult.GetMinDepthChild();
                mPickPosition = Impl.Camera.GetWorldPickPosition(arrowsResult.Children[(int)mSelectedArrow].MinDepth);
            }
        }

        /// <summary>
        /// These unit settings implement IUnitsProvider and are hidden from the property grid,
        /// which shows only the box size and offset properties.
        /// </summary>
        [Browsable(false)]
        public UnitsOfMeasurement Units { get; set; }

        [Browsable(false)]
        public UnitsOfMass UnitsOfMass { get; set; }

        [Browsable(false)]
        public UnitsOfArea UnitsOfArea { get; set; }

        [Browsable(false)]
        public UnitsOfVolume UnitsOfVolume { get; set; }

        [Browsable(false)]
        public UnitsOfNthPower UnitsOfNthPower
        {
            get { throw new NotImplementedException(); }
        }

        [Browsable(false)]
        public int ImperialPrecision { get; set; }

        [Browsable(false)]
        public InchDisplayStyle InchesDisplayStyle { get; set; }

    } // class SectioningTool
} // namespace TALLENEX.Applications.StruWalker.Controls
