/*
 * Lets the user select a model in the 3D view and reposition it as a whole: either by dragging
 * translate and rotate handles, or, in ByTwoPoints mode, by clicking an origin vertex and then a
 * destination vertex. Its translation, rotation in degrees and uniform scale are also exposed as
 * grid properties. Each press runs a custom pick, where Custom_PickDrawEvent renders named
 * geometry and Custom_PickResultEvent turns the hit into a selection, handle or point. MouseMove
 * applies drags relative to the transform saved at the press, or hover-picks vertices to show a
 * snap icon. Every placement change ends in OnModelMoved.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;

using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
    // It allow the user to move the current selected model (as a whole, not entities).
    // It also alow to rotate the selected model from its centrepoint.
    //
    // No support for undo/redo is given by this class yet.

    public class MoveTool : UserTool, IUnitsProvider
    {
        /// <summary>
        /// In Default, translate and rotate handles are dragged with the mouse. In ByTwoPoints, the
        /// model is moved by picking a vertex on it and then a destination vertex, with hover
        /// snapping between the clicks.
        /// </summary>
        public enum MoveToolMode
        {
            Default,
            ByTwoPoints
        };

        /// <summary>
        /// Top-level pick names pushed by Custom_PickDrawEvent. Custom_PickResultEvent looks each
        /// one up in the pick result's children to tell whether the hit was on the document's
        /// models, the handles or the snap vertices.
        /// </summary>
        private const int DrawModelPickID = 0;
        private const int DrawArrowsPickID = 1;
        private const int DrawVerticesPickID = 2;

        /// <summary>
        /// The host control: its View3DControl runs the picks and its document supplies the models.
        /// </summary>
        private StruWalkerControl mStruWalkerControl;

        /// <summary>
        /// Holds the selection behind SelectedModel. It starts empty, so SelectedModel is null
        /// until a pick selects a model.
        /// </summary>
        private WeakReference<StruWalkerModel> mSelectedModel = new WeakReference<StruWalkerModel>(null);

        /// <summary>
        /// Raised at the end of Custom_PickResultEvent, and only when the selected model differs
        /// from the one held before the pick.
        /// </summary>
        public event EventHandler SelectedModelChanged;

        /// <summary>
        /// The values double as pick names. DrawArrows pushes each non-None value around its pair
        /// of handles, and Custom_PickResultEvent casts the nearest child name back, so None (0)
        /// never comes from a handle hit.
        /// </summary>
        private enum ArrowSelection
        {
            None,
            TranslateX,
            TranslateY,
            TranslateZ,
            RotationX,
            RotationY,
            RotationZ
        }
        private ArrowSelection mSelectedArrow;

        /// <summary>
        /// Set by OnMouseDown and cleared by OnMouseUp. Handle drags apply only while it is set,
        /// and two-point hover snapping only while it is clear.
        /// </summary>
        private bool mMouseDown;
        /// <summary>
        /// World-space point where a drag or a two-point move starts. Vector3.Zero stands for no
        /// point picked yet, so in ByTwoPoints it decides whether the next click picks the origin
        /// or the destination.
        /// </summary>
        private Vector3 mPickPosition;

        /// <summary>
        /// Model transform captured at each mouse press. Drags and the two-point move are computed
        /// from it rather than from the current transform, so moving the mouse back returns the
        /// model instead of adding up movements.
        /// </summary>
        private Matrix4 mOriginalTransform;

        private MoveToolMode mToolMode;
        private Texture mVertexSnapIcon;
        /// <summary>
        /// True only during the hover pick in MouseMove. It makes the draw callback leave out the
        /// models, and it stops a missed hover pick from clearing the selection.
        /// </summary>
        private bool mSnapPicking;

        /// <summary>
        /// Client position of the vertex under the cursor, with its origin at the bottom left.
        /// Vector2.Zero means there is nothing to snap to, and every pick result resets it.
        /// </summary>
        private Vector2 mSnapPoint = Vector2.Zero;

        /// <summary>
        /// Raised by OnModelMoved after each change to the selected model's placement, whether it
        /// comes from a property, a drag or the two-point move.
        /// </summary>
        public event EventHandler ModelMoved;

        // First thing when activating the tool
        public MoveTool(StruWalkerControl control)
            : base(control.View3DControl)
        {
            mStruWalkerControl = control;

            // Icon drawn over the vertex the cursor snaps to in ByTwoPoints mode.
            mVertexSnapIcon = Render.Factory.CreateTexture(StruCadImages.SnapVertex, true, false);

            // Set the instructions on the right hand side of the screen
            if(mStruWalkerControl.ParentForm is BaseRibbonForm)
                ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToMoveCaption);
        }

        [Browsable(false)]
        public StruWalkerModel SelectedModel
        {
            get
            {
                return mSelectedModel.Target;
            }
            // Only Custom_PickResultEvent assigns the selection.
            private set
            {
                mSelectedModel.Target = value;
            }
        }

        [Browsable(false)]
        public StruWalkerControl StruWalkerControl
        {
            get
            {
                return mStruWalkerControl;
            }
        }

        [LocalizedDisplayName("XValueCaption")]
        [LocalizedCategory("ModelTranslationCaption")]
        [LocalizedDescription("ModelTranslationDescriptionCaption")]
        public Length TranslationX
        {
            get
            {
                // With no selection the getter shows 0 and setting a translation component is
                // ignored. The same holds for Y and Z.
                if(SelectedModel != null)
                    return SelectedModel.ModelTranslation.X;

                return 0;
            }
            set
            {
                if(SelectedModel != null)
                {
                    // The translation is read, one component is replaced and the whole vector is
                    // written back, so the other two components keep their values.
                    Vector3 translation = SelectedModel.ModelTranslation;
                    translation.X = value;
                    SelectedModel.ModelTranslation = translation;
                    OnModelMoved();
                }
            }
        }

        [LocalizedDisplayName("YValueCaption")]
        [LocalizedCategory("ModelTranslationCaption")]
        [LocalizedDescription("ModelTranslationDescriptionCaption")]
        public Length TranslationY
        {
            get
            {
                if(SelectedModel != null)
                    return SelectedModel.ModelTranslation.Y;

                return 0;
            }
            set
            {
                if(SelectedModel != null)
                {
                    Vector3 translation = SelectedModel.ModelTranslation;
                    translation.Y = value;
                    SelectedModel.ModelTranslation = translation;
                    OnModelMoved();
                }
            }
        }

        [LocalizedDisplayName("ZValueCaption")]
        [LocalizedCategory("ModelTranslationCaption")]
        [LocalizedDescription("ModelTranslationDescriptionCaption")]
        public Length TranslationZ
        {
            get
            {
                if(SelectedModel != null)
                    return SelectedModel.ModelTranslation.Z;

                return 0;
            }
            set
            {
                if(SelectedModel != null)
                {
                    Vector3 translation = SelectedModel.ModelTranslation;
                    translation.Z = value;
                    SelectedModel.ModelTranslation = translation;
                    OnModelMoved();
                }
            }
        }

        [LocalizedDisplayName("XValueCaption")]
        [LocalizedCategory("ModelRotationCaption")]
        [LocalizedDescription("ModelRotationDescriptionCaption")]
        [TypeConverter(typeof(CustomDoubleConverter))]
        public double RotationX
        {
            get
            {
                // Indexes 0, 1 and 2 select the X, Y and Z angles in GetRotation and SetRotation.
                return GetRotation(0);
            }
            set
            {
                SetRotation(0, value);
            }
        }

        [LocalizedDisplayName("YValueCaption")]
        [LocalizedCategory("ModelRotationCaption")]
        [LocalizedDescription("ModelRotationDescriptionCaption")]
        [TypeConverter(typeof(CustomDoubleConverter))]
        public double RotationY
        {
            get
            {
                return GetRotation(1);
            }
            set
            {
                SetRotation(1, value);
            }
        }

        [LocalizedDisplayName("ZValueCaption")]
        [LocalizedCategory("ModelRotationCaption")]
        [LocalizedDescription("ModelRotationDescriptionCaption")]
        [TypeConverter(typeof(CustomDoubleConverter))]
        public double RotationZ
        {
            get
            {
                return GetRotation(2);
            }
            set
            {
                SetRotation(2, value);
            }
        }

        [LocalizedDisplayName("ModelScaleCaption")]
        [LocalizedCategory("ModelScaleCaption")]
        [LocalizedDescription("ModelScaleDescriptionCaption")]
        public double Scale
        {
            get
            {
                // Only the X component is reported, so an unevenly scaled model shows its X scale.
                // The setter writes one factor to all three axes, e.g. 2.5 gives (2.5, 2.5, 2.5).
                // With no selection the getter shows 1.
                if(SelectedModel != null)
                    return SelectedModel.ModelScale.X;

                return 1.0;
            }
            set
            {
                if(SelectedModel != null)
                {
                    SelectedModel.ModelScale = (value * Vector3.One);
                    OnModelMoved();
                }
            }
        }

        /// <summary>
        /// Restores the pick-a-model caption each time the tool becomes active again.
        /// </summary>
        public override void OnToolActivate()
        {
            base.OnToolActivate();

            // Set the instructions on the right hand side of the screen
            if(mStruWalkerControl.ParentForm is BaseRibbonForm)
                ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToMoveCaption);
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            // The Y flip below matches the view's bottom-left origin: in a client 600 pixels high,
            // a press at y = 150 becomes 450.
            var p = e.Location;

            //NB IT seems we work from the bottom left corner here instead fo hte top left.
            // Invert.
            p.Y = mControl.ClientRectangle.Height - p.Y;
            // Picks a 12 by 12 pixel area around the press. The draw callback renders named
            // geometry for the current mode, and the result callback updates the selection, the
            // chosen handle or the two-point points.
            mStruWalkerControl.View3DControl.CustomPick(new Vector2(p.X, p.Y), new Vector2(12, 12), Custom_PickDrawEvent, Custom_PickResultEvent);

            // Set the instructions on the right hand side of the screen
            if(mToolMode == MoveToolMode.ByTwoPoints)
            {
                // The caption follows the state: no model asks for a model, a model without an
                // origin point asks for the origin, and a set origin with a model asks for the
                // destination.
                if(mPickPosition == Vector3.Zero && SelectedModel == null)
                {
                    ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToMoveCaption);
                }
                else if(mPickPosition == Vector3.Zero)
                {
                    ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickMoveOriginPointCaption);
                }
                else if(SelectedModel != null)
                {
                    ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickMoveDestinationPointCaption);
                }
            }

            mMouseDown = true;

            // Captured here so MouseMove and the two-point move work from a fixed start.
            if(SelectedModel != null)
                mOriginalTransform = SelectedModel.ModelTransform;
            return false;
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            mMouseDown = false;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            MouseMove(e);
        }
        private delegate void MouseMoveDelegate(MouseEventArgs e);
        private void MouseMove(MouseEventArgs e)
        {
            // Calls that arrive on another thread are run again on the control's thread through
            // Invoke before any mouse handling happens.
            if(mControl.InvokeRequired)
            {
                mControl.Invoke(new MouseMoveDelegate(MouseMove), new object[] { e });
                return;
            }

            // A handle drag needs Default mode, a held button, a handle chosen by the last press
            // and a selection. If any of these is missing, nothing moves here.
            if(mToolMode == MoveToolMode.Default && mMouseDown && mSelectedArrow != ArrowSelection.None && SelectedModel != null)
            {
                Vector3 axis;
                // Translate and rotate handles on the same axis share that axis. None is excluded
                // by the condition above, so the default case is not reached from this branch.
                switch(mSelectedArrow)
                {
                    case ArrowSelection.TranslateX:
                    case ArrowSelection.RotationX:
                        axis = Vector3.XAxis; break;
                    case ArrowSelection.TranslateY:
                    case ArrowSelection.RotationY:
                        axis = Vector3.YAxis; break;
                    case ArrowSelection.TranslateZ:
                    case ArrowSelection.RotationZ:
                        axis = Vector3.ZAxis; break;
                    default:
                        throw new InvalidOperationException();
                }

                // The local axis is put into world space with the rotation-and-scale part of the
                // transform from the press, then normalized, so that a uniform scale of 2 does not
                // double the axis length.
                Vector3 worldAxis = mOriginalTransform.Matrix3 * axis;
                worldAxis.Normalize();

                System.Drawing.Point p = e.Location;
                // Invert.
                p.Y = mControl.ClientRectangle.Height - p.Y;

                if(mSelectedArrow == ArrowSelection.TranslateX || mSelectedArrow == ArrowSelection.TranslateY || mSelectedArrow == ArrowSelection.TranslateZ)
                {
                    // The drag offset is measured from mPickPosition along worldAxis and added to
                    // the translation from the press. The result is absolute for the whole drag
                    // rather than added to the previous move.
                    Vector3 distance = GetDistanceMoved(p, worldAxis, mPickPosition);
                    SelectedModel.ModelTranslation = mOriginalTransform.Translation + distance;
                    OnModelMoved();
                }
                else
                {
                    // Rotation pivots on the bounding box centre, taken into world space with the
                    // transform from the press.
                    Vector3 centre = mOriginalTransform * SelectedModel.BoundingBox.Centre;
                    double angle = GetRotationAngle(p, centre, worldAxis, mPickPosition);

                    Matrix3 rotation = Matrix3.AxisAngleRotation(worldAxis, angle);

                    // Translation to centre, rotation and translation back are composed so that
                    // centre is the pivot rather than the world origin. The result is then applied
                    // on top of the transform from the press.
                    Matrix4 newTransform = Matrix4.Identity;
                    newTransform *= Matrix4.TranslationMatrix(centre);
                    newTransform *= Matrix4.RotationMatrix(rotation);
                    newTransform *= Matrix4.TranslationMatrix(-centre);

                    // Store scale.
                    Vector3 scale = SelectedModel.ModelScale;

                    // ModelScale is saved before and written back after the whole transform is
                    // replaced, so the model keeps the scale it had before the rotation.
                    SelectedModel.ModelTransform = newTransform * mOriginalTransform;

                    // Reset scale.
                    SelectedModel.ModelScale = scale;

                    OnModelMoved();
                }
            }
            else if(mToolMode == MoveToolMode.ByTwoPoints && !mMouseDown && SelectedModel != null)
            {
                // Pick the entities so we can see which vertex we are currently mousing over.
                var p = e.Location;

                //NB IT seems we work from the bottom left corner here instead fo hte top left.
                // Invert.
                p.Y = mControl.ClientRectangle.Height - p.Y;
                // mSnapPicking is set only around this hover pick, so the callbacks treat it as a
                // snap query.
                mSnapPicking = true;
                mStruWalkerControl.View3DControl.CustomPick(new Vector2(p.X, p.Y), new Vector2(12, 12), Custom_PickDrawEvent, Custom_PickResultEvent);                
                mSnapPicking = false;

                // The icon is drawn only if an overlay could be started. The 20 by 20 icon is
                // centred on mSnapPoint, with Y flipped back to a top-left origin: with Bottom at
                // 600 and a snap Y of 100, it spans 490 to 510.
                if(mControl.StartSceneOverlay())
                {
                    if(mSnapPoint != Vector2.Zero)
                        Render.Impl.DrawImage(mVertexSnapIcon, new Rectangle((int)(mSnapPoint.X - 10), mControl.ClientRectangle.Bottom - (int)(mSnapPoint.Y + 10), 20, 20));

                    mControl.EndSceneOverlay();
                }
            }
        }

        private void OnModelMoved()
        {
            // Refresh or else the model will keep only the new translation.
            mControl.Refresh();

            if(ModelMoved != null)
                ModelMoved(this, new EventArgs());
        }

        public override void DrawAfter(View3DControl view3DControl)
        {
            // Draws the handles (Default mode only) and then the bounding box in model space:
            // outline first, then a translucent fill at alpha 32. The box follows the model's
            // translation, rotation and scale.
            if(SelectedModel != null)
            {
                if(mToolMode == MoveToolMode.Default)
                    DrawArrows();

                Render.Impl.PushMatrix();
                Render.Impl.MultMatrix(SelectedModel.ModelTransform);
                // Hooray! New draw bounding box code just works now.
                Render.Impl.DrawBoxOutline(SelectedModel.BoundingBox, Color.Black);

                Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
                Render.Impl.DrawBoxSolid(SelectedModel.BoundingBox, Color.FromArgb(32, Color.Black));

                Render.Impl.PopMatrix();

                // Clears the translucent blend mode and other states so later drawing is not
                // affected.
                Render.Impl.ResetRenderStates();
            }
        }

        private void DrawArrows()
        {
            if(SelectedModel != null)
            {
                Box bbox = SelectedModel.BoundingBox;

                Render.Impl.SetLightingEnabled(true);
                Render.Impl.PushMatrix();
                // Handles are drawn inside the model transform, so they sit at the centre of each
                // box face and turn with the model.
                Render.Impl.MultMatrix(SelectedModel.ModelTransform);

                // Handle sizes follow the bounding box diagonal. A diagonal of 100 gives scale 1,
                // arrows 10 long, neck 2, neck radius 4 and rotation radius 3, so the handles stay
                // in proportion on small and large models.
                double scale = bbox.Size.Length() / 100;
                double arrowlength = scale * 10;
                double neck = scale * 2;
                double neckradius = scale * 4;

                Vector3 centre = bbox.Centre;
                Vector3 size = bbox.Size;

                // Both arrows on an axis share one pick name, so clicking either face's arrow
                // picks the same handle. Each name is popped before the next is pushed, so all sit
                // one level under DrawArrowsPickID.
                Render.Impl.PushName((uint)ArrowSelection.TranslateX);
                Vector3 pos = centre + Vector3.XAxis * size.X / 2;
                Render.Impl.Draw3DArrow(pos, Vector3.XAxis, arrowlength, scale, neck, neckradius, Color.Red);
                pos = centre - Vector3.XAxis * size.X / 2;
                Render.Impl.Draw3DArrow(pos, -Vector3.XAxis, arrowlength, scale, neck, neckradius, Color.Red);

                Render.Impl.PopName();
                Render.Impl.PushName((uint)ArrowSelection.TranslateY);
                pos = centre + Vector3.YAxis * size.Y / 2;
                Render.Impl.Draw3DArrow(pos, Vector3.YAxis, arrowlength, scale, neck, neckradius, Color.Green);
                pos = centre - Vector3.YAxis * size.Y / 2;
                Render.Impl.Draw3DArrow(pos, -Vector3.YAxis, arrowlength, scale, neck, neckradius, Color.Green);

                Render.Impl.PopName();
                Render.Impl.PushName((uint)ArrowSelection.TranslateZ);
                pos = centre + Vector3.ZAxis * size.Z / 2;
                Render.Impl.Draw3DArrow(pos, Vector3.ZAxis, arrowlength, scale, neck, neckradius, Color.Blue);
                pos = centre - Vector3.ZAxis * size.Z / 2;
                Render.Impl.Draw3DArrow(pos, -Vector3.ZAxis, arrowlength, scale, neck, neckradius, Color.Blue);

                Render.Impl.PopName();

                double r = scale * 3;
                // Sweep passed to Draw3DRotationArrow: π/2 times 2.5, about 3.93.
                double towidth = Math.PI / 2 * 2.5;

                Render.Impl.PushName((uint)ArrowSelection.RotationX);
                pos = centre + Vector3.XAxis * size.X / 2;
                // Each rotation arrow is turned by the rotation from the Z axis to the face's
                // outward direction. On the +Z face that is the rotation from Z to itself.
                Render.Impl.Draw3DRotationArrow(pos, Vector3.ZAxis.GetRotationTo(Vector3.XAxis), r, towidth, scale, neck, neckradius, Color.Red);
                pos = centre - Vector3.XAxis * size.X / 2;
                Render.Impl.Draw3DRotationArrow(pos, Vector3.ZAxis.GetRotationTo(-Vector3.XAxis), r, towidth, scale, neck, neckradius, Color.Red);
                Render.Impl.PopName();
                Render.Impl.PushName((uint)ArrowSelection.RotationY);
                pos = centre + Vector3.YAxis * size.Y / 2;
                Render.Impl.Draw3DRotationArrow(pos, Vector3.ZAxis.GetRotationTo(Vector3.YAxis), r, towidth, scale, neck, neckradius, Color.Green);
                pos = centre - Vector3.YAxis * size.Y / 2;
                Render.Impl.Draw3DRotationArrow(pos, Vector3.ZAxis.GetRotationTo(-Vector3.YAxis), r, towidth, scale, neck, neckradius, Color.Green);

                Render.Impl.PopName();
                Render.Impl.PushName((uint)ArrowSelection.RotationZ);
                pos = centre + Vector3.ZAxis * size.Z / 2;
                Render.Impl.Draw3DRotationArrow(pos, Vector3.ZAxis.GetRotationTo(Vector3.ZAxis), r, towidth, scale, neck, neckradius, Color.Blue);
                pos = centre - Vector3.ZAxis * size.Z / 2;
                Render.Impl.Draw3DRotationArrow(pos, Vector3.ZAxis.GetRotationTo(-Vector3.ZAxis), r, towidth, scale, neck, neckradius, Color.Blue);

                Render.Impl.PopName();

                Render.Impl.PopMatrix();
                Render.Impl.SetLightingEnabled(false);
            }
        }

        private void DrawVertices()
        {
            if(SelectedModel != null)
            {
                // When this call returns true, each entity's vertices are sent as one point-list
                // primitive; otherwise each vertex is drawn as its own point. The mode is switched
                // off afterwards only if it was switched on.
                bool mirrorNameInW = Render.Impl.EnablePickNameInDynamicPrimitiveVertexW();

                // Before an origin exists, only the selected model's vertices are drawn. After
                // that, every model is drawn under its index in the document's Models list so the
                // destination can lie on another model, and Custom_PickResultEvent reads that
                // extra name level back.
                bool pickAllModels = mPickPosition != Vector3.Zero;
                if(pickAllModels)
                {
                    uint m = 0;
                    foreach(StruWalkerModel model in mStruWalkerControl.StruWalkerDocument.Models)
                    {
                        Render.Impl.PushName(m);

                        Render.Impl.PushMatrix();
                        Render.Impl.MultMatrix(model.ModelTransform);

                        foreach(Entity entity in model.GetVisibleEntities())
                            DrawEntityVertices(entity, mirrorNameInW);

                        Render.Impl.PopMatrix();

                        Render.Impl.PopName();
                        m++;
                    }
                }
                else
                {
                    Render.Impl.PushMatrix();
                    Render.Impl.MultMatrix(SelectedModel.ModelTransform);

                    foreach(Entity entity in SelectedModel.GetVisibleEntities())
                        DrawEntityVertices(entity, mirrorNameInW);

                    Render.Impl.PopMatrix();
                }

                if(mirrorNameInW)
                    Render.Impl.DisablePickNameInDynamicPrimitiveVertexW();
            }
        }

        private void DrawEntityVertices(Entity entity, bool pickNameMirroredInVertexW)
        {
            // Adds Entity Name
            Render.Impl.PushName((uint)entity.ParentModel.Entities.IndexOf(entity));

            // Vertices are drawn inside both the model and the entity transform, matching the
            // world position Custom_PickResultEvent computes as ModelTransform * EntityTransform *
            // vertex.
            Render.Impl.PushMatrix();
            Render.Impl.MultMatrix(entity.EntityTransform);

            // Use high detail solid for snapping data (rendering using low detail solid for speed)
            RenderableSolid solid = entity.Body.GetHighDetailSolid();
            // An entity without a high detail solid pushes its index but draws nothing.
            if(solid != null)
            {
                if(pickNameMirroredInVertexW)
                {
                    Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.PointList);

                    // Solids with no vertices fall back to their edge vertices. Each point is
                    // named by its index in whichever list is used, and Custom_PickResultEvent
                    // makes the same choice when turning the index back into a position.
                    if(solid.NumVertices == 0)
                    {
                        for(int i = 0; i < solid.NumEdgeVertices; i++)
                        {
                            Render.Impl.PushName((uint)i);
                            Render.Impl.Vertex3(solid.GetEdgeVertex(i));
                            Render.Impl.PopName();
                        }
                    }
                    else
                    {
                        for(int i = 0; i < solid.NumVertices; i++)
                        {
                            Render.Impl.PushName((uint)i);
                            Render.Impl.Vertex3(solid.GetVertexPos((uint)i));
                            Render.Impl.PopName();
                        }
                    }

                    Render.Impl.EndPrimitive();
                }
                else if(solid.NumVertices == 0)
                {
                    for(int i = 0; i < solid.NumEdgeVertices; i++)
                    {
                        Render.Impl.PushName((uint)i);
                        Render.Impl.DrawPoint(solid.GetEdgeVertex(i));
                        Render.Impl.PopName();
                    }
                }
                else
                {
                    for(int i = 0; i < solid.NumVertices; i++)
                    {
                        Render.Impl.PushName((uint)i);
                        Render.Impl.DrawPoint(solid.GetVertexPos((uint)i));
                        Render.Impl.PopName();
                    }
                }
            }
            
            Render.Impl.PopMatrix();
            Render.Impl.PopName();
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        //NB. There are faster methods to do this set of rotations
        //    http://en.wikipedia.org/wiki/Euler_angles#Improved_conversion_from_matrix
        private double GetRotation(int axis)
        {
            // With no selection every angle reads as 0.
            if(SelectedModel != null)
            {
                double[] angles = new double[3];
                // The Euler angles come out in radians and are reported in degrees, so 1.5708
                // becomes about 90.
                SelectedModel.ModelRotation.GetEulerAnglesZYX(out angles[0], out angles[1], out angles[2]);
                return angles[axis] * 180 / Math.PI;
            }

            return 0.0f;
        }
        private void SetRotation(int axis, double angle)
        {
            if(SelectedModel != null)
            {
                double[] angles = new double[3];
                // All three angles are read from the current rotation and only the chosen one is
                // replaced, converted from degrees (45 becomes about 0.785). The rotation is then
                // rebuilt from the three.
                SelectedModel.ModelRotation.GetEulerAnglesZYX(out angles[0], out angles[1], out angles[2]);

                angles[axis] = angle * Math.PI / 180;

                SelectedModel.ModelRotation = Matrix3.EulerAnglesZYX(angles[0], angles[1], angles[2]);

                OnModelMoved();
            }
        }

        /// <summary>
        /// Switching mode drops any picked origin point, so a two-point move starts over. The
        /// origin caption is shown only if a model is selected and the new mode is ByTwoPoints.
        /// </summary>
        public void SetToolMoveMode(MoveToolMode moveMode)
        {
            mToolMode = moveMode;
            mPickPosition = Vector3.Zero;

            // Set the instructions on the right hand side of the screen
            if(mStruWalkerControl.ParentForm is BaseRibbonForm)
            {
                if(SelectedModel != null && mToolMode == MoveToolMode.ByTwoPoints)
                    ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickMoveOriginPointCaption);
                else
                    ((BaseRibbonForm)mStruWalkerControl.ParentForm).SetStatusBarText(StruCadSystemStrings.PickModelToMoveCaption);
            }

            mControl.Invalidate();
        }

        /// <summary>
        /// Draws the scene for a pick: models under DrawModelPickID except during a hover pick,
        /// then handles or snap vertices depending on the mode. With no selection, DrawArrows and
        /// DrawVertices draw nothing, so only models can be hit.
        /// </summary>
        private void Custom_PickDrawEvent()
        {
            if(!mSnapPicking)
            {
                Render.Impl.PushName(DrawModelPickID);
                mStruWalkerControl.StruWalkerDocument.PickDraw();
                Render.Impl.PopName();
            }

            if(mToolMode == MoveToolMode.Default)
            {
                Render.Impl.PushName(DrawArrowsPickID);
                DrawArrows();
                Render.Impl.PopName();
            }
            else if(mToolMode == MoveToolMode.ByTwoPoints)
            {
                Render.Impl.PushName(DrawVerticesPickID);
                DrawVertices();
                Render.Impl.PopName();
            }
        }

        /// <summary>
        /// Decodes a pick in priority order: a handle in Default mode, a vertex in ByTwoPoints,
        /// then a model, and finally, for a click on nothing, clearing the selection. A handle or
        /// vertex hit wins over the model behind it.
        /// </summary>
        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            PickResult pr = eventArgs.PickResult;

            Vector3 pickPos;
            Entity entity;
            PickResult modelpick;
            PickResult arroworverticepick;
            StruWalkerModel oldSelectedModel = SelectedModel;

            // Reset locals.
            mSelectedArrow = ArrowSelection.None;
            // Each result starts with no handle and no snap point, so a pick that misses leaves
            // both cleared.
            mSnapPoint = Vector2.Zero;
            
            if(mToolMode == MoveToolMode.Default && pr.Children.TryGetValue(DrawArrowsPickID, out modelpick))
            {
                // Prioritize the closest click choice (not sure why this is here.)
                mSelectedArrow = (ArrowSelection)modelpick.GetMinDepthChild();

                // The world position at the nearest depth of the chosen handle becomes the drag
                // start used by MouseMove.
                mPickPosition = Render.Impl.Camera.GetWorldPickPosition(modelpick.Children[(int)mSelectedArrow].MinDepth);
            }
            else if(mToolMode == MoveToolMode.ByTwoPoints && pr.Children.TryGetValue(DrawVerticesPickID, out arroworverticepick))
            {
                StruWalkerModel pickmodel = SelectedModel;

                // Once an origin exists, the hit carries a model index level: the nearest model
                // child is used, or the selected model's index if GetMinDepthChild returns -1.
                // Before that, the hit is already at entity level for the selected model.
                if(mPickPosition != Vector3.Zero)
                {
                    int index = arroworverticepick.GetMinDepthChild();

                    if(index != -1)
                    {
                        pickmodel = mStruWalkerControl.StruWalkerDocument.Models[index];
                    }
                    else
                    {
                        index = mStruWalkerControl.StruWalkerDocument.Models.IndexOf(pickmodel);
                    }

                    modelpick = arroworverticepick.Children[index];
                }
                else
                {
                    modelpick = arroworverticepick;
                }

                if(pickmodel.GetPickedEntity(modelpick, out pickPos, out entity, out _))
                {
                    // The nearest entity child, then its nearest vertex child, gives the vertex
                    // index i within that entity's solid.
                    int i = modelpick.Children[modelpick.GetMinDepthChild()].GetMinDepthChild();

                    RenderableSolid solid = entity.Body.GetHighDetailSolid();

                    // A hover pick only records the vertex's client position for the snap icon. A
                    // click either sets the origin or completes the move.
                    if(mSnapPicking)
                    {
                        if(solid.NumVertices > 0)
                            mSnapPoint = new Vector2(mStruWalkerControl.View3DControl.GetClientPosition(entity.ParentModel.ModelTransform * entity.EntityTransform * solid.GetVertexPos((uint)i)));
                        else
                            mSnapPoint = new Vector2(mStruWalkerControl.View3DControl.GetClientPosition(entity.ParentModel.ModelTransform * entity.EntityTransform * solid.GetEdgeVertex(i)));
                    }
                    else
                    {
                        if(mPickPosition == Vector3.Zero)
                        {
                            // Pick off a vertex so we can move.
                            if(solid.NumVertices > 0)
                                mPickPosition = entity.ParentModel.ModelTransform * entity.EntityTransform * solid.GetVertexPos((uint)i);
                            else
                                mPickPosition = entity.ParentModel.ModelTransform * entity.EntityTransform * solid.GetEdgeVertex(i);
                        }
                        else
                        {
                            // Get the point which equates to the mPickPosition.
                            Vector3 pos = Vector3.Zero;

                            if(solid.NumVertices > 0)
                                pos = entity.ParentModel.ModelTransform * entity.EntityTransform * solid.GetVertexPos((uint)i);
                            else
                                pos = entity.ParentModel.ModelTransform * entity.EntityTransform * solid.GetEdgeVertex(i);


                            // The move is destination minus origin, applied to the translation
                            // from the press. Origin (1,0,0), destination (4,2,0) and translation
                            // (10,0,0) give dist (-3,-2,0) and a new translation of (13,2,0).
                            Vector3 dist = mPickPosition - pos;

                            SelectedModel.ModelTranslation = mOriginalTransform.Translation - dist;

                            OnModelMoved();


                            // Clearing the origin makes the next click pick a new origin.
                            mPickPosition = Vector3.Zero;
                        }
                    }
                }
            }
            else if(pr.Children.TryGetValue(DrawModelPickID, out modelpick))
            {
                // A model hit selects the model that owns the nearest entity, or nothing if no
                // entity is returned, and drops any origin point.
                mStruWalkerControl.StruWalkerDocument.GetPickedEntity(modelpick, out pickPos, out entity);
                if(entity != null)
                    SelectedModel = entity.ParentModel;
                else
                    SelectedModel = null;

                mPickPosition = Vector3.Zero;
            }
            else if(!mSnapPicking)
            {
                 // Only a click on empty space deselects. A hover pick that misses leaves the
                 // selection alone.
                 SelectedModel = null;
            }

            // Redraws and notifies only when the selection changed, comparing by reference with
            // the model held before this pick.
            if(oldSelectedModel != SelectedModel)
            {
                mControl.Invalidate();

                if(SelectedModelChanged != null)
                    SelectedModelChanged(this, new EventArgs());
            }
        }

        #region IUnitsProvider Members

        /// <summary>
        /// The IUnitsProvider settings are plain stored values hidden from the property grid, and
        /// nothing in this class reads them.
        /// </summary>
        [Browsable(false)]
        public UnitsOfMeasurement Units
        {
            get;
            set;
        }

        [Browsable(false)]
        public UnitsOfMass UnitsOfMass
        {
            get;
            set;
        }

        [Browsable(false)]
        public UnitsOfArea UnitsOfArea
        {
            get;
            set;
        }

        [Browsable(false)]
        public UnitsOfVolume UnitsOfVolume
        {
            get;
            set;
        }

        /// <summary>
        /// Reading UnitsOfNthPower always throws NotSupportedException.
        /// </summary>
        [Browsable(false)]
        public UnitsOfNthPower UnitsOfNthPower
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        [Browsable(false)]
        public int ImperialPrecision
        {
            get;
            set;
        }

        [Browsable(false)]
        public InchDisplayStyle InchesDisplayStyle
        {
            get;
            set;
        }

        #endregion
    }
}
