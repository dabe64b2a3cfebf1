/*
 * Backs a named uniform block of a GL program with a uniform buffer object. Initialize does its
 * setup once per instance: it finds the block, binds it to the given binding point and allocates
 * an unmanaged staging area of sizeInBytes. It then creates a buffer of the driver's reported
 * block size and attaches it to the same binding point. FillBufferFromObject marshals a structure
 * into the staging area and uploads mSize bytes.
 */
using System;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Summary description for GLUniformBlock.
	/// </summary>
	public class GLUniformBlock : UniformBlock
	{
		IntPtr mPtr;
		uint mBindingPoint;
		
		private uint[] mUBO = new uint[1];
		private uint mIndex;
		private int mSize;
        private bool mInited;

		public GLUniformBlock()
		{
		}

		
		public override bool Initialize(string name, Program program,
			int bindingIndex, int sizeInBytes)
		{		
			base.Initialize(name, program, bindingIndex, sizeInBytes);
            // Because of mInited, later calls return true without redoing any work, even if they
            // pass another name or program.
            if (!mInited && program != null)
			{
                mBindingPoint = (uint)bindingIndex;
				GLProgram glProgram = program as GLProgram;

				if (glProgram != null)
				{
                    mIndex = OpenGLExtensions.GetUniformBlockIndex(glProgram.ProgramHandle, name);
					
					int[] ret = new int[1];
					OpenGLExtensions.GetActiveUniformBlockiv(glProgram.ProgramHandle, mIndex, OpenGL.GL_UNIFORM_BLOCK_DATA_SIZE, ret);
					int dataSize = ret[0];
					mSize = sizeInBytes;
					OpenGLExtensions.UniformBlockBinding(glProgram.ProgramHandle, mIndex, mBindingPoint);		

					mPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(new IntPtr(mSize));
	
					OpenGLExtensions.GenBuffersARB(1, mUBO);
					Bind();
					unsafe
					{
						OpenGLExtensions.BufferDataARB(OpenGL.GL_UNIFORM_BUFFER, (uint)dataSize, IntPtr.Zero, OpenGL.GL_DYNAMIC_DRAW);
					}
					// Attaching the buffer to the binding point makes it the data source for every
					// program whose block is bound to that point.
					OpenGLExtensions.BindBufferBase(OpenGL.GL_UNIFORM_BUFFER, mBindingPoint, mUBO[0]);
					UnBind();
	
					mInited = true;
				}
			}
			return mInited;
		}

        public override void UnInitialize() 
		{
            if (mPtr != null) System.Runtime.InteropServices.Marshal.FreeHGlobal(mPtr);
		}

		public override void FillBufferFromObject(object obj)
		{
			Bind();
			unsafe
			{
				// obj must be a marshalable structure whose layout fits within mSize bytes.
				System.Runtime.InteropServices.Marshal.StructureToPtr(obj, this.mPtr, true);
				OpenGLExtensions.BufferSubDataARB(OpenGL.GL_UNIFORM_BUFFER, IntPtr.Zero, (uint)this.mSize, this.mPtr);
			}
			
			UnBind();
			
		}

		private void Bind()
		{
			OpenGLExtensions.BindBufferARB(OpenGL.GL_UNIFORM_BUFFER, mUBO[0]);
		}


		private void UnBind()
		{
			OpenGLExtensions.BindBufferARB(OpenGL.GL_UNIFORM_BUFFER, 0);
		}

		public override int GetSize()
		{
			return mSize;
		}	

		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;
            
            if (Render.HasImpl() && mUBO[0] != 0)
            {
                // Deletion is handed to the renderer instead of being done here. It is skipped
                // when no renderer exists or no buffer was created.
                Render.Impl.RegisterBufferObjectForDelete(mUBO[0]);
            }

            base.Dispose(disposing);
		}
	}
}
