using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Imports a VRML 2.0 file, such as the one the CIS/2 converter writes. Every Shape whose
    /// geometry is an IndexedFaceSet or an IndexedLineSet becomes an entity, placed by the
    /// Transform nodes above it and coloured by its Material; a Shape reached twice through USE
    /// gives two entities. Other geometry nodes are passed over.
    /// </summary>
    internal class VrmlImport : BaseImport
    {
        private const string NameAttributeKey = "Name";

        private string mFileName;
        private string mHtmlPath;
        private double mScale = 1.0;
        private StruWalkerModel mModel;

        public VrmlImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        public VrmlImport(bool importToExistingDocument, bool useAlternateImportHandling)
            : base(importToExistingDocument, useAlternateImportHandling)
        {
        }

        /// <summary>
        /// The scale turns the file's units into millimetres; htmlPath is the converter's summary
        /// page that goes with the file, or null for a plain VRML file.
        /// </summary>
        public void AsynchronousReadVrmlFile(string vrmlName, string htmlPath, double scale)
        {
            // LoadModel runs on the worker and reads these fields, so they are set first.
            mFileName = vrmlName;
            mHtmlPath = htmlPath;
            mScale = scale;
            mBackgroundWorker.RunWorkerAsync();
        }

        protected override StruWalkerModel LoadModel()
        {
            // A file that does not parse throws here, and the worker reports the message.
            VrmlParser parser = new VrmlParser();
            parser.ReadVrmlFile(mFileName);

            mModel = new StruWalkerModel();
            mModel.Name = Path.GetFileNameWithoutExtension(mFileName);
            mModel.ModelScale = Vector3.One * mScale;
            mModel.AddAttributeDefinition(NameAttributeKey, typeof(string));

            for (int i = 0; i < parser.Nodes.Count; i++)
            {
                ProcessNode(parser.Nodes[i], Matrix4.Identity, string.Empty);
                mBackgroundWorker.ReportProgress((int)(100.0 * (i + 1) / parser.Nodes.Count));
            }

            return mModel;
        }

        /// <summary>
        /// A node's DEF name is handed down to the shapes beneath it unless one of them has its own.
        /// </summary>
        private void ProcessNode(VrmlNode node, Matrix4 transform, string name)
        {
            if (!string.IsNullOrEmpty(node.NodeName))
            {
                name = node.NodeName;
            }

            switch (node.NodeType)
            {
                case "Transform":
                    ProcessChildren(node, transform * TransformMatrix(node), name);
                    break;
                case "Group":
                case "Anchor":
                case "Billboard":
                case "Collision":
                    ProcessChildren(node, transform, name);
                    break;
                case "Shape":
                    ProcessShape(node, transform, name);
                    break;
            }
        }

        private void ProcessChildren(VrmlNode node, Matrix4 transform, string name)
        {
            List<VrmlNode> children = node.GetChildNodeList("children");
            if (children != null)
            {
                foreach (VrmlNode child in children)
                {
                    ProcessNode(child, transform, name);
                }
            }
        }

        /// <summary>
        /// Translation × Centre × Rotation × ScaleOrientation × Scale × -ScaleOrientation × -Centre,
        /// as VRML defines a Transform; missing fields take their defaults.
        /// </summary>
        private static Matrix4 TransformMatrix(VrmlNode node)
        {
            Vector3 translation = VectorField(node, "translation", Vector3.Zero);
            Vector3 centre = VectorField(node, "center", Vector3.Zero);
            Vector3 scale = VectorField(node, "scale", Vector3.One);
            Matrix3 rotation = RotationField(node, "rotation");
            Matrix3 scaleOrientation = RotationField(node, "scaleOrientation");
            Matrix3 inverseScaleOrientation = scaleOrientation;
            inverseScaleOrientation.Transpose();

            return Matrix4.TranslationMatrix(translation + centre)
                * Matrix4.RotationMatrix(rotation * scaleOrientation)
                * Matrix4.ScaleMatrix(scale)
                * Matrix4.RotationMatrix(inverseScaleOrientation)
                * Matrix4.TranslationMatrix(-centre);
        }

        private static Vector3 VectorField(VrmlNode node, string fieldId, Vector3 defaultValue)
        {
            VrmlElement element = node.GetElement(fieldId);
            return element != null ? element.FieldValue.Vector3Value : defaultValue;
        }

        /// <summary>
        /// A rotation field holds an axis and an angle in radians.
        /// </summary>
        private static Matrix3 RotationField(VrmlNode node, string fieldId)
        {
            VrmlElement element = node.GetElement(fieldId);
            if (element == null)
            {
                return Matrix3.Identity;
            }

            Vector4 axisAngle = element.FieldValue.Vector4Value;
            Vector3 axis = new Vector3(axisAngle.X, axisAngle.Y, axisAngle.Z);
            if (axis.Length() == 0.0)
            {
                return Matrix3.Identity;
            }
            return Matrix3.AxisAngleRotation(axis.GetNormalizedCopy(), axisAngle.W);
        }

        private void ProcessShape(VrmlNode shape, Matrix4 transform, string name)
        {
            VrmlNode geometry = shape.GetChildNode("geometry");
            if (geometry == null || (geometry.NodeType != "IndexedFaceSet" && geometry.NodeType != "IndexedLineSet"))
            {
                return;
            }

            VrmlNode coordinate = geometry.GetChildNode("coord");
            VrmlElement coordIndex = geometry.GetElement("coordIndex");
            if (coordinate == null || coordIndex == null || coordinate.GetElement("point") == null)
            {
                return;
            }

            List<Vector3> vertices = coordinate.GetElement("point").FieldValue.Vector3ListValue;

            // Each index list ends at -1 or at the end of the field.
            List<List<int>> polygons = new List<List<int>>();
            List<int> polygon = new List<int>();
            foreach (int index in coordIndex.FieldValue.IntListValue)
            {
                if (index < 0)
                {
                    if (polygon.Count > 0)
                    {
                        polygons.Add(polygon);
                    }
                    polygon = new List<int>();
                }
                else
                {
                    polygon.Add(index);
                }
            }
            if (polygon.Count > 0)
            {
                polygons.Add(polygon);
            }

            if (vertices.Count == 0 || polygons.Count == 0)
            {
                return;
            }

            // Faces go in as polygons, lines as edge sections.
            FacetedSolid solid = geometry.NodeType == "IndexedFaceSet"
                ? new FacetedSolid(vertices, polygons, null)
                : new FacetedSolid(vertices, null, polygons);

            Entity entity = new Entity(mModel, new Body(mModel, solid), transform);

            // Without a material VRML shapes are unlit white; a material's colour defaults to 0.8 grey.
            Color colour = Color.White;
            double transparency = 0.0;
            VrmlNode appearance = shape.GetChildNode("appearance");
            VrmlNode material = appearance != null ? appearance.GetChildNode("material") : null;
            if (material != null)
            {
                VrmlElement diffuseColour = material.GetElement("diffuseColor");
                colour = diffuseColour != null ? diffuseColour.FieldValue.ColorValue : Color.FromArgb(204, 204, 204);
                VrmlElement transparencyElement = material.GetElement("transparency");
                transparency = transparencyElement != null ? transparencyElement.FieldValue.FloatValue : 0.0;
            }

            entity.SetInitialColor(colour);
            entity.SetDisplayDefaults();
            if (transparency > 0.0)
            {
                entity.Transparency = (byte)(255 * (1.0 - Math.Min(transparency, 1.0)));
            }

            if (!string.IsNullOrEmpty(name))
            {
                entity.SetAttribute(NameAttributeKey, name);
            }

            mModel.AddEntity(entity);
        }
    }
}
