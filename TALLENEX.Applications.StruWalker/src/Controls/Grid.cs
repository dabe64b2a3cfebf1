using System;
using System.Linq;
using System.Collections.Generic;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using System.Drawing;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Class that holds the grid data for a model
	/// </summary>
	[Serializable]
	public class Grid
	{
		/// <summary>
		/// Default grid constructor
		/// </summary>
		public Grid ()
		{

		}
		#region INTERNAL VARIABLES

		//variable that references the current grid z elevation
		private double mCurrentLevel;
		//variable that defaults grids to being displayed
		private bool mDisplay = true;
		//variable that defines a list of grid lines
		private List<GridLine> mGridLines = new List<GridLine>();
		//variable that defines a list of radial grid lines
		private List<GridLineRadial> mGridLinesRadial = new List<GridLineRadial>();
		//variable that defines the grid z elevations dictionary
		private Dictionary<string, double> mGridLevels = new Dictionary<string, double>();

		#endregion

		#region INTERNAL PROPERTIES

		/// <summary>
		/// Gets or sets the display grid variable
		/// </summary>
		/// <value><c>true</c> if display grid; otherwise, <c>false</c>.</value>
		public bool Display
		{
			get { return mDisplay; }
			set { mDisplay = value; }
		}
		/// <summary>
		/// Gets or sets the list of grid lines
		/// </summary>
		/// <value>The lines.</value>
		public List<GridLine> Lines
		{
			get { return mGridLines; }
			set { mGridLines = value; }
		}
		/// <summary>
		/// Gets or sets the list of radial grid lines
		/// </summary>
		/// <value>The lines radial.</value>
		public List<GridLineRadial> LinesRadial
		{
			get { return mGridLinesRadial; }
			set { mGridLinesRadial = value; }
		}
		/// <summary>
		/// Gets or sets the grid levels dictionary.
		/// </summary>
		/// <value>The grid levels dictionary.</value>
		public Dictionary<string, double> GridLevels
		{
			get { return mGridLevels; }
			set { mGridLevels = value; }
		}
		/// <summary>
		/// Gets or sets the current grid z elevation.
		/// </summary>
		/// <value>The current level.</value>
		public double CurrentLevel
		{
			get { return mCurrentLevel; }
			set { mCurrentLevel = value; }
		}

		/// <summary>
		/// Draws the specified grid.
		/// </summary>
		/// <param name="transform">The model's transform.</param>
		/// <param name="gridColour">Color of the grid.</param>
		public void Draw (Matrix4 transform, Color gridColour)
		{
			// Only the linear lines are drawn here, and nothing is drawn when Display is off or
			// the list is empty.
			if (!mDisplay || this.Lines.Count == 0)
				return;

			Render.Impl.EnableLineDrawState (RenderConst.LineDrawState.LineStipple);
			Render.Impl.SetLineStipplePattern (2, 0x5555);
			Render.Impl.SetColor (gridColour);

			foreach (GridLine gridLine in mGridLines)
				gridLine.Draw (transform, this.mCurrentLevel);

			// Render states are reset after the loop so the stipple and colour do not carry into
			// later drawing.
			Render.Impl.ResetRenderStates ();
		}

		/// <summary>
		/// Adds a grid line to the model
		/// </summary>
		/// <param name="lineLabel">The grid line label</param>
		/// <param name="startPosition">The starting location</param>
		/// <param name="endPosition">The ending location</param>
		public void AddGridLine(string lineLabel, Vector3 startPosition, Vector3 endPosition)
		{
			mGridLines.Add(new GridLine(lineLabel, startPosition, endPosition));
		}

		#endregion



	}

	/// <summary>
	/// Defines a linear grid line 
	/// </summary>
	[Serializable]
	public struct GridLine
	{
		//view frustum plane indices used for clipping the label position
		private const int LEFT_CLIP = 2;
		private const int RIGHT_CLIP = 3;
		private const int TOP_CLIP = 4;
		private const int BOTTOM_CLIP = 5;

		//grid line label
		private string mLabel;
		//starting point of the line
		private Vector3 mStartPosition;
		//ending point of the line
		private Vector3 mEndPosition;

		/// <summary>
		/// Initializes a new instance of the <see cref="GridLine"/> struct.
		/// </summary>
		/// <param name="lineLabel">The line label.</param>
		/// <param name="startPosition">The starting position.</param>
		/// <param name="endPosition">The ending position.</param>
		public GridLine (string lineLabel, Vector3 startPosition, Vector3 endPosition)
		{
			this.mLabel = lineLabel;
			this.mStartPosition = startPosition;
			this.mEndPosition = endPosition;
		}

		/// <summary>
		/// Gets or sets the starting position.
		/// </summary>
		/// <value>The start.</value>
		public Vector3 Start
		{
			get { return mStartPosition; }
			set { mStartPosition = value; }
		}

		/// <summary>
		/// Gets or sets the ending position.
		/// </summary>
		/// <value>The end.</value>
		public Vector3 End
		{
			get { return mEndPosition; }
			set { mEndPosition = value; }
		}

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>The label.</value>
		public string Label
		{
			get { return mLabel; }
			set { mLabel = value; }
		}
		/// <summary>
		/// Draws the specified grid line using a transform
		/// </summary>
		/// <param name="transform">The model transform.</param>
		/// <param name="level">The grid's elevation.</param>
		/// <param name="drawText">if set to <c>true</c> draw text.</param>
		public void Draw (Matrix4 transform, double level, bool drawText = true)
		{
			// PushMatrix and PopMatrix must stay paired; there is no return between them.
			Render.Impl.PushMatrix ();
			Render.Impl.MultMatrix (transform);
			Vector3 points = mStartPosition;
			Vector3 pointe = mEndPosition;

			// The stored Z values are ignored, and both ends are drawn at the grid's level.
			points.Z = level;
			pointe.Z = level;

			Render.Impl.DrawLine3d (points, pointe);

			if (drawText)
			{
				// Clip to front of camera (but not by more than 2% of the line's length).
				Ray ray = new Ray ();
				ray.Position = points;
				ray.Direction = pointe - points;
				double length = ray.Direction.Length ();
				// With a unit direction, each intersection parameter is a distance along the line
				// in model units.
				ray.Direction /= length;

				int clipIndex;
				int maxClipIndex = -1;
				Camera camera = Render.Impl.Camera;
				Frustum viewFrustum = camera.ViewFrustum;
				double maxEnter = double.NegativeInfinity;
				double minExit = double.PositiveInfinity;

				// Only the four side planes, left through bottom, are tested. Each plane the ray
				// meets either raises the latest entry or lowers the earliest exit.
				for (clipIndex = LEFT_CLIP; clipIndex <= BOTTOM_CLIP; ++clipIndex)
				{
					Vector3 intersection;
					double parameter;

					if (viewFrustum[clipIndex].GetIntersection (ray, out intersection, out parameter))
					{
						if (ray.Direction % viewFrustum[clipIndex].Normal > 0.0)
						{
							// We aren't interested in where the ray transitions out of the view frustum
							// Where it transitions in is enough.
							if (parameter > maxEnter)
							{
								maxEnter = parameter;
								maxClipIndex = clipIndex;
							}
						}
						else
						{
							if (parameter < minExit)
							{
								minExit = parameter;
							}
						}
					}
				}

				double minEnter = -0.02 * length;
				double actualEnter = Math.Max (maxEnter, minEnter);

				// No label is drawn when the entry point lies past the line's end or past where
				// the line leaves the view.
				if (actualEnter < Math.Min (length, minExit))
				{
					Vector3 enter = ray.GetPosition (actualEnter);
					Vector3 textOffset = Vector3.Zero;
					FontManager.HorizontalAlignment horizontalAlignment = FontManager.HorizontalAlignment.Centre;
					FontManager.VerticalAlignment verticalAlignment = FontManager.VerticalAlignment.Centre;

					// The text is moved off the line and aligned to an edge only when a side plane
					// pushed the entry point forward.
					if (maxEnter > minEnter)
					{
						Vector3 adjustedLineDir = (camera.Forward * ray.Direction);
						adjustedLineDir.Normalize ();
						// 500 mm seems about right
						textOffset = adjustedLineDir * 500.0;

						// The offset's sign depends on which plane clipped the line and on the
						// line's direction relative to the camera's up or right axis.
						if ((maxClipIndex == LEFT_CLIP && camera.Up % ray.Direction < 0.0)
							|| (maxClipIndex == RIGHT_CLIP && camera.Up % ray.Direction > 0.0)
							|| (maxClipIndex == TOP_CLIP && camera.Right % ray.Direction < 0.0)
							|| (maxClipIndex == BOTTOM_CLIP && camera.Right % ray.Direction > 0.0))
						{
							textOffset = textOffset * -1.0;
						}

						// Left and right clipping set the horizontal alignment, and top and bottom
						// set the vertical one. The other axis stays centred.
						if (maxClipIndex == LEFT_CLIP)
						{
							horizontalAlignment = FontManager.HorizontalAlignment.Left;
						}
						else if (maxClipIndex == RIGHT_CLIP)
						{
							horizontalAlignment = FontManager.HorizontalAlignment.Right;
						}

						if (maxClipIndex == TOP_CLIP)
						{
							verticalAlignment = FontManager.VerticalAlignment.Bottom;
						}
						else if (maxClipIndex == BOTTOM_CLIP)
						{
							verticalAlignment = FontManager.VerticalAlignment.Top;
						}
					}

					// The label is anchored at the entry point plus the offset, which is zero when
					// no side plane clipped the line.
					Vector3 textStart = enter + textOffset;
					TALLENEX.Shared.Graphics3D.Render.Impl.DrawText (textStart, mLabel, Render.TextType.Regular, horizontalAlignment, verticalAlignment);
				}
			}
			Render.Impl.PopMatrix ();
		}
	}
}
