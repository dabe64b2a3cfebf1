/*
 * Lets the user draw 2D markup shapes over the StruWalker 3D view, select existing redlines to
 * edit them, and store markups and viewpoints in the document. A left press starts a redline in
 * the active markup and creates that markup if there is none. Mouse moves rebuild the shape from
 * the press point and the current point inside a scene overlay. Mouse up finishes the redline and
 * calls SaveActiveMarkupData, which stores a thumbnail and the camera setup and adds the markup to
 * the document once it has redlines. With the shape set to NONE, moves run a 2D custom pick that
 * marks the redline under the cursor, and a left release selects it for editing through its
 * shape's EditTool. Camera view changes, AllowViewChange and tool deactivation close or drop the
 * redline in progress and release the active markup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.StruCad;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// User tool for editing the 3D view.
    /// </summary>
    public class MarkUpTool : UserTool
    {
        #region variables
        // The active markup which is being edited by the user
        private MarkUp mActiveMarkUp;
        // the struwalker control
        private StruWalkerControl mStruWalkerControl;
        /// <summary>
        /// Press point in flipped client coordinates, with Y counted up from the bottom edge.
        /// BuildActiveRedLineShape uses it as the fixed anchor for triangles, circles, rectangles
        /// and lines while the user drags.
        /// </summary>
        private Point mFirstMouseDown;
        /// <summary>
        /// Reset to Point.Empty when a redline starts, and set to the last point drawn by DrawShape
        /// inside a successful overlay.
        /// </summary>
        private Point mPreviousMousePos;
        private Entity entity;
        /// <summary>
        /// Existing redline chosen for editing through its shape's EditTool. It is cleared when the
        /// StruWalker control reports a deleted redline, and by every deselect path.
        /// </summary>
        private RedLine mSelectedRedLine;
        private MarkUp mSelectedMarkUp;
        private bool mAddToViewPoints;
        /// <summary>
        /// Viewpoint that AddViewpoint fills and adds to the document. SaveActiveMarkupData removes
        /// it again when an unsaved markup turns out to have no redlines.
        /// </summary>
        private ViewPoint mViewPoint;
        /// <summary>
        /// One text entry box shared by all text redlines. ShowTextMarkup shows it at the click
        /// position, and MarkupText_Finish, MarkupText_Cancel and CheckAndHideTextBox hide it
        /// again.
        /// </summary>
        private MarkUpTextControl markuptextcontrol;


        /// <summary>
        /// Set when ActiveMarkUp is assigned while the camera is animating, so the view changes
        /// raised by that animation do not discard the new markup in Camera_ViewChanged. The first
        /// view change seen after the animation stops clears it.
        /// </summary>
        private bool waitforcameraanimationend;
        /// <summary>
        /// Redline under the cursor from the latest custom pick. Each pick result resets it to null
        /// before looking for a hit, so moving off every redline clears it.
        /// </summary>
        private RedLine mHighlightedRedLine;
        /// <summary>
        /// Current drawing shape. NONE switches the tool to select-and-edit mode: moves pick, and a
        /// left release selects the highlighted redline. Every other value makes a left press start
        /// a new redline of that shape.
        /// </summary>
        private Shapes mShapeToDraw = Shapes.FREEHAND;
        /// <summary>
        /// Names for the outermost level of the pick name stack. Custom_PickDrawEvent pushes MarkUp
        /// as the first name, and Custom_PickResultEvent casts the first child index back to this
        /// enum and ignores every other group.
        /// </summary>
        private enum SnapGroupType
        {
            Model = 0,
            Grid = 1,
            MarkUp = 0x64
        }
        #endregion variables

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkUpTool"/> class.
        /// </summary>
        /// <param name="control">The view3d control where the markups are added.</param>
        public MarkUpTool(StruWalkerControl control)
            : base(control.View3DControl)
        {
            // Kept for access to the document, the camera, the 3D view and the markup commands on
            // the StruWalker control.
            mStruWalkerControl = control;
            // When the control deletes a redline, the selection is dropped, so later edit calls do
            // not act on a redline that is no longer in the markup.
            mStruWalkerControl.OnRedLineDeleted += StruWalkerControl_OnRedLineDeleted;
            // Text and font changes raised by the control are written to the active text redline.
            mStruWalkerControl.MarkUpTextChanged += StruWalkerControl_OnMarkUpTextChanged;
            // If the cursor resource cannot be loaded, LoadCursor falls back to the default
            // cursor.
            this.LoadCursor("Cursors.PickPoint.cur"); //Set selection tool to default cursor

            #region temp fix
            // Created once per tool and added hidden to the StruWalker control, then reused for
            // every text redline that is drawn.
            this.markuptextcontrol = new MarkUpTextControl();
            this.markuptextcontrol.Visible = false;
            control.Controls.Add(this.markuptextcontrol);
            #endregion temp fix
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MarkUpTool"/> class.
        /// </summary>
        ~MarkUpTool()
        {

        }

        #region properties

        /// <summary>
        /// Gets or sets the active markup (the markup that is being edited).
        /// </summary>
        /// <value>
        /// The active markup (the markup that is being edited).
        /// </value>
        /// <remarks>
        /// If you set the value of this property to the existing value
        /// then no actions will be performed, this is property is simply
        /// a getter / setter method.
        /// </remarks>
        public MarkUp ActiveMarkUp
        {
            get { return mActiveMarkUp; }
            set
            {
                // The check happens before the old markup is closed. This makes sure the view
                // changes from an ongoing animation cannot clear the markup assigned here.
                if (mStruWalkerControl.View3DControl.Camera.IsAnimating)
                {
                    waitforcameraanimationend = true;
                }
                // As soon as a new markup is set as the active markup
                // deactivate the old markup.
                if (mActiveMarkUp != null && mActiveMarkUp.ActiveRedLine != null)
                {
                    // Only a cloud in progress is closed out here. It is validated, removed if it
                    // has fewer than two points, otherwise marked as finished, and then the old
                    // markup is saved. A redline of any other shape is left as it is on the old
                    // markup.
                    if (this.mShapeToDraw == Shapes.CLOUD)
                    {
                        ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                        // Example: a cloud with one clicked point has Count 1 and is deleted from
                        // RedLines. A cloud with three points stays and is flagged
                        // FinishedDrawing.
                        if (((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Count < 2)
                            DeleteActiveRedLine();
                        else
                            ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).FinishedDrawing = true;
                        // The getter still returns the old markup here, because mActiveMarkUp is
                        // reassigned only at the end of the setter.
                        ActiveMarkUp.ActiveRedLine = null;
                        // The save runs before the switch, so the old markup's thumbnail, camera
                        // setup and document entry are recorded first.
                        SaveActiveMarkupData();
                    }
                }
                mActiveMarkUp = value;
            }
        }
        /// <summary>
        /// Gets or sets if new viewpoints can be added.
        /// </summary>
        public bool AddViewPointEnabled
        {
            set
            {
                mAddToViewPoints = value;
            }
        }
        #endregion properties

        /// <summary>
        /// Handler for a markup's OnMarkUpChanged, hooked in OnMouseDown. It repaints the view so
        /// the markup change shows.
        /// </summary>
        private void RefreshControl(object obj, EventArgs e)
        {
            mControl.Invalidate();
        }
        #region user tool event handling
        /// <summary>
        /// Handles a view change event.
        /// </summary>
        private void Camera_ViewChanged(object sender, EventArgs e)
        {
            // Any camera change hides the text box first. This only unhooks its handlers and does
            // not commit the typed text.
            CheckAndHideTextBox();
            if (mActiveMarkUp != null)
            {
                // The redline in progress is removed from the active markup whatever its shape,
                // and ActiveRedLine becomes null.
                DeleteActiveRedLine();
            }
            // Outside a guarded animation, moving the view ends the markup session. The markup is
            // hidden and dropped, so the next press creates a new one.
            if (!waitforcameraanimationend)
            {
                // If there's an active markup, but the user is trying to 
                // manipulate the viewpoint, stop focusing on the markup
                if (mActiveMarkUp != null)
                {
                    if (mActiveMarkUp.ActiveRedLine != null)
                    {
                        // If we are busy drawing and end up empty, remove the markup
                        switch (mActiveMarkUp.ActiveRedLine.RedLineShape)
                        {
                            case Shapes.TEXT:
                                MarkupText_Cancel(this.markuptextcontrol, new EventArgs());
                                break;
                            case Shapes.CLOUD:
                                DeleteActiveRedLine();
                                break;
                            default:
                                break;
                        }
                        mActiveMarkUp.ActiveRedLine.Editing = false;
                        mActiveMarkUp.ActiveRedLine = null;
                    }
                    if (mSelectedRedLine != null)
                    {
                        mSelectedRedLine.Editing = false;
                        mSelectedRedLine = null;
                    }
                    CheckAndHideTextBox();
                    // Custom_PickDrawEvent skips hidden markups, so their redlines can no longer
                    // be picked.
                    mActiveMarkUp.Visible = false;
                    mActiveMarkUp = null;
                    mControl.Invalidate();
                }                
            }
            else
            {
                // The flag stays set for every view change during the animation. The first change
                // after the camera stops clears it, and the markup is kept through that call too.
                if (!mStruWalkerControl.View3DControl.Camera.IsAnimating)
                {
                    waitforcameraanimationend = false;
                }
            }
        }
        /// <summary>
        /// Sets the text of the active redline
        /// </summary>
        /// <param name="sender">the requesting object</param>
        /// <param name="e">the text and font</param>
        private void StruWalkerControl_OnMarkUpTextChanged(object sender, MarkUpEventArgs e)
        {
            // Only in text mode. The shape's anchor is reset to the redline's first recorded mouse
            // point, text and font are taken from the event, and the markup is saved.
            if (mShapeToDraw == Shapes.TEXT)
            {
                // Exceptions raised when there is no active markup or redline, or when the active
                // shape is not a text shape, are swallowed, and the event changes nothing.
                try
                {
                    Vector2 pos = ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).TextPoints;
                    ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).TextPoints = new Vector2(mActiveMarkUp.ActiveRedLine.MousePoints[0].X, mActiveMarkUp.ActiveRedLine.MousePoints[0].Y);
                    ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).Text = e.MarkUpText;
                    ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).Font = e.MarkUpFont;
                    this.SaveActiveMarkupData();
                }
                catch //in case we aint on redline
                {
                    ;
                }
            }
            // The pick cursor is restored after every text change event, in any drawing mode.
            LoadCursor("Cursors.PickPoint.cur");
        }

        private void StruWalkerControl_OnRedLineDeleted(object sender, MarkUpEventArgs e)
        {
            // Clears the selection after the control has removed a redline, so DrawAfter and the
            // mouse handlers stop using it.
            mSelectedRedLine = null;
        }

        /// <summary>
        /// Removes the active redline from the active markup
        /// </summary>
        private void DeleteActiveRedLine()
        {
            // Does nothing when there is no active markup or no redline in progress. The caller
            // decides whether to save afterwards.
            if (this.ActiveMarkUp == null)
                return;
            if (this.ActiveMarkUp.ActiveRedLine == null)
                return;
            // Matches by reference and removes only the first match. ActiveRedLine is cleared even
            // if the redline was not found in the list.
            for (int i = 0; i < ActiveMarkUp.RedLines.Count(); i++)
            {
                if (ActiveMarkUp.RedLines[i] == ActiveMarkUp.ActiveRedLine)
                {
                    ActiveMarkUp.RedLines.RemoveAt(i);
                    break;
                }
            }
            this.ActiveMarkUp.ActiveRedLine = null;
        }

        /// <summary>
        /// Saves the data for the active markup
        /// </summary>
        private void SaveActiveMarkupData()
        {
            // Stamps the active markup with a 256x256 thumbnail, the current camera setup and the
            // current time. Only a markup that is not yet in the document is added or discarded
            // here; a markup already stored just gets the new fields. Any exception is swallowed,
            // including the one raised when mActiveMarkUp is null.
            try
            {
                mActiveMarkUp.ViewPointImage = mStruWalkerControl.View3DControl.GetScreenshotThumbnail(256,256, false);
                mActiveMarkUp.Viewpoint = mStruWalkerControl.View3DControl.Camera.CameraSetup;
                mActiveMarkUp.MarkUpDateTime = DateTime.Now;
                if (!mStruWalkerControl.StruWalkerDocument.MarkUps.Contains(mActiveMarkUp))
                {
                    // Adding requires at least one redline, so an empty markup is never added to
                    // the document.
                    if (mActiveMarkUp.RedLines.Count > 0)
                    {
                        mStruWalkerControl.AddMarkUp(mActiveMarkUp);
                    }
                    else
                    {
                        // Example: a markup whose only redline was deleted has RedLines.Count 0.
                        // It is dropped here by nulling mActiveMarkUp, and mViewPoint is taken out
                        // of the document if present, which marks the document as changed.
                        if (mStruWalkerControl.StruWalkerDocument.ViewPoints.Contains(mViewPoint))
                        {
                            mStruWalkerControl.StruWalkerDocument.ViewPoints.Remove(mViewPoint);
                            mStruWalkerControl.ChangesMade = true;
                        }
                        mActiveMarkUp = null;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds viewpoints/snapshots...
        /// </summary>
        private void AddViewpoint()
        {
            // Copies the camera setup, a 256x256 thumbnail, the model identifiers, the enabled
            // clip planes, the hidden entities and the entity visual settings into mViewPoint.
            // mViewPoint must already exist.
            mViewPoint.Viewpoint = mStruWalkerControl.View3DControl.Camera.CameraSetup;
            mViewPoint.ViewPointImage = mStruWalkerControl.View3DControl.GetScreenshotThumbnail(256, 256, true);
            // Stores only the identifier of each document model, in the document's order.
            mViewPoint.ParentModelIdentifiers = mStruWalkerControl.StruWalkerDocument.Models.ToList().Select(model => model.Identifier).ToList();
            mViewPoint.EnabledClipPlanes = mStruWalkerControl.StruWalkerDocument.EnabledClipPlanes;
            mViewPoint.HiddenEntities = mStruWalkerControl.StruWalkerDocument.HiddenEntities;
            mViewPoint.SetEntityVisualSettings(mStruWalkerControl.StruWalkerDocument);
            // The Contains guard means repeated calls refresh the same viewpoint without adding it
            // twice. ChangesMade is set only when it is actually added.
            if (!mStruWalkerControl.StruWalkerDocument.ViewPoints.Contains(mViewPoint))
            {
                mStruWalkerControl.StruWalkerDocument.ViewPoints.Add(mViewPoint);
                mStruWalkerControl.ChangesMade = true;
            }
        }

        /// <summary>
        /// Event handler for drawing in a custom pick
        /// </summary>
        private void Custom_PickDrawEvent()
        {
            // Builds the pick name stack in three levels: the MarkUp group, then the markup's
            // position in the document list, then the redline's position in that markup.
            // Custom_PickResultEvent walks the hit tree in the same order.
            Render.Impl.PushName((uint)SnapGroupType.MarkUp);
            for (int i = 0; i < mStruWalkerControl.StruWalkerDocument.MarkUps.Count(); i++)
            {
                // A hidden markup pushes nothing, but i still counts it. Indices therefore keep
                // matching MarkUps.ElementAt in Custom_PickResultEvent.
                if (mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).Visible)
                {
                    Render.Impl.PushName((uint)i);
                    for (int j = 0; j < mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines.Count; j++)
                    {
                        // Example: the third redline of the second markup gets the path MarkUp, 1,
                        // 2.
                        Render.Impl.PushName((uint)j);
                        //draw the shape
                        switch (mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].RedLineShape)
                        {
                            // Each shape is cast to its class to draw its pick geometry with the
                            // redline's window modifier. A shape value not listed here pushes its
                            // name but draws nothing, so it can never be hit.
                            case Shapes.CIRCLE:
                                ((Markup_Circle)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.LINE:
                                ((Markup_LineShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.LINEWITHARROW:
                                ((Markup_ArrowedLineShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.FREEHAND:
                                ((Markup_FreeHandShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.RECTANGLE:
                                ((Markup_RectangleShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.TRIANGLE:
                                ((Markup_TriangleShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.CLOUD:
                                ((Markup_CloudShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                            case Shapes.TEXT:
                                ((Markup_TextShape)mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].Shape).DrawPickShape(mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(i).RedLines[j].GetWindowModifier(mStruWalkerControl.View3DControl));
                                break;
                        }
                        // Every PushName is matched by a PopName at the same level, which keeps
                        // the name stack balanced for the next markup.
                        Render.Impl.PopName();
                    }
                    Render.Impl.PopName();
                }
            }
            Render.Impl.PopName();
        }

        /// <summary>
        /// Event handler for dealing with a custom pick result
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            // The highlight is cleared first, so a pick that hits nothing leaves no redline
            // highlighted.
            this.mHighlightedRedLine = null;
            PickResult pickResult = eventArgs.PickResult;
            // A result of -1 means nothing was hit at this level.
            int firstChild = pickResult.GetFirstChild();
            if (firstChild != -1)
            {
                pickResult = pickResult.Children[firstChild];
                // The child index at the top level is read as the group number, and only hits in
                // the MarkUp group go further.
                SnapGroupType snapGroup = (SnapGroupType)firstChild;
                int redLineIndex;
                if (snapGroup != SnapGroupType.MarkUp)
                {
                    return;
                }
                // Goes down two more levels, first to the markup index and then to the redline
                // index, matching the order of the pushes in Custom_PickDrawEvent.
                int markUpIndex = pickResult.GetFirstChild();
                pickResult = pickResult.Children[markUpIndex];
                redLineIndex = pickResult.GetFirstChild();
                // The redline index is looked up in the markup picked at the markup level of the
                // pick tree. The index pushed came from the document's markup list at position i.
                mHighlightedRedLine = mStruWalkerControl.StruWalkerDocument.MarkUps.ElementAt(markUpIndex).RedLines[redLineIndex];
            }
        }

        /// <summary>
        /// Places the shared text control at a point in top-down client coordinates with the given
        /// starting text, shows it above other controls, and hooks the finish and cancel handlers.
        /// Each show is undone by UnhookMarkupText in MarkupText_Finish, MarkupText_Cancel or
        /// CheckAndHideTextBox.
        /// </summary>
        private void ShowTextMarkup(Point position, string text)
        {
            this.markuptextcontrol.MarkUpText = text;
            this.markuptextcontrol.Location = position;
            this.markuptextcontrol.Visible = true;
            this.markuptextcontrol.BringToFront();
            // Event handler for when the text entry is finished
            this.markuptextcontrol.FinishEditEvent += new EventHandler(MarkupText_Finish);
            // Losing focus counts as finishing, so clicking away from the box commits its text.
            this.markuptextcontrol.LostFocus += new EventHandler(MarkupText_Finish);
            // Event handler for when the text entry is cancelled
            this.markuptextcontrol.CancelEditEvent += new EventHandler(MarkupText_Cancel);
        }

        /// <summary>
        /// Commits or drops the text redline that is waiting for input. It needs an active markup,
        /// and a text redline in progress when the text is not empty.
        /// </summary>
        private void MarkupText_Finish(object sender, EventArgs e)
        {
            TALLENEX.Shared.Controls.MarkUpTextControl markUpTextControl = (TALLENEX.Shared.Controls.MarkUpTextControl)sender;
            // Unhooked before the control is hidden, so later finish or focus-loss events do not
            // call this handler again.
            UnhookMarkupText();
            markUpTextControl.Visible = false;
            // Empty text removes the redline from the markup. Otherwise the control's text and
            // font are copied onto the text shape. In both cases ActiveRedLine is cleared and the
            // save can discard a markup left with no redlines.
            if (markUpTextControl.MarkUpText == string.Empty)
            {
                for (int i = 0; i < mActiveMarkUp.RedLines.Count(); i++)
                {
                    if (mActiveMarkUp.RedLines[i] == mActiveMarkUp.ActiveRedLine)
                    {
                        mActiveMarkUp.RedLines.RemoveAt(i);
                        mActiveMarkUp.ActiveRedLine = null;
                        break;
                    }
                }
            }
            else
            {
                ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).Text = markUpTextControl.MarkUpText;
                ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).Font = markUpTextControl.Font;
            }
            mActiveMarkUp.ActiveRedLine = null;
            this.SaveActiveMarkupData();
        }
        
        /// <summary>
        /// Hides the box and discards what was typed. The redline is kept only if its shape already
        /// held text, for example from StruWalkerControl_OnMarkUpTextChanged, and is removed
        /// otherwise. An active text redline is required, because the cast and the Text read run
        /// unconditionally.
        /// </summary>
        private void MarkupText_Cancel(object sender, EventArgs e)
        {
            UnhookMarkupText();
            this.markuptextcontrol.Visible = false;
            if (((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).Text == string.Empty)
            {
                for (int i = 0; i < mActiveMarkUp.RedLines.Count(); i++)
                {
                    if (mActiveMarkUp.RedLines[i] == mActiveMarkUp.ActiveRedLine)
                    {
                        mActiveMarkUp.RedLines.RemoveAt(i);
                        mActiveMarkUp.ActiveRedLine = null;
                        break;
                    }
                }
            }
            mActiveMarkUp.ActiveRedLine = null;
            this.SaveActiveMarkupData();
        }

        /// <summary>
        /// Removing a new delegate built from the same method on the same instance removes the
        /// earlier subscription, because delegate equality compares method and target.
        /// </summary>
        private void UnhookMarkupText()
        {
            // Event handler for when the text entry is finished
            this.markuptextcontrol.FinishEditEvent -= new EventHandler(this.MarkupText_Finish);
            this.markuptextcontrol.LostFocus -= new EventHandler(this.MarkupText_Finish);
            // Event handler for when the text entry is cancelled
            this.markuptextcontrol.CancelEditEvent -= new EventHandler(this.MarkupText_Cancel);
        }

        /// <summary>
        /// Acts only while the box is visible. It hides the box without committing or cancelling,
        /// so the text redline is left as it is.
        /// </summary>
        private void CheckAndHideTextBox()
        {
            if(this.markuptextcontrol.Visible)
            {
                this.UnhookMarkupText();
                this.markuptextcontrol.Visible = false;
            }
        }

        /// <summary>
        /// Runs a 2D custom pick over a 15 by 15 region around the flipped point.
        /// Custom_PickDrawEvent draws the candidates, and Custom_PickResultEvent updates
        /// mHighlightedRedLine.
        /// </summary>
        private void PickPosition(Point pickPoint)
        {
            var paperSize = new Vector2(15, 15);
            mStruWalkerControl.View3DControl.CustomPick2D(new Vector2(pickPoint.X, pickPoint.Y), paperSize, Custom_PickDrawEvent, Custom_PickResultEvent);
        }

        /// <summary>
        /// Loads the named cursor resource relative to this type through the Cursor(Type, string)
        /// constructor. Any failure falls back to Cursors.Default.
        /// </summary>
        protected void LoadCursor(string cursorName)
        {
            try
            {
                mCursor = new Cursor(this.GetType(), cursorName);
            }
            catch
            {
                mCursor = Cursors.Default;
            }
        }
        #endregion user tool event handling
        #region public users tool handling
        /// <summary>
        /// Method called when the user tool is activated
        /// </summary>
        public override void OnToolActivate()
        {
            // View changes are handled only while the tool is active. OnToolDeactivate removes
            // this subscription.
            mStruWalkerControl.View3DControl.Camera.ViewChanged += Camera_ViewChanged;
        }
        /// <summary>
        /// Method called when the user tool is deactivated
        /// </summary>
        public override void OnToolDeactivate()
        {
            // Closes a cloud in progress with the same rules as the ActiveMarkUp setter. It then
            // hides and releases the active markup, unsubscribes from view changes, disables the
            // markup controls and hides the text box. A text redline in progress is not committed
            // here.
            if (this.mShapeToDraw == Shapes.CLOUD && mActiveMarkUp != null && mActiveMarkUp.ActiveRedLine != null)
            {
                ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                if (((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Count < 2)
                    DeleteActiveRedLine();
                else
                    ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).FinishedDrawing = true;
                ActiveMarkUp.ActiveRedLine = null;
                SaveActiveMarkupData();
            }
            if (mActiveMarkUp != null)
            {
                mActiveMarkUp.Visible = false;
                mActiveMarkUp = null;
            }
            mStruWalkerControl.View3DControl.Camera.ViewChanged -= Camera_ViewChanged;
            mStruWalkerControl.DisableMarkUpControls();
            this.CheckAndHideTextBox();
        }
        /// <summary>
        /// Draws 3d objects that are specific to this user tool into the view.
        /// </summary>
        /// <param name="view3DControl">The instance of the viewer into which you can
        /// draw.</param>
        /// <remarks>
        /// This method is called whenever the view3dcontrol is being redrawn.
        /// </remarks>
        public override void DrawAfter(View3DControl view3DControl)
        {
            // Runs on every redraw. It draws the whole active markup, then the edit grips of the
            // selected redline through its shape's EditTool, using the client rectangle and the
            // redline's window modifier.
            if (mActiveMarkUp != null)
            {
                mActiveMarkUp.Draw(view3DControl);
            }
            if (mSelectedRedLine != null)
                switch (mSelectedRedLine.RedLineShape)
                {
                    case Shapes.CIRCLE:
                        ((Markup_Circle)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.RECTANGLE:
                        ((Markup_RectangleShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.TRIANGLE:
                        ((Markup_TriangleShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.LINE:
                        ((Markup_LineShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.LINEWITHARROW:
                        ((Markup_ArrowedLineShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.FREEHAND:
                        ((Markup_FreeHandShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.TEXT:
                        ((Markup_TextShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                    case Shapes.CLOUD:
                        ((Markup_CloudShape)mSelectedRedLine.Shape).EditTool.Draw(mControl.ClientRectangle, view3DControl, mSelectedRedLine.GetWindowModifier(view3DControl));
                        break;
                }
        }
        /// <summary>
        /// Changes which is the draw shape tool
        /// </summary>
        /// <param name="mShape">the draw tool shape</param>
        public void ChangeDrawShapeTool(Shapes mShape)
        {
            // The new shape is stored first. A cloud in progress is then deleted outright, unlike
            // the setter, which keeps clouds with two or more points. A text redline is cancelled.
            // After that, every redline of the active markup leaves edit mode, the selection is
            // cleared and the view repainted.
            mShapeToDraw = mShape;
            if (this.ActiveMarkUp != null)
            {
                if(this.ActiveMarkUp.ActiveRedLine != null)
                {
                    switch(this.ActiveMarkUp.ActiveRedLine.RedLineShape)
                    {
                        case Shapes.CLOUD:
                            DeleteActiveRedLine();
                            break;
                        case Shapes.TEXT:
                            MarkupText_Cancel(markuptextcontrol, new EventArgs());
                            break;
                    }
                    this.mActiveMarkUp.ActiveRedLine = null;
                    // Saving here can discard the active markup when deleting the cloud left it
                    // with no redlines.
                    SaveActiveMarkupData();
                }                
            }
            this.DisableAllRedlines();
            if (this.mSelectedRedLine != null)
            {
                this.mSelectedRedLine.Editing = false;
                this.mSelectedRedLine = null;
            }
            mControl.Invalidate();
        }
        /// <summary>
        /// Called when the mouse is pressed down in the view.
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        /// <returns>
        /// Return true if the tool has processed this event, 
        /// otherwise return false.
        /// </returns>
        public override bool OnMouseDown(MouseEventArgs e)
        {
            // Y is flipped so it counts up from the bottom. Example: in a 600-pixel-high view a
            // click at y=100 becomes 500. The shapes and edit tools all work in these flipped
            // coordinates.
            Point pickPoint = e.Location;
            pickPoint.Y = mControl.ClientRectangle.Height - pickPoint.Y;
            // A selected redline in edit mode gets the left press first, and any open text box is
            // hidden.
            if (mSelectedRedLine != null && e.Button == MouseButtons.Left && mSelectedRedLine.Editing)
            {
                mSelectedRedLine.Shape.EditTool.MouseDown(pickPoint, e.Button, mSelectedRedLine.GetWindowModifier(mStruWalkerControl.View3DControl));
                CheckAndHideTextBox();
            }
            // A text redline still waiting for input is cancelled by any new press. While a cloud
            // is being drawn, presses are ignored here, because its points are added on release.
            if (mActiveMarkUp != null && mActiveMarkUp.ActiveRedLine != null)
            {
                switch (mActiveMarkUp.ActiveRedLine.RedLineShape)
                {
                    case Shapes.TEXT:
                        MarkupText_Cancel(this.markuptextcontrol, new EventArgs());
                        break;
                    case Shapes.CLOUD:
                        return false;
                    default:
                        break;
                }
            }
            // In select mode a press does nothing more, because selection happens on release.
            if (mShapeToDraw == Shapes.NONE)
            {
                return false;
            }
            // A new redline starts only when nothing is selected and the left button is pressed.
            // The markup is created lazily with the current model identifiers and display
            // rectangle, then reused for later presses until it is saved away or discarded.
            if (mSelectedRedLine == null && e.Button == MouseButtons.Left)
            {
                if (mActiveMarkUp == null)
                {
                    mActiveMarkUp = new MarkUp(mStruWalkerControl.StruWalkerDocument.Models.Select(model => model.Identifier).ToList(), mStruWalkerControl.View3DControl.DisplayRectangle);
                }
                mActiveMarkUp.Editing = true;
                // Hooks RefreshControl so changes to this markup repaint the view.
                mActiveMarkUp.OnMarkUpChanged += RefreshControl;
                mFirstMouseDown = pickPoint;
                mPreviousMousePos = Point.Empty;

                if (mShapeToDraw == Shapes.TEXT)
                {
                    // Text redlines are built with the shared text control, which their shape uses
                    // for input.
                    mActiveMarkUp.ActiveRedLine = new RedLine(mShapeToDraw, this.markuptextcontrol, mControl.ClientRectangle);
                }
                else
                {
                    mActiveMarkUp.ActiveRedLine = new RedLine(mShapeToDraw, mControl.ClientRectangle);
                }
                // Creating stays true until mouse up. DrawShape passes it to the redline's Draw.
                mActiveMarkUp.ActiveRedLine.Creating = true;
                // The redline joins RedLines immediately. Later deletion paths remove it from this
                // list by reference.
                mActiveMarkUp.RedLines.Add(mActiveMarkUp.ActiveRedLine);
                // The press point is recorded on the redline.
                // StruWalkerControl_OnMarkUpTextChanged uses its first entry as the text anchor.
                mActiveMarkUp.ActiveRedLine.MousePoints.Add(pickPoint);
                if (mShapeToDraw == Shapes.CLOUD)
                    ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).FinishedDrawing = false;
                DrawShape(pickPoint);
            }
            // The press is never reported as handled, so the caller always goes on with its own
            // processing.
            return false;
        }
        /// <summary>
        /// Closes a cloud in progress as the setter does, saves, then switches editing and
        /// visibility off for every document markup, clears the selection and drops the active
        /// markup. It always allows the view change.
        /// </summary>
        public override bool AllowViewChange()
        {
            if (mActiveMarkUp != null)
            {
                if (mActiveMarkUp.ActiveRedLine != null)
                {
                    if (this.mShapeToDraw == Shapes.CLOUD)
                    {
                        ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                        if (((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Count < 2)
                            DeleteActiveRedLine();
                        else
                            ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).FinishedDrawing = true;
                        ActiveMarkUp.ActiveRedLine = null;
                    }
                }
                SaveActiveMarkupData();
                foreach (MarkUp markup in mStruWalkerControl.StruWalkerDocument.MarkUps)
                {
                    markup.Editing = false;
                    markup.Visible = false;
                }
                // SaveActiveMarkupData can null mActiveMarkUp when the markup had no redlines, so
                // it is checked again.
                if (mActiveMarkUp != null)
                {
                    if (mSelectedRedLine != null)
                    {
                        mSelectedRedLine.Editing = false;
                        mSelectedRedLine = null;
                    }
                    mActiveMarkUp.Editing = false;
                    mActiveMarkUp = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the active markup's redlines leave edit mode, and the text box is hidden.
        /// mSelectedRedLine is not touched, so callers clear it themselves.
        /// </summary>
        private void DisableAllRedlines()
        {
            if (this.ActiveMarkUp != null)
            {
                foreach (RedLine rl in this.ActiveMarkUp.RedLines)
                {
                    rl.Editing = false;
                }
            }
            this.CheckAndHideTextBox();
        }

        /// <summary>
        /// Rebuilds the active redline's shape from mFirstMouseDown and the current flipped point.
        /// The switch uses mShapeToDraw. Clouds are not handled here, because their points come
        /// from mouse up.
        /// </summary>
        private void BuildActiveRedLineShape(Shapes shape, Point pickPoint)
        {
            switch (mShapeToDraw)
            {
                // Apex at the middle of the press row, base on the current row. Example: press
                // (100,200), current (160,140): half width 30, points (130,200), (160,140),
                // (100,140). Integer division truncates toward zero, so a width of -7 gives -3.
                case Shapes.TRIANGLE:
                    ((Markup_TriangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Clear();
                    int middledistance = (pickPoint.X - mFirstMouseDown.X) / 2;
                    ((Markup_TriangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X + middledistance, mFirstMouseDown.Y));
                    ((Markup_TriangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X + (pickPoint.X - mFirstMouseDown.X), pickPoint.Y));
                    ((Markup_TriangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X, pickPoint.Y));
                    ((Markup_TriangleShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                    break;
                // The centre stays at the press point, and the radius is the straight distance to
                // the current point. Example: press (100,100), current (103,104) gives dx -3, dy
                // -4, radius 5.
                case Shapes.CIRCLE:
                    double dx, dy;
                    dx = (double)mFirstMouseDown.X - (double)pickPoint.X;
                    dy = (double)mFirstMouseDown.Y - (double)pickPoint.Y;
                    double dist = System.Math.Sqrt(dx * dx + dy * dy);
                    ((Markup_Circle)mActiveMarkUp.ActiveRedLine.Shape).Centre = new TALLENEX.Shared.Geometry.Vector2(mFirstMouseDown.X, mFirstMouseDown.Y);
                    ((Markup_Circle)mActiveMarkUp.ActiveRedLine.Shape).Radius = dist;
                    ((Markup_Circle)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                    break;
                // The four corners run from the press point round to the current point, so
                // dragging in any direction gives a valid rectangle.
                case Shapes.RECTANGLE:
                    int x1 = mFirstMouseDown.X;
                    int y1 = mFirstMouseDown.Y;
                    int x2 = pickPoint.X;
                    int y2 = pickPoint.Y;
                    ((Markup_RectangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Clear();
                    ((Markup_RectangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(x1, y1));
                    ((Markup_RectangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(x1, y2));
                    ((Markup_RectangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(x2, y2));
                    ((Markup_RectangleShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(x2, y1));
                    ((Markup_RectangleShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                    break;
                case Shapes.LINEWITHARROW:
                    // The first call seeds both end points at the press point. Later calls move
                    // only the second point, so the start stays fixed.
                    if (((Markup_ArrowedLineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Count == 0)
                    {
                        ((Markup_ArrowedLineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X, mFirstMouseDown.Y));
                        ((Markup_ArrowedLineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X, mFirstMouseDown.Y));
                    }
                    else
                        ((Markup_ArrowedLineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints[1] = new Point(pickPoint.X, pickPoint.Y);
                    ((Markup_ArrowedLineShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                    break;
                case Shapes.LINE:
                    // Same scheme as the arrowed line: two seeded points, then only the end point
                    // follows the mouse.
                    if (((Markup_LineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Count == 0)
                    {
                        ((Markup_LineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X, mFirstMouseDown.Y));
                        ((Markup_LineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(new Point(mFirstMouseDown.X, mFirstMouseDown.Y));
                    }
                    else
                        ((Markup_LineShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints[1] = pickPoint;
                    ((Markup_LineShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                    break;
                // Freehand appends every point it is given and never clears, so the stroke grows
                // for as long as the redline stays active.
                case Shapes.FREEHAND:
                    ((Markup_FreeHandShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(pickPoint);
                    break;
            }
        }

        /// <summary>
        /// Called whenever the mouse button is released in the view.
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            // Flipped the same way as in OnMouseDown. This is used for edit tools, cloud points
            // and the text anchor.
            Point screenPoint = e.Location;
            screenPoint.Y = mControl.ClientRectangle.Height - screenPoint.Y;
            if (mActiveMarkUp != null && mActiveMarkUp.ActiveRedLine != null)
            {
                // Drawing by drag ends on any release.
                mActiveMarkUp.ActiveRedLine.Creating = false;
            }
            //maybe end the text editing
            if (mActiveMarkUp != null && mActiveMarkUp.ActiveRedLine != null)
            {
                // A right release on a text redline commits the text, deselects everything, saves
                // and stops.
                if ((mActiveMarkUp.ActiveRedLine.RedLineShape == Shapes.TEXT) && (e.Button == MouseButtons.Right))
                {
                    MarkupText_Finish(this.markuptextcontrol, new EventArgs());
                    DisableAllRedlines();
                    if (mSelectedRedLine != null)
                    {
                        mSelectedRedLine.Editing = false;
                        mSelectedRedLine = null;
                    }
                    this.SaveActiveMarkupData();
                    return;
                }
            }
            //if we are editing an existing redline
            if (mSelectedRedLine != null)
            {
                // For a selected redline, any release other than right goes to its edit tool. Text
                // tools also get the text control and the client rectangle so they can reopen the
                // box.
                if (e.Button != MouseButtons.Right)
                {
                    if (mSelectedRedLine.Editing)
                    {
                        Markup_MouseUsedState used = Markup_MouseUsedState.UNUSED;
                        if (mSelectedRedLine.RedLineShape != Shapes.TEXT)
                            used = mSelectedRedLine.Shape.EditTool.MouseUp(screenPoint, e.Button, mSelectedRedLine.GetWindowModifier(mStruWalkerControl.View3DControl));
                        else
                            used = mSelectedRedLine.Shape.EditTool.MouseUp(screenPoint, e.Button, this.markuptextcontrol, mControl.ClientRectangle, mSelectedRedLine.GetWindowModifier(mStruWalkerControl.View3DControl));
                        // DELETE removes the selected redline from the active markup by reference
                        // and saves. An active markup is required here.
                        if (used == Markup_MouseUsedState.DELETE)
                        {
                            for (int i = 0; i < ActiveMarkUp.RedLines.Count(); i++)
                            {
                                if (ActiveMarkUp.RedLines[i] == mSelectedRedLine)
                                {
                                    ActiveMarkUp.RedLines.RemoveAt(i);
                                    break;
                                }
                            }
                            SaveActiveMarkupData();
                            mSelectedRedLine = null;
                            CheckAndHideTextBox();
                        }
                        // USED means the edit tool consumed the release. Any other result falls
                        // through to the selection and drawing logic below.
                        if (used == Markup_MouseUsedState.USED)
                        {
                            return;
                        }
                    }
                }
                else //deselect eveything
                {
                    // A right release on a selection deselects everything and saves.
                    DisableAllRedlines();
                    if (mSelectedRedLine != null)
                    {
                        mSelectedRedLine.Editing = false;
                        mSelectedRedLine = null;
                    }
                    SaveActiveMarkupData();
                }
            }
            //grip not found, so check for drawing
            if (mShapeToDraw == Shapes.NONE)
            {
                // In select mode a left release turns the highlighted redline from the last pick
                // into the selection and puts it in edit mode. Other buttons clear the selection.
                // Nothing is drawn in this mode.
                if (e.Button == MouseButtons.Left)
                {
                    if (mHighlightedRedLine != null)
                    {
                        DisableAllRedlines();
                        mSelectedRedLine = mHighlightedRedLine;
                        mSelectedRedLine.Editing = true;
                        mControl.Invalidate();
                    }
                }
                else
                {
                    DisableAllRedlines();
                    if (mSelectedRedLine != null)
                    {
                        mSelectedRedLine.Editing = false;
                        mSelectedRedLine = null;
                    }
                }
                return;
            }
            Point pickPoint = e.Location;
            if (mActiveMarkUp != null)
            {
                if (mActiveMarkUp.ActiveRedLine != null)
                {
                    // Drag shapes are complete on release. ActiveRedLine is cleared and the markup
                    // saved, while the redline stays in RedLines.
                    switch (mShapeToDraw)
                    {
                        case Shapes.LINE:
                        case Shapes.CIRCLE:
                        case Shapes.TRIANGLE:
                        case Shapes.FREEHAND:
                        case Shapes.RECTANGLE:
                        case Shapes.LINEWITHARROW:
                            mActiveMarkUp.ActiveRedLine = null;
                            SaveActiveMarkupData();
                            break;
                        case Shapes.CLOUD:
                            // Each left release adds a cloud point. A right release closes the
                            // cloud: fewer than two points deletes it, otherwise it is marked
                            // finished, and the markup is saved.
                            switch (e.Button)
                            {
                                case MouseButtons.Left:
                                    ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Add(screenPoint);
                                    break;
                                case MouseButtons.Right:
                                    ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                                    if (((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).MousePoints.Count < 2)
                                        DeleteActiveRedLine();
                                    else
                                        ((Markup_CloudShape)mActiveMarkUp.ActiveRedLine.Shape).FinishedDrawing = true;
                                    ActiveMarkUp.ActiveRedLine = null;
                                    SaveActiveMarkupData();
                                    break;
                            }
                            break;
                        case Shapes.TEXT:
                            ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).TextPoints = new Vector2(screenPoint.X, screenPoint.Y);
                            this.ShowTextMarkup(new Point(e.X, e.Y), string.Empty);
                            ((Markup_TextShape)mActiveMarkUp.ActiveRedLine.Shape).Validate();
                            SaveActiveMarkupData();
                            break;
                    }
                }
            }
            
        }
        /// <summary>
        /// Called whenever the mouse is moved in the view.
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        public override void OnMouseMove(MouseEventArgs e)
        {   
            // Flipped like the other handlers. Nothing happens without an active markup, so hover
            // picking in NONE mode also needs one.
            Point pickPoint = e.Location;
            pickPoint.Y = mControl.ClientRectangle.Height - pickPoint.Y;
            if (mActiveMarkUp == null)
                return;

            // The cursor is reloaded on every move to match the current shape.
            if (mShapeToDraw == Shapes.TEXT)
                LoadCursor("Cursors.Annotation.cur");
            else
                LoadCursor("Cursors.PickPoint.cur");

            // A left drag on a selected redline in edit mode goes to its edit tool and repaints
            // the view.
            if (mSelectedRedLine != null && e.Button == MouseButtons.Left && mSelectedRedLine.Editing)
            {
                mSelectedRedLine.Shape.EditTool.MouseMove(pickPoint, e.Button, mSelectedRedLine.GetWindowModifier(mStruWalkerControl.View3DControl));
                mControl.Invalidate();
            }
            else if (mShapeToDraw == Shapes.NONE)
            {
                // Select mode picks under the cursor to update mHighlightedRedLine.
                PickPosition(pickPoint);
            }
            else
            {
                // Moves without a redline in progress draw nothing. While one is active, moves
                // redraw it even with no button down, which previews a cloud between clicks.
                if (mActiveMarkUp.ActiveRedLine == null)
                {
                    return;
                }
                DrawShape(pickPoint);
            }
            
        }
        #endregion public users tool handling
        /// <summary>
        /// Takes a snapshot
        /// </summary>
        public void TakeSnapShot()
        {
            // Saves a full screenshot as a PNG in the temporary folder, named by the active
            // markup's Overview. There must be an active markup.
            string MarkUpViewID = mActiveMarkUp.Overview;
            System.Drawing.Image pImgPreviouslyGenerated = mStruWalkerControl.View3DControl.GetScreenshot();
            // Rotate180FlipX is the same as a vertical flip (RotateNoneFlipY), so the image's rows
            // are reversed before it is saved.
            pImgPreviouslyGenerated.RotateFlip(RotateFlipType.Rotate180FlipX);
            pImgPreviouslyGenerated.Save(ApplicationFolders.GetTemporaryFolder() + "\\" + MarkUpViewID + "." + ImageFileFormat.png.ToString());
        }

        /// <summary>
        /// Draws the redline in progress in the scene overlay, only when StartSceneOverlay returns
        /// true. Text draws nothing here, and any exception is swallowed.
        /// </summary>
        private void DrawShape(Point pickPoint)
        {
            try
            {
                switch (mShapeToDraw)
                {
                    case Shapes.LINE:
                    case Shapes.CIRCLE:
                    case Shapes.TRIANGLE:
                    case Shapes.FREEHAND:
                    case Shapes.RECTANGLE:
                    case Shapes.LINEWITHARROW:
                    // Clouds are drawn from their existing points only, because
                    // BuildActiveRedLineShape has no case for them.
                    case Shapes.CLOUD:
                        if (mControl.StartSceneOverlay())
                        {
                            BuildActiveRedLineShape(mShapeToDraw, pickPoint);
                            mActiveMarkUp.ActiveRedLine.Draw(mStruWalkerControl.View3DControl, mActiveMarkUp.ActiveRedLine.Editing, mActiveMarkUp.ActiveRedLine.Creating);
                            mPreviousMousePos = pickPoint;
                            mControl.EndSceneOverlay();
                        }
                        break;
                    case Shapes.TEXT:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
