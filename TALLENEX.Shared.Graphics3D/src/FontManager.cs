/*
 * Lays out and draws text in two ways. The instance path measures and aligns lines of a
 * System.Drawing font and hands each line to a derived renderer: Draw calls MeasureString, which
 * relies on the abstract GetGlyphSize and GetGlyphMove, and then DrawSingleLine per line. The
 * static path builds text from stroke glyphs on a unit grid. It first calls ParseVectorText to get
 * line widths and the total height, may derive a uniform scale from target bounds, and then walks
 * the text with a cursor, either emitting line strips through Render.Impl or adding edge sets to a
 * FacetedSolid. All static members share one glyph table and three spacing values, which
 * InitializeVectorTextGlyphs fills; every constructor and every static entry point reaches it
 * before the table is read.
 */
using System;
using System.Collections.Generic;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using System.Drawing;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Derived classes supply the renderer-specific line drawing and per-character metrics, while
    /// the static vector text members work without any instance.
    /// </summary>
    public abstract class FontManager : IDisposable
    {
        /// <summary>
        /// Sets where textPosition sits against the whole block's measured width in Draw: Left
        /// leaves the offset at zero, Centre shifts the block left by half its width, Right by all
        /// of it, so the position ends up at the block's left edge, middle or right edge.
        /// </summary>
        public enum HorizontalAlignment
        {
            Left,
            Centre,
            Right
        };

        /// <summary>
        /// Sets which part of the block's measured height lands on textPosition in Draw: Bottom
        /// adds no shift, Centre shifts down by half the height, Top by the full height, with
        /// earlier lines stacked above later ones.
        /// </summary>
        public enum VerticalAlignment
        {
            Bottom,
            Centre,
            Top
        };

        // Stroke glyphs used for vector text
        private struct VectorGlyph
        {
            /// <summary>
            /// Stroke vertices in glyph units, 0 to 1 on each axis. Consecutive points are joined,
            /// and a -Vector2.One entry lifts the pen so the next point starts a new stroke.
            /// </summary>
            public Vector2[] mShape;
            public Vector2 mMinBounds;
            public Vector2 mMaxBounds;
            /// <summary>
            /// Only X is read by the layout code, as the glyph's advance before the character
            /// spacing is added. For example, 'A' spans columns 0 to 3, so its X is 3/7, about
            /// 0.43.
            /// </summary>
            public Vector2 mSize;

            /// <summary>
            /// Bounds start at the first point and grow over the remaining points, skipping
            /// separators. An empty shape keeps zero bounds and a zero size. A glyph that is a
            /// single vertical stroke, such as the apostrophe, gets size.X 0 and so advances only
            /// by the character spacing.
            /// </summary>
            public VectorGlyph(Vector2[] shape)
            {
                mShape = shape;

                mMinBounds = mMaxBounds = Vector2.Zero;
                if (mShape.Length != 0)
                    mMinBounds = mMaxBounds = mShape[0];
                for (int i = 1; i < mShape.Length; i++)
                {
                    if (mShape[i] != -Vector2.One)
                    {
                        mMinBounds.X = Math.Min(mMinBounds.X, mShape[i].X);
                        mMinBounds.Y = Math.Min(mMinBounds.Y, mShape[i].Y);
                        mMaxBounds.X = Math.Max(mMaxBounds.X, mShape[i].X);
                        mMaxBounds.Y = Math.Max(mMaxBounds.Y, mShape[i].Y);
                    }
                }
                mSize = mMaxBounds - mMinBounds;
            }
        }
        /// <summary>
        /// True once the glyph table has been filled; it is checked before the table is read so the
        /// fill happens at most once.
        /// </summary>
        private static bool mVectorTextGlyphsInitialized = false;
        /// <summary>
        /// Shared by all instances and static methods and keyed by character. '\0' holds the box
        /// that CreateVectorTextSolidUsingScale draws for characters that have no glyph of their
        /// own.
        /// </summary>
        private static Dictionary<char, VectorGlyph> mVectorTextGlyphs = new Dictionary<char, VectorGlyph>();
        /// <summary>
        /// Spacing in glyph units, zero until InitializeVectorTextGlyphs sets them: one value is
        /// added after each glyph, one per space, and one between lines on top of the unit line
        /// height.
        /// </summary>
        private static double mVectorTextCharacterSpacing = 0.0;
        private static double mVectorTextWordSpacing = 0.0;
        private static double mVectorTextLineSpacing = 0.0;

        protected bool disposed;
        protected Font mFont;
        /// <summary>
        /// Vertical step between consecutive lines in Draw and MeasureString, taken from the font's
        /// height.
        /// </summary>
        protected int mLineSpacing;
        protected bool mUseOutlines;

        /// <summary>
        /// Derived renderers draw one line at worldPos plus a 2D offset and report per-character
        /// metrics. In MeasureString, GetGlyphSize's Height sets the line height and GetGlyphMove's
        /// X gives the advance.
        /// </summary>
        protected abstract void DrawSingleLine(Vector3 worldPos, Vector2 offset, string line);
        protected abstract Size GetGlyphSize(char character);
        protected abstract Vector2 GetGlyphMove(char character);

        /// <summary>
        /// Also primes the shared vector glyph table, so later static calls find it filled.
        /// </summary>
        protected FontManager(Font font)
        {
            mFont = font;
            mLineSpacing = mFont.Height;
            InitializeVectorTextGlyphs();
        }

        /// <summary>
        /// Records whether outlines are used; together with an underlined font, this flag makes
        /// Draw add an underline.
        /// </summary>
        protected FontManager(Font font, bool useOutlines)
        {
            mFont = font;
            mLineSpacing = mFont.Height;
            mUseOutlines = useOutlines;
            InitializeVectorTextGlyphs();
        }

        /// <summary>
        /// Carriage returns are dropped so CRLF text splits the same way as LF text. The whole
        /// block is measured once, and every line gets the same horizontal offset, so lines of
        /// different widths all start at one x rather than being aligned individually.
        /// </summary>
        public void Draw(Vector3 textPosition, string text,
         HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            text = text.Replace("\r", "");
            string[] lines = text.Split('\n');

            Vector2 size = MeasureString(text);
            for (int i = 0; i < lines.Length; ++i)
            {
                string line = lines[i];

                Vector2 offset = Vector2.Zero;

                switch (horizontalAlignment)
                {
                    case HorizontalAlignment.Left: offset.X = 0; break;
                    case HorizontalAlignment.Centre: offset.X = -.5f * size.X; break;
                    case HorizontalAlignment.Right: offset.X = -size.X; break;
                }

                switch (verticalAlignment)
                {
                    case VerticalAlignment.Bottom: offset.Y = 0; break;
                    case VerticalAlignment.Centre: offset.Y = -.5f * size.Y; break;
                    case VerticalAlignment.Top: offset.Y = -size.Y; break;
                }

                offset.Y += (lines.Length - i - 1) * mLineSpacing;

                // The underline goes through Render.Impl at fixed coordinates, 0.07 below zero,
                // with the length of this line's measured width, and it is drawn before the line's
                // text.
                if ((mFont.Underline == true) && (mUseOutlines == true))
                {
                    Vector2 lineSize = MeasureString(line);
                    Render.Impl.DrawLine3d(new Vector3(0.0, -0.07, 0.0), new Vector3(lineSize.X, -0.07, 0.0));
                }

                DrawSingleLine(textPosition, offset, line);
            }
        }

        /// <summary>
        /// For several lines, each line is measured through the single-line branch. The width is
        /// the widest line and the height is (lines - 1) line steps plus the tallest line: three
        /// lines, step 20 and tallest 18 give 58. A single line sums each character's advance X and
        /// keeps the largest glyph height, so an empty string measures (0, 0).
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            text = text.Replace("\r", "");
            string[] lines = text.Split('\n');
            if (lines.Length > 1)
            {
                Vector2 totalSize = new Vector2();
                foreach (string line in lines)
                {
                    Vector2 lineSize = MeasureString(line);
                    totalSize.X = Math.Max(lineSize.X, totalSize.X);
                    totalSize.Y = Math.Max(lineSize.Y, totalSize.Y);
                }

                return new Vector2(totalSize.X,
                    mLineSpacing * (lines.Length - 1) + totalSize.Y);
            }
            
            Vector2 size = new Vector2();
            for (int i = 0; i < text.Length; ++i)
            {
                Size glyphSize = GetGlyphSize(text[i]);
                Vector2 glyphMove = GetGlyphMove(text[i]);
                
                size.X += glyphMove.X;
                size.Y = Math.Max(size.Y, glyphSize.Height);
            }

            return size;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the instance disposed and returns early on repeat calls; derived classes can
        /// override it to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        // Vector text functions

        public static FacetedSolid CreateVectorTextSolidWithinBounds(string text, Vector2 bounds)
        {
            // The scale is uniform, so the text fits inside both bounds but may fill only one
            // axis.
            Vector2 scale = GetVectorTextScaleToFitBounds(text, bounds);
            return CreateVectorTextSolidUsingScale(text, scale);
        }

        /// <summary>
        /// Lays the text out centred on the origin in the XY plane and adds one edge-only entry per
        /// drawn glyph to a new FacetedSolid, with face indices left null. ParseVectorText runs
        /// first, and it also fills the glyph table that the '\0' lookup below depends on.
        /// </summary>
        public static FacetedSolid CreateVectorTextSolidUsingScale(string text, Vector2 scale)
        {
            Vector2 totalSize;
            List<double> lineWidths;
            int totalLines;
            ParseVectorText(text, out totalSize, out totalLines, out lineWidths);

            Vector3 linePos;
            int currentLine = 0;
            // linePos is the first line's baseline: up by half the scaled block height, then down
            // one scaled line, because glyphs rise from y 0 to 1. For "AB" at scale (2, 2) the
            // height is 1, so the baseline is at y -1 and the glyphs span -1 to 1. The cursor
            // starts at x -0.5 × 1.257 × 2, about -1.26, which centres the line.
            linePos = Vector3.Zero + 0.5 * new Vector3(totalSize.Y * scale.Y * Vector3.YAxis);
            linePos += new Vector3(1 * scale.Y * -Vector3.YAxis);
            Vector3 cursor = linePos - 0.5 * new Vector3(lineWidths[currentLine] * scale.X * Vector3.XAxis);

            FacetedSolid solidText = new FacetedSolid();
            foreach (char nextChar in text)
            {
                List<Vector3> edgeVertices = new List<Vector3>();
                List<List<int>> edgeIndices = new List<List<int>>();

                // Spaces add only word spacing and produce no geometry.
                if (nextChar == ' ')
                {
                    cursor += new Vector3(mVectorTextWordSpacing * scale.X * Vector3.XAxis);
                    continue;
                }

                // check for newline
                if (nextChar == '\n')
                {
                    // Line n's baseline lies n × (1 + line spacing) scaled units below the first,
                    // and that line's own width recentres it. lineWidths holds one entry per '\n'
                    // plus one, so this index stays in range.
                    currentLine++;

                    // start a new line
                    cursor = linePos + new Vector3((currentLine + mVectorTextLineSpacing * currentLine) * scale.Y * -Vector3.YAxis)
                        - new Vector3(lineWidths[currentLine] * scale.X * Vector3.XAxis) * 0.5;
                    continue;
                }
                // Characters without a glyph take the '\0' box and still advance the cursor by its
                // width; ParseVectorText gives such characters no width.
                Vector2[] shapeList = mVectorTextGlyphs['\0'].mShape; // unrecognised character
                Vector2 charSize = mVectorTextGlyphs['\0'].mSize;
                if (mVectorTextGlyphs.ContainsKey(nextChar))
                {
                    shapeList = mVectorTextGlyphs[nextChar].mShape;
                    charSize = mVectorTextGlyphs[nextChar].mSize;
                }
                if (shapeList == null)
                    continue;

                // draw edges
                int charSpacingCount = 0;
                // Each separator closes the current index list. Indices subtract the separators
                // seen so far, so they point into edgeVertices, which holds no separators. For 'X'
                // (two points, a separator, two points) this gives four vertices and the index
                // lists [0,1] and [2,3].
                List<int> indices = new List<int>();
                for (int i = 0; i < shapeList.Length; ++i)
                {
                    if (shapeList[i] == -Vector2.One)
                    {
                        charSpacingCount++;
                        edgeIndices.Add(indices);
                        indices = new List<int>();
                        continue;
                    }
                    Vector2 scaledVertex = new Vector2(shapeList[i].X * scale.X, shapeList[i].Y * scale.Y);

                    Vector3 scaledV = new Vector3((scaledVertex.X) * Vector3.XAxis +
                                                  (scaledVertex.Y) * Vector3.YAxis);
                    edgeVertices.Add(cursor + scaledV);
                    indices.Add(i - charSpacingCount);
                }
                // The last stroke has no trailing separator, so its list is added here.
                edgeIndices.Add(indices);

                List<List<int>> faceIndices = null;
                solidText.Add(edgeVertices, faceIndices, edgeIndices);

                // move onto next character
                cursor += new Vector3((charSize.X + mVectorTextCharacterSpacing) * scale.X * Vector3.XAxis);
            }
            return solidText;
        }

        public static void DrawVectorTextWithinBounds(string text, Color color, Vector3 centrePos, Vector2 bounds, Vector3 forwardAxis, Vector3 upAxis)
        {
            // Uses the same uniform fit as the solid path, but draws at once in the plane of
            // forwardAxis and upAxis around centrePos.
            Vector2 scale = GetVectorTextScaleToFitBounds(text, bounds);
            DrawVectorTextUsingScale(text, color, scale, centrePos, forwardAxis, upAxis);
        }

        /// <summary>
        /// Follows the solid path's layout, with forwardAxis as x and upAxis as y around centrePos,
        /// and sends each stroke to Render.Impl as a line strip in the given colour. Unlike the
        /// solid path, characters without a glyph are skipped with no cursor move, which matches
        /// ParseVectorText's widths. The axes are multiplied in as given, so their lengths scale
        /// the text.
        /// </summary>
        public static void DrawVectorTextUsingScale(string text, Color color, Vector2 scale, Vector3 centrePos, Vector3 forwardAxis, Vector3 upAxis)
        {
            if (!mVectorTextGlyphsInitialized)
                InitializeVectorTextGlyphs();

            Render.Impl.SetColor(color);

			Vector3 negUpAxis = -upAxis;

            Vector2 totalSize;
            List<double> lineWidths;
            int totalLines;
            ParseVectorText(text, out totalSize, out totalLines, out lineWidths);

            Vector3 linePos;
            int currentLine = 0;
            linePos = centrePos + 0.5 * new Vector3(totalSize.Y * scale.Y * upAxis);
            linePos += new Vector3(1 * scale.Y * negUpAxis);
            Vector3 cursor = linePos - 0.5 * new Vector3(lineWidths[currentLine] * scale.X * forwardAxis);

            foreach (char nextChar in text)
            {
                if (nextChar == ' ')
                {
                    cursor += new Vector3(mVectorTextWordSpacing * scale.X * forwardAxis);
                    continue;
                }

                // check for newline
                if (nextChar == '\n')
                {
                    currentLine++;

                    // start a new line
                    cursor = linePos + new Vector3((currentLine + mVectorTextLineSpacing * currentLine) * scale.Y * negUpAxis) 
						- 0.5 * new Vector3(lineWidths[currentLine] * scale.X * forwardAxis);
                    continue;
                }
                if (mVectorTextGlyphs.ContainsKey(nextChar))
                {
                    Vector2[] shapeList = mVectorTextGlyphs[nextChar].mShape;
                    Vector2 charSize = mVectorTextGlyphs[nextChar].mSize;
                    if (shapeList == null)
                        continue;

                    // A separator ends the current strip and opens a new one so the pen lifts. The
                    // EndPrimitive after the loop closes the last strip, keeping every Begin and
                    // End call paired.
                    Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineStrip);
                    for (int j = 0; j < shapeList.Length; ++j)
                    {
                        if (shapeList[j] == -Vector2.One)
                        {
                            Render.Impl.EndPrimitive();
                            Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineStrip);
                            continue;
                        }
                        Vector2 scaledVertex = new Vector2(shapeList[j].X * scale.X, shapeList[j].Y * scale.Y);
                        
                        Vector3 scaledV = new Vector3((scaledVertex.X) * forwardAxis +
                                                      (scaledVertex.Y) * upAxis);
                        Render.Impl.Vertex3(new Vector3(cursor + scaledV));
                    }
                    Render.Impl.EndPrimitive();
                    cursor += new Vector3((charSize.X + mVectorTextCharacterSpacing) * scale.X * forwardAxis);
                }
            }
        }

        /// <summary>
        /// Divides bounds by the measured block size on each axis, then uses the smaller ratio for
        /// both. For "AB" (1.257 by 1) in bounds (5, 2): X is 3.98 and Y is 2, so the result is (2,
        /// 2). A zero width leaves X at 1 before the minimum is taken; the height is at least 1, so
        /// Y is always divided.
        /// </summary>
        public static Vector2 GetVectorTextScaleToFitBounds(string text, Vector2 bounds)
        {
            Vector2 totalSize;
            List<double> lineWidths;
            int totalLines;
            ParseVectorText(text, out totalSize, out totalLines, out lineWidths);

            Vector2 scale = new Vector2(1, 1);
            if (totalSize.X > 0)
                scale.X = bounds.X / totalSize.X;
            if (totalSize.Y > 0)
                scale.Y = bounds.Y / totalSize.Y;

            if (scale.X < scale.Y) // Scale must be uniform, or text looks and moves funny
                scale.Y = scale.X;
            if (scale.Y < scale.X)
                scale.X = scale.Y;

            return scale;
        }

        /// <summary>
        /// Uses the same rules as the layout code: a space adds word spacing (0.4), a glyph adds
        /// its width plus character spacing (0.2), and '\n' closes a line and adds 1 + line spacing
        /// (1.3) to the height, which starts at 1. For "AB", each glyph adds 3/7 + 0.2, giving
        /// width 1.257 and height 1. "A\nB" gives widths [0.629, 0.629], height 2.3 and two lines.
        /// </summary>
        public static void ParseVectorText(string text, out Vector2 totalSize, out int totalLines, out List<double> lineWidths)
        {
            totalSize = Vector2.Zero;
            // Empty text reports zero lines, yet lineWidths still gets a single 0 entry and the
            // height is 1.
            totalLines = text.Length == 0 ? 0 : 1;
            lineWidths = new List<double>();

            if (!mVectorTextGlyphsInitialized)
                InitializeVectorTextGlyphs();

            double currentLineWidth = 0;
            totalSize.Y = 1;
            for (int i = 0; i < text.Length; i++)
            {
                char nextChar = text[i];
                
                if (nextChar == ' ')
                {
                    currentLineWidth += mVectorTextWordSpacing;
                    continue;
                }

                if (nextChar == '\n')
                {
                    totalLines++; // start a new line

                    lineWidths.Add(currentLineWidth);
                    totalSize.X = Math.Max(currentLineWidth, totalSize.X);
                    totalSize.Y += 1 + mVectorTextLineSpacing;
                    currentLineWidth = 0;
                    continue;
                }
                
                // Characters not in the table, and shapes that are null, add no width.
                if (!mVectorTextGlyphs.ContainsKey(nextChar) || mVectorTextGlyphs[nextChar].mShape == null)
                    continue;

                Vector2 charSize = mVectorTextGlyphs[nextChar].mSize;
                currentLineWidth += charSize.X + mVectorTextCharacterSpacing;
            }
            lineWidths.Add(currentLineWidth);
            totalSize.X = Math.Max(currentLineWidth, totalSize.X);
        }

        /// <summary>
        /// The spacing values are set again on every call, but the table is filled only on the
        /// first call; a second fill would throw, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        private static void InitializeVectorTextGlyphs()
        {
            mVectorTextCharacterSpacing = 0.2;
            mVectorTextWordSpacing = 0.4;
            mVectorTextLineSpacing = 0.3;

            if (!mVectorTextGlyphsInitialized)
            {
                mVectorTextGlyphsInitialized = true;

                // Grid
                Vector2[] pos = new Vector2[8*8];
                // Builds an 8×8 grid of points 1/7 apart that spans 0 to 1. pos[row * 8 + col] is
                // (col/7, (7 - row)/7), so row 0 is the top (y 1) and row 7 the bottom (y 0). For
                // example, pos[7*8+0] is (0, 0) and pos[0*8+3] is (3/7, 1).
                double cellSize = 1.0/7.0;
                for (int i = 0; i < 8; i++)
                    for (int j = 0; j < 8; j++)
                        pos[i * 8 + j] = new Vector2(j * cellSize, (7 - i) * cellSize);

                // Each glyph is one polyline through grid points, and repeating a point makes the
                // stroke double back. 'A' returns along its crossbar to (3/7, 4/7) before going
                // down the right side to (3/7, 0).
                mVectorTextGlyphs.Add('A', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[1 * 8 + 0], pos[0 * 8 + 1], 
                    pos[0 * 8 + 2], pos[1 * 8 +  3], pos[3 * 8 + 3], pos[3 * 8 +  0], pos[3 * 8 +  3], pos[7 * 8 + 3] }));

                mVectorTextGlyphs.Add('B', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 2], 
                    pos[1 * 8 +  3], pos[2 * 8 +  3], pos[3 * 8 +  2], pos[3 * 8 +  0], pos[3 * 8 +  2], pos[4 * 8 +  3], 
                    pos[6 * 8 +  3], pos[7 * 8 +  2], pos[7 * 8 +  0] }));

                mVectorTextGlyphs.Add('C', new VectorGlyph(new Vector2[] { pos[6 * 8 + 3], pos[7 * 8 + 2], pos[7 * 8 + 1], 
                    pos[6 * 8 + 0], pos[1 * 8 + 0], pos[0 * 8 + 1], pos[0 * 8 + 2], pos[1 * 8 +  3] }));

                mVectorTextGlyphs.Add('D', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 2], 
                    pos[1 * 8 +  3], pos[1 * 8 +  3], pos[6 * 8 +  3], pos[7 * 8 +  2], pos[7 * 8 +  0] }));

                mVectorTextGlyphs.Add('E', new VectorGlyph(new Vector2[] { pos[7 * 8 + 3], pos[7 * 8 + 0], pos[3 * 8 + 0], 
                    pos[3 * 8 + 2], pos[3 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 3] }));

                mVectorTextGlyphs.Add('F', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[3 * 8 + 0], pos[3 * 8 + 2], 
                    pos[3 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 3] }));

                mVectorTextGlyphs.Add('G', new VectorGlyph(new Vector2[] { pos[3 * 8 + 1], pos[3 * 8 + 3], pos[7 * 8 + 3], 
                    pos[7 * 8 + 1], pos[6 * 8 + 0], pos[1 * 8 + 0], pos[0 * 8 + 1], pos[0 * 8 + 2], pos[1 * 8 +  3] }));

                mVectorTextGlyphs.Add('H', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[3 * 8 + 0], 
                    pos[3 * 8 + 3], pos[0 * 8 + 3], pos[7 * 8 + 3] }));

                mVectorTextGlyphs.Add('I', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[7 * 8 + 2], pos[7 * 8 + 1], 
                    pos[0 * 8 + 1], pos[0 * 8 + 0], pos[0 * 8 + 2] }));

                mVectorTextGlyphs.Add('J', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[0 * 8 + 3], pos[0 * 8 + 2], 
                    pos[6 * 8 + 2], pos[7 * 8 + 1], pos[6 * 8 + 0] }));

                mVectorTextGlyphs.Add('K', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 + 0], pos[3 * 8 + 0], 
                    pos[0 * 8 + 2], pos[3 * 8 + 0], pos[7 * 8 + 3] }));

                mVectorTextGlyphs.Add('L', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 + 0], pos[7 * 8 + 2] }));

                // M reaches column 4, so its width is 4/7 instead of the 3/7 of glyphs that stop
                // at column 3.
                mVectorTextGlyphs.Add('M', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[3 * 8 + 2],
                    pos[0 * 8 + 4], pos[7 * 8 + 4]}));

                mVectorTextGlyphs.Add('N', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[7 * 8 + 3], 
                    pos[0 * 8 + 3] }));

                mVectorTextGlyphs.Add('O', new VectorGlyph(new Vector2[] { pos[6 * 8 + 3], pos[7 * 8 + 2], pos[7 * 8 + 1], 
                    pos[6 * 8 + 0], pos[1 * 8 + 0], pos[0 * 8 + 1], pos[0 * 8 + 2], pos[1 * 8 +  3], pos[6 * 8 +  3] }));

                mVectorTextGlyphs.Add('P', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 2], 
                    pos[1 * 8 +  3], pos[2 * 8 +  3], pos[3 * 8 +  2], pos[3 * 8 +  0] }));

                mVectorTextGlyphs.Add('Q', new VectorGlyph(new Vector2[] { pos[6 * 8 + 3], pos[7 * 8 + 2], pos[7 * 8 + 1], 
                    pos[6 * 8 + 0], pos[1 * 8 + 0], pos[0 * 8 + 1], pos[0 * 8 + 2], pos[1 * 8 +  3], pos[6 * 8 +  3],
                    pos[5 * 8 +  2], pos[7 * 8 +  4] }));

                mVectorTextGlyphs.Add('R', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 2], 
                    pos[1 * 8 +  3], pos[2 * 8 +  3], pos[3 * 8 +  2], pos[3 * 8 +  0], pos[7 * 8 +  3] }));

                mVectorTextGlyphs.Add('S', new VectorGlyph(new Vector2[] { pos[6 * 8 + 0], pos[7 * 8 + 1], pos[7 * 8 + 2], 
                    pos[6 * 8 + 3], pos[4 * 8 + 3], pos[3 * 8 +  2], pos[3 * 8 +  2], pos[2 * 8 +  0], pos[1 * 8 +  0], 
                    pos[0 * 8 +  1], pos[0 * 8 +  2], pos[1 * 8 +  3] }));

                mVectorTextGlyphs.Add('T', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[0 * 8 + 4], pos[0 * 8 + 2], 
                    pos[7 * 8 + 2] }));

                mVectorTextGlyphs.Add('U', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[6 * 8 + 0], pos[7 * 8 + 1], 
                    pos[7 * 8 + 2], pos[6 * 8 + 3], pos[0 * 8 +  3] }));

                mVectorTextGlyphs.Add('V', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 + 1], pos[0 * 8 +  2] }));

                mVectorTextGlyphs.Add('W', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 + 1], pos[0 * 8 + 2],
                    pos[7 * 8 + 3], pos[0 * 8 +  4] }));

                // The two diagonals are not joined, so -Vector2.One lifts the pen between them.
                mVectorTextGlyphs.Add('X', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 + 3], -Vector2.One, 
                    pos[7 * 8 + 0], pos[0 * 8 +  3] }));

                mVectorTextGlyphs.Add('Y', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[3 * 8 + 1], pos[0 * 8 + 2], 
                    pos[3 * 8 + 1], pos[7 * 8 +  1] }));

                mVectorTextGlyphs.Add('Z', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[0 * 8 + 3], pos[7 * 8 + 0],
                    pos[7 * 8 + 3] }));
                // Lower case characters are drawn smaller
				mVectorTextGlyphs.Add('a', new VectorGlyph(new Vector2[] { pos[3 * 8 + 1], pos[3 * 8 + 3], pos[7 * 8 + 3], 
                    pos[7 * 8 + 1], pos[6 * 8 +  0], pos[4 * 8 +  0], pos[3 * 8 +  1] }));

                mVectorTextGlyphs.Add('b', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 + 0], pos[7 * 8 + 2], 
                    pos[6 * 8 + 3], pos[4 * 8 +  3], pos[3 * 8 +  2], pos[3 * 8 +  0] }));

                mVectorTextGlyphs.Add('c', new VectorGlyph(new Vector2[] { pos[3 * 8 + 3], pos[3 * 8 + 1], pos[4 * 8 + 0], 
                    pos[6 * 8 + 0], pos[7 * 8 +  1], pos[7 * 8 +  3] }));

                mVectorTextGlyphs.Add('d', new VectorGlyph(new Vector2[] { pos[0 * 8 + 3], pos[7 * 8 + 3], pos[7 * 8 + 1], 
                    pos[6 * 8 + 0], pos[4 * 8 +  0], pos[3 * 8 +  1], pos[3 * 8 +  3] }));

                mVectorTextGlyphs.Add('e', new VectorGlyph(new Vector2[] { pos[5 * 8 + 0], pos[4 * 8 + 0], pos[3 * 8 + 1], 
                    pos[3 * 8 +  2], pos[4 * 8 +  3], pos[5 * 8 +  2], pos[5 * 8 +  0], pos[6 * 8 +  0], pos[7 * 8 +  1], 
                    pos[7 * 8 +  2], pos[6 * 8 +  3] }));

                mVectorTextGlyphs.Add('f', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[5 * 8 + 0], pos[5 * 8 + 2], 
                    pos[5 * 8 + 0], pos[4 * 8 +  0], pos[3 * 8 +  1], pos[3 * 8 +  2], pos[4 * 8 +  3] }));

                mVectorTextGlyphs.Add('g', new VectorGlyph(new Vector2[] { pos[6 * 8 + 0], pos[7 * 8 + 1], pos[7 * 8 + 2], 
                    pos[6 * 8 + 3], pos[4 * 8 +  3], pos[3 * 8 +  2], pos[3 * 8 +  1], pos[4 * 8 +  0], pos[5 * 8 +  1], 
                    pos[5 * 8 +  3] }));

                mVectorTextGlyphs.Add('h', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 +  0], pos[4 * 8 +  0], 
                    pos[3 * 8 +  1], pos[3 * 8 +  2], pos[4 * 8 +  3], pos[7 * 8 +  3] }));

                mVectorTextGlyphs.Add('i', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[3 * 8 + 2], pos[3 * 8 + 1], 
                    pos[7 * 8 +  1], pos[7 * 8 +  0], pos[7 * 8 +  2] }));

                mVectorTextGlyphs.Add('j', new VectorGlyph(new Vector2[] { pos[3 * 8 + 3], pos[6 * 8 + 3], pos[7 * 8 +  2], 
                    pos[7 * 8 +  1], pos[6 * 8 +  0] }));

                mVectorTextGlyphs.Add('k', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[7 * 8 +  0], pos[5 * 8 +  0], 
                    pos[3 * 8 +  2], pos[5 * 8 +  0], pos[7 * 8 +  2] }));

                mVectorTextGlyphs.Add('l', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[7 * 8 + 0], pos[7 * 8 +  1] }));

                mVectorTextGlyphs.Add('m', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[4 * 8 +  0], pos[3 * 8 +  1], 
                    pos[4 * 8 +  2], pos[7 * 8 +  2], pos[4 * 8 +  2], pos[3 * 8 +  3], pos[4 * 8 +  4], pos[7 * 8 +  4] }));

                mVectorTextGlyphs.Add('n', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[4 * 8 +  0], pos[3 * 8 +  1], 
                    pos[3 * 8 +  2], pos[4 * 8 +  3], pos[7 * 8 +  3] }));

                mVectorTextGlyphs.Add('o', new VectorGlyph(new Vector2[] { pos[4 * 8 + 0], pos[3 * 8 +  1], pos[3 * 8 +  2], 
                    pos[4 * 8 +  3], pos[6 * 8 +  3], pos[7 * 8 +  2], pos[7 * 8 +  1], pos[6 * 8 +  0], pos[4 * 8 +  0] }));

                mVectorTextGlyphs.Add('p', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[4 * 8 + 0], pos[3 * 8 +  1], 
                    pos[3 * 8 +  2], pos[4 * 8 +  3], pos[5 * 8 +  2], pos[5 * 8 +  0] }));

                mVectorTextGlyphs.Add('q', new VectorGlyph(new Vector2[] { pos[5 * 8 + 3], pos[5 * 8 + 1], pos[4 * 8 +  0], 
                    pos[3 * 8 +  1], pos[3 * 8 +  2], pos[4 * 8 +  3], pos[7 * 8 +  3], pos[6 * 8 +  4] }));

                mVectorTextGlyphs.Add('r', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[4 * 8 +  0], pos[3 * 8 +  1], 
                    pos[3 * 8 +  2], pos[4 * 8 +  3] }));

                mVectorTextGlyphs.Add('s', new VectorGlyph(new Vector2[] { pos[6 * 8 + 0], pos[7 * 8 + 1], pos[7 * 8 + 2], 
                    pos[6 * 8 + 3], pos[5 * 8 + 2], pos[5 * 8 + 1], pos[4 * 8 + 0], pos[3 * 8 +  1], pos[3 * 8 +  2], 
                    pos[4 * 8 +  3] }));

                mVectorTextGlyphs.Add('t', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[5 * 8 +  0], pos[5 * 8 +  2], 
                    pos[5 * 8 +  0], pos[7 * 8 +  0], pos[7 * 8 +  1], pos[6 * 8 +  2] }));

                mVectorTextGlyphs.Add('u', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[6 * 8 +  0], pos[7 * 8 +  1], 
                    pos[7 * 8 +  2], pos[6 * 8 +  3], pos[3 * 8 +  3] }));

                mVectorTextGlyphs.Add('v', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[6 * 8 +  0], pos[7 * 8 +  1], 
                    pos[6 * 8 +  2], pos[3 * 8 +  2] }));

                mVectorTextGlyphs.Add('w', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[6 * 8 +  0], pos[7 * 8 +  1], 
                    pos[6 * 8 +  2], pos[3 * 8 +  2], pos[6 * 8 +  2], pos[7 * 8 +  3], pos[6 * 8 +  4], pos[3 * 8 +  4] }));

                mVectorTextGlyphs.Add('x', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[7 * 8 + 3], -Vector2.One,
                    pos[7 * 8 + 0], pos[3 * 8 +  3] }));

                mVectorTextGlyphs.Add('y', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[4 * 8 +  0], pos[5 * 8 +  1], 
                    pos[5 * 8 +  2], pos[4 * 8 +  3], pos[3 * 8 +  3], pos[6 * 8 +  3], pos[7 * 8 +  2], pos[7 * 8 +  1], 
                    pos[6 * 8 +  0] }));

                mVectorTextGlyphs.Add('z', new VectorGlyph(new Vector2[] { pos[3 * 8 + 0], pos[3 * 8 +  3], pos[7 * 8 +  0], 
                    pos[7 * 8 +  3] }));

                mVectorTextGlyphs.Add('0', new VectorGlyph(new Vector2[] { pos[1 * 8 + 3], pos[6 * 8 +  0], pos[1 * 8 +  0], 
                    pos[0 * 8 +  1], pos[0 * 8 +  2], pos[1 * 8 +  3], pos[6 * 8 +  3], pos[7 * 8 +  2], pos[7 * 8 +  1], 
                    pos[6 * 8 +  0] }));

                mVectorTextGlyphs.Add('1', new VectorGlyph(new Vector2[] { pos[1 * 8 +  0], pos[0 * 8 +  1], pos[7 * 8 +  1], 
                    pos[7 * 8 +  0], pos[7 * 8 +  2] }));

                mVectorTextGlyphs.Add('2', new VectorGlyph(new Vector2[] { pos[1 * 8 +  0], pos[0 * 8 +  1], pos[0 * 8 +  2],
                    pos[1 * 8 +  3], pos[2 * 8 +  3], pos[5 * 8 +  0], pos[6 * 8 + 0], pos[7 * 8 +  0], pos[7 * 8 +  3] }));

                mVectorTextGlyphs.Add('3', new VectorGlyph(new Vector2[] { pos[1 * 8 +  0], pos[0 * 8 +  1], pos[0 * 8 +  2],
                    pos[1 * 8 +  3], pos[2 * 8 +  3], pos[3 * 8 +  2], pos[3 * 8 +  0], pos[3 * 8 +  2], pos[4 * 8 +  3],
                    pos[6 * 8 +  3], pos[7 * 8 +  2], pos[7 * 8 +  1], pos[6 * 8 +  0] }));

                mVectorTextGlyphs.Add('4', new VectorGlyph(new Vector2[] { pos[7 * 8 +  2], pos[0 * 8 +  2], pos[4 * 8 +  0], 
                    pos[4 * 8 +  3] }));

                mVectorTextGlyphs.Add('5', new VectorGlyph(new Vector2[] { pos[6 * 8 + 0],  pos[7 * 8 + 1],  pos[7 * 8 +  2], 
                    pos[6 * 8 +  3], pos[3 * 8 +  3], pos[3 * 8 +  0], pos[0 * 8 + 0], pos[0 * 8 + 3] }));

                mVectorTextGlyphs.Add('6', new VectorGlyph(new Vector2[] { pos[0 * 8 +  3],  pos[0 * 8 +  2],  pos[3 * 8 +  0], 
                    pos[6 * 8 + 0], pos[7 * 8 +  1], pos[7 * 8 +  2], pos[6 * 8 +  3], pos[4 * 8 +  3], pos[3 * 8 +  2], 
                    pos[3 * 8 + 0] }));

                mVectorTextGlyphs.Add('7', new VectorGlyph(new Vector2[] { pos[7 * 8 +  0], pos[0 * 8 +  3], pos[0 * 8 +  0] }));

                mVectorTextGlyphs.Add('8', new VectorGlyph(new Vector2[] { pos[0 * 8 +  1], pos[0 * 8 +  2], pos[1 * 8 +  3], 
                    pos[2 * 8 + 3], pos[5 * 8 + 0], pos[6 * 8 + 0], pos[7 * 8 + 1], pos[7 * 8 + 2], pos[6 * 8 + 3], 
                    pos[5 * 8 + 3], pos[2 * 8 + 0], pos[1 * 8 + 0], pos[0 * 8 + 1] }));

                mVectorTextGlyphs.Add('9', new VectorGlyph(new Vector2[] { pos[3 * 8 + 3], pos[3 * 8 + 1], pos[2 * 8 + 0], 
                    pos[1 * 8 + 0], pos[0 * 8 + 1], pos[0 * 8 +  2], pos[1 * 8 +  3], pos[6 * 8 +  3], pos[7 * 8 +  2],
                    pos[7 * 8 +  1], pos[6 * 8 +  0] }));

                mVectorTextGlyphs.Add(',', new VectorGlyph(new Vector2[] { pos[7 * 8 +  0], pos[6 * 8 +  1], pos[5 * 8 +  1], 
                    pos[5 * 8 +  0], pos[6 * 8 +  0], pos[6 * 8 +  1] }));

                mVectorTextGlyphs.Add('.', new VectorGlyph(new Vector2[] { pos[7 * 8 +  0], pos[7 * 8 +  1], pos[6 * 8 +  1],
                    pos[6 * 8 +  0], pos[7 * 8 +  0] }));

                mVectorTextGlyphs.Add('*', new VectorGlyph(new Vector2[] { pos[1 * 8 +  0], pos[1 * 8 +  2], pos[1 * 8 +  1],
                    pos[0 * 8 +  1], pos[2 * 8 +  1], pos[1 * 8 +  1], pos[0 * 8 +  0], pos[2 * 8 +  2], pos[1 * 8 +  1],
                    pos[0 * 8 +  2], pos[2 * 8 + 0] }));

                mVectorTextGlyphs.Add('-', new VectorGlyph(new Vector2[] { pos[4 * 8 + 0], pos[4 * 8 + 3] }));

                // The separator keeps the two ticks as separate strokes rather than joining their
                // ends.
                mVectorTextGlyphs.Add('"', new VectorGlyph(new Vector2[] { pos[0 * 8 + 1], pos[2 * 8 + 1], -Vector2.One, 
                    pos[0 * 8 + 3], pos[2 * 8 +  3] }));

                mVectorTextGlyphs.Add('\'', new VectorGlyph(new Vector2[] { pos[0 * 8 + 1], pos[2 * 8 + 1] }));

                mVectorTextGlyphs.Add('(', new VectorGlyph(new Vector2[] { pos[0 * 8 +  3], pos[2 * 8 +  1], pos[5 * 8 +  1], 
                    pos[7 * 8 + 3] }));

                mVectorTextGlyphs.Add(')', new VectorGlyph(new Vector2[] { pos[0 * 8 +  0], pos[2 * 8 +  2], pos[5 * 8 +  2], 
                    pos[7 * 8 + 0] }));

                // make a box for unrecognised characters
				mVectorTextGlyphs.Add('\0', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 + 0], pos[0 * 8 + 3], 
                    pos[7 * 8 + 3], pos[7 * 8 +  0] }));

                mVectorTextGlyphs.Add('_', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[7 * 8 + 3] }));

                mVectorTextGlyphs.Add('/', new VectorGlyph(new Vector2[] { pos[7 * 8 + 0], pos[0 * 8 +  2] }));

                mVectorTextGlyphs.Add('\\', new VectorGlyph(new Vector2[] { pos[0 * 8 + 0], pos[7 * 8 +  2] }));
            }
        }
    }
}
