/*
 * Describes a symmetric I-section by its stored dimensions and derives the straight web height and
 * the straight height of each flange tip from them. It writes and reads those dimensions as binary
 * doubles, and builds 2D edge loops along its outline for weld calculations. The origin is the
 * section's center, x runs across the flanges, and y points toward the top flange at +Depth/2.
 * Each loop builder chains line and arc edges so each edge starts at the previous edge's end
 * vertex, skips an arc whose radius is zero, and passes the list to Loop2.FromEdges. The web and
 * flange builders return pieces of the outline that CreateAroundWeldLoop traces whole, each piece
 * running in the same counterclockwise direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.Boolean2D;
using TALLENEX.Applications.StruWalker.Controls.Welding;

namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
	public class IProfile : Profile
	{
		public IProfile(string name) : base(name) { }

		#region STORED PROPERTIES
		
		public double Width { get; set; }

		public double Depth { get; set; }

		public double WebThickness { get; set; }

		/// <summary>
		/// Thickness at a quarter of Width from the center line; with a nonzero FlangeSlope the
		/// flange is thicker toward the web and thinner toward the tip, as WebHeight and
		/// FlangeEdgeHeight compute.
		/// </summary>
		public double FlangeThickness { get; set; }

		/// <summary>
		/// Radius of the four web-to-flange fillets; zero makes every builder skip the fillet arcs
		/// so the faces meet at sharp corners.
		/// </summary>
		public double FilletRadius { get; set; }

		/// <summary>
		/// Radius rounding the inner corner at each of the four flange tips; zero drops those arcs.
		/// </summary>
		public double FlangeEdgeRadius { get; set; }

		/// <summary>
		/// Slope of flange's internal surface divided by half the flange's
		/// thickness.
		/// </summary>
		public double FlangeSlope { get; set; }

		#endregion

		/// <summary>
		/// Type of shape.
		/// </summary>
		public override ShapeEnum Shape
		{
			get
			{
				return ShapeEnum.I;
			}
		}

		/// <summary>
		/// Length of the straight part of each web face, between the fillet tangent points. Flange
		/// thickness at the web face is FlangeThickness plus FlangeSlope*(Width/4 -
		/// WebThickness/2), doubled for two flanges, and each fillet removes
		/// FilletRadius*(sqrt(1+s²) - s) more. With zero slope, Depth 300, FlangeThickness 10 and
		/// FilletRadius 12 give 300 - 20 - 24 = 256.
		/// </summary>
		public double WebHeight
		{
			get
			{
				return Depth - 2 * FlangeThickness - FlangeSlope * (0.5 * Width - WebThickness) - 2 * FilletRadius * Math.Sqrt(1 + FlangeSlope * FlangeSlope) + 2 * FilletRadius * FlangeSlope;
			}
		}

		/// <summary>
		/// Straight vertical height of each flange tip. The thickness at the tip is FlangeThickness
		/// - FlangeSlope*Width/4, and the tip arc removes FlangeEdgeRadius*(sqrt(1+s²) - s).
		/// Example: Width 200, FlangeThickness 10, slope 0.08, radius 5 gives 10 - 4 - 5.016 + 0.4
		/// = 1.384.
		/// </summary>
		public double FlangeEdgeHeight
		{
			get
			{
				return FlangeThickness - 0.25 * Width * FlangeSlope - FlangeEdgeRadius * Math.Sqrt(1 + FlangeSlope * FlangeSlope) + FlangeEdgeRadius * FlangeSlope;
			}
		}

		/// <summary>
		/// Appends the seven dimensions after the base class data, in the order Deserialize reads
		/// them back; changing either order breaks data written earlier.
		/// </summary>
		internal override void Serialize(System.IO.BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(Width);
			writer.Write(Depth);
			writer.Write(WebThickness);
			writer.Write(FlangeThickness);
			writer.Write(FilletRadius);
			writer.Write(FlangeEdgeRadius);
			writer.Write(FlangeSlope);
		}

		/// <summary>
		/// Reads only the seven values this class appends, in the order Serialize writes them; the
		/// data base.Serialize writes ahead of them is not read here, so the reader must already be
		/// past it.
		/// </summary>
		internal void Deserialize(System.IO.BinaryReader reader)
		{
			Width = reader.ReadDouble();
			Depth = reader.ReadDouble();
			WebThickness = reader.ReadDouble();
			FlangeThickness = reader.ReadDouble();
			FilletRadius = reader.ReadDouble();
			FlangeEdgeRadius = reader.ReadDouble();
			FlangeSlope = reader.ReadDouble();
		}
	
		/// <summary>
		/// Returns the upward weld path on the right web face (x = +WebThickness/2). With
		/// ToCornersIfSucceded it also takes half of each adjoining fillet, ending at the arc
		/// midpoint where the flange loops start. With AllToFlange it holds only the straight face,
		/// because the flange loops then take whole fillets. Any other mode leaves the edge list
		/// empty.
		/// </summary>
		internal Loop2 CreateRightWebWeldLoop(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
		{
			List<Edge2> edges = new List<Edge2>();
			double halfWebHeight = 0.5 * WebHeight;
			double halfWebThickness = 0.5 * WebThickness;
			
			//calculate positions for example vertices
			if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.ToCornersIfSucceded)
			{
				// angle1 is the angle a fillet sweeps between the vertical web and the sloped
				// flange face, and angle2 is half of it. With zero slope angle1 is 90° and the
				// midpoint sits at 45°, so cosAngle2 = sinAngle2 ≈ 0.707.
				double angle1 = Math.PI/2 - Math.Atan(FlangeSlope);
				double angle2 = angle1 * 0.5;
				double cosAngle2 = Math.Cos(angle2);
				double sinAngle2 = Math.Sin(angle2);
				// verts[0] and verts[3] stay null when FilletRadius is zero, leaving the loop as
				// the single straight edge.
				Vertex2[] verts = new Vertex2[4];
				verts[1] = new Vertex2(new Vector2(halfWebThickness, -halfWebHeight));
				verts[2] = new Vertex2(new Vector2(halfWebThickness, halfWebHeight));
				if (FilletRadius > 0)
				{
					Vector2 center = new Vector2(halfWebThickness + FilletRadius, -halfWebHeight);
					// Midpoint of the lower fillet, reached from its center by moving left and
					// down along the bisector.
					verts[0] = new Vertex2(
						center - FilletRadius * new Vector2(cosAngle2, sinAngle2)
						);
					edges.Add(new ArcEdge2(center, FilletRadius, false, verts[0], verts[1]));
				}
				edges.Add(new LineEdge2(verts[1], verts[2]));
				if (FilletRadius > 0)
				{
					Vector2 center = new Vector2(halfWebThickness + FilletRadius, halfWebHeight);
					// Midpoint of the upper fillet, reached by moving left and up from its center.
					verts[3] = new Vertex2(
						center + FilletRadius * new Vector2(-cosAngle2, sinAngle2)
						);
					edges.Add(new ArcEdge2(center, FilletRadius, false, verts[2], verts[3]));
				}
			}
			else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
			{
				Vertex2[] verts = new Vertex2[2];
				verts[0] = new Vertex2(new Vector2(halfWebThickness, -halfWebHeight));
				verts[1] = new Vertex2(new Vector2(halfWebThickness, halfWebHeight));
				edges.Add(new LineEdge2(verts[0], verts[1]));
			}
			return Loop2.FromEdges(edges);
		}

		/// <summary>
		/// Mirror of CreateRightWebWeldLoop on the face x = -WebThickness/2, running downward from
		/// the top fillet to the bottom one so its direction matches the outline traced by
		/// CreateAroundWeldLoop.
		/// </summary>
		internal Loop2 CreateLeftWebWeldLoop(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
		{
			double angle1 = Math.PI / 2 - Math.Atan(FlangeSlope);
			double angle2 = angle1 * 0.5;
			double cosAngle2 = Math.Cos(angle2);
			double sinAngle2 = Math.Sin(angle2);
			double halfWebHeight = 0.5 * WebHeight;
			double halfWebThickness = 0.5 * WebThickness;
			List<Edge2> edges = new List<Edge2>();
			if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.ToCornersIfSucceded)
			{
				Vertex2[] verts = new Vertex2[4];
				verts[1] = new Vertex2(new Vector2(-halfWebThickness, halfWebHeight));
				verts[2] = new Vertex2(new Vector2(-halfWebThickness, -halfWebHeight));
				if (FilletRadius> 0)
                {
					Vector2 center = new Vector2(-halfWebThickness - FilletRadius, halfWebHeight);
					verts[0] = new Vertex2(
						center + FilletRadius * new Vector2(cosAngle2, sinAngle2)
						);
					edges.Add(new ArcEdge2(center, FilletRadius, false, verts[0], verts[1]));
				}
				edges.Add(new LineEdge2(verts[1], verts[2]));
				if (FilletRadius > 0)
				{
					Vector2 center = new Vector2(-halfWebThickness - FilletRadius, -halfWebHeight);
					verts[3] = new Vertex2(
						center + FilletRadius * new Vector2(cosAngle2, -sinAngle2)
						);
					edges.Add(new ArcEdge2(center, FilletRadius, false, verts[2], verts[3]));
				}
			}
			else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
			{
				Vertex2[] verts = new Vertex2[2];
				verts[0] = new Vertex2(new Vector2(-halfWebThickness, halfWebHeight));
				verts[1] = new Vertex2(new Vector2(-halfWebThickness, -halfWebHeight));
				edges.Add(new LineEdge2(verts[0], verts[1]));
			}
			return Loop2.FromEdges(edges);
		}

		/// <summary>
		/// Returns two loops on the top flange's underside, split at the web. The left loop runs
		/// from the corner (-Width/2, Depth/2) down the tip and along the sloped face to the
		/// fillet. The right loop runs from the fillet out to (Width/2, Depth/2). How much of each
		/// fillet they cover depends on cornerHandling, complementing the web loops.
		/// </summary>
		internal List<Loop2> CreateTopFlangeWeldLoops(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
		{
			List<Loop2> loops = new List<Loop2>();
			double halfWebThickness = 0.5 * WebThickness;
			double halfWebHeight = 0.5 * WebHeight;
			double angle1 = Math.PI / 2 - Math.Atan(FlangeSlope);
			double angle2 = angle1 * 0.5;
			double cosAngle2 = Math.Cos(angle2);
			double sinAngle2 = Math.Sin(angle2);
			double halfDepth = 0.5 * Depth;
			double halfWidth = 0.5 * Width;
			// angle3 is the slope angle of the flange's inner face, and (sinAngle3, cosAngle3) is
			// the face normal pointing into the flange. A fillet center, outside the section,
			// reaches its tangent point by adding radius times this normal; a tip-arc center,
			// inside the flange, reaches its tangent point by subtracting it.
			double angle3 = Math.Atan(FlangeSlope);
			double cosAngle3 = Math.Cos(angle3);
			double sinAngle3 = Math.Sin(angle3);
			double edgeHeight = FlangeEdgeHeight;
			//LEFT PART OF FLANGE
			List<Edge2> edges = new List<Edge2>();
			Vertex2[] verts = new Vertex2[5];
			verts[0] = new Vertex2(new Vector2(-halfWidth, halfDepth));
			verts[1] = new Vertex2(new Vector2(-halfWidth, halfDepth - edgeHeight));
			edges.Add(new LineEdge2(verts[0], verts[1]));
			if (FlangeEdgeRadius > 0)
			{
				Vector2 center = new Vector2(-halfWidth + FlangeEdgeRadius, halfDepth - edgeHeight);
				verts[2] = new Vertex2(
						center - FlangeEdgeRadius * new Vector2(sinAngle3, cosAngle3)
						);
				edges.Add(new ArcEdge2(center, FlangeEdgeRadius, true, verts[1], verts[2]));
				// Marks each tip arc with Tag = false; in this file only the tip arcs get a Tag.
				edges.Last().Tag = false;
			}
			// Fillet tangent point on the sloped face; with FilletRadius zero it collapses onto
			// the web corner (-WebThickness/2, WebHeight/2).
			verts[3] = new Vertex2(new Vector2(-halfWebThickness - FilletRadius, halfWebHeight) + FilletRadius * new Vector2(sinAngle3, cosAngle3));
			// Starting at edges.Last().End joins the line to the tip arc's end, or to verts[1]
			// when the arc was skipped.
			edges.Add(new LineEdge2(edges.Last().End, verts[3]));
			if (FilletRadius > 0)
			{
				if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.ToCornersIfSucceded)
				{
					// Ends at the fillet bisector, the same point where CreateLeftWebWeldLoop
					// begins in this mode.
					verts[4] = new Vertex2(new Vector2(-halfWebThickness - FilletRadius, halfWebHeight) + FilletRadius * new Vector2(cosAngle2, sinAngle2));
				}
				else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
				{
					// Takes the whole fillet down to its tangent point on the web face,
					// (-WebThickness/2, WebHeight/2).
					verts[4] = new Vertex2(new Vector2(-halfWebThickness - FilletRadius, halfWebHeight) + FilletRadius * Vector2.XAxis);
				}
				edges.Add(new ArcEdge2(new Vector2(-halfWebThickness - FilletRadius, halfWebHeight), FilletRadius, false, 
					verts[3], verts[4]));
			}
			loops.Add(Loop2.FromEdges(edges));

			//RIGHT PART OF FLANGE
			edges.Clear();
			
			// Center of the right fillet; when FilletRadius is zero the line starts from this
			// point, and verts[0] is left holding the left part's vertex without being used.
			Vector2 v3point = new Vector2(halfWebThickness + FilletRadius, halfWebHeight);
			if (FilletRadius > 0)
			{
				if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.ToCornersIfSucceded)
				{
					verts[0] = new Vertex2(v3point + FilletRadius * new Vector2(-cosAngle2, sinAngle2));
				}
				else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
				{
					verts[0] = new Vertex2(v3point - FilletRadius * Vector2.XAxis);
				}
				verts[1] = new Vertex2(v3point + FilletRadius * new Vector2(-sinAngle3, cosAngle3));
				edges.Add(new ArcEdge2(v3point, FilletRadius, false, verts[0], verts[1]));
			}
			else
			{
				verts[1] = new Vertex2(v3point);
			}
			//after fillet part
			Vector2 v4point = new Vector2(halfWidth - FlangeEdgeRadius, halfDepth - edgeHeight);
			// With FlangeEdgeRadius zero this is the tip corner (Width/2, Depth/2 - edgeHeight)
			// itself, and the arc below is skipped.
			verts[2] = new Vertex2(
				v4point + FlangeEdgeRadius * new Vector2(sinAngle3, -cosAngle3));
			edges.Add(new LineEdge2(verts[1], verts[2]));
			if (FlangeEdgeRadius > 0)
			{
				verts[3] = new Vertex2(new Vector2(halfWidth, halfDepth - edgeHeight));
				edges.Add(new ArcEdge2(v4point, FlangeEdgeRadius, true, verts[2], verts[3]));
				edges.Last().Tag = false;
			}
			//last vertex
			verts[4] = new Vertex2(new Vector2(halfWidth, halfDepth));
			// Ends the right part at the top outer corner, mirroring where the left part began.
			edges.Add(new LineEdge2(edges.Last().End, verts[4]));
			loops.Add(Loop2.FromEdges(edges));
			return loops;
		}

		/// <summary>
		/// Mirror of CreateTopFlangeWeldLoops about the x axis. The first loop runs from the corner
		/// (Width/2, -Depth/2) inward to the right fillet, and the second runs from the left fillet
		/// out to (-Width/2, -Depth/2), so both run right to left.
		/// </summary>
		internal List<Loop2> CreateBottomFlangeWeldLoops(WeldCalculatorBase.CornerHandlingEnum cornerHandling)
		{
			List<Loop2> loops = new List<Loop2>();

			//recalculate dims in loop2 coords
			double halfWebThickness = 0.5 * WebThickness;
			double halfWebHeight = 0.5 * WebHeight;
			double angle1 = Math.PI / 2 - Math.Atan(FlangeSlope);
			double angle2 = angle1 * 0.5;
			double cosAngle2 = Math.Cos(angle2);
			double sinAngle2 = Math.Sin(angle2);
			double halfDepth = 0.5 * Depth;
			double halfWidth = 0.5 * Width;
			double angle3 = Math.Atan(FlangeSlope);
			double cosAngle3 = Math.Cos(angle3);
			double sinAngle3 = Math.Sin(angle3);
			double edgeHeight = FlangeEdgeHeight;
			//RIGHT PART OF FLANGE
			List<Edge2> edges = new List<Edge2>();
			Vertex2[] verts = new Vertex2[5];
			//first contour (right contour)
			verts[0] = new Vertex2(new Vector2(halfWidth, -halfDepth));
			verts[1] = new Vertex2(new Vector2(halfWidth, -halfDepth + edgeHeight));
			edges.Add(new LineEdge2(verts[0], verts[1]));
			if (FlangeEdgeRadius > 0)
			{
				Vector2 center = new Vector2(halfWidth - FlangeEdgeRadius, -halfDepth + edgeHeight);
				verts[2] = new Vertex2(
						center + FlangeEdgeRadius * new Vector2(sinAngle3, cosAngle3)
						);
				edges.Add(new ArcEdge2(center, FlangeEdgeRadius, true, verts[1], verts[2]));
				edges.Last().Tag = false;
			}
			Vector2 vec5 = new Vector2(halfWebThickness + FilletRadius, -halfWebHeight);
			verts[3] = new Vertex2(vec5 - FilletRadius * new Vector2(sinAngle3, cosAngle3));

			edges.Add(new LineEdge2(edges.Last().End, verts[3]));
			if (FilletRadius > 0)
			{
				if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.ToCornersIfSucceded)
				{
					// Ends at the fillet bisector, the point where CreateRightWebWeldLoop starts
					// in this mode.
					verts[4] = new Vertex2(vec5 - FilletRadius * new Vector2(cosAngle2, sinAngle2));
				}
				else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
				{
					verts[4] = new Vertex2(vec5 - FilletRadius * Vector2.XAxis);
				}
				edges.Add(new ArcEdge2(new Vector2(halfWebThickness + FilletRadius, -halfWebHeight), FilletRadius, false, 
					verts[3], verts[4]));
			}
			loops.Add(Loop2.FromEdges(edges));

			//LEFT PART OF FLANGE
			edges.Clear();
			Vector2 v3point = new Vector2(-halfWebThickness - FilletRadius, -halfWebHeight);

			if (FilletRadius > 0)
			{
				if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.ToCornersIfSucceded)
				{
					// Starts at the bisector where CreateLeftWebWeldLoop ends in this mode.
					verts[0] = new Vertex2(v3point + FilletRadius * new Vector2(cosAngle2, -sinAngle2));
				}
				else if (cornerHandling == WeldCalculatorBase.CornerHandlingEnum.AllToFlange)
				{
					verts[0] = new Vertex2(v3point + FilletRadius * Vector2.XAxis);
				}
				verts[1] = new Vertex2(v3point + FilletRadius * new Vector2(sinAngle3, -cosAngle3));
				edges.Add(new ArcEdge2(v3point, FilletRadius, false, verts[0], verts[1]));
			}
			else
			{
				verts[1] = new Vertex2(v3point);
			}
			Vector2 v4point = new Vector2(-halfWidth + FlangeEdgeRadius, -halfDepth + edgeHeight);
			//after fillet part
			verts[2] = new Vertex2(
				v4point + FlangeEdgeRadius * new Vector2(-sinAngle3, cosAngle3));
			edges.Add(new LineEdge2(verts[1], verts[2]));
			if (FlangeEdgeRadius > 0)
			{
				verts[3] = new Vertex2(new Vector2(-halfWidth, -halfDepth + edgeHeight));
				edges.Add(new ArcEdge2(v4point, FlangeEdgeRadius, true, verts[2], verts[3]));
				edges.Last().Tag = false;
			}
			//last vertex
			verts[4] = new Vertex2(new Vector2(-halfWidth, -halfDepth));
			edges.Add(new LineEdge2(edges.Last().End, verts[4]));

			loops.Add(Loop2.FromEdges(edges));
			return loops;
		}

		/// <summary>
		/// Traces the complete outline as one closed loop, counterclockwise from the top-left
		/// corner. It runs down the left tips, inward under the top flange, down the left web face,
		/// out over the bottom flange and along the bottom, then back up the right side. It takes
		/// no corner mode, so every fillet is included whole.
		/// </summary>
		internal Loop2 CreateAroundWeldLoop()
		{
			List<Edge2> edges = new List<Edge2>();
			double halfWebThickness = 0.5 * WebThickness;
			double halfWebHeight = 0.5 * WebHeight;
			double angle1 = Math.PI / 2 - Math.Atan(FlangeSlope);
			double angle2 = angle1 * 0.5;
			double cosAngle2 = Math.Cos(angle2);
			double sinAngle2 = Math.Sin(angle2);
			double halfDepth = 0.5 * Depth;
			double halfWidth = 0.5 * Width;
			double angle3 = Math.Atan(FlangeSlope);
			double cosAngle3 = Math.Cos(angle3);
			double sinAngle3 = Math.Sin(angle3);
			double edgeHeight = FlangeEdgeHeight;
			Vertex2[] verts = new Vertex2[20];


			verts[0] = new Vertex2(new Vector2(-halfWidth, halfDepth));
			verts[1] = new Vertex2(new Vector2(-halfWidth, halfDepth - edgeHeight));
			edges.Add(new LineEdge2(verts[0], verts[1]));
			if (FlangeEdgeRadius > 0)
			{
				Vector2 center = new Vector2(-halfWidth + FlangeEdgeRadius, halfDepth - edgeHeight);
				verts[2] = new Vertex2(
						center - FlangeEdgeRadius * new Vector2(sinAngle3, cosAngle3)
						);
				edges.Add(new ArcEdge2(center, FlangeEdgeRadius, true, verts[1], verts[2]));
				edges.Last().Tag = false;
			}
			Vector2 vec2 = new Vector2(-halfWebThickness - FilletRadius, halfWebHeight);
			verts[3] = new Vertex2(
				vec2 + FilletRadius * new Vector2(sinAngle3, cosAngle3));

			edges.Add(new LineEdge2(edges.Last().End, verts[3]));
			// Tangent point on the left web face; when FilletRadius is zero it coincides with
			// verts[3] and no arc is added.
			verts[4] = new Vertex2(vec2 + FilletRadius * new Vector2(1, 0));
			if (FilletRadius > 0)
			{
				edges.Add(new ArcEdge2(vec2, FilletRadius, false,
						verts[3], verts[4]));
			}

			Vector2 vec3 = new Vector2(-halfWebThickness - FilletRadius, -halfWebHeight);
			verts[5] = new Vertex2(vec3 + FilletRadius * new Vector2(1, 0));


			edges.Add(new LineEdge2(edges.Last().End, verts[5]));
			if (FilletRadius > 0)
			{
				verts[6] = new Vertex2(vec3 + FilletRadius * new Vector2(sinAngle3, -cosAngle3));
				edges.Add(new ArcEdge2(vec3, FilletRadius, false,
					verts[5], verts[6]));
			}




			Vector2 vec4 = new Vector2(-halfWidth + FlangeEdgeRadius, -halfDepth + edgeHeight);
			verts[7] = new Vertex2(
				vec4 + FlangeEdgeRadius * new Vector2(-sinAngle3, cosAngle3));
			edges.Add(new LineEdge2(edges.Last().End, verts[7]));
			if (FlangeEdgeRadius > 0)
			{
				verts[8] = new Vertex2(new Vector2(-halfWidth, -halfDepth + edgeHeight));
				edges.Add(new ArcEdge2(vec4, FlangeEdgeRadius, true, verts[7], verts[8]));
				edges.Last().Tag = false;
			}
			verts[9] = new Vertex2(new Vector2(-halfWidth, -halfDepth));
			edges.Add(new LineEdge2(edges.Last().End, verts[9]));
			verts[10] = new Vertex2(new Vector2(halfWidth, -halfDepth));
			edges.Add(new LineEdge2(verts[9], verts[10]));
			verts[11] = new Vertex2(new Vector2(halfWidth, -halfDepth + edgeHeight));
			edges.Add(new LineEdge2(verts[10], verts[11]));
			if (FlangeEdgeRadius > 0)
			{
				Vector2 vec7 = new Vector2(halfWidth - FlangeEdgeRadius, -halfDepth + edgeHeight);
				verts[12] = new Vertex2(
						vec7 + FlangeEdgeRadius * new Vector2(sinAngle3, cosAngle3)
						);
				edges.Add(new ArcEdge2(vec7, FlangeEdgeRadius, true, verts[11], verts[12]));
				edges.Last().Tag = false;
			}

			Vector2 vec8 = new Vector2(halfWebThickness + FilletRadius, -halfWebHeight);
			verts[13] = new Vertex2(vec8 - FilletRadius * new Vector2(sinAngle3, cosAngle3));

			edges.Add(new LineEdge2(edges.Last().End, verts[13]));
			verts[14] = new Vertex2(vec8 - FilletRadius * new Vector2(1, 0));
			if (FilletRadius > 0)
			{
				edges.Add(new ArcEdge2(vec8, FilletRadius, false, verts[13], verts[14]));
			}

			Vector2 vec9 = new Vector2(halfWebThickness + FilletRadius, halfWebHeight);
			verts[15] = new Vertex2(vec9 - FilletRadius * new Vector2(1, 0));

			edges.Add(new LineEdge2(edges.Last().End, verts[15]));
			if (FilletRadius > 0)
			{
				verts[16] = new Vertex2(vec9 + FilletRadius * new Vector2(-sinAngle3, cosAngle3));
				edges.Add(new ArcEdge2(vec9, FilletRadius, false, verts[15], verts[16]));
			}
			Vector2 vec10 = new Vector2(halfWidth - FlangeEdgeRadius, halfDepth - edgeHeight);
			verts[17] = new Vertex2(vec10 + FlangeEdgeRadius * new Vector2(sinAngle3, -cosAngle3));

			edges.Add(new LineEdge2(edges.Last().End, verts[17]));
			if (FlangeEdgeRadius > 0)
			{
				verts[18] = new Vertex2(new Vector2(halfWidth, halfDepth - edgeHeight));
				edges.Add(new ArcEdge2(vec10, FlangeEdgeRadius, true, verts[17], verts[18]));
				edges.Last().Tag = false;
			}
			verts[19] = new Vertex2(new Vector2(halfWidth, halfDepth));
			edges.Add(new LineEdge2(edges.Last().End, verts[19]));
			// The top edge back to verts[0] closes the outline; none of the partial builders has
			// such an edge.
			edges.Add(new LineEdge2(verts[19], verts[0]));
			return Loop2.FromEdges(edges);
		}

		/// <summary>
		/// Names where a weld sits on the section, with one member for each loop builder above and
		/// Unknown as the zero default.
		/// </summary>
		public enum Position
		{
			Unknown = 0,
			TopFlange = 1,
			BottomFlange = 2,
			LeftWeb = 3,
			RightWeb = 4,
			Around = 5,
		}
	}
}
