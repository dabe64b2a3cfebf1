/*
 * Runs OpenGL selection-mode picking. It sets pick matrices around a screen rectangle, has the
 * caller draw in GL_SELECT mode, then hands the hit records to a result callback. The select
 * buffer is a field kept across queries and doubled whenever GL reports overflow.
 */
using TALLENEX.Shared.Geometry;
using System.Runtime.InteropServices;

namespace TALLENEX.Shared.Graphics3D
{
	public class GLPick : Pick
	{
        /// <summary>
        /// Starts at 1000 ints; it grows by doubling and never shrinks.
        /// </summary>
        private int[] mSelectBuffer = new int[1000];

		public GLPick()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			base.Dispose(disposing);
		}

		
		public override bool Query(Vector2 centre, Vector2 size, PickResultEventArgs args, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler)
		{	
			return DoQuery(centre, size, args, pickDrawHandler, pickResultHandler, false);
		}

		public override bool Query2DOrtho(Vector2 centre, Vector2 size, PickResultEventArgs args, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler)
		{
			return DoQuery(centre, size, args, pickDrawHandler, pickResultHandler, true);
		}

		private bool DoQuery(Vector2 centre, Vector2 size, PickResultEventArgs args, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler, bool Ortho2D)
		{
			bool ok = false;
			int numHits = 0;

            // A zero or negative pick size becomes 1, so the pick region is never empty.
            if (size.X <= 0)
                size.X = 1;

            if (size.Y <= 0)
                size.Y = 1;

			if (Render.HasImpl() && Render.Impl.IsContextSet())
			{
				// Kill effects (potential VBOs) as they use selection buffer too
				Render.EffectsManager.Stop();

                if (Ortho2D)
                    Render.Impl.Camera.SetupCameraPickMatrices2D(centre, size);
                else
				    Render.Impl.Camera.SetupCameraPickMatrices(centre, size);
		
				ok = true;

				// glRenderMode returns a negative count when hits overflow the buffer. The draw is
				// then repeated with twice the size, for example 1000, then 2000, then 4000.
				while (true)
				{
                    // Stays pinned for the whole select pass, because GL writes hits to this
                    // address until the render mode switches back.
                    GCHandle pinnedBuffer = GCHandle.Alloc(mSelectBuffer, GCHandleType.Pinned);

                    OpenGL.glSelectBuffer(mSelectBuffer.Length, pinnedBuffer.AddrOfPinnedObject());
					OpenGL.glRenderMode(OpenGL.GL_SELECT);

					Render.Impl.ClearBuffer(RenderConst.DrawBufferBit.All);

					pickDrawHandler();

					Render.Impl.WaitFinishAll();

					numHits = OpenGL.glRenderMode(OpenGL.GL_RENDER);

                    pinnedBuffer.Free();

					if (numHits >= 0)
						break;

                    mSelectBuffer = new int[mSelectBuffer.Length * 2];
				}

				Render.Impl.Camera.SetupCameraDrawMatrices();
			}

            // Built even when no context is set, with zero hits, so the result handler runs on
            // every call.
            PickResult result = new PickResult(mSelectBuffer, numHits);

			args.PickResult = result;

			pickResultHandler(args);
						
			return ok;
		}

	}
}
