/*
 * Describes a COLLADA document as classes that XmlSerializer writes as XML, with the root Collada
 * class holding the asset data, the effect, geometry, material and visual-scene libraries, and the
 * scene. Elements refer to each other only through id, url, source, symbol and target strings, and
 * nothing here checks that those references resolve. SaveColladaFile writes a filled-in object
 * tree to a file. Counts and the values in the number strings are set by the caller and are not
 * derived or checked here.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using StruMIS.BIMReview.Interop.Collada.Core.DataFlow;
using StruMIS.BIMReview.Interop.Collada.Core.Metadata;
using StruMIS.BIMReview.Interop.Collada.Core.Parameters;
using StruMIS.BIMReview.Interop.Collada.Core.Scene;
using StruMIS.BIMReview.Interop.Collada.Core.TechniqueCommon;
using StruMIS.BIMReview.Interop.Collada.Core.Transform;
using StruMIS.BIMReview.Interop.Collada.Enums;
using StruMIS.BIMReview.Interop.Collada.FX.Effects;
using StruMIS.BIMReview.Interop.Collada.FX.Materials;
using StruMIS.BIMReview.Interop.Collada.FX.Profiles.COMMON;
using StruMIS.BIMReview.Interop.Collada.FX.Rendering;
using StruMIS.BIMReview.Interop.Collada.FX.TechniqueCommon;
using StruMIS.BIMReview.Interop.Collada.Helpers;
using StruMIS.BIMReview.Interop.Collada.Types;

// The COLLADA 1.4.1 document as an object model written by the XML serializer: the elements that
// the Google Earth export builds, in the order the schema gives them.
namespace StruMIS.BIMReview.Interop.Collada
{
	/// <summary>
	/// The root is written as a COLLADA element in the schema namespace, and its child elements
	/// inherit that namespace.
	/// </summary>
	[XmlRoot("COLLADA", Namespace = Collada.SchemaNamespace)]
	public class Collada
	{
		/// <summary>
		/// SaveColladaFile also uses this constant, so the namespace is written as the default
		/// xmlns and the elements carry no prefix.
		/// </summary>
		public const string SchemaNamespace = "http://www.collada.org/2005/11/COLLADASchema";

		/// <summary>
		/// A null version leaves the attribute out, as with every string attribute in these
		/// classes.
		/// </summary>
		[XmlAttribute("version")]
		public string Version { get; set; }

		/// <summary>
		/// Child elements are written in the order the properties are declared, and a null property
		/// writes no element.
		/// </summary>
		[XmlElement("asset")]
		public Asset Asset { get; set; }

		[XmlElement("library_effects")]
		public LibraryEffects Effects { get; set; }

		/// <summary>
		/// The type is written with its full name because Core.Geometry is not among the using
		/// directives.
		/// </summary>
		[XmlElement("library_geometries")]
		public global::StruMIS.BIMReview.Interop.Collada.Core.Geometry.LibraryGeometries Geometries { get; set; }

		[XmlElement("library_materials")]
		public LibraryMaterials Materials { get; set; }

		[XmlElement("library_visual_scenes")]
		public LibraryVisualScenes VisualScenes { get; set; }

		[XmlElement("scene")]
		public global::StruMIS.BIMReview.Interop.Collada.Core.Scene.Scene Scene { get; set; }

		/// <summary>
		/// Writes the document to a file as UTF-8 XML.
		/// </summary>
		public static void SaveColladaFile(Collada collada, string fileName)
		{
			// The framework caches the serializer built from the type alone, so only the first
			// save pays to generate it.
			XmlSerializer serializer = new XmlSerializer(typeof(Collada));
			XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
			// Supplying this namespace set maps the empty prefix to the schema and also stops the
			// serializer from adding the xsi and xsd declarations.
			namespaces.Add(string.Empty, SchemaNamespace);
			// UTF8Encoding(false) writes no byte-order mark. XmlWriter.Create replaces any
			// existing file at fileName.
			using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
			{
				// Disposing the writer at the end of the using block flushes the XML and closes
				// the file.
				serializer.Serialize(writer, collada, namespaces);
			}
		}
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Enums
{
	/// <summary>
	/// XmlEnum sets the written text, so Join is written as JOINT and Node as NODE.
	/// </summary>
	public enum NodeType
	{
		[XmlEnum("JOINT")]
		Join,
		[XmlEnum("NODE")]
		Node
	}

	/// <summary>
	/// These members have no XmlEnum, so each name is written exactly as spelled and must keep the
	/// schema's spelling.
	/// </summary>
	public enum InputSemantic
	{
		POSITION,
		VERTEX,
		NORMAL,
		TEXCOORD
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Types
{
	/// <summary>
	/// A float value that may carry a scoped id.
	/// </summary>
	public class SIDFloat
	{
		[XmlAttribute("sid")]
		public string SID { get; set; }

		/// <summary>
		/// The serializer writes the float through XmlConvert, so the output does not depend on the
		/// current culture.
		/// </summary>
		[XmlText]
		public float Value { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Helpers
{
	/// <summary>
	/// A list of integers written as one space-separated string.
	/// </summary>
	public class IntArrayString
	{
		/// <summary>
		/// The caller joins the numbers into this string, and it is written without being parsed or
		/// checked.
		/// </summary>
		[XmlText]
		public string ValueString { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.Metadata
{
	public class Asset
	{
		/// <summary>
		/// XmlElement on an array writes each item as its own contributor element, with no wrapping
		/// element.
		/// </summary>
		[XmlElement("contributor")]
		public AssetContributor[] Contributor { get; set; }

		/// <summary>
		/// If Created is never set, DateTime.MinValue is written.
		/// </summary>
		[XmlElement("created")]
		public DateTime Created { get; set; }

		/// <summary>
		/// Modified is set to the local time when the Asset is constructed, not when the file is
		/// saved.
		/// </summary>
		[XmlElement("modified")]
		public DateTime Modified { get; set; } = DateTime.Now;

		[XmlElement("unit")]
		public AssetUnit Unit { get; set; }

		[XmlElement("up_axis")]
		public string UpAxis { get; set; }
	}

	public class AssetContributor
	{
		[XmlElement("authoring_tool")]
		public string AuthoringTool { get; set; }
	}

	public class AssetUnit
	{
		/// <summary>
		/// This is the length of one model unit in metres, so millimetres would be 0.001. An unset
		/// value is written as 0.
		/// </summary>
		[XmlAttribute("meter")]
		public double Meter { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.Parameters
{
	public class Parameter
	{
		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("type")]
		public string Type { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.TechniqueCommon
{
	public class TechniqueCommonSource
	{
		[XmlElement("accessor")]
		public Accessor Accessor { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.DataFlow
{
	public class Source
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlElement("float_array")]
		public FloatArray FloatArray { get; set; }

		[XmlElement("technique_common")]
		public TechniqueCommonSource TechniqueCommon { get; set; }
	}

	public class FloatArray
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		/// <summary>
		/// Count is not computed from ValueString and must equal the number of floats in that
		/// string.
		/// </summary>
		[XmlAttribute("count")]
		public int Count { get; set; }

		/// <summary>
		/// Value-type attributes are always written, so an unset Digits appears as digits="0".
		/// </summary>
		[XmlAttribute("digits")]
		public int Digits { get; set; }

		[XmlText]
		public string ValueString { get; set; }
	}

	public class Accessor
	{
		[XmlAttribute("source")]
		public string Source { get; set; }

		/// <summary>
		/// Count is the number of elements, and Stride is the number of floats in each. For
		/// example, twelve position floats read three at a time give Stride 3 and Count 4.
		/// </summary>
		[XmlAttribute("count")]
		public uint Count { get; set; }

		[XmlAttribute("stride")]
		public uint Stride { get; set; }

		/// <summary>
		/// Each param names one component inside a stride.
		/// </summary>
		[XmlElement("param")]
		public Parameter[] Parameters { get; set; }
	}

	public class InputUnshared
	{
		/// <summary>
		/// The enum member name is written as the semantic text.
		/// </summary>
		[XmlAttribute("semantic")]
		public InputSemantic Semantic { get; set; }

		[XmlAttribute("source")]
		public string Source { get; set; }
	}

	public class InputShared
	{
		[XmlAttribute("semantic")]
		public InputSemantic Semantic { get; set; }

		[XmlAttribute("source")]
		public string Source { get; set; }

		/// <summary>
		/// Offset is the position of this input in each vertex's group of indices in p. With two
		/// inputs at offsets 0 and 1, every vertex takes two integers.
		/// </summary>
		[XmlAttribute("offset")]
		public uint Offset { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.Geometry
{
	public class LibraryGeometries
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("geometry")]
		public Geometry[] Geometry { get; set; }
	}

	public class Geometry
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("mesh")]
		public Mesh Mesh { get; set; }
	}

	public class Mesh
	{
		[XmlElement("source")]
		public Source[] Source { get; set; }

		[XmlElement("vertices")]
		public Vertices Vertices { get; set; }

		[XmlElement("triangles")]
		public Triangles[] Triangles { get; set; }
	}

	public class Vertices
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlElement("input")]
		public InputUnshared[] Input { get; set; }
	}

	public class Triangles
	{
		/// <summary>
		/// Count is the number of triangles, so p holds Count times three vertices times the number
		/// of inputs. For example, two triangles with two inputs give 12 integers.
		/// </summary>
		[XmlAttribute("count")]
		public int Count { get; set; }

		/// <summary>
		/// This value must equal an InstanceMaterialGeometry.Symbol for a material to be bound to
		/// these triangles.
		/// </summary>
		[XmlAttribute("material")]
		public string Material { get; set; }

		[XmlElement("input")]
		public InputShared[] Input { get; set; }

		[XmlElement("p")]
		public IntArrayString P { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.Lighting
{
	/// <summary>
	/// An RGBA colour written as four space-separated floats.
	/// </summary>
	public class Color
	{
		[XmlText]
		public string ValueString { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.Transform
{
	/// <summary>
	/// A 4x4 matrix written row by row as sixteen floats.
	/// </summary>
	public class Matrix
	{
		[XmlText]
		public string ValueString { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.Core.Scene
{
	public class LibraryNodes
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }
	}

	public class LibraryVisualScenes
	{
		[XmlElement("visual_scene")]
		public VisualScene[] VisualScene { get; set; }
	}

	public class VisualScene
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("node")]
		public Node[] Node { get; set; }
	}

	public class Node
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// The initializer, together with value types always being written, puts type="NODE" on
		/// every node unless Type is changed.
		/// </summary>
		[XmlAttribute("type")]
		public NodeType Type { get; set; } = NodeType.Node;

		[XmlElement("matrix")]
		public Matrix[] Matrix { get; set; }

		[XmlElement("instance_geometry")]
		public InstanceGeometry[] InstanceGeometry { get; set; }

		/// <summary>
		/// Nodes nest recursively, and each child is written as a node element inside its parent.
		/// </summary>
		[XmlElement("node")]
		public Node[] Nodes { get; set; }
	}

	public class InstanceGeometry
	{
		/// <summary>
		/// Holds a reference to a geometry id from library_geometries.
		/// </summary>
		[XmlAttribute("url")]
		public string URL { get; set; }

		[XmlElement("bind_material")]
		public BindMaterial[] BindMaterial { get; set; }
	}

	public class Scene
	{
		[XmlElement("instance_visual_scene")]
		public InstanceVisualScene VisualScene { get; set; }
	}

	public class InstanceVisualScene
	{
		[XmlAttribute("url")]
		public string URL { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.FX.Effects
{
	public class LibraryEffects
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("effect")]
		public Effect[] Effect { get; set; }
	}

	public class Effect
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("profile_COMMON")]
		public ProfileCOMMON[] ProfileCOMMON { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.FX.Materials
{
	public class LibraryMaterials
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlElement("material")]
		public Material[] Material { get; set; }
	}

	public class Material
	{
		[XmlAttribute("id")]
		public string ID { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// Links the material to an effect through the effect's id, held in the url.
		/// </summary>
		[XmlElement("instance_effect")]
		public InstanceEffect InstanceEffect { get; set; }
	}

	public class InstanceEffect
	{
		[XmlAttribute("url")]
		public string URL { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.FX.Profiles.COMMON
{
	public class ProfileCOMMON
	{
		[XmlElement("technique")]
		public TechniqueCOMMON Technique { get; set; }
	}

	public class TechniqueCOMMON
	{
		[XmlAttribute("sid")]
		public string SID { get; set; }

		[XmlElement("phong")]
		public Phong Phong { get; set; }
	}

	public class Phong
	{
		[XmlElement("emission")]
		public CommonColorOrTextureType Emission { get; set; }

		[XmlElement("ambient")]
		public CommonColorOrTextureType Ambient { get; set; }

		[XmlElement("diffuse")]
		public CommonColorOrTextureType Diffuse { get; set; }

		[XmlElement("specular")]
		public CommonColorOrTextureType Specular { get; set; }

		[XmlElement("transparent")]
		public CommonColorOrTextureType Transparent { get; set; }

		/// <summary>
		/// Transparency is a single float, while the other Phong terms are colours.
		/// </summary>
		[XmlElement("transparency")]
		public CommonFloatOrParameterType Transparency { get; set; }
	}

	public class CommonColorOrTextureType
	{
		/// <summary>
		/// The global-qualified name selects the Lighting Color class, whose value is a string of
		/// four floats.
		/// </summary>
		[XmlElement("color")]
		public global::StruMIS.BIMReview.Interop.Collada.Core.Lighting.Color Color { get; set; }
	}

	public class CommonFloatOrParameterType
	{
		[XmlElement("float")]
		public SIDFloat Float { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.FX.TechniqueCommon
{
	public class TechniqueCommonBindMaterial
	{
		[XmlElement("instance_material")]
		public InstanceMaterialGeometry[] InstanceMaterial { get; set; }
	}
}

namespace StruMIS.BIMReview.Interop.Collada.FX.Rendering
{
	public class BindMaterial
	{
		[XmlElement("technique_common")]
		public TechniqueCommonBindMaterial TechniqueCommon { get; set; }
	}

	public class InstanceMaterialGeometry
	{
		[XmlAttribute("symbol")]
		public string Symbol { get; set; }

		/// <summary>
		/// Target names the material to use wherever the triangles' material attribute equals
		/// Symbol.
		/// </summary>
		[XmlAttribute("target")]
		public string Target { get; set; }
	}
}
