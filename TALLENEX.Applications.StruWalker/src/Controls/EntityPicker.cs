/*
 * Finds the nearest visible entity under a mouse point in the 3D view. PickEntity asks the view
 * for a custom pick, passing PickEntityDrawEvent, which draws every visible entity tagged with its
 * model index and then its entity index, and PickEntityResultEvent, which maps the nearest hit
 * back through those indices to an Entity stored in mPickedEntity. PickEntity reads that field
 * once the call returns and, if a predicate was set, returns the hit only when the predicate
 * accepts it.
 */
using System;

using System.Drawing;

using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class EntityPicker
    {
        private StruWalkerControl mStruWalkerControl;
        private Entity mPickedEntity = null;

        private Predicate<Entity> mPredicate;

        /// <summary>
        /// Width and height of the pick region around the mouse point, in view pixels.
        /// </summary>
        private static readonly Vector2 PickSize = new Vector2(3.0, 3.0);
        public EntityPicker(StruWalkerControl struwalkerControl)
        {
            mStruWalkerControl = struwalkerControl;
        }
        public Entity PickEntity(System.Drawing.Point mousePoint)
        {
            // Cleared first so a miss returns null rather than the entity from the previous pick.
            mPickedEntity = null;
            // Mouse Y runs down from the top, while the pick position runs up from the bottom, so
            // with a 400-pixel-high view a mouse Y of 100 becomes 300.
            Vector2 pickPos = new Vector2(mousePoint.X, mStruWalkerControl.View3DControl.ClientRectangle.Height - mousePoint.Y);
            mStruWalkerControl.View3DControl.CustomPick(pickPos, PickSize, new PickDrawEventHandler(PickEntityDrawEvent), 
                new PickResultEventHandler(PickEntityResultEvent));

            if (mPickedEntity == null)
                return null;
            // A predicate that rejects the nearest hit gives null; it does not fall back to an
            // entity further away.
            if (mPredicate == null)
            {
                return mPickedEntity;
            }
            else
            {
                if (mPredicate.Invoke(mPickedEntity))
                    return mPickedEntity;
                return null;
            }
        }
        public void SetPredicate(Predicate<Entity> predicate)
        {
            this.mPredicate = predicate;
        }
        private void PickEntityDrawEvent()
        {
            // Outer names are model positions in Models, matching the child order the result
            // handler indexes with.
            uint pickId = 0;
            foreach (StruWalkerModel struWalkerModel in mStruWalkerControl.StruWalkerDocument.Models)
            {                
                Render.Impl.PushName(pickId++);
                Render.Impl.PushMatrix();
                Render.Impl.MultMatrix(struWalkerModel.ModelTransform);

                foreach (Entity entity in struWalkerModel.GetVisibleEntities())
                {
                    // The name is the entity's index in the full Entities list, not in the visible
                    // list, so the result handler can index Entities directly.
                    Render.Impl.PushName((uint)struWalkerModel.Entities.IndexOf(entity));
                    
                    Render.Impl.PushMatrix();
                    Render.Impl.MultMatrix(entity.EntityTransform);

                    RenderableSolid renderableSolid = entity.Body.GetHighDetailSolid();
                    if (renderableSolid != null)
                    {
                        // Faces take priority over edges; an entity showing neither, or without a
                        // high-detail solid, is not drawn and so cannot be picked.
                        if (entity.ShowFaces)
                        {
                            Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleList);
                            // Indices are taken three at a time as triangles; a remainder below
                            // three is ignored.
                            for (int i = 0; i < renderableSolid.NumIndices / 3; i++)
                            {
                                Render.Impl.Vertex3(renderableSolid.GetVertexPos(renderableSolid.GetIndex(i * 3)));
                                Render.Impl.Vertex3(renderableSolid.GetVertexPos(renderableSolid.GetIndex(i * 3 + 1)));
                                Render.Impl.Vertex3(renderableSolid.GetVertexPos(renderableSolid.GetIndex(i * 3 + 2)));
                            }
                            Render.Impl.EndPrimitive();
                        }
                        else if (entity.ShowEdges)
                        {
                            Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineList);
                            for (int i = 0; i < renderableSolid.NumEdgeVertices / 2; i++)
                            {
                                Render.Impl.Vertex3(renderableSolid.GetEdgeVertex(i * 2));
                                Render.Impl.Vertex3(renderableSolid.GetEdgeVertex(i * 2 + 1));
                            }
                            Render.Impl.EndPrimitive();
                        }
                    }
                    Render.Impl.PopMatrix();
                    Render.Impl.PopName();
                }
                Render.Impl.PopMatrix();
                Render.Impl.PopName();
            }
        }
        private void PickEntityResultEvent(PickResultEventArgs e)
        {
            PickResult pickResult = e.PickResult;
            // Nearest hit among the models, as -1 when nothing was hit.
            int minDepthChildIndex = pickResult.GetMinDepthChild();
            if (minDepthChildIndex != -1)
            {
                StruWalkerModel struWalkerModel = 
                        mStruWalkerControl.StruWalkerDocument.Models[minDepthChildIndex];
                PickResult childPickResult = pickResult.Children[minDepthChildIndex];
                int minDepthChildIndex2 = childPickResult.GetMinDepthChild();
                // Within that model, the nearest hit entity index picks the entity; with no hit,
                // mPickedEntity stays null.
                if (minDepthChildIndex2 > -1)
                {
                    Entity entity = struWalkerModel.Entities[minDepthChildIndex2];
                    this.mPickedEntity = entity;
                }
            }
        }
    }
}
