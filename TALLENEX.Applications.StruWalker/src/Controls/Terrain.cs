/*
 * Generates a procedural height-field terrain around a model's footprint and draws it as a
 * textured triangle mesh. Generate fills a 256 by 256 grid over the inflated terrain box,
 * displaces it with seeded diamond-square noise, normalises it to 0..1, smooths it, flattens and
 * tapers it around the model box, pulls its edges down, scales it to millimetres and computes
 * normals; GenerateSolid then turns that grid into a triangle list. Draw rebuilds lazily whenever
 * mGenerateTerrain is set by a parameter change, deserialisation or RegenerateTerrain, and lifts
 * the mesh by mTerrainHeight. InitialiseParameters must supply the boxes before the first Draw.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Drawing;

namespace TALLENEX.Applications.StruWalker.Controls
{
    [Serializable]
    public class Terrain
    {
        /// <summary>
        /// Side length of the square height grid; MidpointDisplace halves it each level, so with
        /// 256 it runs the levels 256, 128, ... down to 1.
        /// </summary>
        const int GridSize = 256;
        /// <summary>
        /// Normalised height that RoundTerrainEdges pulls the outer edge toward; after Generate
        /// multiplies by ScaleTerrainHeight it lies 50000 mm below the terrain offset.
        /// </summary>
        const double BorderHeight = -1.0;
        const double ModelBorder = 2500; // term to grow the model bounding box (mm)
        const double SmoothingDistance = 20000; // distance from model over which terrain tapers (mm)
        const double InflateTerrain = 100000; // inflates terrain model for better shadows (mm)
        const double TerrainBorder = 30000; // distance from terrain edge where affect applies (mm)
        const double TerrainBorderSmoothing = 100000; // distance over which the terrain edges taper (mm)
        const double ScaleTerrainHeight = 50000; // scale factor to apply to normalised terrain (mm)

        double mTerrainHeight; // offset of terrain from global 0,0,0

        Texture mMainTexture;
        Texture mDetailTexture;

        /// <summary>
        /// Set by InitialiseParameters: mModelBox is the model footprint grown by ModelBorder,
        /// mTerrainBox the area the grid covers, and mTerrainBorderBox the inner area that
        /// RoundTerrainEdges leaves untouched.
        /// </summary>
        Box mModelBox;
        Box mTerrainBox;
        Box mTerrainBorderBox;

        /// <summary>
        /// Rebuilt by Generate after loading rather than serialised; both arrays are indexed [row,
        /// column], that is [y, x].
        /// </summary>
        [NonSerialized]
        Vector3[,] mVertices;
        [NonSerialized]
        Vector3[,] mNormals;

        /// <summary>
        /// World distance covered by one repeat of each texture; GenerateSolid divides X and Y by
        /// it, so x = 109670 mm gives a main texture coordinate of 2.0.
        /// </summary>
        double mMainTextureSpacing = 54835;
        double mDetailTextureSpacing = 5164;

        int mSmoothingPasses;
        /// <summary>
        /// Seed for MidpointDisplace; it stays 0 until RegenerateTerrain is called, so the same
        /// parameters rebuild the same terrain, also after deserialisation.
        /// </summary>
        int mRandomSeed;
        /// <summary>
        /// Dirty flag read by Draw; field initializers are not run when the formatter restores a
        /// serializable object, which is why OnDeserializedMethod sets it again.
        /// </summary>
        [NonSerialized]
        bool mGenerateTerrain = true;

        /// <summary>
        /// Built by GenerateSolid; Draw uses it without a null check, so it relies on
        /// mGenerateTerrain being true before the first draw.
        /// </summary>
        [NonSerialized]
        RenderableSolid mRenderableSolid;

        System.Drawing.Color mFogColor = System.Drawing.Color.Gray;

        /// <summary>
        /// Exponent for MidpointDisplace: the noise range is multiplied by 2^-rough after each
        /// level, so 1.2 scales it by about 0.435 per level.
        /// </summary>
        double mRoughness = 1.2;
        /// <summary>
        /// Blend weight of the previous filtered sample in SmoothTerrain; 0 leaves heights
        /// unchanged.
        /// </summary>
        double mSmoothingFilter = 0.5;

        public Terrain()
        {
        }

        public string MainTextureFilename
        {
            get
            {
                // An empty string stands for no texture being set.
                string filename = "";
                if (mMainTexture != null)
                {
                    filename = mMainTexture.Filename;
                }
                return filename;
            }
        }

        public string DetailTextureFilename
        {
            get
            {
                string filename = "";
                if (mDetailTexture != null)
                {
                    filename = mDetailTexture.Filename;
                }
                return filename;
            }
        }

        /// <summary>
        /// Textures are applied in Draw on every frame rather than baked into the mesh, so
        /// replacing one does not set mGenerateTerrain.
        /// </summary>
        public Texture MainTexture
        {
            set { mMainTexture = value; }
        }

        public Texture DetailTexture
        {
            set { mDetailTexture = value; }
        }

        public double MainTextureSpacing
        {
            get { return mMainTextureSpacing; }
            set
            {
                // Only a real change marks the terrain for rebuild, so assigning the same value
                // again costs nothing; the other generation parameters follow the same pattern.
                if (mMainTextureSpacing != value)
                {
                    mMainTextureSpacing = value;
                    mGenerateTerrain = true;
                }
            }
        }

        public double DetailTextureSpacing
        {
            get { return mDetailTextureSpacing; }
            set
            {
                if (mDetailTextureSpacing != value)
                {
                    mDetailTextureSpacing = value;
                    mGenerateTerrain = true;
                }
            }
        }

        /// <summary>
        /// Stored only; changing it does not trigger regeneration.
        /// </summary>
        public System.Drawing.Color FogColor
        {
            get { return mFogColor; }
            set { mFogColor = value; }
        }

        public double Roughness
        {
            get
            {
                return mRoughness;
            }
            set
            {
                if (mRoughness != value)
                {
                    mRoughness = value;
                    mGenerateTerrain = true;
                }
            }
        }

        public double SmoothingFilter
        {
            get
            {
                return mSmoothingFilter;
            }
            set
            {
                if (mSmoothingFilter != value)
                {
                    mSmoothingFilter = value;
                    mGenerateTerrain = true;
                }
            }
        }

        public int SmoothingPasses
        {
            get
            {
                return mSmoothingPasses;
            }
            set
            {
                if (mSmoothingPasses != value)
                {
                    mSmoothingPasses = value;
                    mGenerateTerrain = true;
                }
            }
        }

        /// <summary>
        /// Forces Draw to rebuild mVertices, mNormals and mRenderableSolid, which are not
        /// serialised and so are null after loading.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            mGenerateTerrain = true;
        }

        /// <summary>
        /// The terrain box is derived from the model box before the model box grows by ModelBorder,
        /// so the terrain extent ignores that margin while flattening uses it. Must run before
        /// Generate, which reads all three boxes.
        /// </summary>
        public void InitialiseParameters(double baseHeight, Box modelBox)
        {
            mModelBox = modelBox;
            mTerrainBox = mModelBox;
            mTerrainBox.Inflate(InflateTerrain);
            mTerrainBorderBox = mTerrainBox;
            mTerrainBorderBox.Inflate(-TerrainBorder);
            mModelBox.Inflate(ModelBorder);
            mTerrainHeight = baseHeight;
        }

        /// <summary>
        /// Each call replaces every point with a fresh vector holding only X and Y, so heights from
        /// an earlier generation are discarded; the array itself is allocated once and reused.
        /// </summary>
        public void GenerateGridPoints()
        {
            // create grid reference points on z = 0 plane. all at equal intervals in x, y

            if(mVertices == null)
            {
                mVertices = new Vector3[GridSize, GridSize];
            }

            // Dividing by 256 rather than 255 leaves the last column one step short of the box's
            // max edge: a 256000 mm wide box gives deltaX = 1000, so X runs from MinPoint.X to
            // MinPoint.X + 255000.
            double deltaX = mTerrainBox.Size.X / 256.0;
            double deltaY = mTerrainBox.Size.Y / 256.0;

            for (int y = 0; y < GridSize; y++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    Vector3 vt = new Vector3();
                    vt.X = x * deltaX + mTerrainBox.MinPoint.X;
                    vt.Y = y * deltaY + mTerrainBox.MinPoint.Y;

                    mVertices[y, x] = vt;
                }
            }
        }

        /// <summary>
        /// Writes heights from the top-left square of a bitmap, whose side is the smaller image
        /// dimension, straight into mVertices[row, col].Z and returns that side; the side must not
        /// exceed GridSize, as it indexes mVertices directly.
        /// </summary>
        private int FillHeightList(System.Drawing.Bitmap heightmap)
        {
            int wh;
            if (heightmap.Width <= heightmap.Height)
            {
                wh = heightmap.Width;
            }
            else
            {
                wh = heightmap.Height;
            }

            // Locks only the wh by wh square in 32bpp ARGB, so each pixel occupies four bytes of
            // the copy.
            System.Drawing.Imaging.BitmapData data = heightmap.LockBits(new System.Drawing.Rectangle(0, 0, wh, wh), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            IntPtr ptr = data.Scan0;
            int size = data.Stride * data.Height;

            byte[] vs = new byte[size];

            System.Runtime.InteropServices.Marshal.Copy(ptr, vs, 0, size);

            int cnt = 0;

            for (int row = 0; row < wh; row++)
            {
                for (int col = 0; col < wh; col++)
                {
                    // Sums the four bytes of a pixel and integer-divides by 4, so Z ranges 0..255;
                    // bytes 10, 20, 30 and 255 give 315 / 4 = 78.
                    int heightvalue = vs[cnt * 4] + vs[cnt * 4 + 1] + vs[cnt * 4 + 2] + vs[cnt * 4 + 3];

                    mVertices[row, col].Z = heightvalue / 4;
                    cnt++;
                }
            }

            heightmap.UnlockBits(data);
            return wh;
        }

        /// <summary>
        /// Emits two triangles per grid cell with six unshared vertices, so 255 × 255 cells give
        /// 390150 vertices and sequential indices 0..390149; it needs mVertices and mNormals from
        /// Generate.
        /// </summary>
        public void GenerateSolid()
        {
            // add map height data into 3D solid, based on squares in grid
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> textureCoords = new List<Vector2>();
            List<Vector2> detailCoords = new List<Vector2>();
            List<uint> indices = new List<uint>();
            List<ArcEdge> faceEdges = null;
            List<Vector3> edgeColors = null;

            uint indexCnt = 0;

            // Both loops stop at GridSize - 1 because each cell reads its +1 neighbours in row and
            // column.
            for (int y = 0; y < GridSize - 1; y++)
            {
                for (int x = 0; x < GridSize - 1; x++)
                {
                    Vector3 vertex;

                    // first triangle                   
                    vertex = mVertices[y, x];
                    // The first triangle is (y,x), (y,x+1), (y+1,x) and the second is (y+1,x),
                    // (y,x+1), (y+1,x+1), so both share the diagonal and wind the same way in XY.
                    normals.Add(mNormals[y, x]);
                    vertices.Add(vertex);
                    // Texture coordinates come from world X and Y, not grid indices, so tiling
                    // depends on spacing and terrain size rather than GridSize.
                    textureCoords.Add(new Vector2(vertex.X / mMainTextureSpacing, vertex.Y / mMainTextureSpacing));
                    detailCoords.Add(new Vector2(vertex.X / mDetailTextureSpacing, vertex.Y / mDetailTextureSpacing));
                    indices.Add(indexCnt++);

                    vertex = mVertices[y, x + 1];
                    normals.Add(mNormals[y, x + 1]);
                    vertices.Add(vertex);
                    textureCoords.Add(new Vector2(vertex.X / mMainTextureSpacing, vertex.Y / mMainTextureSpacing));
                    detailCoords.Add(new Vector2(vertex.X / mDetailTextureSpacing, vertex.Y / mDetailTextureSpacing));
                    indices.Add(indexCnt++);

                    vertex = mVertices[y + 1, x];
                    normals.Add(mNormals[y + 1, x]);
                    vertices.Add(vertex);
                    textureCoords.Add(new Vector2(vertex.X / mMainTextureSpacing, vertex.Y / mMainTextureSpacing));
                    detailCoords.Add(new Vector2(vertex.X / mDetailTextureSpacing, vertex.Y / mDetailTextureSpacing));
                    indices.Add(indexCnt++);

                    // second triangle                  
                    vertex = mVertices[y + 1, x];
                    normals.Add(mNormals[y + 1, x]);
                    vertices.Add(vertex);
                    textureCoords.Add(new Vector2(vertex.X / mMainTextureSpacing, vertex.Y / mMainTextureSpacing));
                    detailCoords.Add(new Vector2(vertex.X / mDetailTextureSpacing, vertex.Y / mDetailTextureSpacing));
                    indices.Add(indexCnt++);

                    vertex = mVertices[y, x + 1];
                    normals.Add(mNormals[y, x + 1]);
                    vertices.Add(vertex);
                    textureCoords.Add(new Vector2(vertex.X / mMainTextureSpacing, vertex.Y / mMainTextureSpacing));
                    detailCoords.Add(new Vector2(vertex.X / mDetailTextureSpacing, vertex.Y / mDetailTextureSpacing));
                    indices.Add(indexCnt++);

                    vertex = mVertices[y + 1, x + 1];
                    normals.Add(mNormals[y + 1, x + 1]);
                    vertices.Add(vertex);
                    textureCoords.Add(new Vector2(vertex.X / mMainTextureSpacing, vertex.Y / mMainTextureSpacing));
                    detailCoords.Add(new Vector2(vertex.X / mDetailTextureSpacing, vertex.Y / mDetailTextureSpacing));
                    indices.Add(indexCnt++);
                }
            }

            // Without multitexturing the detail coordinates are dropped and only the main texture
            // coordinates reach the primitive.
            if (!Render.Impl.IsMultiTexturingSupported())
            {
                mRenderableSolid = Render.Factory.CreateRenderableSolid();
                mRenderableSolid.BuildPrimitive(RenderConst.PrimitiveType.TriangleList, vertices, normals, (List<System.Drawing.Color>)null, textureCoords, (List<Vector2>)null, indices, edgeColors, faceEdges, true);
            }
            else
            {
                mRenderableSolid = Render.Factory.CreateRenderableSolid();
                mRenderableSolid.BuildPrimitive(RenderConst.PrimitiveType.TriangleList, vertices, normals, (List<System.Drawing.Color>)null, textureCoords, detailCoords, indices, edgeColors, faceEdges, true);
            }
        }

        /// <summary>
        /// Rebuilding happens here, on the first draw after a change, so parameter setters stay
        /// cheap; the mesh is built around height zero and moved up by mTerrainHeight through the
        /// translation matrix.
        /// </summary>
        public void Draw(View3DControl view3DControl)
        {
            if (mGenerateTerrain)
            {
                Generate();
                GenerateSolid();
                mGenerateTerrain = false;
            }

            Matrix4 mat = Matrix4.Identity;
            mat.Translation = new Vector3(0, 0, mTerrainHeight);

            Render.Impl.SetLightingEnabled(true);
            Render.Impl.ApplyMaterial(mMainTexture, 1.0, mDetailTexture, System.Drawing.Color.FromArgb(255, 100, 100, 100), 32);
            mRenderableSolid.Draw(mat, System.Drawing.Color.White, System.Drawing.Color.Empty);
            // Undoing the material and render state keeps texture and lighting settings from
            // leaking into whatever is drawn next.
            Render.Impl.UnApplyMaterial();
            Render.Impl.ResetRenderStates();
        }

        /// <summary>
        /// For each point takes the neighbours left and right in its row and above and below in its
        /// column, falling back to the point itself off the grid, and combines the two spans with
        /// the Vector3 * operator before normalising; at an edge a span covers one cell instead of
        /// two. Generate calls it after scaling, so normals follow the final heights in
        /// millimetres.
        /// </summary>
        public void CalculateLightNormals()
        {
            if(mNormals == null)
            {
                mNormals = new Vector3[GridSize, GridSize];
            }

            Vector3 normal = new Vector3();

            for (int row = 0; row < GridSize; row++)
            {            
                for (int col = 0; col < GridSize; col++)
                {
                    Vector3 dx = new Vector3();                   
                    Vector3 dz = new Vector3();
                    Vector3 s = new Vector3();
                    Vector3 t = new Vector3();

                    // include boundary checks
                    if (ValueExists(col - 1, row))
                    {
                        dx = mVertices[row, (col - 1)];
                    }
                    else
                    {
                        dx = mVertices[row, col];
                    }

                    if (ValueExists(col + 1, row))
                    {
                        s = mVertices[row, (col + 1)];
                    }
                    else
                    {
                        s = mVertices[row, col];
                    }

                    if (ValueExists(col, (row - 1)))
                    {
                        dz = mVertices[(row - 1), col];
                    }
                    else
                    {
                        dz = mVertices[row, col];
                    }

                    if (ValueExists(col, (row + 1)))
                    {
                        t = mVertices[(row + 1), col];
                    }
                    else
                    {
                        t = mVertices[row, col];
                    }

                    normal = (s - dx) * (t - dz);           
                    normal.Normalize();

                    mNormals[row, col] = normal;                 
                }
            }
        }

        /// <summary>
        /// True only for indices 0..255 on both axes.
        /// </summary>
        private bool ValueExists(int coordX, int coordY)
        {
            if ((coordX >= 0) && (coordY >= 0) && (coordX < GridSize) && (coordY < GridSize))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Diamond-square style displacement over the whole grid with indices wrapped modulo
        /// GridSize, so opposite edges act as neighbours. The noise range starts at 128 and is
        /// scaled by 2^-rough after each level, and a fixed seed reproduces the same heights. It
        /// finishes by normalising heights to 0..1.
        /// </summary>
        private void MidpointDisplace(double rough)
        {

            int modDX, modDY, newX, newY, dDiamondX, dDiamondY;
            int dDim = GridSize;
            double mRand = dDim / 2.0;
            
            Random rand = new Random(mRandomSeed);

            double mRoughFunc = Math.Pow(2, -rough);

            while (dDim > 0)
            {
                for (int y = 0; y < GridSize; y += dDim)
                {
                    for (int x = 0; x < GridSize; x += dDim)
                    {
                        // The first loop sets each square's centre from its four corners plus
                        // noise; with dDim = 256 the only square is at (0,0) and all its corners
                        // wrap back to (0,0), so the centre (128,128) becomes that corner plus
                        // noise.
                        modDX = (x + dDim) % GridSize;
                        modDY = (y + dDim) % GridSize;
                        newX = x + dDim / 2;
                        newY = y + dDim / 2;

                        mVertices[newY, newX].Z = (mVertices[y, x].Z + mVertices[modDY, x].Z + mVertices[y, modDX].Z + mVertices[modDY, modDX].Z) / 4.0 + rand.NextDouble(-(mRand / 2.0), (mRand / 2.0));
                    }
                }

                // diamond step
                for (int y = 0; y < GridSize; y += dDim)
                {
                    for (int x = 0; x < GridSize; x += dDim)
                    {
                        modDX = (x + dDim) % GridSize;
                        modDY = (y + dDim) % GridSize;
                        newX = x + dDim / 2;
                        newY = y + dDim / 2;
                        // Wraps the left and upper neighbours: with x = 0 and dDim = 256,
                        // dDiamondX = (0 - 128 + 256) % 256 = 128.
                        dDiamondX = ((x - dDim / 2) + GridSize) % GridSize;
                        dDiamondY = ((y - dDim / 2) + GridSize) % GridSize;

                        // Sets the left and top edge midpoints of each square from that edge's two
                        // corners, the neighbouring centre across the edge (wrapped) and this
                        // square's centre.
                        mVertices[newY, x].Z = (mVertices[y, x].Z + mVertices[modDY, x].Z + mVertices[newY, dDiamondX].Z + mVertices[newY, newX].Z) / 4.0 + rand.NextDouble(-(mRand / 2.0), (mRand / 2.0));
                        mVertices[y, newX].Z = (mVertices[y, x].Z + mVertices[y, modDX].Z + mVertices[dDiamondY, newX].Z + mVertices[newY, newX].Z) / 4.0 + rand.NextDouble(-(mRand / 2.0), (mRand / 2.0));
                    }
                }

                // At dDim = 1 the half step is 0, so the last level re-averages each point with
                // its neighbours instead of filling new points; halving again gives 0 and ends the
                // loop.
                dDim = dDim / 2;
                mRand = mRand * mRoughFunc;
            }

            NormalizeTerrain();
        }

        /// <summary>
        /// Rescales all heights linearly to 0..1; with min -30 and max 50, a height of 10 becomes
        /// (10 + 30) / 80 = 0.5.
        /// </summary>
        private void NormalizeTerrain()
        {
            double maxAltitude = double.NegativeInfinity;
            double minAltitude = double.PositiveInfinity;
            double altitudeRange = 0;

            foreach (Vector3 v in mVertices)
            {
                if (v.Z > maxAltitude)
                {
                    maxAltitude = v.Z;
                }
                if (v.Z < minAltitude)
                {
                    minAltitude = v.Z;
                }
            }

            // A flat grid would divide by zero, so it is left as it is.
            if(maxAltitude <= minAltitude)
            {
                return;
            }

            // find the range of the altitude
            altitudeRange = maxAltitude - minAltitude;

            // for each vertex in the terrain
            for (int z = 0; z < GridSize; z++)
            {
                for (int x = 0; x < GridSize; x++)
                {
                    // get the height value to a range between 0..1
                    // divide by altitude range
                    mVertices[z, x].Z = (double)(mVertices[z, x].Z - minAltitude) / altitudeRange;
                }
            }
        }

        /// <summary>
        /// Strict comparisons, so a point exactly on the grown model box edge counts as outside.
        /// </summary>
        private bool WithinModelBox(double coordX, double coordY)
        {
            if ((coordX > mModelBox.MinPoint.X) && (coordY > mModelBox.MinPoint.Y) && (coordX < mModelBox.MaxPoint.X) && (coordY < mModelBox.MaxPoint.Y))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Euclidean distance in the XY plane from a point to the box footprint, 0 inside or on it;
        /// a box spanning 0..10 in X and Y with point (13, 14) gives offsets (3, 4) and distance 5.
        /// </summary>
        private double DistanceToBox(Box boundingBox, double coordX, double coordY)
        {
            Vector2 toVertex;

            if (coordX < boundingBox.MinPoint.X)
            {
                toVertex.X = boundingBox.MinPoint.X - coordX;
            }
            else if (coordX > boundingBox.MaxPoint.X)
            {
                toVertex.X = coordX - boundingBox.MaxPoint.X;
            }
            else
            {
                toVertex.X = 0;
            }

            if (coordY < boundingBox.MinPoint.Y)
            {
                toVertex.Y = boundingBox.MinPoint.Y - coordY;
            }
            else if (coordY > boundingBox.MaxPoint.Y)
            {
                toVertex.Y = coordY - boundingBox.MaxPoint.Y;
            }
            else
            {
                toVertex.Y = 0;
            }

            double distance = toVertex.Length();

            return distance;
        }

        /// <summary>
        /// Moves the terrain without rebuilding, since the offset is applied only as the
        /// translation in Draw.
        /// </summary>
        public void SetTerrainElevation(double elevation)
        {
            mTerrainHeight = elevation;
        }

        /// <summary>
        /// The order matters: smoothing works on the 0..1 heights from MidpointDisplace, flattening
        /// and edge rounding expect that normalised scale (BorderHeight is -1), and scaling to
        /// millimetres comes before the normals so they match the drawn heights.
        /// </summary>
        public void Generate()
        {
            GenerateGridPoints();
            MidpointDisplace(mRoughness);
            SmoothTerrain(mSmoothingFilter, mSmoothingPasses);
            FlattenModelArea();
            RoundTerrainEdges();

            for (int row = 0; row < GridSize; row++)
            {
                for (int col = 0; col < GridSize; col++)
                {
                    // A normalised 1.0 becomes 50000 mm and the border value -1 becomes -50000 mm.
                    mVertices[row, col].Z *= ScaleTerrainHeight;
                }
            }

            CalculateLightNormals();
        }

        /// <summary>
        /// Levels the terrain under the model: heights are shifted so the average over grid points
        /// inside the grown model box becomes 0, then multiplied by a weight that is 0 inside the
        /// box and rises to 1 at SmoothingDistance away.
        /// </summary>
        private void FlattenModelArea()
        {
            double averageHeight = 0;
            List<double> nodeHeights = new List<double>();

            for (int row = 0; row < GridSize; row++)
            {
                for (int col = 0; col < GridSize; col++)
                {
                    Vector3 vertex = mVertices[row, col];
                    if (DistanceToBox(mModelBox, vertex.X, vertex.Y) == 0)
                    {
                        nodeHeights.Add(mVertices[row, col].Z);
                    }
                }
            }

            // Average throws InvalidOperationException when no grid point lies in or on the model
            // box.
            averageHeight = nodeHeights.Average();

            for (int row = 0; row < GridSize; row++)
            {
                for (int col = 0; col < GridSize; col++)
                {
                    Vector3 vertex = mVertices[row, col];
                    double distance = DistanceToBox(mModelBox, vertex.X, vertex.Y) / SmoothingDistance;
                    if (distance > 1)
                    {
                        distance = 1;
                    }

                    // taper height from nodes to borders - hermite interpolation
                    distance = ((3 * distance * distance) - (2 * distance * distance * distance));

                    // For example 10000 mm from the box gives t = 0.5 and weight 3(0.25) -
                    // 2(0.125) = 0.5, so half the difference from the average remains; inside the
                    // box the weight is 0 and the height becomes exactly 0.
                    mVertices[row, col].Z = (mVertices[row, col].Z - averageHeight) * distance;
                }
            }
        }

        /// <summary>
        /// Blends heights toward BorderHeight outside the border box with weight w = 1 - t², where
        /// t is the distance beyond the box divided by TerrainBorderSmoothing and clamped to 0..1;
        /// inside the box w = 1 and heights are kept.
        /// </summary>
        private void RoundTerrainEdges()
        {
            for (int row = 0; row < GridSize; row++)
            {
                for (int col = 0; col < GridSize; col++)
                {
                    Vector3 vertex = mVertices[row, col];
                    double distance = DistanceToBox(mTerrainBorderBox, vertex.X, vertex.Y) / TerrainBorderSmoothing;

                    if (distance > 1)
                    {
                        distance = 1;
                    }

                    if (distance < 0)
                    {
                        distance = 0;
                    }
                    distance = (1.0 - (distance * distance));

                    // At 50000 mm out t = 0.5 and w = 0.75, so Z becomes 0.75 Z - 0.25; at 100000
                    // mm or more Z becomes -1.
                    mVertices[row, col].Z = ((mVertices[row, col].Z * distance) + (BorderHeight * (1 - distance)));
                }
            }
        }

        /// <summary>
        /// Each pass sweeps a one-pole filter along rows and then columns, setting each height to
        /// filter × the previous filtered height + (1 - filter) × its own; with filter 0.5 a step
        /// from 0 to 1 becomes 0.5 at the first point after it. Zero passes, the default, leave the
        /// grid untouched.
        /// </summary>
        private void SmoothTerrain(double filter, int numberOfPasses)
        {
            for (int passes = 0; passes < numberOfPasses; passes++)
            {
                // x - filter across one way

                for (int z = 0; z < GridSize; z++)
                {
                    double v = mVertices[z, 0].Z;

                    for (int x = 0; x < 255; x++)
                    {
                        mVertices[z, x].Z = (filter * v) + ((1.0 - filter) * mVertices[z, x].Z);
                        v = mVertices[z, x].Z;
                    }
                }

                // x - other way

                for (int z = 255; z > 0; z--)
                {
                    double v = mVertices[z, 0].Z;

                    for (int x = 0; x < 255; x++)
                    {
                        mVertices[z, x].Z = (filter * v) + ((1.0 - filter) * mVertices[z, x].Z);
                        v = mVertices[z, x].Z;
                    }
                }

                // y - filter across one way

                for (int x = 0; x < GridSize; x++)
                {
                    double v = mVertices[0, x].Z;

                    for (int z = 0; z < 255; z++)
                    {
                        mVertices[z, x].Z = (filter * v) + ((1.0 - filter) * mVertices[z, x].Z);
                        v = mVertices[z, x].Z;
                    }
                }

                // y - other way

                for (int x = 255; x > 0; x--)
                {
                    double v = mVertices[0, x].Z;

                    for (int z = 0; z < 255; z++)
                    {
                        mVertices[z, x].Z = (filter * v) + ((1.0 - filter) * mVertices[z, x].Z);
                        v = mVertices[z, x].Z;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the seed so the next Draw builds a different terrain; the cast keeps only the
        /// low 32 bits of the file time in the default unchecked context.
        /// </summary>
        public void RegenerateTerrain()
        {
            mGenerateTerrain = true;
            mRandomSeed = (int)DateTime.Now.ToFileTime();
        }
    }

    public static class RandomNumberExtension
    {
        /// <summary>
        /// Uniform value in [min, max) scaled from Random.NextDouble; with min -64, max 64 and a
        /// draw of 0.25 it returns -32.
        /// </summary>
        public static double NextDouble(this Random random, double min, double max)
        {
            return min + (random.NextDouble() * (max - min));
        }
    }
}
