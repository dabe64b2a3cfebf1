using System;
using TALLENEX.Shared.Geometry;
using System.Runtime.Serialization;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Maps OpenGL-specific render types to their portable base types when saving and back to
	/// OpenGL types when loading, so saved data names no OpenGL type.
	/// </summary>
	public class GLSerializationBinder : SerializationBinder
	{
		/// <summary>
		/// Method for figuring out the name of the assembly/type name to use when serializing a given Type.
		/// </summary>
		public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			// A null name lets the formatter use the type's own name, so unmapped types are
			// written as they are.
			assemblyName = null;
			typeName = null;

			// serialize both base types and derived types as if they were base types
			// this effectively makes serialized classes forwards compatible, as it
			// means say, serializing a derived RefCounted class. This means it can be loaded
			// correctly next time even if the Type no longer exists.

			if (serializedType == typeof(GLTexture))
			{
				typeName = typeof(Texture).FullName;
				assemblyName = typeof(Texture).Assembly.FullName;
			}
			else if (serializedType == typeof(GLCamera))
			{
				typeName = typeof(Camera).FullName;
				assemblyName = typeof(Camera).Assembly.FullName;
			}
			else if (serializedType == typeof(GLDirectionalLight))
			{
				typeName = typeof(DirectionalLight).FullName;
				assemblyName = typeof(DirectionalLight).Assembly.FullName;
			}
			else if (serializedType == typeof(GLPointLight))
			{
				typeName = typeof(PointLight).FullName;
				assemblyName = typeof(PointLight).Assembly.FullName;
			}
			else if (serializedType == typeof(GLSpotLight))
			{
				typeName = typeof(SpotLight).FullName;
				assemblyName = typeof(SpotLight).Assembly.FullName;
			}
		}

		/// <summary>
		/// Method for figuring out the Type to use when deserializing a given assembly/type name.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			// deserialize types using their base types so as to be forwards compatible as types
			// are expected to change (i.e. serialized to OpenGL type and next time uses DirectX type)

			if (typeName == typeof(Texture).FullName)
			{
				typeName = typeof(GLTexture).FullName;
				assemblyName = typeof(GLTexture).Assembly.FullName;
			}
			else if (typeName == typeof(Camera).FullName)
			{
				typeName = typeof(GLCamera).FullName;
				// The assembly comes from the base type, so this lookup only resolves when
				// GLCamera lives in the same assembly as Camera; the same holds for the
				// directional light.
				assemblyName = typeof(Camera).Assembly.FullName;
			}
			else if (typeName == typeof(DirectionalLight).FullName)
			{
				typeName = typeof(GLDirectionalLight).FullName;
				assemblyName = typeof(DirectionalLight).Assembly.FullName;
			}
			else if (typeName == typeof(PointLight).FullName)
			{
				typeName = typeof(GLPointLight).FullName;
				assemblyName = typeof(GLPointLight).Assembly.FullName;
			}
			else if (typeName == typeof(SpotLight).FullName)
			{
				typeName = typeof(GLSpotLight).FullName;
				assemblyName = typeof(GLSpotLight).Assembly.FullName;
			}

			// A name that matches none of the base types goes through unchanged, and Type.GetType
			// returns null when it cannot be found.
			return (Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)));
		}
	}
}
