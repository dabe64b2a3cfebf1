/*
 * Base for an off-screen pixel buffer of fixed size. Subclasses supply the setup, the size limit
 * and making their context current.
 */
using System;


using System.Drawing;
using System.Drawing.Imaging;


using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public abstract class PixelBuffer : IDisposable
    {
        protected bool disposed = false;
        protected int mWidth;
        protected int mHeight;
        protected int mPixelFormat;

        public abstract bool Initialise(int width, int height);
        public abstract System.Drawing.Size GetMaxWidthHeight();

        public abstract bool MakeCurrentContext();
       
        protected PixelBuffer()
        {
            // With no size given, the buffer is 800 by 600.
            this.mWidth = 800;
            this.mHeight = 600;
            // Initialise is dispatched to the subclass override while this base constructor runs.
            // The override sees mWidth and mHeight, but not fields that the subclass constructor
            // body sets.
            this.Initialise(mWidth, mHeight);
        }

        protected PixelBuffer(int width, int height)
        {
            this.mWidth = width;
            this.mHeight = height;
            this.Initialise(width, height);
        }

        public int Width
        {
            get { return this.mWidth; }
        }

        public int Height
        {
            get { return this.mHeight; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return without effect.
            if (disposed) return;
            disposed = true;
        }
    }
}
