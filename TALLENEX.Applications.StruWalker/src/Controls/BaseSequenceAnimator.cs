/*
 * Base for timed animations over a StruWalkerControl that holds the current and total animation
 * time and a speed modifier, and routes each change of the Enabled flag to start or stop hooks.
 * Update and both hooks are empty here, so any timing or stepping comes from a derived class that
 * overrides them.
 */
using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class BaseSequenceAnimator
    {
        private StruWalkerControl mStruWalkerControl;
        private TimeSpan mAnimationTime;
        private TimeSpan mTotalAnimationTime;
        private bool mEnabled;
        /// <summary>
        /// Starts at 1.0; this class only stores the value and never reads it.
        /// </summary>
        private double mAnimationSpeedModifier = 1.0;

        public BaseSequenceAnimator(StruWalkerControl struWalkerControl)
        {
            mStruWalkerControl = struWalkerControl;
        }
        public StruWalkerControl StruWalkerControl
        {
            get { return mStruWalkerControl; }
            set { mStruWalkerControl = value; }
        }
        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                // Each assignment runs a hook, even when the value does not change, so setting
                // true twice runs OnAnimationStarted twice.
                mEnabled = value;
                if (mEnabled)
                {
                    OnAnimationStarted();
                }
                else
                {
                    OnAnimationStopped();
                }
            }
        }
        public TimeSpan AnimationTime
        {
            get { return mAnimationTime; }
            set { mAnimationTime = value; }
        }
        public TimeSpan AnimationTotalTime
        {
            get { return mTotalAnimationTime; }
            set { mTotalAnimationTime = value; }
        }
        public double AnimationSpeedModifier
        {
            get { return mAnimationSpeedModifier; }
            set { mAnimationSpeedModifier = value; }
        }
        public virtual void Update(TimeSpan elapsedTime)
        {
        }
        protected virtual void OnAnimationStarted()
        {
        }
        protected virtual void OnAnimationStopped()
        {
        }
    }
}
