/*
 * Base for an off-screen render target with a width, height, slice count, optional depth and
 * normal attachments, and multisampling on by default. Derived classes create the target in
 * Initialise and read a slice back into a Bitmap or a float depth array. Activate and Deactivate
 * record the active target in the static CurrentActiveFBO.
 */
using System;
using System.Drawing;

namespace TALLENEX.Shared.Graphics3D
{
    public abstract class FrameBufferObject : IDisposable
    {
        public static FrameBufferObject CurrentActiveFBO;
        protected bool disposed;
        protected int mArraySize = 1;
        protected int mWidth;
        protected int mHeight;
        protected bool mHasDepth;
        protected bool mHasNormals;
        protected bool mUseMultiSampleAA = true;
        protected bool mInited;

        /// <summary>
        /// Initialise is virtual and called here, so a derived override runs before the derived
        /// constructor's body and sees only the fields set above. The base version returns false,
        /// which leaves mInited false.
        /// </summary>
        protected FrameBufferObject(int width, int height, int arraySize, bool useMultiSampleAA, bool depthTexture, bool normalMap)
        { 
            mWidth = width;
            mHeight = height;
            mUseMultiSampleAA = useMultiSampleAA;
            mHasDepth = depthTexture;
            mHasNormals = normalMap;
            mArraySize = arraySize;
            mInited = Initialise();
        }

        public int Width
        {
            get
            {
                return mWidth;
            }
        }
        public int Height
        {
            get
            {
                return mHeight;
            }
        }

        public virtual bool Activate()
        {
            CurrentActiveFBO = this;
            return true;
        }

        public virtual bool Deactivate()
        {
            // Clears the shared field whichever instance is deactivated.
            CurrentActiveFBO = null;
            return true;
        }

        protected virtual bool Initialise()
        {
            return false;
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
        }

        public abstract Bitmap TransferToBitmap(int arraySlice);

        public abstract float[] ReadFromDepthBuffer(out int width, out int height, int arraySlice);

        public abstract void Destroy();
    }
}
