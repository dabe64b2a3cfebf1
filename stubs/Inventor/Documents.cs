// Stand-in for the Inventor API's documents and what they hold: assembly and part documents, their
// component definitions with parameters, occurrences placed by matrices, render styles and property
// sets. Only what 008 calls, plus the constructors and Add methods a host fills them with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public enum DocumentTypeEnum
    {
        kPartDocumentObject,
        kAssemblyDocumentObject
    }

    public enum StyleSourceTypeEnum
    {
        kPartRenderStyle
    }

    public abstract class Document
    {
        protected Document(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        /// <summary>The document's property sets, each a list of named values.</summary>
        public List<PropertySet> PropertySets { get; } = new List<PropertySet>();
    }

    public class AssemblyDocument : Document
    {
        public AssemblyDocument(string displayName) : base(displayName)
        {
            ComponentDefinition = new AssemblyComponentDefinition(this);
        }

        public AssemblyComponentDefinition ComponentDefinition { get; }
    }

    public class PartDocument : Document
    {
        public PartDocument(string displayName) : base(displayName)
        {
            ComponentDefinition = new PartComponentDefinition(this);
        }

        public PartComponentDefinition ComponentDefinition { get; }
    }

    public class PropertySet : List<Property>
    {
    }

    public class Property
    {
        public Property(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public abstract class ComponentDefinition
    {
        protected ComponentDefinition(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>The model parameters by name; values are in the host's length unit, centimetres.</summary>
        public Parameters Parameters { get; } = new Parameters();
    }

    public class AssemblyComponentDefinition : ComponentDefinition
    {
        public AssemblyComponentDefinition(AssemblyDocument document) : base(document)
        {
        }

        public ComponentOccurrences Occurrences { get; } = new ComponentOccurrences();
    }

    public class PartComponentDefinition : ComponentDefinition
    {
        public PartComponentDefinition(PartDocument document) : base(document)
        {
        }

        /// <summary>The part's bodies, in the part's own coordinates.</summary>
        public List<SurfaceBody> SurfaceBodies { get; } = new List<SurfaceBody>();
    }

    public class Parameters : NamedItems<Parameter>
    {
        public Parameter Add(string name, object value)
        {
            return AddItem(name, new Parameter(value));
        }
    }

    public class Parameter
    {
        public Parameter(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class ComponentOccurrences : IEnumerable<ComponentOccurrence>
    {
        private readonly List<ComponentOccurrence> mOccurrences = new List<ComponentOccurrence>();

        /// <summary>Places a part or an assembly document in the assembly.</summary>
        public ComponentOccurrence Add(Document document, Matrix position)
        {
            var occurrence = new ComponentOccurrence(document, position);
            mOccurrences.Add(occurrence);
            return occurrence;
        }

        public IEnumerator<ComponentOccurrence> GetEnumerator()
        {
            return mOccurrences.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One placement of a part or a sub-assembly document in an assembly.</summary>
    public class ComponentOccurrence
    {
        private readonly Document mDocument;

        public ComponentOccurrence(Document document, Matrix transformation)
        {
            mDocument = document;
            Transformation = transformation;
        }

        public string Name => mDocument.DisplayName;

        public DocumentTypeEnum DefinitionDocumentType => mDocument is AssemblyDocument ? DocumentTypeEnum.kAssemblyDocumentObject : DocumentTypeEnum.kPartDocumentObject;

        public ComponentDefinition Definition => (mDocument as AssemblyDocument)?.ComponentDefinition ?? (ComponentDefinition)((PartDocument)mDocument).ComponentDefinition;

        /// <summary>The occurrences inside a sub-assembly; none inside a part.</summary>
        public ComponentOccurrences SubOccurrences => (mDocument as AssemblyDocument)?.ComponentDefinition.Occurrences ?? new ComponentOccurrences();

        /// <summary>The placement in the containing assembly.</summary>
        public Matrix Transformation { get; }

        /// <summary>A part's bodies placed in the containing assembly by Transformation; none for a sub-assembly.</summary>
        public List<SurfaceBody> SurfaceBodies
        {
            get
            {
                var part = mDocument as PartDocument;
                return part == null ? new List<SurfaceBody>() : part.ComponentDefinition.SurfaceBodies.Select(body => body.Transformed(Transformation)).ToList();
            }
        }

        /// <summary>The render style the host shows the occurrence with, as the host sets it; null for none.</summary>
        public RenderStyle RenderStyle { get; set; }

        public RenderStyle GetRenderStyle(out StyleSourceTypeEnum sourceType)
        {
            sourceType = StyleSourceTypeEnum.kPartRenderStyle;
            return RenderStyle;
        }
    }

    /// <summary>A row-major 4x4 placement matrix: the translation is in the last column.</summary>
    public class Matrix
    {
        private readonly double[] mData;

        /// <summary>The identity.</summary>
        public Matrix() : this(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
        {
        }

        public Matrix(double[] rowMajorData)
        {
            mData = (double[])rowMajorData.Clone();
        }

        public void GetMatrixData(ref double[] matrixData)
        {
            matrixData = (double[])mData.Clone();
        }

        /// <summary>Transforms the triple at offset in place: a point, or a direction when translate is false.</summary>
        internal void Transform(double[] coordinates, int offset, bool translate)
        {
            double x = coordinates[offset], y = coordinates[offset + 1], z = coordinates[offset + 2];
            for (int row = 0; row < 3; row++)
            {
                coordinates[offset + row] = mData[row * 4] * x + mData[row * 4 + 1] * y + mData[row * 4 + 2] * z + (translate ? mData[row * 4 + 3] : 0);
            }
        }
    }

    public class RenderStyle
    {
        private readonly byte mRed, mGreen, mBlue;

        public RenderStyle(byte red, byte green, byte blue, double opacity)
        {
            mRed = red;
            mGreen = green;
            mBlue = blue;
            Opacity = opacity;
        }

        /// <summary>From 0, clear, to 1, opaque.</summary>
        public double Opacity { get; }

        public void GetDiffuseColor(out byte red, out byte green, out byte blue)
        {
            red = mRed;
            green = mGreen;
            blue = mBlue;
        }
    }
}
