/*
 * Describes a glTF 2.0 material by its metallic-roughness values and builds such objects. Callers
 * only ever get the interfaces, while the factory's private classes store exactly the values
 * handed in, with no checks or defaults. A material is made by first getting an
 * IPBRMetallicRoughness and then passing it to GetMaterial.
 */
using StrumxCommon.ObjectModel;

namespace StrumxGLTF.Version2.Specification.Interfaces
{
    /// <summary>The metallic-roughness description of a glTF material.</summary>
    public interface IPBRMetallicRoughness
    {
        Colour BaseColorFactor { get; }
        /// <summary>
        /// Null means no factor was given; the factory keeps null rather than putting a value in
        /// its place.
        /// </summary>
        float? RoughnessFactor { get; }
        float? MetallicFactor { get; }
        string Name { get; }
    }

    /// <summary>A glTF material.</summary>
    public interface IMaterial
    {
        IPBRMetallicRoughness PBRMetallicRoughness { get; }
        bool DoubleSided { get; }
    }
}

namespace StrumxGLTF.Version2.Factories
{
    using StrumxGLTF.Version2.Specification.Interfaces;

    /// <summary>Makes glTF 2.0 objects.</summary>
    public static class GLTFv2
    {
        public static IPBRMetallicRoughness GetPBRMetallicRoughness(Colour baseColor, float? roughness, float? metallic, string name)
        {
            return new PBRMetallicRoughness(baseColor, roughness, metallic, name);
        }

        public static IMaterial GetMaterial(IPBRMetallicRoughness pbrMetallicRoughness, bool doubleSided)
        {
            // The material keeps the reference it is given, so one metallic-roughness object may
            // be shared by several materials.
            return new Material(pbrMetallicRoughness, doubleSided);
        }

        private sealed class PBRMetallicRoughness : IPBRMetallicRoughness
        {
            public PBRMetallicRoughness(Colour baseColor, float? roughness, float? metallic, string name)
            {
                // Colour is a struct, so the instance holds its own copy of the colour.
                BaseColorFactor = baseColor;
                RoughnessFactor = roughness;
                MetallicFactor = metallic;
                Name = name;
            }

            public Colour BaseColorFactor { get; }
            public float? RoughnessFactor { get; }
            public float? MetallicFactor { get; }
            public string Name { get; }
        }

        private sealed class Material : IMaterial
        {
            public Material(IPBRMetallicRoughness pbrMetallicRoughness, bool doubleSided)
            {
                PBRMetallicRoughness = pbrMetallicRoughness;
                DoubleSided = doubleSided;
            }

            public IPBRMetallicRoughness PBRMetallicRoughness { get; }
            public bool DoubleSided { get; }
        }
    }
}
