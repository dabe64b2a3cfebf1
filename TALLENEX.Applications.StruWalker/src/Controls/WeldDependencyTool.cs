/*
 * Interactive tool that links a weld to another part of the same assembly in two clicks. The stage
 * moves from picking a weld, to picking a part that is neither of that weld's two parts, to
 * completed. Each stage sets the status text, the cursor and the picker predicate. On the
 * completing click the callback receives the built Dependency; if the tool is deactivated earlier,
 * it receives null. Mouse movement tracks the eligible entity under the cursor, and DrawBefore and
 * DrawAfter highlight it.
 */
using System;

using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Geometry;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Shared.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class WeldDependencyTool : UserTool
    {
        StageEnum mStage;
        StruWalkerControl mStruWalkerControl;
        EntityPicker mEntityPicker;

        Welding.Weld mSelectedWeld;
        Entity mSelectedPart;

        Assembly mCurrentAssembly;

        /// <summary>
        /// A new Dependency is built on every read once the stage is Completed, so repeated reads
        /// give distinct objects; in earlier stages the result is null.
        /// </summary>
        public Dependency Dependency
        {
            get
            {
                if(mStage==StageEnum.Completed)
                  return new Dependency(mSelectedWeld, mSelectedPart);
                return null;
            }
        }

        Action<Dependency> mOnEnded;

        enum StageEnum
        {
            PickWeld,
            PickPart,
            Completed,
        }

        public WeldDependencyTool(StruWalkerControl struwalkerControl, Assembly assembly, Action<Dependency> endedAction)
            : base(struwalkerControl.View3DControl)
        {
            mStruWalkerControl = struwalkerControl;
            mTemporaryTool = true;
            mOnEnded = endedAction;
            mEntityPicker = new EntityPicker(mStruWalkerControl);
            mSelectedWeld = null;
            mCurrentAssembly = assembly;
            // SetStage calls SetPredicate on mEntityPicker, so the picker must already exist at
            // this point.
            SetStage(StageEnum.PickWeld);
        }

        Entity mPredictEntity;

        public override bool AllowViewChange()
        {
            return true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (mStage != StageEnum.Completed)
            {
                // The picker applies the current stage's predicate, so only eligible entities are
                // tracked; a null result clears the highlight.
                Entity predictEntity = mEntityPicker.PickEntity(e.Location);
               
                mPredictEntity = predictEntity;
                mControl.Invalidate();
            }
        }

        void SetStage(StageEnum stage)
        {
            mStage = stage;
            switch (mStage)
            {
                case StageEnum.PickWeld:
                    SetStatusText("Pick a weld");
                    LoadCursor("Cursors.PickPoint.cur");
                    mEntityPicker.SetPredicate(ent => ent is Welding.Weld && ent.ParentAssembly==mCurrentAssembly);
                    break;
                case StageEnum.PickPart:
                    SetStatusText("Pick a part");
                    LoadCursor("Cursors.PickPoint.cur");
                    // mSelectedWeld is set before this stage is entered, so the predicate can
                    // exclude the weld's main and secondary parts.
                    mEntityPicker.SetPredicate(ent => !(ent is Welding.Weld) && ent.ParentAssembly == mCurrentAssembly && mSelectedWeld.MainPart!=ent && mSelectedWeld.SecondaryPart!=ent);
                    break;
                case StageEnum.Completed:
                    SetStatusText(string.Empty);
                    // The weld's selection highlight ends as soon as the part has been chosen.
                    mSelectedWeld.Selected = false;
                    break;
            }
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return false;

            bool result = false;

            if (mStage == StageEnum.PickWeld)
            {
                Entity entity = mEntityPicker.PickEntity(e.Location);
                if (entity != null)
                {
                    // The PickWeld predicate accepts only welds, so this cast yields a weld
                    // whenever the picker returns an entity.
                    mSelectedWeld = entity as Welding.Weld;
                    mSelectedWeld.Selected = true;
                    mStruWalkerControl.View3DControl.Invalidate();
                    SetStage(StageEnum.PickPart);
                }
            }
            else if (mStage == StageEnum.PickPart)
            {
                Entity entity = mEntityPicker.PickEntity(e.Location);
                if (entity != null)
                {
                    mSelectedPart = entity;
                    // The stage must be Completed before mOnEnded runs, because the Dependency
                    // getter returns null in any other stage.
                    SetStage(StageEnum.Completed);
                    mOnEnded(Dependency);
                    // Only the completing click reports the mouse-down as handled.
                    result = true;
                }
            }
            return result;
        }


        void SetStatusText(string text)
        {
            BaseRibbonForm form = mStruWalkerControl.ParentForm as BaseRibbonForm;

            form.SetStatusBarText(text);
        }

        public override void OnToolDeactivate()
        {
            SetStatusText(string.Empty);
            // On cancel, the callback gets null and any selection highlight is cleared; after
            // completion the callback has already run.
            if (mStage != StageEnum.Completed)
            {
                mOnEnded(null);
                if (mSelectedWeld != null)
                    mSelectedWeld.Selected = false;

                if (mSelectedPart != null)
                    mSelectedPart.Selected = false;
            }
        }

        public override void DrawBefore(View3DControl view3DControl)
        {
            // Edges are turned off for the normal drawing pass and turned back on in DrawAfter.
            if (mPredictEntity != null)
                mPredictEntity.ShowEdges = false;
        }

        public override void DrawAfter(View3DControl view3DControl)
        {
            if (mPredictEntity != null)
            {
                mPredictEntity.ShowEdges = true;
                // always draw the entity solid (even if the entity is marked as fake
                // for example fake beam or scrap)
                Render.Impl.SetDepthFunction(RenderConst.Function.LessEqual);
                // The depth function is set to LessEqual just above, so this solid passes the
                // depth test where it coincides with the entity already drawn; it is reset to Less
                // afterwards.
                RenderableSolid solid = mPredictEntity.Body.GetHighDetailSolid();
                solid.Draw(mPredictEntity.EntityTransform, mPredictEntity.ParentModel.ParentDocument.HighlightColor, System.Drawing.Color.Empty);
                Render.Impl.SetDepthFunction(RenderConst.Function.Less);
            }
        }
    }
}
