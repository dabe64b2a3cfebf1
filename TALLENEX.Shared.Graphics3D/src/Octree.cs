/*
 * A spatial index that returns the items whose bounding boxes a view frustum can see. Add stores
 * each item in every node on its way down. A leaf over its item limit splits into up to eight
 * lazily built children. An item crossing a centre plane goes into every child it overlaps, so it
 * can sit in several leaves. GetVisibleItems descends only into nodes the frustum partly cuts, and
 * stamps returned items with a per-query counter to drop duplicates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D {
   public class Octree<T> where T : IOctreeItem {
      private readonly List<T> mItems = new List<T>();
      private Octree<T>[,,] mChildren;
      private int mMaxDepth;
      private int mMaxItemsPerNode;
      private int mCounter;
      private Vector3 mCentre;
      private double mWidth;
      private int mDepth;


      public Octree( Vector3 centre, double width, int maxDepth, int maxItemsPerNode ) {
         mCentre = centre;
         mWidth = width;
         mMaxDepth = maxDepth;
         mMaxItemsPerNode = maxItemsPerNode;
         mDepth = 0;
      }


      private Octree( Vector3 centre,
                      double width,
                      int maxDepth,
                      int maxItemsPerNode,
                      int depth )
         : this(centre, width, maxDepth, maxItemsPerNode) {
         mDepth = depth;
      }


      /// <summary>
      /// A cube of edge mWidth around mCentre: a centre at the origin with width 8 gives corners at
      /// -4 and +4 on each axis.
      /// </summary>
      public Box BoundingBox {
         get {
            Box box = new Box();
            Vector3 hw;
            hw.X = hw.Y = hw.Z = mWidth/2;
            box.MinPoint = mCentre - hw;
            box.MaxPoint = mCentre + hw;
            return box;
         }
      }


      /// <summary>
      /// A node keeps every item added through it even after splitting, so its list covers its
      /// whole subtree. Leaves split when they hold more than mMaxItemsPerNode items while their
      /// depth is at most mMaxDepth.
      /// </summary>
      public void Add( T item ) {
         mItems.Add(item);

         if ( mChildren == null ) {
            if ( mItems.Count > mMaxItemsPerNode && mDepth <= mMaxDepth ) {
               Subdivide();
            }
         }
         else {
            AddToChildren(item);
         }
      }


      private void AddToChildren( T item ) {
         Box box = item.BoundingBox;
         Side[] side = new Side[3];
         for ( int i = 0; i < 3; ++i ) {
            // A box touching or crossing the centre plane counts as Both.
            if ( box.MinPoint[i] > mCentre[i] ) {
               side[i] = Side.Positive;
            }
            else if ( box.MaxPoint[i] < mCentre[i] ) {
               side[i] = Side.Negative;
            }
            else {
               side[i] = Side.Both;
            }
         }

         for ( int x = 0; x < 2; ++x ) {
            for ( int y = 0; y < 2; ++y ) {
               for ( int z = 0; z < 2; ++z ) {
                  // Index 0 pairs with flag 1 (Negative) and index 1 with flag 2 (Positive), so
                  // Both (3) matches both halves of an axis.
                  if ( ( ( (int)side[0] & ( x + 1 ) ) > 0 ) &&
                       ( ( (int)side[1] & ( y + 1 ) ) > 0 ) &&
                       ( ( (int)side[2] & ( z + 1 ) ) > 0 ) ) {
                     if ( mChildren[x, y, z] == null ) {
                        // Children sit a quarter width from the parent centre: centre 0 with width
                        // 8 gives child centres at -2 and +2 with width 4.
                        Vector3 newCentre = mCentre;
                        newCentre.X += ( x - 0.5 )*0.5*mWidth;
                        newCentre.Y += ( y - 0.5 )*0.5*mWidth;
                        newCentre.Z += ( z - 0.5 )*0.5*mWidth;
                        mChildren[x, y, z] = new Octree<T>(newCentre, mWidth/2,
                           mMaxDepth, mMaxItemsPerNode, mDepth + 1);
                     }
                     mChildren[x, y, z].Add(item);
                  }
               }
            }
         }
      }


      private void Subdivide() {
         mChildren = new Octree<T>[2, 2, 2];
         foreach ( T item in mItems ) {
            AddToChildren(item);
         }
      }


      public List<T> GetVisibleItems( Frustum frustum ) {
         mCounter++;
         // The stamp skips 0 after wrapping, and all stamps are cleared; this root list holds
         // every item, so no stale stamp can match.
         if ( mCounter == 0 ) {
            //could be better to devise some more efficient way to do this, but,
            //it's so unlikely that we'll do 2^32 rendering cycles this is pretty safe
            mCounter = 1;
            foreach ( var item in mItems ) {
               item.OctreeCounter = 0;
            }
         }
         var visibleItems = new List<T>();
         AddVisibleItems(visibleItems, frustum, mCounter);
         return visibleItems;
      }

      private void AddVisibleItems( List<T> visibleItems,
                                    Frustum frustum,
                                    int counter ) {
         // Nodes outside the frustum add nothing. A fully enclosed node adds its whole list
         // unchecked, since that list covers its subtree, while a partly cut leaf tests each item.
         Frustum.Intersection thisOctreeIntersectsFrustum = frustum.GetIntersection(BoundingBox);
         if ( thisOctreeIntersectsFrustum == Frustum.Intersection.PartlyIntersecting ) {
            if ( mChildren == null ) {
               foreach ( T item in mItems ) {
                  if ( frustum.GetIntersection(item.BoundingBox) != Frustum.Intersection.NotIntersecting && item.OctreeCounter != counter ) {
                     visibleItems.Add(item);
                     item.OctreeCounter = counter;
                  }
               }
            }
            else {
               foreach ( Octree<T> childOctree in mChildren ) {
                  if ( childOctree != null ) {
                     childOctree.AddVisibleItems(visibleItems, frustum, counter);
                  }
               }
            }
         }
         else if ( thisOctreeIntersectsFrustum == Frustum.Intersection.EntirelyEncompassed ) {
            foreach ( T item in mItems ) {
               if ( item.OctreeCounter != counter ) {
                  visibleItems.Add(item);
                  item.OctreeCounter = counter;
               }
            }
         }
      }

      public void DebugDraw( View3DControl view3DControl ) {
         // Outlines this node and then each created child in yellow; view3DControl is only passed
         // down.
         Graphics3D.Render.Impl.DrawBoxOutline(BoundingBox, Color.Yellow);
         if ( mChildren != null ) {
            foreach ( Octree<T> childOctree in mChildren ) {
               if ( childOctree != null ) {
                  childOctree.DebugDraw(view3DControl);
               }
            }
         }
      }

      [Flags]
      private enum Side {
         Negative = 1,
         Positive = 2,
         Both = 3
      }
   }
}
