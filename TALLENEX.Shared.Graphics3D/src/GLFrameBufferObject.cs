/*
 * Builds and drives an OpenGL framebuffer object from renderbuffers: an RGBA8 colour buffer on
 * attachment 0, an optional packed depth-stencil buffer, and an optional RGBA16 normal buffer on
 * attachment 1. Initialise picks a sample count, then creates and attaches the buffers while the
 * framebuffer is bound. It checks completeness and unbinds. Activate binds the framebuffer and
 * sets its draw buffers, and Deactivate restores framebuffer 0. The read-back methods only act
 * while the object is active. When multisampled, they blit into a temporary single-sample
 * framebuffer and read from that, then delete it and rebind this framebuffer.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	public class GLFrameBufferObject : FrameBufferObject
	{
		/// <summary>
		/// Set by Activate and cleared by Deactivate; both read-back methods return null while it
		/// is false.
		/// </summary>
		private bool mIsActive;
		/// <summary>
		/// Zero means single-sample storage; otherwise it is the sample count chosen in Initialise
		/// and shared by every renderbuffer of this object.
		/// </summary>
		private int mSamples;

		/// <summary>
		/// One-element arrays, because the Gen and Delete wrappers fill and read arrays of names;
		/// element 0 holds the GL name, and 0 means none.
		/// </summary>
		private uint[] mFramebuffer = new uint[1];

		private uint[] mRenderBufferColor = new uint[1];
		/// <summary>
		/// Stays 0 when no buffer is created, which lets Destroy skip the delete.
		/// </summary>
		private uint[] mRenderBufferDepthStencil = new uint[1];
		private uint[] mRenderBufferNormal = new uint[1];

		/// <summary>
		/// Passed whole to DrawBuffersARB on Activate; it holds one entry, or two when the normal
		/// buffer exists.
		/// </summary>
		private uint[] mDrawBufferAttachments;

		public GLFrameBufferObject(int width, int height, int arraySize, bool useMultiSampleAA, bool depthTexture, bool normalMap)
			: base(width, height, arraySize, useMultiSampleAA, depthTexture, normalMap)
		{			
		}

		protected override bool Initialise()
		{
			mSamples = 0;

			// Four samples are requested and clamped to GL_MAX_SAMPLES: a driver reporting 2 gives
			// mSamples = 2, one reporting 8 keeps 4.
			if (mUseMultiSampleAA && Render.Impl.IsMultiSamplingSupported())
			{
				int[] maxMultiSampleCount = new int[1];
				OpenGL.glGetIntegerv(OpenGL.GL_MAX_SAMPLES, maxMultiSampleCount);

				mSamples = 4;
				if (mSamples > maxMultiSampleCount[0])
					mSamples = maxMultiSampleCount[0];
			}

			OpenGLExtensions.GenFramebuffers(1, mFramebuffer);
			// The framebuffer must stay bound from here on, because FramebufferRenderbuffer
			// attaches to whatever is bound to GL_FRAMEBUFFER_EXT.
			OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, mFramebuffer[0]);

			uint attachment = OpenGL.GL_COLOR_ATTACHMENT0_EXT;

			CreateAndAttachColor(ref mRenderBufferColor, mSamples, mWidth, mHeight, attachment);

			mDrawBufferAttachments = new uint[] { attachment };

            if (mHasDepth)
                CreateAndAttachDepthStencil(ref mRenderBufferDepthStencil, mSamples, mWidth, mHeight);

			if (mHasNormals)
			{
				uint normalAttachment = OpenGL.GL_COLOR_ATTACHMENT1_EXT;

				CreateAndAttachNormalMap(ref mRenderBufferNormal, mSamples, mWidth, mHeight, normalAttachment);

				// Listing both colour attachments sends fragment outputs 0 and 1 to the colour and
				// normal buffers.
				mDrawBufferAttachments = new uint[] { OpenGL.GL_COLOR_ATTACHMENT0_EXT, normalAttachment };
			}
			
			// Completeness is checked while the framebuffer is still bound, because the status
			// query reports on the bound framebuffer.
			bool success = ValidateInitialise();
		
			// Rebinding 0 stops later drawing from landing here until Activate, whatever the
			// validation result.
			OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, 0);

			return success;		
		}

		/// <summary>
		/// Generates one renderbuffer into bufferObject[0] and gives it RGBA8 storage, multisampled
		/// when samples is nonzero. It then attaches it to the framebuffer currently bound, so
		/// callers bind their target first. The read-back methods call it with samples 0 to build
		/// the resolve target.
		/// </summary>
		private void CreateAndAttachColor(ref uint[] bufferObject, int samples, int width, int height, uint attachment)
		{
			OpenGLExtensions.GenRenderbuffers(1, bufferObject);
			OpenGLExtensions.BindRenderbuffer(OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);

			if (samples == 0)
				OpenGLExtensions.RenderbufferStorage(OpenGL.GL_RENDERBUFFER_EXT, OpenGL.GL_RGBA8, width, height);
			else
				OpenGLExtensions.RenderbufferStorageMultisample(OpenGL.GL_RENDERBUFFER_EXT, samples, OpenGL.GL_RGBA8, width, height);

			OpenGLExtensions.FramebufferRenderbuffer(OpenGL.GL_FRAMEBUFFER_EXT, attachment, OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);
		}

		/// <summary>
		/// Allocates one DEPTH24_STENCIL8 buffer and attaches that same name to both the stencil
		/// and the depth points, since the packed format serves both.
		/// </summary>
		private void CreateAndAttachDepthStencil(ref uint[] bufferObject, int samples, int width, int height)
		{
			OpenGLExtensions.GenRenderbuffers(1, bufferObject);
			OpenGLExtensions.BindRenderbuffer(OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);

			if (samples == 0)
				OpenGLExtensions.RenderbufferStorage(OpenGL.GL_RENDERBUFFER_EXT, OpenGL.GL_DEPTH24_STENCIL8, width, height);
			else
				OpenGLExtensions.RenderbufferStorageMultisample(OpenGL.GL_RENDERBUFFER_EXT, samples, OpenGL.GL_DEPTH24_STENCIL8, width, height);

			OpenGLExtensions.FramebufferRenderbuffer(OpenGL.GL_FRAMEBUFFER_EXT, OpenGL.GL_STENCIL_ATTACHMENT_EXT, OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);
			OpenGLExtensions.FramebufferRenderbuffer(OpenGL.GL_FRAMEBUFFER_EXT, OpenGL.GL_DEPTH_ATTACHMENT_EXT, OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);
		}

		/// <summary>
		/// RGBA16 keeps 16 bits per channel for the normal data, against 8 in the colour buffer.
		/// </summary>
		private void CreateAndAttachNormalMap(ref uint[] bufferObject, int samples, int width, int height, uint attachment)
		{
			OpenGLExtensions.GenRenderbuffers(1, bufferObject);
			OpenGLExtensions.BindRenderbuffer(OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);
			
			if (samples == 0)
				OpenGLExtensions.RenderbufferStorage(OpenGL.GL_RENDERBUFFER_EXT, OpenGL.GL_RGBA16, width, height);
			else
				OpenGLExtensions.RenderbufferStorageMultisample(OpenGL.GL_RENDERBUFFER_EXT, samples, OpenGL.GL_RGBA16, width, height);

			OpenGLExtensions.FramebufferRenderbuffer(OpenGL.GL_FRAMEBUFFER_EXT, attachment, OpenGL.GL_RENDERBUFFER_EXT, bufferObject[0]);
		}

		/// <summary>
		/// Any status other than GL_FRAMEBUFFER_COMPLETE_EXT for the bound framebuffer yields
		/// false.
		/// </summary>
		private bool ValidateInitialise()
		{
			uint status = OpenGLExtensions.CheckFramebufferStatus(OpenGL.GL_FRAMEBUFFER_EXT);
			bool valid = (status == OpenGL.GL_FRAMEBUFFER_COMPLETE_EXT);

			return valid;			
		}

		/// <summary>
		/// Reads colour attachment 0 into a new 24-bit bitmap, or returns null when inactive or
		/// sized zero.
		/// </summary>
		public override Bitmap TransferToBitmap(int arraySlice)
		{
			Bitmap bmp = null;

			if (mIsActive && mWidth > 0 && mHeight > 0)
			{
				uint[] savedFramebuffer = new uint[1];
				uint[] resolveRenderbufferColor = new uint[1];

				if (mSamples != 0)
				{
					OpenGLExtensions.GenFramebuffers(1, savedFramebuffer);							// create new fb
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, savedFramebuffer[0]);	// bind new fb

					CreateAndAttachColor(ref resolveRenderbufferColor, 0, mWidth, mHeight, OpenGL.GL_COLOR_ATTACHMENT0_EXT);


					// Binding this framebuffer to both targets and then overriding only the draw
					// target leaves this framebuffer as the blit source and the temporary one as
					// its destination.
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, mFramebuffer[0]);					// bind saved fb
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_READ_FRAMEBUFFER, mFramebuffer[0]);				// bind saved read fb
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_DRAW_FRAMEBUFFER, savedFramebuffer[0]);				// bind saved draw fb
					
					OpenGL.glReadBuffer(OpenGL.GL_COLOR_ATTACHMENT0_EXT);

					OpenGL.glDrawBuffer(OpenGL.GL_COLOR_ATTACHMENT0_EXT);

					// A blit from a multisampled buffer into a single-sample one performs the
					// resolve; multisample blits need matching rectangles, hence the identical
					// bounds.
					OpenGLExtensions.BlitFramebuffer(0, 0, mWidth, mHeight, 0, 0, mWidth, mHeight, OpenGL.GL_COLOR_BUFFER_BIT, OpenGL.GL_NEAREST);      // fb to saved fb - resolve and save

					// Binding the temporary framebuffer to both targets makes glReadPixels read
					// the resolved copy.
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, savedFramebuffer[0]);	            // bind saved fb
				}
				else
				{
					// Single-sample case: this framebuffer is read directly, since being active
					// means it is bound.
					OpenGL.glReadBuffer(OpenGL.GL_COLOR_ATTACHMENT0_EXT);
				}

				bmp = new Bitmap (mWidth, mHeight);
				// Format24bppRgb stores 3 bytes per pixel in B, G, R order, which matches GL_BGR
				// with GL_UNSIGNED_BYTE below.
				System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(
					new Rectangle(0, 0, mWidth, mHeight),
					System.Drawing.Imaging.ImageLockMode.WriteOnly,
					System.Drawing.Imaging.PixelFormat.Format24bppRgb);    

				// GL returns rows starting at the bottom of the image, so bitmap row 0 receives
				// the bottom row.
				OpenGL.glReadPixels(0, 0, mWidth, mHeight, OpenGL.GL_BGR, OpenGL.GL_UNSIGNED_BYTE, bmpData.Scan0);

				bmp.UnlockBits(bmpData);

				// The temporary objects are deleted, and this framebuffer is rebound, so it
				// remains the render target after the call.
				if (mSamples != 0)
				{
					OpenGLExtensions.DeleteRenderbuffers(1, resolveRenderbufferColor);
					OpenGLExtensions.DeleteFramebuffers(1, savedFramebuffer);
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, mFramebuffer[0]);
				}
			}

			return bmp;
		}

		/// <summary>
		/// Sets width and height and returns width*height depth floats, read row by row from the
		/// bottom. When inactive or sized zero, it returns null with both outputs 0.
		/// </summary>
		public override float[] ReadFromDepthBuffer(out int width, out int height, int arraySlice)
		{
			float[] depthBuffer = null;
			width = height = 0;

            if (mIsActive && mWidth > 0 && mHeight > 0)
			{
				OpenGL.glReadBuffer(OpenGL.GL_NONE);
				
				width = mWidth;
				height = mHeight;

				uint[] savedFramebuffer = new uint[1];
				uint[] resolveRenderbufferColor = new uint[1];
				uint[] resolveRenderbufferDepth = new uint[1];
			
				if (mSamples != 0)
				{
					OpenGLExtensions.GenFramebuffers(1, savedFramebuffer);							// create new fb
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, savedFramebuffer[0]);				// bind new fb

					CreateAndAttachColor(ref resolveRenderbufferColor, 0, mWidth, mHeight, OpenGL.GL_COLOR_ATTACHMENT0_EXT);
					// The temporary framebuffer needs its own depth buffer as the blit
					// destination.
					CreateAndAttachDepthStencil(ref resolveRenderbufferDepth, 0, mWidth, mHeight);

					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, mFramebuffer[0]);					// bind saved fb
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_READ_FRAMEBUFFER, mFramebuffer[0]);				// bind saved read fb
					OpenGLExtensions.BindFramebuffer(OpenGL.GL_DRAW_FRAMEBUFFER, savedFramebuffer[0]);				// bind saved draw fb
					
					OpenGL.glReadBuffer(OpenGL.GL_COLOR_ATTACHMENT0_EXT);											// read from auto resolve buffer

					OpenGL.glDrawBuffer(OpenGL.GL_COLOR_ATTACHMENT0_EXT);
					// Only the depth bits are copied, and depth blits must use GL_NEAREST
					// filtering.
					OpenGLExtensions.BlitFramebuffer(0, 0, mWidth, mHeight, 0, 0, mWidth, mHeight, OpenGL.GL_DEPTH_BUFFER_BIT, OpenGL.GL_NEAREST);      // fb to saved fb - resolve and save

					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, savedFramebuffer[0]);	            // bind saved fb
				}

				// For example, 640x480 gives 307200 floats.
				depthBuffer = new float[mWidth * mHeight];
				// Pinning stops the garbage collector from moving the array while GL writes to its
				// address; the handle is freed right after the read returns.
				GCHandle pinnedArray = GCHandle.Alloc(depthBuffer, GCHandleType.Pinned);
				OpenGL.glReadPixels(0, 0, mWidth, mHeight, OpenGL.GL_DEPTH_COMPONENT, OpenGL.GL_FLOAT, pinnedArray.AddrOfPinnedObject());
				pinnedArray.Free();

				if (mSamples != 0)
				{
					OpenGLExtensions.DeleteRenderbuffers(1, resolveRenderbufferColor);
					OpenGLExtensions.DeleteFramebuffers(1, savedFramebuffer);
					OpenGLExtensions.DeleteRenderbuffers(1, resolveRenderbufferDepth);

					OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, mFramebuffer[0]);
				}
			}

			return depthBuffer;		
		}

		/// <summary>
		/// Acts only once initialised and when not already active, and returns true only when it
		/// actually bound the framebuffer.
		/// </summary>
		public override bool Activate()
		{
			bool result = false;

			if (mInited && !mIsActive)
			{
				base.Activate();

				OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, mFramebuffer[0]);
				mIsActive = result = true;

				// Every entry of the draw-buffer list is passed, so the normal attachment is
				// enabled when present.
				OpenGLExtensions.DrawBuffersARB(mDrawBufferAttachments.Length, mDrawBufferAttachments);
			}

			return result;
		}

		/// <summary>
		/// Returns true only when the object was active, rebinding framebuffer 0 in that case.
		/// </summary>
		public override bool Deactivate()
		{
			bool result = false;

			if (mIsActive)
			{
				base.Deactivate();

				OpenGLExtensions.BindFramebuffer(OpenGL.GL_FRAMEBUFFER_EXT, 0);
				mIsActive = false;

				result = true;
			}

			return result;
		}

		/// <summary>
		/// Deactivates first, so framebuffer 0 is bound, then deletes the GL objects. Optional
		/// buffers are deleted only if created, and their names are zeroed so a repeated call skips
		/// them.
		/// </summary>
		public override void Destroy()
		{
			Deactivate();

			OpenGLExtensions.DeleteFramebuffers(1, mFramebuffer);

			OpenGLExtensions.DeleteRenderbuffers(1, mRenderBufferColor);

			if (mRenderBufferDepthStencil[0] != 0) 
			{	
				OpenGLExtensions.DeleteRenderbuffers(1, mRenderBufferDepthStencil);
				mRenderBufferDepthStencil[0] = 0;
			}

			if (mRenderBufferNormal[0] != 0)
			{
				OpenGLExtensions.DeleteRenderbuffers(1, mRenderBufferNormal);
				mRenderBufferNormal[0] = 0;
			}
		}

		/// <summary>
		/// Releases nothing itself; it forwards to the base unless already disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			base.Dispose(disposing);
		}
	}
}
