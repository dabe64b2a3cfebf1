/*
 * Triangulates polygon faces, possibly with holes, through the GLU tessellator, which reports its
 * output as triangles, strips or fans through managed callbacks. TriangulateFace resets the shared
 * result lists and counters, then feeds each contour's vertices to GLU with their list index as
 * the vertex data, and GLU calls BeginCB, VertexCB and CombineCB while the polygon is processed.
 * Afterwards, vertices created at intersections are appended to the caller's vertex list, and all
 * fans and strips are expanded into one flat triangle index list. Callback state lives in instance
 * fields, so one instance handles one face at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	public class GLTesselator : Tesselator
	{
		// Temporary storage result variables.
		private int mCombinedVertexCount;
		/// <summary>
		/// Vertex count before tessellation. Combined vertices get indices starting here, which
		/// matches where they are appended to the vertex list.
		/// </summary>
		private int mInitialVertexBufferCount;
		/// <summary>
		/// Primitive type from the latest BeginCB. VertexCB uses it to decide which list receives
		/// each index.
		/// </summary>
		private uint mCurrentPrimitiveType;

		// The native OpenGL tesselator.
		private IntPtr mTessObj;
		/// <summary>
		/// The delegates are held in fields so they stay alive while the native tessellator holds
		/// function pointers to them.
		/// </summary>
		private TessBeginCallback mTessBegin;
		private TessVertexCallback mTessVertex;
		private TessCombineCallback mTessCombine;
		private TessEndCallback mTessEnd;
		private TessErrorCallback mErrorCB;

		/// <summary>
		/// Holds at most 100 combined vertices per face.
		/// </summary>
		private Vector3[] mCombinedVerticesBuffer = new Vector3[100];
		private int mSingleVertexSize;
		/// <summary>
		/// One unmanaged vertex slot, reused for every gluTessVertex call in TriangulateFace.
		/// </summary>
		private IntPtr mUnmanagedSingleVertexBuffer = IntPtr.Zero;

#region Constructors and Destructor

		public GLTesselator()
		{
			// Create native tesselator.
			mTessObj = OpenGL.gluNewTess();

			// Create the call backs.
			mTessBegin = new TessBeginCallback(BeginCB);
			mTessVertex = new TessVertexCallback(VertexCB);
			mTessCombine = new TessCombineCallback(CombineCB);
			mTessEnd = new TessEndCallback(EndCB);
			mErrorCB = new TessErrorCallback(ErrorCB);

			// Link them to the native tesselator.
			OpenGL.gluTessCallback(mTessObj, OpenGL.GLU_TESS_BEGIN, Marshal.GetFunctionPointerForDelegate(mTessBegin));
			OpenGL.gluTessCallback(mTessObj, OpenGL.GLU_TESS_VERTEX, Marshal.GetFunctionPointerForDelegate(mTessVertex));
			OpenGL.gluTessCallback(mTessObj, OpenGL.GLU_TESS_COMBINE, Marshal.GetFunctionPointerForDelegate(mTessCombine));
			OpenGL.gluTessCallback(mTessObj, OpenGL.GLU_TESS_END, Marshal.GetFunctionPointerForDelegate(mTessEnd));
			OpenGL.gluTessCallback(mTessObj, OpenGL.GLU_TESS_ERROR, Marshal.GetFunctionPointerForDelegate(mErrorCB));

			// Assign storage for the single vertex buffer.
			this.mSingleVertexSize = Marshal.SizeOf(typeof(VertexV3d));
			this.mUnmanagedSingleVertexBuffer = Marshal.AllocHGlobal(this.mSingleVertexSize);
		}

		/// <summary>
		/// The finalizer frees only the unmanaged vertex buffer. Dispose releases the tessellator.
		/// </summary>
		~GLTesselator()
		{
			if (this.mUnmanagedSingleVertexBuffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(this.mUnmanagedSingleVertexBuffer);
				this.mUnmanagedSingleVertexBuffer = IntPtr.Zero;
			}
		}

#endregion

#region GLUtesselator Callback Functions
		public void BeginCB(uint which)
		{
			this.mCurrentPrimitiveType = which;

			switch (this.mCurrentPrimitiveType)
			{
				// Each strip or fan starts a new list, and VertexCB appends to the last one. Plain
				// triangles need no per-primitive list.
				case OpenGL.GL_TRIANGLE_STRIP:    mTriangleStripIndices.Add(new List<int>()); break;
				case OpenGL.GL_TRIANGLE_FAN:      mTriangleFanIndices.Add(new List<int>()); break;
			}
		}

		public void EndCB()
		{
		}

		public void ErrorCB(uint errorNumber)
		{
			OpenGL.ThrowOpenGLException(errorNumber);
		}

		public void VertexCB(IntPtr data)
		{
			// The data pointer carries a vertex index, not an address. The index is either passed
			// in TriangulateFace or assigned in CombineCB.
			int index = data.ToInt32();

			switch(this.mCurrentPrimitiveType)
			{
				// Indices for any other primitive type are dropped.
				default: break;

				case OpenGL.GL_TRIANGLES:
					mTriangleIndices.Add(index);
					break;

				case OpenGL.GL_TRIANGLE_STRIP:
					mTriangleStripIndices.Last().Add(index);
					break;

				case OpenGL.GL_TRIANGLE_FAN:
					mTriangleFanIndices.Last().Add(index);
					break;
			}
		}

		public void CombineCB([In, MarshalAs(UnmanagedType.LPArray, SizeConst=3)] double[] coords,
		                      [In, MarshalAs(UnmanagedType.LPArray, SizeConst=4)] IntPtr[] dataIn,
		                      [In, MarshalAs(UnmanagedType.LPArray, SizeConst=4)] float[] weight,
		                      IntPtr dataOut)
		{
			int arrayIndex;
			// Slots are taken in order. Once all 100 are used, each further combined vertex
			// overwrites the last slot and shares its index.
			if(this.mCombinedVertexCount < this.mCombinedVerticesBuffer.Length)
			{
				arrayIndex = this.mCombinedVertexCount++;
			}
			else
			{
				arrayIndex = (this.mCombinedVerticesBuffer.Length - 1);
			}

			this.mCombinedVerticesBuffer[arrayIndex] = new Vector3(coords);
			// Returns the original count plus the slot. For example, with 8 input vertices the
			// first combined vertex gets index 8, which is its position after TriangulateFace
			// appends it.
			Marshal.WriteIntPtr(dataOut, new IntPtr(mInitialVertexBufferCount + arrayIndex));
		}
#endregion

		public override void TriangulateFace(List<Vector3> vertices, List<List<int>> contourIndices, List<int> triangleIndices)
		{
			// Initialise the result storage.
			mTriangleIndices.Clear();
			mTriangleFanIndices.Clear();
			mTriangleStripIndices.Clear();
			this.mCombinedVertexCount = 0;
			// Recorded before tessellation so CombineCB numbers new vertices after the caller's
			// vertices.
			this.mInitialVertexBufferCount = vertices.Count;

			// Tesselate the polygon. Depending on the polygon and it's contextual information,
			// we can optain triangles, triangle-strips or triangle-fans
			OpenGL.gluTessBeginPolygon(mTessObj, IntPtr.Zero);
			{
				foreach (List<int> contour in contourIndices)
				{
					OpenGL.gluTessBeginContour(mTessObj);
					{
						foreach (int vertexIndex in contour)
						{
							// The coordinates go into the shared buffer. GLU copies them on each
							// gluTessVertex call, so the same buffer can hold the next vertex.
							Marshal.Copy(vertices[vertexIndex].ToArray(), 0, this.mUnmanagedSingleVertexBuffer, 3);
							// The vertex index is passed as the data pointer, so VertexCB gets it
							// back.
							OpenGL.gluTessVertex(mTessObj, this.mUnmanagedSingleVertexBuffer, new IntPtr(vertexIndex));
						}
					}
					OpenGL.gluTessEndContour(mTessObj);
				}
			}
			// The callbacks run during this call, so all result lists are complete once it
			// returns.
			OpenGL.gluTessEndPolygon(mTessObj);

			// Now we concatinate the vertices in the combined vertices array to the vertices array.
			for (int i = 0; i < this.mCombinedVertexCount; i++)
			{
				// Appended in slot order so that each index issued by CombineCB points at its own
				// vertex.
				vertices.Add(this.mCombinedVerticesBuffer[i]);
			}

			// Now we tanslate the all the optimized vertex representations (triangles, tri-strip etc)
			// into a common cross-platform and api index representation.
			triangleIndices.Clear();
			triangleIndices.AddRange(mTriangleIndices);

			foreach (List<int> mTriangleFan in mTriangleFanIndices)
			{
				// A fan of n vertices yields n-2 triangles that share its first vertex. For
				// example, [a,b,c,d] gives (a,b,c) and (a,c,d).
				for (int i = 0; i < mTriangleFan.Count - 2; i++)
				{
					triangleIndices.Add(mTriangleFan[0]);
					triangleIndices.Add(mTriangleFan[i + 1]);
					triangleIndices.Add(mTriangleFan[i + 2]);
				}
			}

			foreach (List<int> mTriangleStrip in mTriangleStripIndices)
			{
				for (int i = 0; i < (mTriangleStrip.Count - 2); i++)
				{
					// For example, the strip [a,b,c,d] gives (a,b,c) at i=0 and (c,b,d) at i=1.
					if ((i % 2) == 0)
					{
						triangleIndices.Add(mTriangleStrip[i + 0]);
						triangleIndices.Add(mTriangleStrip[i + 1]);
						triangleIndices.Add(mTriangleStrip[i + 2]);
					}
					else
					{
						triangleIndices.Add(mTriangleStrip[i + 1]);
						triangleIndices.Add(mTriangleStrip[i + 0]); //Flip the order of these two in order to preserve winding order
						triangleIndices.Add(mTriangleStrip[i + 2]);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Deletes the native tessellator only once, and zeroing the handle stops a second
			// delete. The unmanaged vertex buffer is released by the finalizer.
			if (!this.disposed && this.mTessObj != IntPtr.Zero)
			{
				OpenGL.gluDeleteTess(mTessObj);
				this.mTessObj = IntPtr.Zero;
			}
			
			base.Dispose(disposing);
		}
	}
}
