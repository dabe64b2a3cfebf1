/*
 * Reads a line-based text file of faceted solids into a StruWalkerModel, which can also be started
 * on the base class's background worker. Marker lines open and close sections: "-Solid"/"--Solid",
 * "-Verts"/"--Verts", "-Indices"/"--Indices" and "-Face"/"--Face". Vertex lines fill mVerts, and
 * index lines fill the current face list in mFaceIndices. When a solid closes, those buffers
 * become a Body on a white Entity. The model, reader and buffers are instance fields, so an
 * instance parses one file at a time. A fixed set of grid levels and grid lines is then added to
 * every model, whatever the file holds.
 */
namespace TALLENEX.Applications.StruWalker.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using TALLENEX.Shared.Geometry;
    using TALLENEX.Shared.Geometry.SolidModel;

    internal class TswImport : BaseImport
    {
        // Class variables //
        private List<Vector3> mVerts = new List<Vector3>();

        private List<List<int>> mFaceIndices = new List<List<int>>();

        private StruWalkerModel mModel = null;

        private int mFileVersion = 0;

        /// <summary>
        /// Position of the face that index lines go into; -1 means no "-Face" marker has been seen
        /// in the current solid yet.
        /// </summary>
        private int mFaceIndex = -1;

        private string mFileName;

        private StreamReader mReader;

        public TswImport(bool importToExistingDocument) : base(importToExistingDocument)
        {
        }
        public TswImport(bool importToExistingDocument, bool useAlternateImportHandling) : base(importToExistingDocument, useAlternateImportHandling)
        {
        }

        protected override StruWalkerModel LoadModel()
        {
            // mFileName is only set by AsynchronousReadTswFile, so that call must come before this
            // one.
            return this.ReadTswFile(mFileName);
        }

        public void AsynchronousReadTswFile(string filename)
        {
            this.mFileName = filename;
            this.mBackgroundWorker.RunWorkerAsync();
        }
        public StruWalkerModel ReadTswFile(string filename)
        {
            mModel = new StruWalkerModel();
            mModel.Name = Path.GetFileNameWithoutExtension(filename);
            string currentLine = string.Empty;
            mReader = new StreamReader(filename);
            bool inVerts = false;
            bool inIndices = false;
            bool inFace = false;
            while ((currentLine = mReader.ReadLine()) != null)
            {

                // Starting a solid discards the previous solid's vertices and faces, because face
                // indices are positions in the current solid's vertex list.
                if (currentLine == "-Solid")
                {
                    mVerts = null;
                    mVerts = new List<Vector3>();
                    mFaceIndices.Clear();
                    mFaceIndex = -1;
                }
                else if (currentLine == "--Solid" && mVerts.Count > 0 && mFaceIndices.Count > 0)
                {
                    Body bd = CreateBody(mVerts, mFaceIndices, false);
                    Entity entity = new Entity(mModel, bd, Matrix4.Identity);
                    entity.SetInitialColor(Color.White);
                    entity.SetDisplayDefaults();
                    mModel.AddEntity(entity);
                }

                // Closing flags are cleared before data is read, so a closing marker line is never
                // parsed as a number.
                if (currentLine == "--Verts")
                {
                    inVerts = false;
                }
                else if (currentLine == "--Indices")
                {
                    inIndices = false;
                }
                else if (currentLine == "--Face")
                {
                    inFace = false;
                }

                // Index lines are only parsed inside a "-Face" block within "-Indices" and outside
                // "-Verts". Any other line that is not a marker is ignored.
                if (inVerts && !inIndices)
                {
                    ReadVert(currentLine);
                }
                else if (!inVerts)
                {
                    if (inIndices)
                    {
                        if (inFace)
                        {
                            ReadIndices(currentLine);
                        }
                    }
                }
                // Opening flags are set after data is read, so the marker line itself is not
                // parsed. The data starts on the next line.
                if (currentLine == "-Verts")
                {
                    inVerts = true;
                }
                else if (currentLine == "-Indices")
                {
                    inIndices = true;
                }
                else if (currentLine == "-Face")
                {
                    inFace = true;
                    // Each face gets its own index list, and later index lines go into the newest
                    // one.
                    mFaceIndex++;
                    mFaceIndices.Add(new List<int>());
                }
            }
            mReader.Close();
            // Levels at 0 and 1000 and seven fixed lines are added to every model, whatever the
            // file contains.
            mModel.Grid.Display = true;
            mModel.Grid.GridLevels.Add("Base Level", 0.0);
            mModel.Grid.GridLevels.Add("Level 1", 1000.0);
            mModel.Grid.AddGridLine(
                    "Line Label 1", new Vector3(2000, 2000, 2000), new Vector3(3000, 3000, 3000));
            mModel.Grid.AddGridLine(
                    "Line Label 2", new Vector3(1000, 1000, 1000), new Vector3(1000, 1000, 2000));
            mModel.Grid.AddGridLine(
                    "Line Label 3", new Vector3(1000, 1000, 1000), new Vector3(1000, 2000, 1000));
            mModel.Grid.AddGridLine(
                    "Line Label 4", new Vector3(1000, 1000, 1000), new Vector3(2000, 1000, 1000));
            mModel.Grid.AddGridLine(
                    "Line Label 5", new Vector3(0, 0, 0), new Vector3(0, 1000, 1000));
            mModel.Grid.AddGridLine(
                    "Line Label 6", new Vector3(0, 0, 0), new Vector3(1000, 0, 1000));
            mModel.Grid.AddGridLine(
                    "Line Label 7", new Vector3(0, 0, 0), new Vector3(1000, 1000, 0));

            return mModel;
        }

        private void ReadVert(string currentLine)
        {
            // Empty fields are dropped and only the first three are used. For example, "1.5,,2,3"
            // gives (1.5, 2, 3). A line with fewer than three numbers throws.
            string[] currentVert = currentLine.Split(new char[] { ','}, StringSplitOptions.RemoveEmptyEntries);
            var x = Convert.ToDouble(currentVert[0], CultureInfo.InvariantCulture);
            var y = Convert.ToDouble(currentVert[1], CultureInfo.InvariantCulture);
            var z = Convert.ToDouble(currentVert[2], CultureInfo.InvariantCulture);
            Vector3 v = new Vector3(x, y, z);
            mVerts.Add(v);
        }

        private void ReadIndex(string currentLine)
        {
            int v = Convert.ToInt32(currentLine);
        }

        private void ReadIndices(string currentLine)
        {
            // Convert.ToInt32 uses the current culture and throws on text that is not a whole
            // number.
            int v = Convert.ToInt32(currentLine);
            mFaceIndices[mFaceIndex].Add(v);
        }

        private Body CreateBody(List<Vector3> vertices, List<List<int>> faces, bool isSolid)
        {          
            // When true, the faceted data is turned into a B-rep solid without stitching. The
            // reader always passes false, so it always keeps a FacetedSolid.
            if (isSolid)
            {
                BrepSolid newSolid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
                Body bd = new Body(mModel, newSolid, true);
                return bd;
            }
          
            Body b = new Body(mModel, new FacetedSolid(vertices, faces));
            return b;
        }

        private void OptimiseVertexIndexBuffers()
        {
            // Create a copy of the vertex buffer that only contains unique vertices,
            // then update the face indices to point into it.

            List<Vector3> newVertexBuffer = new List<Vector3>(mVerts.Distinct()); // Only uses the default equality comparer

            // iterate through the faces, and update the index pointing to each unique vertex, now in the 'new' vertex buffer
            foreach (var face in mFaceIndices)
            {
                for (int i = 0; i < face.Count; i++)
                {
                    Vector3 vertex = mVerts[face[i]];
                    // IndexOf returns the first equal vertex in the deduplicated list. For
                    // example, vertices [A, B, A] with a face [0, 1, 2] become [A, B] with the
                    // face [0, 1, 0].
                    face[i] = newVertexBuffer.IndexOf(vertex);
                }
            }
            mVerts = newVertexBuffer; //return the 'new' collection of vertices to the vertex buffer
        }
    }
}
