/*
 * Turns an OpenGL selection buffer into a tree: each hit record's name stack is a path of children
 * keyed by name, and the record's depth range is merged into the node where the path ends.
 * PopulateMinMaxDepths then widens each node's range to cover its subtree, which GetMinDepthChild
 * uses to pick the nearest child.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Graphics3D {
   public class PickResult {
      /// <summary>
      /// The groups at the top of a pick result.
      /// </summary>
      public enum PickItemType {
         WORLD = (int)PickGroup.Model
      }

      private readonly Dictionary<int, PickResult> mChildren = new Dictionary<int, PickResult>();
      /// <summary>
      /// These start as an empty range, so the first Min/Max merge takes the record's values.
      /// </summary>
      private double mMinDepth = double.PositiveInfinity;
      private double mMaxDepth = double.NegativeInfinity;


      public PickResult( IList<int> selectBuffer,
                         int numSelected ) {
         ProcessSelectBuffer(selectBuffer, numSelected);
      }


      private PickResult() {
      }


      public Dictionary<int, PickResult> Children {
         get { return mChildren; }
      }


      public double MinDepth {
         get { return mMinDepth; }
      }


      public double MaxDepth {
         get { return mMaxDepth; }
      }


      private void ProcessSelectBuffer( IList<int> selectBuffer,
                                       int numSelected ) {
         var enumerator = selectBuffer.GetEnumerator();
         // Each record is a name count, a min depth, a max depth, then the names; a record with no
         // names merges into this root.
         for ( var i = 0; i < numSelected; ++i ) {
            enumerator.MoveNext();
            var namesOnStack = enumerator.Current;
            enumerator.MoveNext();
            // Depths are unsigned values scaled to 0..1 by uint.MaxValue; casting to uint first
            // keeps high values non-negative, so -1 becomes uint.MaxValue and thus 1.0.
            double minDepthInRecord = (double)(uint)enumerator.Current/uint.MaxValue;
            enumerator.MoveNext();
            double maxDepthInRecord = (double)(uint)enumerator.Current/uint.MaxValue;

            var thisResult = this;
            for ( var nameOnStack = 0; nameOnStack < namesOnStack; ++nameOnStack ) {
               enumerator.MoveNext();
               var name = enumerator.Current;
               if ( !thisResult.mChildren.ContainsKey(name) ) {
                  thisResult.mChildren[name] = new PickResult();
               }
               thisResult = thisResult.mChildren[name];
            }

            thisResult.mMinDepth = Math.Min(thisResult.mMinDepth, minDepthInRecord);
            thisResult.mMaxDepth = Math.Max(thisResult.mMaxDepth, maxDepthInRecord);
         }
         PopulateMinMaxDepths();
      }


      private void PopulateMinMaxDepths() {
         foreach ( var childResult in mChildren ) {
            childResult.Value.PopulateMinMaxDepths();
            mMinDepth = Math.Min(mMinDepth, childResult.Value.MinDepth);
            mMaxDepth = Math.Max(mMaxDepth, childResult.Value.MaxDepth);
         }
      }


      public int GetMinDepthChild() {
         double minDepth = double.PositiveInfinity;
         var closestChild = -1;
         foreach ( var childKvp in mChildren ) {
            // A child at exactly depth 1.0 is skipped; the method returns -1 when no child
            // qualifies, and ties keep the first one found.
            if ( childKvp.Value.MinDepth < minDepth &&
                 childKvp.Value.MinDepth != 1.0 ) {
               minDepth = childKvp.Value.MinDepth;
               closestChild = childKvp.Key;
            }
         }
         return closestChild;
      }


      public int GetFirstChild() {
         var firstChild = -1;
         if ( mChildren.Count != 0 ) {
            // This is the first key in the dictionary's enumeration order, or -1 when there are no
            // children.
            firstChild = mChildren.First().Key;
         }
         return firstChild;
      }
   }
}
