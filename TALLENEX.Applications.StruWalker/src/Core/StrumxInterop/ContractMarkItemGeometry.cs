/*
 * Presents a Controls.Entity as a read-only IContractMarkItemGeometry. The mesh is built from the
 * entity's body under the parent model and entity transforms, and it is cached on first read. The
 * material is rebuilt from the entity's display colour and transparency on every read. The setters
 * and Equals throw NotSupportedException.
 */
using StrumxCommon.ObjectModel;
using StrumxCommon.ObjectModel.Abstacts;
using StrumxDocument.Interfaces;
using StrumxGeometry.Collections.Interfaces;
using StrumxGeometry.Interfaces;
using StrumxGLTF.Version2.Factories;
using StrumxGLTF.Version2.Specification.Interfaces;
using System;

namespace TALLENEX.Applications.StruWalker.Core.StrumxInterop
{
    internal static class ContractMarkItemGeometry
    {

        /// <summary>
        /// Each call draws a new Guid, so two proxies made this way for the same entity have
        /// different IDs; the second overload keeps an ID stable.
        /// </summary>
        public static IContractMarkItemGeometry Proxy(Controls.Entity Entity) => new ContractMarkItemGeometryProxy(Entity);
        
        public static IContractMarkItemGeometry Proxy(Controls.Entity Entity, Guid ID) => new ContractMarkItemGeometryProxy(Entity, ID);

        private class ContractMarkItemGeometryProxy : ADistinct<Guid>, IContractMarkItemGeometry
        {

            #region Properties

            private readonly Controls.Entity _Entity;

            #endregion

            #region Constructors

            public ContractMarkItemGeometryProxy(Controls.Entity Entity) : this(Entity, Guid.NewGuid())
            {

            }

            public ContractMarkItemGeometryProxy(Controls.Entity Entity, Guid ID) : base(ID)
            {
                _Entity = Entity;
            }

            #endregion

            #region Helper Methods

            /// <summary>
            /// Flattens the body's high-detail solid into world-space triangles in the target axis
            /// layout, and returns null when there is no body.
            /// </summary>
            private static IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> _GetMesh(Controls.Body Source, Shared.Geometry.Matrix4 Transform)
            {
                if (Source != null)
                {
                    Shared.Graphics3D.RenderableSolid solid = null;

                    // The lock is static, so the GetHighDetailSolid calls made here run one at a
                    // time across all proxy instances.
                    lock(_Lock)
                    {
                        solid = Source.GetHighDetailSolid();
                    }

                    var mesh = StrumxGeometry.Factories.Geometry.GetTriangleCollection<IReadOnlyCoordinate3D>();

                    // Reads indices in threes, and the i + 2 bound drops one or two trailing
                    // indices. With 7 indices, i takes 0 and 3, giving two triangles, and index 6
                    // is skipped.
                    for (var i = 0; i + 2 < solid.NumIndices; i += 3)
                    {
                        var i1 = solid.GetIndex(i);
                        var i2 = solid.GetIndex(i + 1);
                        var i3 = solid.GetIndex(i + 2);

                        var v1 = Transform * solid.GetVertexPos(i1);
                        var v2 = Transform * solid.GetVertexPos(i2);
                        var v3 = Transform * solid.GetVertexPos(i3);

                        var n1 = solid.GetVertexNormal(i1);
                        var n2 = solid.GetVertexNormal(i2);
                        var n3 = solid.GetVertexNormal(i3);

                        // Writes X, Z, then -Y for both position and normal, so source Z becomes
                        // the second component: a transformed position (1, 2, 3) becomes (1, 3,
                        // -2). Normals get this swap but are not multiplied by Transform.
                        var p1 = StrumxGeometry.Factories.Geometry.GetReadOnlyVertex3D((float)v1.X, (float)v1.Z, (float)v1.Y * -1.0f, (float)n1.X, (float)n1.Z, (float)n1.Y * -1.0f);
                        var p2 = StrumxGeometry.Factories.Geometry.GetReadOnlyVertex3D((float)v2.X, (float)v2.Z, (float)v2.Y * -1.0f, (float)n2.X, (float)n2.Z, (float)n2.Y * -1.0f);
                        var p3 = StrumxGeometry.Factories.Geometry.GetReadOnlyVertex3D((float)v3.X, (float)v3.Z, (float)v3.Y * -1.0f, (float)n3.X, (float)n3.Z, (float)n3.Y * -1.0f);

                        mesh.Add(StrumxGeometry.Factories.Geometry.GetTriangle(p1, p2, p3));
                    }

                    return mesh;
                }
                else
                {
                    return null;
                }
            }

            #endregion

            #region IContractMarkItemGeometry Interface - Properties

            public IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> Mesh
            {
                get
                {
                    // Built once and then reused, so later changes to the entity's body or
                    // transforms are not picked up.
                    if (_Mesh == null)
                    {
                        // Under Transform * vertex, the entity's own transform applies first, then
                        // the parent model's.
                        _Mesh = _GetMesh(_Entity.Body, _Entity.ParentModel.ModelTransform * _Entity.EntityTransform);
                    }

                    return _Mesh;
                }
            }

            public IMaterial Material
            {
                get
                {
                    // Byte channels scale to 0..1, e.g. R = 128 gives about 0.502; Transparency
                    // serves as alpha on the same scale.
                    float r = System.Convert.ToSingle(_Entity.DisplayColor.R) / 255.0f;
                    float g = System.Convert.ToSingle(_Entity.DisplayColor.G) / 255.0f;
                    float b = System.Convert.ToSingle(_Entity.DisplayColor.B) / 255.0f;
                    float a = System.Convert.ToSingle(_Entity.Transparency) / 255.0f;

                    var colour = new Colour(ref r, ref g, ref b, ref a);

                    // Fixed roughness and metallic factors apply to every entity; the material is
                    // single-sided and named by the display colour's string form.
                    var roughness = new float?(0.35f);
                    var metallic = new float?(0.75f);

                    return GLTFv2.GetMaterial(GLTFv2.GetPBRMetallicRoughness(colour, roughness, metallic, _Entity.DisplayColor.ToString()), doubleSided:false);
                }
            }

            public IContractMarkItem Component => _Entity;

            public IDocument Document => _Entity.Document;

            /// <summary>
            /// Doubled braces emit literal braces, e.g. "IContractMarkItemGeometry :
            /// {&lt;guid&gt;}".
            /// </summary>
            public string Name => $"{nameof(IContractMarkItemGeometry)} : {{{ID}}}";

            #endregion

            #region IContractMarkItemGeometry Interface - Method

            public bool Equals(IContractMarkItemGeometry other)
            {
                throw new NotSupportedException();
            }

            public void SetMaterial(IMaterial Material)
            {
                throw new NotSupportedException();
            }

            public void SetMesh(IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> Mesh)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region Variables

            private IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> _Mesh;

            private static readonly object _Lock = new object();

            #endregion
        }
    }
}
