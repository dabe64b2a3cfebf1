/*
 * Interactive tool that creates a weld between two parts of the welded assembly in three clicks:
 * the main part, the secondary part, then an edge. During edge picking, each mouse move runs a
 * custom pick over both parts' edges. The result callback trims the picked edge against the other
 * part's hole-free solid and builds a preview weld, which DrawAfter renders. A click that leaves a
 * trimmed segment passes the parts, the segment and InputData to AssemblyWelding.CreateWeld, and
 * Reset then returns to the first stage. Pressing Space or deactivating the tool also resets it
 * and clears the selection highlights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.StruCad;

using System.Drawing;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class WeldTool : UserTool
    {
        enum StageEnum
        {
            PickMainPart,
            PickSecondaryPart,
            PickEdge,
            Completed
        }

        AssemblyWelding mAssemblyWelding;
        StruWalkerControl mStruWalkerControl;

        Entity mMainEntity;
        Entity mSecondEntity;

        /// <summary>
        /// World-space copies of the picked parts with holes removed, built once per pick and used
        /// to trim edges of the other part.
        /// </summary>
        BrepSolid mMainSolid;
        BrepSolid mSecondSolid;

        /// <summary>
        /// Trimmed world-space edge from the latest pick; null when the last pick gave no edge.
        /// </summary>
        Segment3? mLineSegment = null;
        Entity mLineSegmentEntity;

        /// <summary>
        /// Preview weld built from mLineSegment; its Status decides between the normal drawing and
        /// the dashed error drawing.
        /// </summary>
        Welding.Weld mPredictWeld;

        /// <summary>
        /// Read by PickEdgeDrawEvent and by the preview, so it must be assigned before the edge
        /// stage is reached.
        /// </summary>
        public WeldInputData InputData { get; set; }

        StageEnum mStage;

        public WeldTool(StruWalkerControl struwalkerControl, AssemblyWelding assemblyWelding)
            : base(struwalkerControl.View3DControl)
        {
            mStruWalkerControl = struwalkerControl;
            mTemporaryTool = true;
            mAssemblyWelding = assemblyWelding;

            // mStage starts at its default value, PickMainPart, so the constructor only shows the
            // first prompt.
            SetStatusText(StruCadSystemStrings.WeldPickMainPartCaption);
            LoadCursor("Cursors.PickPoint.cur");
        }

        void SetStatusText(string text)
        {
            BaseRibbonForm form = mStruWalkerControl.ParentForm as BaseRibbonForm;

            if (form != null)
                form.SetStatusBarText(text);
        }

        public override bool AllowViewChange()
        {
            return true;
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space)
            {
                // Space abandons the current pick sequence and marks the key as handled.
                e.Handled = true;
                Reset();
                mControl.Invalidate();
            }
        }

        public override void OnToolDeactivate()
        {
            base.OnToolDeactivate();
            Reset();
            SetStatusText(string.Empty);
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (mStage == StageEnum.PickEdge)
            {
                Point location = e.Location;
                // Converts to a bottom-up Y for the custom pick: with a client height of 600, a
                // mouse Y of 100 becomes 500.
                location.Y = mControl.ClientRectangle.Height - location.Y;

                // A 16 by 16 pixel pick window, so edges near the cursor register without being
                // exactly under it.
                Vector2 pickSize = new Vector2(16.0f, 16.0f);

                // Hover picking only refreshes mLineSegment and the preview through
                // PickEdgeResultEvent; nothing is created here.
                mStruWalkerControl.View3DControl.CustomPick(new Vector2(location.X, location.Y), pickSize, PickEdgeDrawEvent, PickEdgeResultEvent);
            }
        }

        static BrepSolid GetWorldSolidWithoutHoles(Entity entity)
        {
            // The solid is extracted in entity coordinates and moved to world space by model
            // transform times entity transform, the same product used for picked edge vertices.
            BrepSolid solid = (BrepSolid)entity.Body.ExtractBrepSolid();
            solid.RemoveHoles(true);
            solid.Transform(entity.ParentModel.ModelTransform * entity.EntityTransform);
            return solid;
        }

        void Reset()
        {
            mStage = StageEnum.PickMainPart;

            SetStatusText(string.Empty);

            if (mMainEntity != null)
            {
                mMainEntity.Selected = false;
                mMainEntity = null;
            }
            if (mSecondEntity != null)
            {
                mSecondEntity.Selected = false;
                mSecondEntity = null;
            }
            mMainSolid = null;
            mSecondSolid = null;
            mPredictWeld = null;
            mLineSegment = null;
            // All picks, cached solids and the preview are dropped, so the next sequence starts
            // empty.
            mLineSegmentEntity = null;

            mStage = StageEnum.PickMainPart;
            SetStatusText(StruCadSystemStrings.WeldPickMainPartCaption);
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return false;

            Point location = e.Location;
            // Y is flipped only for the edge pick; the part pickers below receive the raw
            // e.Location.
            location.Y = mControl.ClientRectangle.Height - location.Y;

            switch (mStage)
            {
                case StageEnum.PickMainPart:
                    EntityPicker mainPicker = new EntityPicker(mStruWalkerControl);
                    mainPicker.SetPredicate(delegate(Entity entity)
                    {
                        // Only parts of the template assembly can be picked;
                        // GetTemplateAssemblyParts is called for each entity the picker tests.
                        return mAssemblyWelding.GetTemplateAssemblyParts().Contains(entity);
                    });
                    mMainEntity = mainPicker.PickEntity(e.Location);
                    if (mMainEntity != null)
                    {
                        // Caching the solid now spares each hover during edge picking from
                        // extracting it again.
                        mMainSolid = GetWorldSolidWithoutHoles(mMainEntity);
                        mMainEntity.Selected = true;
                        mStruWalkerControl.View3DControl.Invalidate();
                        mStage = StageEnum.PickSecondaryPart;
                        SetStatusText(StruCadSystemStrings.WeldPickSecondaryPartCaption);
                    }
                    break;
                case StageEnum.PickSecondaryPart:
                    EntityPicker secondaryPicker = new EntityPicker(mStruWalkerControl);
                    secondaryPicker.SetPredicate(delegate(Entity entity)
                    {
                        return mAssemblyWelding.GetTemplateAssemblyParts().Contains(entity);
                    });
                    mSecondEntity = secondaryPicker.PickEntity(e.Location);
                    if (mSecondEntity != null)
                    {
                        // Picking the main part a second time shows an error and stays in this
                        // stage, so another part can be picked.
                        if (mSecondEntity == mMainEntity)
                        {
                            MessageBox.Show(StruCadErrorStrings.WeldMustConnectDistinctPartsError, StruCadSystemStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            mSecondSolid = GetWorldSolidWithoutHoles(mSecondEntity);
                            mSecondEntity.Selected = true;
                            mStruWalkerControl.View3DControl.Invalidate();
                            mStage = StageEnum.PickEdge;
                            SetStatusText(StruCadSystemStrings.WeldPickEdgeCaption);
                        }
                    }
                    break;
                case StageEnum.PickEdge:
                    {
                        Vector2 pickSize = new Vector2(16.0f, 16.0f);

                        // The check below reads mLineSegment right after this call, relying on
                        // PickEdgeResultEvent to have updated it for this click position.
                        mStruWalkerControl.View3DControl.CustomPick(new Vector2(location.X, location.Y), pickSize, PickEdgeDrawEvent, PickEdgeResultEvent);

                   
                        if (mLineSegment!=null)
                        {
                            // Completed is set before CreateWeld, and Reset then returns to
                            // PickMainPart whether or not a weld was created.
                            mStage = StageEnum.Completed;

                            if (mAssemblyWelding.CreateWeld(mMainEntity, mSecondEntity, (Segment3)mLineSegment, InputData))
                            {
                                // ChangesMade and the repaint follow only a successful CreateWeld.
                                mStruWalkerControl.ChangesMade = true;
                                mStruWalkerControl.View3DControl.Invalidate();
                            }
                            Reset();
                        }
                        break;
                    }
            }
            return false;
        }

        void PickEdgeDrawEvent()
        {
            // Index 0 is the main part and index 1 the secondary part; PickEdgeResultEvent maps
            // the top-level name back using the same order.
            List<Entity> entities = new List<Entity>();
            entities.Add(mMainEntity);
            entities.Add(mSecondEntity);
            for (int entityId = 0; entityId < 2; entityId++)
            {
                Entity entity = entities[entityId];

                Render.Impl.PushMatrix();
                Render.Impl.MultMatrix(entity.ParentModel.ModelTransform);

                // The entity index is pushed at the outer level and the edge index inside it,
                // which gives a two-level pick result tree.
                Render.Impl.PushName((uint)entityId);

                Render.Impl.PushMatrix();
                Render.Impl.MultMatrix(entity.EntityTransform);

                RenderableSolid solid = entity.Body.GetHighDetailSolid();
                if (solid != null)
                {
                    // Edge vertices come in pairs, so edge n runs from vertex 2n to vertex 2n+1;
                    // for example, 24 edge vertices give 12 edges.
                    for (int edgeId = 0; edgeId < solid.NumEdgeVertices / 2; edgeId++)
                    {
                        bool fAroundArc = false;
                        // When InputData.Around is false, edges that fall inside an arc's range
                        // are skipped, so only straight edges can be picked; when it is true,
                        // every edge is drawn.
                        if(!InputData.Around)
                        {
                            if (solid.ArcEdges != null)
                            {
                                foreach (ArcEdge arc in solid.ArcEdges)
                                {
                                    // StartEdge is inclusive and EndEdge exclusive, so an arc with
                                    // StartEdge 4 and EndEdge 8 hides edges 4 to 7.
                                    if (arc.StartEdge <= edgeId && edgeId < arc.EndEdge)
                                    {
                                        fAroundArc = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!fAroundArc)
                        {
                            Render.Impl.PushName((uint)edgeId);
                            Render.Impl.DrawLine3d(solid.GetEdgeVertex(edgeId * 2), solid.GetEdgeVertex(edgeId * 2 + 1));
                            Render.Impl.PopName();
                        }
                    }
                }

                // The pops undo the pushes in reverse order: entity transform, entity name, then
                // model transform.
                Render.Impl.PopMatrix();
                Render.Impl.PopName();

                Render.Impl.PopMatrix();
            }
        }

        void PickEdgeResultEvent(PickResultEventArgs eventArgs)
        {
            Segment3? lineSegment = null;
            PickResult pickResult = eventArgs.PickResult;
            // A value of -1 means nothing was hit; otherwise it is the entity index pushed in
            // PickEdgeDrawEvent.
            int minDepthChildIndex = pickResult.GetMinDepthChild();
            Entity predictLineSegmentEntity = null;
            if (minDepthChildIndex != -1)
            {
                predictLineSegmentEntity = (minDepthChildIndex == 0) ? mMainEntity : mSecondEntity;
                PickResult childResult = pickResult.Children[minDepthChildIndex];
                // The nearest child within that entity is the edge index pushed while drawing.
                int edgeId = childResult.GetMinDepthChild();

                if (edgeId > -1)
                {
                    RenderableSolid solid = predictLineSegmentEntity.Body.GetHighDetailSolid();
                    Vector3 v1 = solid.GetEdgeVertex(edgeId * 2);
                    Vector3 v2 = solid.GetEdgeVertex(edgeId * 2 + 1);

                    // These transforms match GetWorldSolidWithoutHoles, so the edge and the cached
                    // solids share one world space.
                    v1 = predictLineSegmentEntity.ParentModel.ModelTransform * predictLineSegmentEntity.EntityTransform * v1;
                    v2 = predictLineSegmentEntity.ParentModel.ModelTransform * predictLineSegmentEntity.EntityTransform * v2;

                    lineSegment = new Segment3(v1, v2);
                    BrepSolid otherSolid = (minDepthChildIndex == 0) ? mSecondSolid : mMainSolid;
                    // The edge is trimmed to the other part's solid within the default weld
                    // tolerance, and a clone of that cached solid is passed in.
                    lineSegment = SolidHelper.TrimToSolid((Segment3)lineSegment, otherSolid.Clone() , WeldCalculator.TolerenceDefault);
                }
            }

            // When the segment was null and is still null, nothing changes and there is no
            // repaint, so moving over empty space does not redraw on every move.
            if (mLineSegment != null || lineSegment != null)
            {
                mLineSegment = lineSegment;
                mLineSegmentEntity = predictLineSegmentEntity;

                if (mLineSegment == null || mMainEntity == mSecondEntity)
                {
                    mPredictWeld = null;
                }
                else
                {
                    CoordinateSystem coordinateSystem = new CoordinateSystem();
                    Vector3[] edgeVertices = { mLineSegment.Value.StartPoint, mLineSegment.Value.EndPoint };
                    // The preview uses a default coordinate system, the segment's two end points
                    // and the current InputData.
                    mPredictWeld = Weld.CreateWeld(mMainEntity.ParentModel, mMainEntity, mSecondEntity, coordinateSystem, InputData, edgeVertices, true);
                }

                mControl.Invalidate();
            }
        }

        public override void DrawAfter(View3DControl view3DControl)
        {
            if (mPredictWeld != null)
            {
                // Depth testing is off so the preview draws over both parts; both render states
                // are restored at the end.
                Render.Impl.DisableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
                Render.Impl.EnableLineDrawState(RenderConst.LineDrawState.LineSmooth);
                // A preview with an OK status is drawn with 3-pixel lines in the above and below
                // colors; any other status draws black lines with a dashed pass in the error color
                // on top.
                if (mPredictWeld.Status == Weld.WeldStatusEnum.StatusOk)
                {
                    Render.Impl.SetLineWidth(3.0f);
                    mPredictWeld.Draw(view3DControl, Weld.ms_WeldPredictAboveColor, Weld.ms_WeldPredictBelowColor);
                    Render.Impl.SetLineWidth(1.0f);
                }
                else
                {
                    mPredictWeld.Draw(view3DControl, Color.Black, Color.Black);
                    Render.Impl.EnableLineDrawState(RenderConst.LineDrawState.LineStipple);
                    // The dashed pass is drawn over the black pass, so the gaps between dashes
                    // show black.
                    Render.Impl.SetLineStipplePattern(8, (ushort)0x5555);
                    mPredictWeld.Draw(view3DControl, Weld.ms_WeldErrorColor, Weld.ms_WeldErrorColor);
                    Render.Impl.DisableLineDrawState(RenderConst.LineDrawState.LineStipple);
                }
                Render.Impl.EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
                Render.Impl.DisableLineDrawState(RenderConst.LineDrawState.LineSmooth);
            }
        }
    }
}
