/*
 * Declares the base for picking queries and the event arguments that carry a pick's outcome. A
 * concrete Pick implements Query and Query2DOrtho over a screen rectangle given by its centre and
 * size, using a draw handler and a result handler, and works with a PickResultEventArgs. That
 * object's PickType is fixed when it is built, while its result, location and pass number stay
 * settable.
 */
using System;


using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Base pick hit record
    /// </summary>
    public abstract class Pick : IDisposable
    {
        protected bool disposed = false;

        public abstract bool Query(Vector2 centre, Vector2 size, PickResultEventArgs args, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler);
        public abstract bool Query2DOrtho(Vector2 centre, Vector2 size, PickResultEventArgs args, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler);

        protected Pick()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides release their own resources and then call this; a second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource. 
            if (disposed) return;

            // Indicate that the instance has been disposed.
            disposed = true;
        }
    }

    public class PickResultEventArgs : EventArgs
    {
        private PickResult mPickResult;
        private View3DControl.PickType mPickType;
        /// <summary>
        /// Null until a location is assigned.
        /// </summary>
        private Vector3? mPickLocation;
        /// <summary>
        /// Starts at 0.
        /// </summary>
        private int mPass;


        public PickResultEventArgs(View3DControl.PickType pickType)
        {
            mPickType = pickType;
        }

        public PickResult PickResult
        {
            get { return mPickResult; }
            set { mPickResult = value; }
        }

        public View3DControl.PickType PickType
        {
            get { return mPickType; }
        }

        public Vector3? PickLocation
        {
            get { return mPickLocation; }
            set { mPickLocation = value; }
        }

        public int Pass
        {
            get { return mPass; }
            set { mPass = value; }
        }
    }
}
