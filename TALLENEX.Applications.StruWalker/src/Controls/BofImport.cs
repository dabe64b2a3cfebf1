/*
 * Builds a StruWalkerModel from a binary file of tagged shape records, then deletes that file.
 * ReadBofFile walks the stream: a leading Int32 total, then one record per 's' tag holding
 * vertices ('v'), faces ('i' with 'f' entries) and optional color, name, area and volume tags.
 * ReadVertices and ReadIndices parse the mesh parts and check each count against the bytes
 * remaining. Each valid record becomes a Body and Entity with a fixed rotation, and progress goes
 * through the inherited background worker. AsynchronousReadBofFile must set the file name before
 * the worker runs, since the reader depends on it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Imports;

namespace TALLENEX.Applications.StruWalker.Controls
{
    internal class BofImport : BaseImport
    {
        /// <summary>
        /// Path read by ReadBofFile; set only in AsynchronousReadBofFile.
        /// </summary>
        private string mFileName;
        /// <summary>
        /// Passed to the new model; left at its default by the one-argument constructor.
        /// </summary>
        private StruWalkerModel.ModelSource mSource;

        public BofImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        public BofImport(bool importToExistingDocument, StruWalkerModel.ModelSource source)
            : base(importToExistingDocument)
        {
            mSource = source;
        }
        public BofImport(bool importToExistingDocument,bool useAlternateImportHandling,StruWalkerModel.ModelSource source)
            : base(importToExistingDocument,useAlternateImportHandling)
        {
            mSource = source;
        }

        protected override StruWalkerModel LoadModel()
        {
            return ReadBofFile();
        }

        public void AsynchronousReadBofFile(string filename)
        {
            // Stored before RunWorkerAsync because the worker's read uses this field.
            mFileName = filename;
            mBackgroundWorker.RunWorkerAsync();
        }

        private StruWalkerModel ReadBofFile()
        {            
            StruWalkerModel lvModel = new StruWalkerModel(mSource);           
            // A fresh identifier is generated only when the model doesn't already supply one.
            if (string.IsNullOrEmpty(lvModel.Identifier))
            {
                lvModel.Identifier = Guid.NewGuid().ToString();
            }
            // The ".bof" text is removed anywhere in the path before the extension is stripped,
            // e.g. C:\tmp\beam.bof gives "beam" and a.bof.tmp gives "a".
            lvModel.Name = Path.GetFileNameWithoutExtension(mFileName.Replace(".bof", string.Empty));
            // Declares the attributes that the optional 'n', 'a' and 'v' tags fill in below.
            lvModel.AddAttributeDefinition("Name", typeof(string));
            lvModel.AddAttributeDefinition("Area", typeof(float));
            lvModel.AddAttributeDefinition("Volume", typeof(float));
            using (FileStream fs = new FileStream(mFileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs, System.Text.Encoding.ASCII))
                {
                    int assemblyCount = 0;
                    // Expected record count, used only as the progress denominator.
                    int totalCount = reader.ReadInt32();
                    // Reads records while the next character is 's'; any other character or the
                    // end of the stream stops the loop.
                    while (reader.PeekChar() == 's')
                    {
                        if (reader.ReadChar() == 's')
                        {
                            List<Vector3> vertices = new List<Vector3>();
                            List<List<int>> indices = new List<List<int>>();
                            // Each tag character is consumed even when it doesn't match, so a
                            // record missing its 'v' or 'i' tag leaves that list empty.
                            if (reader.ReadChar() == 'v')
                            {
                                vertices = ReadVertices(reader);
                            }
                            if (reader.ReadChar() == 'i')
                            {
                                indices = ReadIndices(reader);
                            }                            
                            // Records with no vertices or no faces add no entity but still count
                            // toward progress.
                            if (vertices.Count > 0 && indices.Count > 0)
                            {
                                // Duplicate points collapse to one, as Vector3 equality defines
                                // it, and faces are renumbered into this list; e.g. vertices [A,
                                // B, A] become [A, B] and face [0, 1, 2] becomes [0, 1, 0].
                                List<Vector3> distinctVertices = vertices.Distinct().ToList();
                                foreach (List<int> face in indices)
                                {
                                    for (int i = 0; i < face.Count; i++)
                                    {
                                        int vertexIndex = face[i];
                                        // Checked against the original list, before remapping, so
                                        // one bad index fails the whole read.
                                        if (vertexIndex < 0 || vertexIndex >= vertices.Count)
                                        {
                                            throw new InvalidDataException("Face index out of range.");
                                        }
                                        face[i] = distinctVertices.IndexOf(vertices[vertexIndex]);
                                    }
                                }
                                Color shapeColor = Color.White;
                                // Color is optional and defaults to white.
                                if (reader.PeekChar() == 'c')
                                {
                                    if (reader.ReadChar() == 'c')
                                    {
                                        float red = reader.ReadSingle();
                                        // Components are read as 0–1 fractions and truncated, e.g.
                                        // 0.5 × 255 = 127.5 becomes 127.
                                        byte byteRed = (byte)(red * 255);
                                        float green = reader.ReadSingle();
                                        byte byteGreen = (byte)(green * 255);
                                        float blue = reader.ReadSingle();
                                        byte byteBlue = (byte)(blue * 255);
                                        shapeColor = Color.FromArgb(byteRed, byteGreen, byteBlue);
                                    }                                    
                                }
                                FacetedSolid fs2 = new FacetedSolid(distinctVertices, indices);
                                Body newBody = new Body(lvModel, fs2);
                                Matrix4 t = Matrix4.Identity;
                                double[] eulerAngles = new double[3];
                                t.Matrix3.GetEulerAnglesZYX(out eulerAngles[0], out eulerAngles[1],out eulerAngles[2]);
                                // Starting from identity, only the first ZYX Euler angle is
                                // replaced with π/2, so every entity gets the same fixed rotation
                                // rather than one read from the file.
                                eulerAngles[0] = Math.PI / 2;
                                t.Matrix3 = Matrix3.EulerAnglesZYX(eulerAngles[0], eulerAngles[1], eulerAngles[2]);
                                Entity newEntity = new Entity(lvModel, newBody, t);
                                newEntity.SetInitialColor(shapeColor);
                                // The name, area and volume tags are each optional but are only
                                // picked up in this order.
                                if (reader.PeekChar() == 'n')
                                {
                                    if (reader.ReadChar() == 'n')
                                    {
                                        // The name length is an Int16 character count, followed by
                                        // that many ASCII characters.
                                        int nameLength = reader.ReadInt16();
                                        newEntity.SetAttribute<string>("Name", new string(reader.ReadChars(nameLength)));
                                    }
                                }
                                if (reader.PeekChar() == 'a')
                                {
                                    if (reader.ReadChar() == 'a')
                                    {
                                        newEntity.SetAttribute<float>("Area", reader.ReadSingle());
                                    }
                                }
                                if (reader.PeekChar() == 'v')
                                {
                                    if (reader.ReadChar() == 'v')
                                    {
                                        newEntity.SetAttribute<float>("Volume", reader.ReadSingle());
                                    }
                                }
                                newEntity.SetDisplayDefaults();
                                lvModel.AddEntity(newEntity);
                            }
                            assemblyCount++;
                            // Scaled to at most 99, e.g. record 5 of 10 gives 5 × 99 / 10 = 49.5,
                            // truncated to 49.
                            int progress = (int)(assemblyCount * 99f / totalCount);
                            mBackgroundWorker.ReportProgress(progress, string.Empty);
                        }
                    }
                }
            }
            // The source file is deleted only after a full read; an exception earlier skips this.
            if (File.Exists(mFileName))
            {
                File.Delete(mFileName);
            }
            return lvModel;
        }

        private List<Vector3> ReadVertices(BinaryReader reader)
        {
            List<Vector3> vertices = new List<Vector3>();
            int noOfVertices = reader.ReadInt32();
            // Rejects a count larger than the remaining bytes can hold at 24 bytes per vertex,
            // e.g. 240 bytes left allows at most 10; a negative count passes and yields an empty
            // list.
            if (noOfVertices > (reader.BaseStream.Length - reader.BaseStream.Position) / (3 * sizeof(double)))
            {
                throw new InvalidDataException("Vertex count exceeds file size.");
            }

            if (noOfVertices > 0)
            {
                for (int i = 0; i < noOfVertices; i++)
                {
                    vertices.Add(new Vector3(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                }
            }
            return vertices;
        }

        private List<List<int>> ReadIndices(BinaryReader reader)
        {
            List<List<int>> indices = new List<List<int>>();
            int noOfIndexStrings = reader.ReadInt32();
            if (noOfIndexStrings > 0)
            {
                for (int i = 0; i < noOfIndexStrings; i++)
                {
                    // Entries not tagged 'f' are skipped but still use up one of the counted
                    // slots.
                    if (reader.ReadChar() == 'f')
                    {
                        List<int> faceindices = new List<int>();
                        int noOfIndices = reader.ReadInt32();
                        // Same remaining-bytes check, at 4 bytes per index.
                        if (noOfIndices > (reader.BaseStream.Length - reader.BaseStream.Position) / sizeof(int))
                        {
                            throw new InvalidDataException("Index count exceeds file size.");
                        }
                        for (int j = 0; j < noOfIndices; j++)
                        {
                            faceindices.Add(reader.ReadInt32());
                        }
                        indices.Add(faceindices);
                    }
                }
            }
            return indices;
        }
    }
}
