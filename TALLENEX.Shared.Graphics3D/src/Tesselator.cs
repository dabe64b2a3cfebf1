/*
 * Declares an abstract base whose subclasses implement TriangulateFace, which takes vertex
 * positions, contours given as index lists into those vertices, and a list to receive triangle
 * indices. The base holds three result lists and a dispose flag.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TALLENEX.Shared.Geometry;


namespace TALLENEX.Shared.Graphics3D
{
	public abstract class Tesselator : IDisposable
	{
		protected bool disposed = false;

		#region Construction
		public Tesselator()
		{
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Returns the field's own list rather than a copy, so callers share and can change the
		/// same instance that subclasses fill.
		/// </summary>
		public List<int> TriangleLists
		{
			get { return this.mTriangleIndices; }
		}

		public List<List<int>> TriangleFans
		{
			get { return this.mTriangleFanIndices; }
		}

		public List<List<int>> TriangleStrips
		{
			get { return this.mTriangleStripIndices; }
		}
		#endregion

		#region Public methods

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Protected methods

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes any later call return at once, so the body runs only a single time.
			if (disposed)
				return;

			disposed = true;
		}
		#endregion

		#region Triangulation

		public abstract void TriangulateFace(List<Vector3> vertices, 
								   List<List<int>> contourIndices, 
								   List<int> triangleIndices);
		#endregion

		#region Protected fields

		// GenerateTriangleLists : Container for the calculated triangle lists
		protected List<int> mTriangleIndices = new List<int>();

		// GenerateTriangleFans : Container for the calculated triangle fans
		protected List<List<int>> mTriangleFanIndices = new List<List<int>>();

		// GenerateTriangleStrips : Container for the calculated triangle strips
		protected List<List<int>> mTriangleStripIndices = new List<List<int>>();
		#endregion
	}
}
