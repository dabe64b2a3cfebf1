using System;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// UniformBlock is the abstract base for a named uniform block that subclasses size and fill
    /// from an object. Dispose and the finalizer both route through Dispose(bool), which the
    /// disposed flag makes run only once.
    /// </summary>
    public abstract class UniformBlock : IDisposable
    {
        protected string mName;
        protected bool disposed;

        public abstract void UnInitialize();
        public abstract void FillBufferFromObject(object obj);
        public abstract int GetSize();

        protected UniformBlock()
        {
        }

        ~UniformBlock()
        {
            Dispose(false);
        }

        public string Name
        {
            get { return mName; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base version only marks the block disposed; a repeated call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
        }

        /// <summary>
        /// The base version records only the name; bindingIndex, sizeInBytes and program are left
        /// to subclasses.
        /// </summary>
        public virtual bool Initialize(string name, Program program, int bindingIndex, int sizeInBytes)
        {
            mName = name;
            return true;
        }
    }
}
