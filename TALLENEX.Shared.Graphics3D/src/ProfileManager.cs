/*
 * Records named, nested timing sections as a tree and draws them as labelled bars in screen space.
 * ProfileManager holds a root Profile and a cursor to the current node. StartProfile moves the
 * cursor down to a child, creating it if needed, and starts its stopwatch; EndProfile stops it and
 * moves back to the parent, so calls must nest in matching pairs. Repeated sections under the same
 * parent share one node, which adds up time and call count until Restart clears the tree. Calls to
 * the Conditional methods are dropped unless the calling code defines PROFILE.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using TALLENEX.Shared.Geometry;


namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// A node in the timing tree. Its stopwatch adds up over every Start/Stop pair since the last
    /// Reset, so Time is a total rather than the time of the last call.
    /// </summary>
    class Profile
    {
        public Profile(Profile parent, string name, int depth)
        {
            mParentProfile = parent;
            mName = name;
            mDepth = depth;
        }

        public string Name
        {
            get { return mName; }
        }

        public Profile Parent
        {
            get { return mParentProfile; }
        }

        public TimeSpan Time
        {
            get { return mStopwatch.Elapsed; }
        }

        public string Summary
        {
            get { return string.Format("{0}({1}) : {2}ms", mName, mNumTimesCalled, Time.TotalMilliseconds); }
        }

        public int NumTimesCalled
        {
            get { return mNumTimesCalled; }
        }

        public int Depth
        {
            get { return mDepth; }
        }

        public Dictionary<string, Profile> ChildProfiles
        {
            get { return mChildProfiles; }
        }

        /// <summary>
        /// The same name under the same parent always returns one node, at depth one below this
        /// one; the same name under different parents gives separate nodes.
        /// </summary>
        public Profile GetChildProfile(string name)
        {
            Profile profile;
            if (!mChildProfiles.TryGetValue(name, out profile))
            {
                profile = new Profile(this, name, mDepth + 1);
                mChildProfiles.Add(name, profile);
            }
            return profile;
        }

        public void StartTimer()
        {
            // The count rises on start, so a section started but never stopped is still counted.
            mNumTimesCalled++;
            mStopwatch.Start();
        }

        public void StopTimer()
        {
            mStopwatch.Stop();
        }

        public void Reset()
        {
            // Children are removed rather than reset, so they are rebuilt by the StartProfile
            // calls that follow.
            mChildProfiles.Clear();
            mStopwatch.Reset();
            mNumTimesCalled = 0;
        }

        public void PrintProfile()
        {
            foreach (Profile child in mChildProfiles.Values)
            {
                child.PrintProfile();
            }
        }

        public void DrawProfileBars(View3DControl view3DControl, ref Vector2 basePos, double maxWidth, TimeSpan maxTime)
        {
            // The bar length is this node's total time as a share of maxTime. For example, 25 ms
            // against the 100 ms passed by DrawProfiles gives 0.25 of maxWidth.
            double percent = (double)Time.Ticks / maxTime.Ticks;
            

            // Draw the background.
            Vector2 topRight = new Vector2(basePos.X, basePos.Y - 20);
            // The bar is 20 units tall, from basePos.Y to basePos.Y - 20. Each row steps 25,
            // leaving a 5-unit gap between rows.
            Vector2 bottomLeft = new Vector2(basePos.X + maxWidth * percent, basePos.Y);
            
            // The four vertices, drawn as a triangle strip, fill the rectangle.
            Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Render.Impl.Vertex2(bottomLeft.X, topRight.Y);
            Render.Impl.Vertex2(bottomLeft.X, bottomLeft.Y);
            Render.Impl.Vertex2(topRight.X, topRight.Y);
            Render.Impl.Vertex2(topRight.X, bottomLeft.Y);
            Render.Impl.EndPrimitive();
            
            foreach (Profile child in mChildProfiles.Values)
            {
                // basePos is passed by ref, so every descendant moves the shared cursor and rows
                // follow depth-first order. The text pass uses the same order and step, so each
                // label lines up with its bar.
                basePos = basePos + new Vector2(0, -25);
                child.DrawProfileBars(view3DControl, ref basePos, maxWidth, maxTime);
            }
        }

        public void DrawProfileText(View3DControl view3DControl, ref Vector2 basePos)
        {
            // The label is indented 15 units per depth level and placed 15 units below the row
            // top, inside the 20-unit bar.
            Vector3 textPos = new Vector3(basePos.X + 5 + 15 * mDepth, basePos.Y - 15, 0);
            Render.Impl.DrawText(textPos, Summary, Render.TextType.Regular);

            foreach (Profile child in mChildProfiles.Values)
            {
                basePos = basePos + new Vector2(0, -25);
                child.DrawProfileText(view3DControl, ref basePos);
            }
        }

        #region Fields
        private Profile mParentProfile;
        private string mName;
        private Stopwatch mStopwatch = new Stopwatch();
        private int mNumTimesCalled;
        private int mDepth;
        private Dictionary<string, Profile> mChildProfiles = new Dictionary<string, Profile>();
        #endregion
    }

    public class ProfileManager
    {
        static ProfileManager()
        {
            mSingleton = new ProfileManager();
        }

        public ProfileManager()
        {
            mBaseProfile = new Profile(null, "Profiler", 0);
            mCurrentProfile = mBaseProfile;
        }

        [System.Diagnostics.Conditional("PROFILE")]
        public void StartProfile(string name)
        {
            mCurrentProfile = mCurrentProfile.GetChildProfile(name);
            mCurrentProfile.StartTimer();
        }

        [System.Diagnostics.Conditional("PROFILE")]
        public void EndProfile(string name)
        {
            // The name argument is not checked. This stops whichever section is current.
            mCurrentProfile.StopTimer();
            mCurrentProfile = mCurrentProfile.Parent;
        }

        [System.Diagnostics.Conditional("PROFILE")]
        public void Restart()
        {
            // The cursor is not moved back to the root, so Restart expects every started section
            // to have ended.
            mBaseProfile.Reset();
            // The root's own timer measures the whole span between Restart and End.
            mBaseProfile.StartTimer();
        }

        [System.Diagnostics.Conditional("PROFILE")]
        public void End()
        {
            mBaseProfile.StopTimer();
        }

        [System.Diagnostics.Conditional("PROFILE")]
        public void PrintProfiles()
        {
            mBaseProfile.PrintProfile();
        }

        [System.Diagnostics.Conditional("PROFILE")]
        public void DrawProfiles(View3DControl view3DControl)
        {
            Render.Impl.PushScreenSpace(true);

            Render.Impl.SetColor(Color.Red);

            Size vpMatrix = Render.Impl.GetViewPortSize();
            Vector2 basePos = new Vector2(10, vpMatrix.Height - 10);
            // A 10-unit margin on each side gives the width. With an 800-unit viewport, 100 ms
            // fills 780 units.
            mBaseProfile.DrawProfileBars(view3DControl, ref basePos, vpMatrix.Width - 20, TimeSpan.FromMilliseconds(100));

            Render.Impl.SetColor(Color.Black);

            // The position is reset so the text pass starts on the same top row as the bars.
            basePos = new Vector2(10, vpMatrix.Height - 10);
            mBaseProfile.DrawProfileText(view3DControl, ref basePos);

            Render.Impl.PopScreenSpace();

            // Reset render states since they can be modified by the text rendering.
            Render.Impl.ResetRenderStates();
        }

        #region Fields
        static public ProfileManager Instance
        {
            get { return mSingleton; }
        }

        static readonly ProfileManager mSingleton;

        private Profile mBaseProfile;
        private Profile mCurrentProfile;
        #endregion
    }
}
