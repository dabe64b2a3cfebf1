/*
 * Turns solid models into indexed triangle lists plus line-list edges, stores them in unmanaged
 * vertex and index buffers, and draws stencil shadow volumes from them. FromFacetedSolid and
 * FromBrepSolid gather managed lists of positions, normals, planar-projected texture coordinates,
 * indices and edge segments, then pass them to BuildPrimitive. BuildPrimitive calls Initialize to
 * read the subclass's vertex layouts by reflection, copies the lists into unmanaged memory, has
 * the subclass create its buffer objects, and derives per-triangle normals. The getters and
 * setters read and write the unmanaged memory through the byte offsets Initialize found. Dispose
 * or the finalizer frees the unmanaged memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using TALLENEX.Shared.Utility;

using VertexArray = System.Collections.Generic.List<TALLENEX.Shared.Geometry.Vector3>;
using NormalArray = System.Collections.Generic.List<TALLENEX.Shared.Geometry.Vector3>;
using ColorArray = System.Collections.Generic.List<System.Drawing.Color>;
using TextureArray = System.Collections.Generic.List<TALLENEX.Shared.Geometry.Vector2>;
using IndexArray = System.Collections.Generic.List<uint>;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Abstract base: subclasses supply the vertex struct types, the buffer object creation and
    /// Draw, while this class owns the unmanaged memory those use.
    /// </summary>
    public abstract class RenderableSolid : IDisposable {
        protected RenderableSolid() {
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// frees the same unmanaged blocks through Dispose(false).
        /// </summary>
        ~RenderableSolid() {
            Dispose( false );
        }

    #region Properties

        /// <summary>
        /// Set by FillFaceArrays from the list passed to BuildPrimitive; stays 0 before that.
        /// </summary>
        public int NumVertices { get { return mNumVertices; } }
        public int NumIndices { get { return mNumIndices; } }
        /// <summary>
        /// Counts vertices, not segments: edges are stored as a line list, so 4 segments give 8.
        /// </summary>
        public int NumEdgeVertices { get { return mNumEdgeVertices; } }
        /// <summary>
        /// Null until CalculateTriangleNormals has run, which BuildPrimitive does as its last step.
        /// </summary>
        public ReadOnlyCollection<Vector3> TriangleNormals { get { if( mTriangleNormals == null ) return null; return mTriangleNormals.AsReadOnly(); } }
        /// <summary>
        /// Holds whatever list the last FillEdgeArrays received, which may be null.
        /// </summary>
        public ReadOnlyCollection<ArcEdge> ArcEdges { get { if( mArcEdges == null ) return null; return mArcEdges.AsReadOnly(); } }

    #endregion

    #region Memory Allocators

        /// <summary>
        /// AllocHGlobal memory is not tracked by the GC; each pointer must go back through
        /// FreeUnmanagedMemory, as the Free*BuffersSafe methods do.
        /// </summary>
        public IntPtr AllocateUnmanagedMemory( int size ) {
            return Marshal.AllocHGlobal( size );
        }

        public void FreeUnmanagedMemory( IntPtr address ) {
            Marshal.FreeHGlobal( address );
        }

    #endregion

        protected abstract void CreateFaceBufferObjects();
        protected abstract void CreateEdgeBufferObjects();

        /// <summary>
        /// Depth-pass volumes use only edge normals for the silhouette; any other method also draws
        /// front and back caps, which need a normal for every triangle.
        /// </summary>
        protected bool CanCastShadows(StencilShadowMethod method) {
            if (method == StencilShadowMethod.DepthPass) return mEdgeNormals != null;
            return (mEdgeNormals != null) && (mTriangleNormals != null);
        }

        /// <summary>
        /// While this is false, the fusing branches in FromFacetedSolid and FromBrepSolid are
        /// skipped and every face keeps its own vertices.
        /// </summary>
        public static readonly bool FuseVertsOnLoad = false;
        public static readonly bool RecalcEdgesOnLoad = false;
        public static readonly double FuseEdgeMinAngle = 60; // This makes things sharper (like a bow) but the outside is smooth. The edges are still found.

    #region Static Instance Helper Creators

        /// <summary>
        /// Merges corners that share a position and have normals closer than FuseEdgeMinAngle, so
        /// smooth areas share vertices while sharp creases keep separate ones. Triangles are
        /// processed in parallel ranges; each range reserves an output slot of three indices under
        /// the lock, so output triangle order can differ from input but each triangle's corners
        /// stay together. Example: two faces meeting at a 90 angle keep separate copies of a shared
        /// corner, while faces 30 apart fuse into one vertex.
        /// </summary>
        public static void FuseVerts( VertexArray inVerts, NormalArray inNormals, IndexArray inIndices, out VertexArray outVerts, out NormalArray outNormals, out IndexArray outIndices ) {
            VertexArray buildVerts = new VertexArray();
            NormalArray buildNormals = new NormalArray();
            IndexArray buildIndices = new IndexArray();
            // Pre-sized with zeros so parallel workers can write into their reserved slots by
            // position instead of appending.
            buildIndices.AddRange( Enumerable.Repeat( (uint)0, inIndices.Count ) );
            int polyCount = 0;

            object sync = new object();
            Parallel.ForEach( Partitioner.Create( 0, inIndices.Count / 3 ), range => {
                for( int i = range.Item1 * 3; i < range.Item2 * 3; i += 3 ) {
                    
                    int baseIndex;
                    lock( sync ) {
                        // Each triangle claims the next free triple; with 4 triangles the base
                        // indices handed out are 0, 3, 6 and 9 in whatever order the workers
                        // arrive.
                        baseIndex = polyCount++ * 3;
                    }
                    // The first corner's normal is used for all three corners of the triangle.
                    Vector3 norm = inNormals[(int)inIndices[i]];
                    for( int j = 0; j < 3; j++ ) {
                        Vector3 vert = inVerts[(int)inIndices[i + j]];
                        // Remembers how far the lock-free scan looked so the locked pass below
                        // only has to check vertices other workers appended since then.
                        int searchFrom = buildVerts.Count - 1;
                        int buildV;
                        // Scans backwards, so the most recently added matching vertex is found
                        // first.
                        for( buildV = searchFrom; buildV >= 0; buildV-- ) {
                            if( buildVerts[buildV] == vert ) {
                                if( buildNormals[buildV].AngleWithVector( norm ) < FuseEdgeMinAngle ) {
                                    break;
                                }
                            }
                        }

                        lock( sync ) {
                            // Nothing matched in the earlier scan; check only the vertices added
                            // after searchFrom before deciding to append a new one.
                            if( buildV == -1 ) {
                                for( int k = searchFrom + 1; k < buildVerts.Count; k++ ) {
                                    if( buildVerts[k] == vert ) {
                                        if( buildNormals[k].AngleWithVector( norm ) < FuseEdgeMinAngle ) {
                                            buildV = k;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Still unmatched: the new vertex index is the current count, taken
                            // before the Add so index and list position agree.
                            if( buildV == -1 ) {
                                buildIndices[baseIndex + j] = (uint)buildVerts.Count;
                                buildNormals.Add( norm );
                                buildVerts.Add( vert );
                            } else {
                                buildIndices[baseIndex + j] = (uint)buildV;
                                // A reused vertex accumulates the normal of every triangle that
                                // shares it.
                                buildNormals[buildV] = buildNormals[buildV] + norm;
                                buildNormals[buildV].Normalize();
                            }
                        }
                    }
                }
            } );

            outVerts = buildVerts;
            outNormals = buildNormals;
            outIndices = buildIndices;
        }

        /// <summary>
        /// Sequential variant of FuseVerts that also looks for triangles lying on top of each
        /// other. For each corner it walks the built index list backwards in steps of three: a
        /// position match with a close normal reuses that vertex, while a position match with a
        /// distant normal records the earlier triangle (l / 3) as overlapping that corner. When two
        /// corners of the current triangle overlap the same earlier triangle, the side between
        /// those corners is emitted as an edge segment.
        /// </summary>
        public static void FuseVertsAndCalculateEdges(
            VertexArray inVerts, NormalArray inNormals, IndexArray inIndices, VertexArray inEdgeVerts,
            out VertexArray outVerts, out NormalArray outNormals, out IndexArray outIndices, out VertexArray outEdgeVerts 
            ) {

            VertexArray buildVerts = new VertexArray();
            NormalArray buildNormals = new NormalArray();
            VertexArray buildEdgeVerts = new VertexArray();
            IndexArray buildIndices = new IndexArray();
            // One list per corner of the current triangle, cleared at the start of each triangle.
            List<List<int>> overlapTriIndices = new List<List<int>>();
            overlapTriIndices.Add( new List<int>() );
            overlapTriIndices.Add( new List<int>() );
            overlapTriIndices.Add( new List<int>() );

            for( int i = 0; i < inIndices.Count; i+=3 ) {
                overlapTriIndices[0].Clear();
                overlapTriIndices[1].Clear();
                overlapTriIndices[2].Clear();

                for( int j = 0; j < 3; j++ ) {
                    Vector3 vert = inVerts[(int)inIndices[i + j]];
                    Vector3 norm = inNormals[(int)inIndices[i + j]];
                    bool done = false;
                    // Taken before this corner adds anything, so the scan covers earlier corners
                    // only.
                    int searchTo = buildIndices.Count;
                    for( int l = searchTo - 1; l >= 0; l -= 3 ) {
                        int oldIndex = (int)buildIndices[l];
                        if( buildVerts[oldIndex] == vert ) {
                            Vector3 aveNorm = buildNormals[oldIndex];
                            if( aveNorm.AngleWithVector( norm ) < FuseEdgeMinAngle ) {
                                // Only the first close match is used; later matches in the same
                                // scan still feed the overlap lists through the else branch.
                                if( !done ) {
                                    buildIndices.Add( (uint)oldIndex );
                                    buildNormals[oldIndex] = buildNormals[oldIndex] + norm;
                                    aveNorm = buildNormals[oldIndex];
                                    aveNorm.Normalize();
                                    done = true;
                                }
                            } else {
                                // Check to see if we overlapped a triangle exactly in which case store them.
                                // We have a bool in here that is good to check instead but we don't restore
                                // them after the double sided draw. So we can't use it.
                                overlapTriIndices[j].Add( l / 3 );
                            }
                        }
                    }
                    // No close match found, so the corner becomes a new vertex appended at the
                    // end.
                    if( !done ) {
                        buildIndices.Add( (uint)buildVerts.Count );
                        buildNormals.Add( norm );
                        buildVerts.Add( vert );
                    }
                }

                // Corners 0 and 1 both overlap the same earlier triangle, so side 0-1 is emitted;
                // the two loops below do the same for sides 1-2 and 2-0.
                foreach( int check1 in overlapTriIndices[0] ) {
                    if( overlapTriIndices[1].Contains( check1 ) ) {
                        buildEdgeVerts.Add( inVerts[(int)inIndices[i]] );
                        buildEdgeVerts.Add( inVerts[(int)inIndices[i+1]] );
                    }
                }
                foreach( int check1 in overlapTriIndices[1] ) {
                    if( overlapTriIndices[2].Contains( check1 ) ) {
                        buildEdgeVerts.Add( inVerts[(int)inIndices[i+1]] );
                        buildEdgeVerts.Add( inVerts[(int)inIndices[i+2]] );
                    }
                }
                foreach( int check1 in overlapTriIndices[2] ) {
                    if( overlapTriIndices[0].Contains( check1 ) ) {
                        buildEdgeVerts.Add( inVerts[(int)inIndices[i+2]] );
                        buildEdgeVerts.Add( inVerts[(int)inIndices[i]] );
                    }
                }
            }

            outVerts = buildVerts;
            outNormals = buildNormals;
            outIndices = buildIndices;
            outEdgeVerts = buildEdgeVerts;
        }

        /// <summary>
        /// Builds the renderable from a polygonal solid: each face gets its own vertices, a flat
        /// normal and texture coordinates from projecting its vertices onto a plane facing +Z. The
        /// result is always double sided.
        /// </summary>
        public static RenderableSolid FromFacetedSolid( FacetedSolid facetedSolid ) {
            RenderableSolid result = Render.Factory.CreateRenderableSolid();

            VertexArray edgeVertices = new VertexArray();
            VertexArray vertices = new VertexArray();
            VertexArray normals = new VertexArray();
            IndexArray indices = new IndexArray();
            TextureArray tex = new TextureArray();

            // Face normals are needed below for the flat vertex normals and the texture
            // projection.
            facetedSolid.CalculateFaceNormals( 0 );
            foreach( var face in facetedSolid.Faces ) {
                // Indices of this face are local 0..n-1, so they are shifted by the number of
                // vertices already emitted.
                int vertOffset = vertices.Count;

                // Triangles are copied without tessellation.
                if( face.Indices.Count == 3 ) {
                    // Rotating so the face normal points along +Z puts the face in the XY plane,
                    // and X and Y then serve as texture coordinates.
                    Quaternion mat = face.Normal.GetRotationTo( Vector3.ZAxis );
                    for( int i = 0; i < face.Indices.Count; i++ ) {
                        Vector3 vert1 = facetedSolid.Vertices[face.Indices[i]];
                        vertices.Add( vert1 );
                        normals.Add( face.Normal );
                        indices.Add( (uint)( vertOffset + i ) );
                        Vector3 xformVec = mat * vert1;
                        tex.Add( new Vector2( xformVec.X, xformVec.Y ) );
                    }
                } else {
                    VertexArray faceVertices = new VertexArray();
                    List<int> faceTriIndices = new List<int>();
                    // A single outer loop listing the face's vertices in order 0..n-1, with no
                    // holes.
                    List<List<int>> facePolyIndices = new List<List<int>>();
                    facePolyIndices.Add( new List<int>() );

                    for( int i = 0; i < face.Indices.Count; i++ ) {
                        int v1 = face.Indices[i];
                        faceVertices.Add( facetedSolid.Vertices[v1] );
                        facePolyIndices[0].Add( i );
                    }

                    // Fills faceTriIndices with local indices into faceVertices, three per
                    // triangle.
                    Render.Tesselator.TriangulateFace( faceVertices, facePolyIndices, faceTriIndices );

                    for( int j = 0; j < faceTriIndices.Count; j++ ) {
                        indices.Add( (uint)( vertOffset + faceTriIndices[j] ) );
                    }

                    Quaternion mat = face.Normal.GetRotationTo( Vector3.ZAxis );
                    for( int j = 0; j < faceVertices.Count; j++ ) {
                        vertices.Add( faceVertices[j] );
                        normals.Add( face.Normal );
                        Vector3 xformVec = mat * faceVertices[j];
                        tex.Add( new Vector2( xformVec.X, xformVec.Y ) );
                    }
                }

                // Without edge sections every face outline becomes edges, closing back to the
                // first vertex; a square face gives 4 segments and 8 edge vertices, and an edge
                // shared by two faces is emitted once by each.
                if( facetedSolid.EdgeSections == null ) {
                    for( int i = 0; i < face.Indices.Count; i++ ) {
                        int v1 = face.Indices[i];
                        int v2 = face.Indices[( i + 1 ) % face.Indices.Count];
                        edgeVertices.Add( facetedSolid.Vertices[v1] );
                        edgeVertices.Add( facetedSolid.Vertices[v2] );
                    }
                }
            }

            // Edge sections are open polylines: a section of n points gives n - 1 segments and
            // nothing joins last to first.
            if( facetedSolid.EdgeSections != null ) {
                foreach( var edgeSection in facetedSolid.EdgeSections ) {
                    for( int i = 0; i < edgeSection.Count - 1; i++ ) {
                        int v1 = edgeSection[i];
                        int v2 = edgeSection[i + 1];
                        edgeVertices.Add( facetedSolid.Vertices[v1] );
                        edgeVertices.Add( facetedSolid.Vertices[v2] );
                    }
                }
            }

            if( FuseVertsOnLoad ) {
                if( RecalcEdgesOnLoad && facetedSolid.EdgeSections == null ) {
                    FuseVertsAndCalculateEdges( vertices, normals, indices, edgeVertices, out vertices, out normals, out indices, out edgeVertices );
                } else {
                    FuseVerts( vertices, normals, indices, out vertices, out normals, out indices );
                }
                // Vertex count changed during fusing, so texture coordinates are rebuilt using
                // each fused vertex's own normal for the projection.
                tex.Clear();
                for( int i = 0; i < vertices.Count; i++ ) {
                    Vector3 xformVec = normals[i].GetRotationTo( Vector3.ZAxis ) * vertices[i];
                    tex.Add( new Vector2( xformVec.X, xformVec.Y ) );
                }
            }

            // Passes null colors, null second texture set and no arc edges.
            result.BuildPrimitive( RenderConst.PrimitiveType.TriangleList, vertices, normals, null, tex, null, indices, edgeVertices, null, true );

            return result;
        }

        /// <summary>
        /// Builds the renderable from a boundary-representation solid. Edges are tessellated into
        /// line segments, curved faces go through TriangulateConeFace, planar faces through
        /// TriangulateFace, and all triangles share one vertex list. With castShadows, each edge
        /// segment also gets the normals of its two adjacent faces for silhouette tests.
        /// </summary>
        public static RenderableSolid FromBrepSolid( BrepSolid brep, bool castShadows ) {
            RenderableSolid result = Render.Factory.CreateRenderableSolid();

            VertexArray vertices = new VertexArray();
            List<Pair<Vector3, Vector3>> edgeNormals = new List<Pair<Vector3, Vector3>>();
            List<ArcEdge> arcEdges = new List<ArcEdge>();

            foreach( var edge in brep.EdgeList ) {
                // Edges flagged this way produce no wire segments, no shadow normals and no arc
                // record.
                if( edge.NoWireEdgeWhenTesselated )
                    continue;

                // Left as zero vectors when either adjacent face is not planar; their % product
                // with any extrusion vector is then 0, never below 0, so both facing flags stay
                // false and the segment is never a silhouette.
                Vector3 edgeNormalFwd = new Vector3();
                Vector3 edgeNormalRev = new Vector3();

                if( castShadows ) {
                    Plane facePlane1 = edge.ForwardCoedge.ParentLoop.ParentFace.Surface as Plane;
                    Plane facePlane2 = edge.ReversedCoedge.ParentLoop.ParentFace.Surface as Plane;

                    if( facePlane1 != null && facePlane2 != null ) {
                        edgeNormalFwd = facePlane1.Normal;
                        edgeNormalRev = facePlane2.Normal;
                    }
                }

                // Segment index, not vertex index: two edge vertices make one segment, so 10 edge
                // vertices mean the next segment is number 5.
                int edgeStart = vertices.Count / 2;

                Vector3? prevVert = null;
                // Each consecutive pair of points becomes one segment; 5 points give 4 segments
                // and 8 vertices, and one normal pair per segment keeps mEdgeNormals[i] aligned
                // with edge vertices 2i and 2i+1.
                foreach( Vector3 curVert in edge.GetPiecewiseLinearCurve() ) {
                    if( prevVert != null ) {
                        vertices.Add( (Vector3)prevVert );
                        vertices.Add( curVert );
                        if( castShadows ) {
                            edgeNormals.Add( new Pair<Vector3, Vector3>( edgeNormalFwd, edgeNormalRev ) );
                        }
                    }
                    prevVert = curVert;
                }

                // For an arc starting at segment 5 with 4 segments, StartEdge is 5 and EndEdge is
                // 9, one past the last.
                int edgeEnd = vertices.Count / 2;

                if( edge.Curve is Arc ) {
                    Arc arc = (Arc)edge.Curve;
                    ArcEdge arcEdge = new ArcEdge();

                    arcEdge.Centre = arc.Centre;
                    arcEdge.Normal = arc.Normal;
                    arcEdge.Radius = arc.Radius;
                    arcEdge.StartEdge = edgeStart;
                    arcEdge.EndEdge = edgeEnd;

                    arcEdges.Add( arcEdge );
                }
            }

            List<Vector3> primVerts = new List<Vector3>();
            List<Vector2> primTex = new List<Vector2>();
            List<uint> primIndices = new List<uint>();
            List<Vector3> primNormals = new List<Vector3>();
            CurvedFaceTesselator curvedFaceTesselator = new CurvedFaceTesselator();
            // First pass handles non-planar faces only; planar ones are handled in the next loop.
            foreach( var face in brep.FaceList ) {
                if( face.Surface is Plane )
                    continue;

                // Non-planar faces bounded by one edge, with any ellipse edge, or with two loops
                // of unequal coedge counts are skipped and produce no triangles.
                if( face.EdgeList.Count() == 1 )
                    continue;

                if( face.EdgeList.Count( edge => edge.Curve is Ellipse ) > 0 )
                    continue;

                if( face.LoopList.Count == 2 )
                    if( face.LoopList[0].CoedgeList.Count != face.LoopList[1].CoedgeList.Count )
                        continue;

                List<Vector3> vertices1 = new List<Vector3>();
                List<Vector3> normals1 = new List<Vector3>();
                List<Vector2> tex1 = new List<Vector2>();
                List<int> triangleIndices1 = new List<int>();
                curvedFaceTesselator.TriangulateConeFace( face, vertices1, normals1, tex1, triangleIndices1 );

                // Local indices from the tesselator are shifted past all vertices already
                // collected.
                int vertOffset = primVerts.Count;
                for( int j = 0; j < triangleIndices1.Count; j++ ) {
                    primIndices.Add( (uint)( vertOffset + triangleIndices1[j] ) );
                }

                for( int j = 0; j < vertices1.Count; j++ ) {
                    primVerts.Add( new Vector3( vertices1[j] ) );
                    primNormals.Add( new Vector3( normals1[j] ) );
                    primTex.Add( new Vector2( tex1[j] ) );
                }
            }

            // Create vertices and vertex normals.
            foreach( var face in brep.FaceList ) {
                // Second pass: planar faces only, so every face type is handled by exactly one of
                // the two loops.
                if( !( face.Surface is Plane ) )
                    continue;

                VertexArray vertices1 = new VertexArray();
                NormalArray normals1 = new NormalArray();
                TextureArray tex1 = new TextureArray();
                List<int> triangleIndices1 = new List<int>();
                TriangulateFace( curvedFaceTesselator, face, vertices1, normals1, tex1, triangleIndices1 );

                int vertOffset = primVerts.Count;
                for( int j = 0; j < triangleIndices1.Count; j++ ) {
                    primIndices.Add( (uint)( vertOffset + triangleIndices1[j] ) );
                }

                for( int j = 0; j < vertices1.Count; j++ ) {
                    primVerts.Add( new Vector3( vertices1[j] ) );
                    primNormals.Add( new Vector3( normals1[j] ) );
                    primTex.Add( new Vector2( tex1[j] ) );
                }
            }

            if( FuseVertsOnLoad ) {
                if( RecalcEdgesOnLoad ) {
                    FuseVertsAndCalculateEdges( primVerts, primNormals, primIndices, vertices, out primVerts, out primNormals, out primIndices, out vertices );
                } else {
                    FuseVerts( primVerts, primNormals, primIndices, out primVerts, out primNormals, out primIndices );
                }
                primTex.Clear();
                for( int i = 0; i < primVerts.Count; i++ ) {
                    Vector3 xformVec = primNormals[i].GetRotationTo( Vector3.ZAxis ) * primVerts[i];
                    primTex.Add( new Vector2( xformVec.X, xformVec.Y ) );
                }
            }

            // Open solids are drawn double sided so their inner side stays visible; the segment
            // list built above becomes the edge vertices.
            result.BuildPrimitive( RenderConst.PrimitiveType.TriangleList, primVerts, primNormals, null, primTex, null, primIndices, vertices, arcEdges, !brep.IsClosed );

            // mEdgeNormals is set after BuildPrimitive and only here, so a solid built without
            // castShadows fails CanCastShadows.
            if( castShadows ) {
                result.mEdgeNormals = edgeNormals;
            }

            return result;
        }
        /// <summary>
        /// Appends the facets of every loop of a planar face to one vertex list and records each
        /// loop's indices into it. A single convex loop is fanned from its first vertex; anything
        /// else, including faces with holes, goes to the general tesselator. Every vertex gets the
        /// plane normal and coordinates projected the same way as in FromFacetedSolid.
        /// </summary>
        private static void TriangulateFace( CurvedFaceTesselator curvedFaceTesselator, Face face, VertexArray vertices, NormalArray normals, TextureArray textureCoords, List<int> triangleIndices ) {
            Plane plane = (Plane)face.Surface;
            List<List<int>> loopIndices = new List<List<int>>();

            // Runs across all loops, so the second loop's indices continue where the first ended.
            int vertIdx = 0;
            foreach( Loop loop in face.LoopList ) {
                List<int> currLoopIndices = new List<int>();
                foreach( Vector3 vertex in loop.GetLoopFacets() ) {
                    vertices.Add( vertex );
                    currLoopIndices.Add( vertIdx++ );
                }
                loopIndices.Add( currLoopIndices );
            }

            if( loopIndices.Count > 0 ) {
                if( loopIndices.Count == 1 && IsConvexLoop( vertices, loopIndices[0] ) ) {
                    // Fan over n vertices gives n - 2 triangles; for 5 vertices that is (0,1,2),
                    // (0,2,3), (0,3,4).
                    for( int i = 0; i < loopIndices[0].Count - 2; ++i ) {
                        triangleIndices.Add( loopIndices[0][0] );
                        triangleIndices.Add( loopIndices[0][i + 1] );
                        triangleIndices.Add( loopIndices[0][i + 2] );
                    }
                } else {
                    Render.Tesselator.TriangulateFace( vertices, loopIndices, triangleIndices );
                }
            }

            Vector3 faceNormal = ((Plane)face.Surface).Normal;
            Quaternion mat = faceNormal.GetRotationTo( Vector3.ZAxis );
            foreach( Vector3 vertex in vertices ) {
                normals.Add( faceNormal );
                Vector3 texV3 = mat * vertex;
                textureCoords.Add( new Vector2( texV3.X, texV3.Y ) );
            }
        }
        /// <summary>
        /// Walks every corner of the loop, wrapping with modulo, and takes the * product of the
        /// incoming and outgoing edge vectors. The first non-zero product is the reference; any
        /// later one whose % product with it is negative turns the other way, so the loop is
        /// reported not convex. Loops under 3 points count as convex.
        /// </summary>
        private static bool IsConvexLoop( VertexArray vertices, List<int> indices ) {
            if( indices.Count < 3 ) {
                return true;
            } else {
                Vector3? cross = null;
                Vector3 v0 = vertices[indices[0]];
                Vector3 v1 = vertices[indices[1]];
                Vector3 dVector = v1 - v0;
                for( int i = 0; i < indices.Count; i++ ) {
                    // With n points, i runs 0..n-1 and (i + 2) % n wraps to 0 and then 1, so the
                    // corners at the first two points are checked too.
                    Vector3 v2 = vertices[indices[( i + 2 ) % indices.Count]];
                    Vector3 vector = v2 - v1;
                    Vector3 cross1 = dVector * vector;
                    if( cross == null ) {
                        // Collinear points give a zero product and cannot set the reference; later
                        // zero products give 0 from % and are not counted as turning the other
                        // way.
                        if( cross1.Length() != 0 ) {
                            cross = cross1;
                        }
                    } else {
                        if( cross.Value % cross1 < 0.0 ) {
                            return false;
                        }
                    }
                    v0 = v1;
                    v1 = v2;
                    dVector = vector;
                }

                return true;
            }
        }

        /// <summary>
        /// Reads the positions back from unmanaged memory, so it must run after FillFaceArrays;
        /// each triangle's normal comes from the * product of its two edges from vertex0 and is
        /// normalized.
        /// </summary>
        public void CalculateTriangleNormals() {
            // Any trailing indices that do not form a full triangle are ignored by the integer
            // division.
            int numTriangles = mNumIndices / 3;

            mTriangleNormals = new List<Vector3>( numTriangles );

            for( int i = 0; i < numTriangles; i++ ) {
                uint index0, index1, index2;
                index0 = GetIndex( i * 3 );
                index1 = GetIndex( i * 3 + 1 );
                index2 = GetIndex( i * 3 + 2 );

                Vector3 vertex0, vertex1, vertex2;
                vertex0 = GetVertexPos( index0 );
                vertex1 = GetVertexPos( index1 );
                vertex2 = GetVertexPos( index2 );

                Vector3 normal = ( vertex1 - vertex0 ) * ( vertex2 - vertex0 );
                normal.Normalize();

                mTriangleNormals.Add( normal );
            }
        }

        #endregion

        /// <summary>
        /// Order matters: Initialize sets the layouts and mInited that the fills need, the fills
        /// must finish before the abstract buffer creators run, and triangle normals are read back
        /// from the filled memory last.
        /// </summary>
        public void BuildPrimitive(
            RenderConst.PrimitiveType primitiveType,
            VertexArray verts,
            NormalArray vertNormals,
            ColorArray vertColors,
            TextureArray texCoords0,
            TextureArray texCoords1,
            IndexArray indices,
            VertexArray edgeVertices,
            List<ArcEdge> arcEdges,
            bool doubleSided ) {
            Initialize( primitiveType );

            FillFaceArrays(
                verts,
                vertNormals,
                vertColors,
                texCoords0,
                texCoords1,
                indices,
                doubleSided );

            FillEdgeArrays(
                edgeVertices,
                arcEdges );

            CreateFaceBufferObjects();
            CreateEdgeBufferObjects();
            CalculateTriangleNormals();
        }

        /// <summary>
        /// Replaces only the edges, allowed because FillEdgeArrays frees the previous edge memory
        /// first; the face data is untouched.
        /// </summary>
        public void ReBuildEdges( VertexArray edgeVertices, List<ArcEdge> arcEdges ) {
            if( !mInited ) {
                throw ( new Exception( "RenderableSolid.ReBuildEdges called before BuildPrimitive" ) );
            }

            FillEdgeArrays(
                edgeVertices,
                arcEdges );

            CreateEdgeBufferObjects();
        }

        /// <summary>
        /// Reads existing edge vertices back from unmanaged memory, appends the new ones, and
        /// refills the edge buffer with the combined list.
        /// </summary>
        public void AddEdgesAndRebuild( VertexArray addVertices ) {
            if( !mInited ) {
                throw ( new Exception( "RenderableSolid.AddEdgesAndRebuild called before BuildPrimitive" ) );
            }

            VertexArray newVertices = new VertexArray();
            for( int i = 0; i < NumEdgeVertices; ++i ) {
                newVertices.Add( GetEdgeVertex( i ) );
            }
            newVertices.AddRange( addVertices );

            List<ArcEdge> newArcEdges = new List<ArcEdge>();
            if( mArcEdges != null ) {
                newArcEdges.AddRange( mArcEdges );
            }

            FillEdgeArrays(
                newVertices,
                mArcEdges );

            CreateEdgeBufferObjects();
        }

        /// <summary>
        /// Set only at the end of Initialize; edge and face fills check it.
        /// </summary>
        protected bool mInited = false;

        /// <summary>
        /// Copies managed lists into freshly allocated unmanaged vertex and index memory. Only one
        /// fill per instance is allowed; a second call throws while the first's pointers are
        /// non-zero.
        /// </summary>
        private void FillFaceArrays(
            VertexArray verts,
            NormalArray vertNormals,
            ColorArray vertColors,
            TextureArray texCoords0,
            TextureArray texCoords1,
            IndexArray indices,
            bool doubleSided ) {
            if( !mInited ) {
                throw ( new Exception( "RenderableSolid.FillFaceArrays called before Initialize" ) );
            }

            if( mVertices != IntPtr.Zero || mIndices != IntPtr.Zero || mShortIndices != IntPtr.Zero ) {
                throw ( new Exception( "RenderableSolid.FillFaceArrays called twice. Currently unsupported" ) );
            }

            mDoubleSided = doubleSided;

            mNumIndices = indices.Count;
            mNumVertices = verts.Count;

            // Chosen by index count, not vertex count: 65535 indices still use 2-byte indices,
            // 70000 use 4-byte ones.
            mUseLargeIndices = mNumIndices > ushort.MaxValue;
            if( mUseLargeIndices ) {
                mIndices = AllocateUnmanagedMemory( mNumIndices * 4 );
            } else {
                mShortIndices = AllocateUnmanagedMemory( mNumIndices * 2 );
            }
            mVertices = AllocateUnmanagedMemory( mNumVertices * mSizeOfVertexType );

            // Marshal.Copy has no uint[] overload, so the uint bits are copied into an int array
            // first.
            if( mUseLargeIndices ) {
                // Get around a Mono bug
                int[] intIndices = new int[mNumIndices];
                System.Buffer.BlockCopy( indices.ToArray(), 0, intIndices, 0, mNumIndices * 4 );
                Marshal.Copy( intIndices, 0, mIndices, mNumIndices );
            } else {
                // Values above 32767 wrap negative in the short cast; GetIndex reads them back as
                // ushort, so 40000 round-trips as 40000.
                short[] shortIndices = new short[mNumIndices];
                for( int i = 0; i < mNumIndices; i++ )
                    shortIndices[i] = (short)indices[i];
                Marshal.Copy( shortIndices, 0, mShortIndices, mNumIndices );
            }

            // Positions are written for every vertex; the other attributes only where their list
            // is long enough, leaving the rest of that memory as allocated.
            for( int i = 0; i < mNumVertices; ++i ) {
                if( verts != null ) SetVertexPos( (uint)i, verts[i] );
                if( vertNormals != null ) if( vertNormals.Count > i ) SetVertexNormal( (uint)i, vertNormals[i] );
                if( vertColors != null ) if( vertColors.Count > i ) SetVertexColor( (uint)i, vertColors[i] );
                if( texCoords0 != null ) if( texCoords0.Count > i ) SetVertexUV0( (uint)i, texCoords0[i] );
                if( texCoords1 != null ) if( texCoords1.Count > i ) SetVertexUV1( (uint)i, texCoords1[i] );
            }
        }

        /// <summary>
        /// Frees any previous edge memory before allocating, so it can be called repeatedly. Null
        /// edge vertices mean zero edges.
        /// </summary>
        private void FillEdgeArrays(
            VertexArray edgeVertices,
            List<ArcEdge> arcEdges
            ) {
            FreeEdgeBuffersSafe();

            mNumEdgeVertices = 0;
            if( edgeVertices != null ) {
                mNumEdgeVertices = edgeVertices.Count;
            }

            mArcEdges = arcEdges;

            mEdgeVertices = AllocateUnmanagedMemory( mNumEdgeVertices * mSizeOfEdgeVertexType );

            for( int i = 0; i < mNumEdgeVertices; ++i ) {
                SetEdgeVertexPos( (uint)i, edgeVertices[i] );
            }
        }

    #region Vertex/Index Attribute Getters & Setters

        /// <summary>
        /// Transforms every vertex and grows the box around it; with no vertices the new Box is
        /// returned unexpanded.
        /// </summary>
        public Box GetBoundingBox( Matrix4 transform ) {
            Box result = new Box();
            for( uint i = 0; i < mNumVertices; i++ ) {
                Vector3 vertex = transform * GetVertexPos( i );
                result.Expand( vertex );
            }
            return result;
        }

        /// <summary>
        /// Copies every position out of unmanaged memory into a managed list, so the result stays
        /// valid after Dispose.
        /// </summary>
        public VertexArray GetSafeVerticesList() {
            VertexArray vertices = new VertexArray( new Vector3[mNumVertices] );
            for( uint i = 0; i < (uint)mNumVertices; ++i ) {
                vertices[(int)i] = GetVertexPos( i );
            }
            return vertices;
        }

        public NormalArray GetSafeNormalsList() {
            NormalArray normals = new NormalArray( new Vector3[mNumVertices] );
            for( uint i = 0; i < (uint)mNumVertices; ++i ) {
                normals[(int)i] = GetVertexNormal( i );
            }
            return normals;
        }

        public TextureArray GetSafeTexCoordsList() {
            TextureArray uvs = new TextureArray( new Vector2[mNumVertices] );
            for( uint i = 0; i < (uint)mNumVertices; ++i ) {
                uvs[(int)i] = GetVertexUV0( i );
            }
            return uvs;
        }

        /// <summary>
        /// Each index is read through GetIndex, which handles both 2- and 4-byte storage.
        /// </summary>
        public IndexArray GetSafeIndicesList() {
            IndexArray indices = new IndexArray( new uint[mNumIndices] );
            for( uint i = 0; i < (uint)mNumIndices; ++i ) {
                uint index = GetIndex( (int)i );
                indices[(int)i] = index;
            }

            return indices;
        }

        /// <summary>
        /// Byte address is the vertex stride times the index plus the position field's offset found
        /// by Initialize.
        /// </summary>
        protected IntPtr GetEdgeVertexPositionPtr( uint index ) { return IntPtr.Add( mEdgeVertices, mSizeOfEdgeVertexType * (int)index + mEdgeVertexFieldOffsetPosition ); }

        public Vector3 GetEdgeVertex( int index ) {
            Marshal.Copy( GetEdgeVertexPositionPtr( (uint)index ), mReadFloatBuffer, 0, 3 );
            return new Vector3( mReadFloatBuffer[0], mReadFloatBuffer[1], mReadFloatBuffer[2] );
        }

        /// <summary>
        /// Skipped when the edge vertex type declares no position field, leaving that memory
        /// unwritten.
        /// </summary>
        protected void SetEdgeVertexPos( uint index, Vector3 pos ) {
            if( mEdgeVertexFieldMask.HasFields( VertexField.POSITION ) ) {
                Marshal.Copy( pos.ToFloatArray(), 0, GetEdgeVertexPositionPtr( index ), 3 );
            }
        }

        /// <summary>
        /// Vertices are stored interleaved: each vertex is one struct of mSizeOfVertexType bytes.
        /// </summary>
        protected IntPtr GetVertexPtr( uint index ) { return IntPtr.Add( mVertices, mSizeOfVertexType * (int)index ); }
        /// <summary>
        /// Element size follows the storage chosen in FillFaceArrays: 4 bytes in mIndices or 2
        /// bytes in mShortIndices.
        /// </summary>
        protected IntPtr GetIndexPtr( uint index ) {
            if( mUseLargeIndices ) {
                return IntPtr.Add( mIndices, 4 * (int)index );
            }

            return IntPtr.Add( mShortIndices, 2 * (int)index );
        }
        protected IntPtr GetVertexPositionPtr( uint index ) { return IntPtr.Add( mVertices, mSizeOfVertexType * (int)index + mVertexFieldOffsetPosition ); }
        protected IntPtr GetVertexNormalPtr( uint index ) { return IntPtr.Add( mVertices, mSizeOfVertexType * (int)index + mVertexFieldOffsetNormal ); }
        protected IntPtr GetVertexColorPtr( uint index ) { return IntPtr.Add( mVertices, mSizeOfVertexType * (int)index + mVertexFieldOffsetColor ); }
        protected IntPtr GetVertexUV0Ptr( uint index ) { return IntPtr.Add( mVertices, mSizeOfVertexType * (int)index + mVertexFieldOffsetUV0 ); }
        protected IntPtr GetVertexUV1Ptr( uint index ) { return IntPtr.Add( mVertices, mSizeOfVertexType * (int)index + mVertexFieldOffsetUV1 ); }

        protected void SetVertexPos( uint index, Vector3 pos ) {
            if( mVertexFieldMask.HasFields( VertexField.POSITION ) ) {
                Marshal.Copy( pos.ToFloatArray(), 0, GetVertexPositionPtr( index ), 3 );
            }
        }

        protected void SetVertexNormal( uint index, Vector3 normal ) {
            if( mVertexFieldMask.HasFields( VertexField.NORMAL ) ) {
                Marshal.Copy( normal.ToFloatArray(), 0, GetVertexNormalPtr( index ), 3 );
            }
        }

        /// <summary>
        /// The color is written as 4 floats; GetVertexColor reads the same 4 floats back.
        /// </summary>
        protected void SetVertexColor( uint index, System.Drawing.Color color ) {
            if( mVertexFieldMask.HasFields( VertexField.COLOR ) ) {
                Marshal.Copy( OpenGL.ToArray( color ), 0, GetVertexColorPtr( index ), 4 );
            }
        }

        protected void SetVertexUV0( uint index, Vector2 uv ) {
            if( mVertexFieldMask.HasFields( VertexField.UV0 ) ) {
                Marshal.Copy( uv.ToFloatArray(), 0, GetVertexUV0Ptr( index ), 2 );
            }
        }

        protected void SetVertexUV1( uint index, Vector2 uv ) {
            if( mVertexFieldMask.HasFields( VertexField.UV1 ) ) {
                Marshal.Copy( uv.ToFloatArray(), 0, GetVertexUV1Ptr( index ), 2 );
            }
        }

        /// <summary>
        /// Scratch arrays shared by all getters on this instance; each getter copies into them and
        /// builds its return value before returning, so getter calls on one instance must not
        /// overlap.
        /// </summary>
        private float[] mReadFloatBuffer = new float[16];
        private int[] mReadInt32Buffer = new int[16];
        private short[] mReadInt16Buffer = new short[16];

        #endregion

        #region Public API
        /// <summary>
        /// Suppressing finalization after freeing means the finalizer never runs a second Dispose.
        /// </summary>
        public void Dispose() {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #region Dispose pattern
        
        /// <summary>
        /// Both paths only free unmanaged memory, so the disposing flag does not change what
        /// happens; the disposed flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose( bool disposing ) {
            if( !disposed ) {
                FreeFaceBuffersSafe();
                FreeEdgeBuffersSafe();

                disposed = true;
            }
        }

        
        #endregion
        #endregion

        /// <summary>
        /// Each pointer is reset to zero after freeing, so later calls skip it.
        /// </summary>
        private void FreeFaceBuffersSafe() {
            if( mVertices != IntPtr.Zero ) {
                FreeUnmanagedMemory( mVertices );
                mVertices = IntPtr.Zero;
            }

            if( mIndices != IntPtr.Zero ) {
                FreeUnmanagedMemory( mIndices );
                mIndices = IntPtr.Zero;
            }

            if( mShortIndices != IntPtr.Zero ) {
                FreeUnmanagedMemory( mShortIndices );
                mShortIndices = IntPtr.Zero;
            }
        }

        private void FreeEdgeBuffersSafe() {
            if( mEdgeVertices != IntPtr.Zero ) {
                FreeUnmanagedMemory( mEdgeVertices );
                mEdgeVertices = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Draws shadow volume geometry for a light direction given as extrusionVector. Silhouette
        /// edges are extruded along that vector into quads; for depth-fail, front and back caps are
        /// added from every triangle.
        /// </summary>
        public void DrawShadowVolumes( Matrix4 transform, StencilShadowMethod method, Vector3 extrusionVector ) {
            if( !CanCastShadows( method ) )
                return;

            Matrix3 worldSpaceLightTransform;
            // Inverting the 3x3 part of the model transform brings the world-space extrusion into
            // model space, matching the untransformed positions read from the buffers.
            transform.Matrix3.GetInverse( out worldSpaceLightTransform );
            extrusionVector = worldSpaceLightTransform * extrusionVector;

            Render.Impl.PushMatrix();
            Render.Impl.MultMatrix( transform );

            Render.Impl.BeginPrimitive( RenderConst.PrimitiveType.TriangleList );

            for( int i = 0; i < mEdgeNormals.Count; i++ ) {
                int edgeIndex1 = i * 2;
                int edgeIndex2 = i * 2 + 1;
                // A segment is on the silhouette when exactly one adjacent face faces the light,
                // meaning one % product is negative and the other is not.
                bool facingFwd = ( mEdgeNormals[i].First % extrusionVector ) < 0;
                bool facingRev = ( mEdgeNormals[i].Second % extrusionVector ) < 0;

                if( facingFwd != facingRev ) {
                    Vector3 v1 = GetEdgeVertex( edgeIndex1 );
                    Vector3 v2 = GetEdgeVertex( edgeIndex2 );
                    // The extruded points are swapped on purpose, so the quad v1, v2, v1I, v2I
                    // forms two triangles with consistent winding.
                    Vector3 v1I = v2 + extrusionVector;
                    Vector3 v2I = v1 + extrusionVector;

                    // Facing?
                    if( !facingFwd ) {
                        // Winding depends on which face is lit, so each quad's front faces out of
                        // the volume in both cases.
                        Render.Impl.Vertex3( v1 );
                        Render.Impl.Vertex3( v2 );
                        Render.Impl.Vertex3( v1I );

                        Render.Impl.Vertex3( v1 );
                        Render.Impl.Vertex3( v1I );
                        Render.Impl.Vertex3( v2I );
                    } else {
                        // Reversed
                        Render.Impl.Vertex3( v1I );
                        Render.Impl.Vertex3( v2 );
                        Render.Impl.Vertex3( v1 );

                        Render.Impl.Vertex3( v2I );
                        Render.Impl.Vertex3( v1I );
                        Render.Impl.Vertex3( v1 );
                    }
                }
            }

            Render.Impl.EndPrimitive();

            // Depth fail needs closed volumes: lit triangles stay in place as the front cap and
            // the others are pushed along the extrusion as the back cap.
            if( method == StencilShadowMethod.DepthFail ) {
                Render.Impl.BeginPrimitive( RenderConst.PrimitiveType.TriangleList );

                for( int i = 0; i < mNumIndices / 3; ++i ) {
                    uint index0, index1, index2;
                    index0 = GetIndex( i * 3 );
                    index1 = GetIndex( i * 3 + 1 );
                    index2 = GetIndex( i * 3 + 2 );

                    Vector3 vertex0, vertex1, vertex2;
                    vertex0 = GetVertexPos( index0 );
                    vertex1 = GetVertexPos( index1 );
                    vertex2 = GetVertexPos( index2 );

                    // Index i matches triangle i because mTriangleNormals was built from the same
                    // index order.
                    if( !( ( mTriangleNormals[i] % extrusionVector ) < 0 ) ) {
                        vertex0 += extrusionVector;
                        vertex1 += extrusionVector;
                        vertex2 += extrusionVector;
                    }

                    Render.Impl.Vertex3( vertex0 );
                    Render.Impl.Vertex3( vertex1 );
                    Render.Impl.Vertex3( vertex2 );
                }

                Render.Impl.EndPrimitive();
            }

            Render.Impl.PopMatrix();
        }

    #region Protected Members

        /// <summary>
        /// Reads one index through the shared scratch buffers; the ushort cast undoes the sign wrap
        /// from storing as short.
        /// </summary>
        public uint GetIndex( int index ) {
            if( mUseLargeIndices ) {
                Marshal.Copy( GetIndexPtr( (uint)index ), mReadInt32Buffer, 0, 1 );
                return (uint)mReadInt32Buffer[0];
            } else {
                Marshal.Copy( GetIndexPtr( (uint)index ), mReadInt16Buffer, 0, 1 );
                return (ushort)mReadInt16Buffer[0];
            }
        }

        public Vector3 GetVertexPos( uint index ) {
            Marshal.Copy( GetVertexPositionPtr( index ), mReadFloatBuffer, 0, 3 );
            return new Vector3( mReadFloatBuffer[0], mReadFloatBuffer[1], mReadFloatBuffer[2] );
        }

        public Vector3 GetVertexNormal( uint index ) {
            Marshal.Copy( GetVertexNormalPtr( index ), mReadFloatBuffer, 0, 3 );
            return new Vector3( mReadFloatBuffer[0], mReadFloatBuffer[1], mReadFloatBuffer[2] );
        }

        /// <summary>
        /// Stored floats are scaled by 255 and truncated, so 0.5 comes back as 127. FromArgb takes
        /// alpha first, so the fourth stored float is passed as alpha.
        /// </summary>
        public System.Drawing.Color GetVertexColor( uint index ) {
            Marshal.Copy( GetVertexColorPtr( index ), mReadFloatBuffer, 0, 4 );
            return System.Drawing.Color.FromArgb(
                (int)( mReadFloatBuffer[3] * 255 ),
                (int)( mReadFloatBuffer[0] * 255 ),
                (int)( mReadFloatBuffer[1] * 255 ),
                (int)( mReadFloatBuffer[2] * 255 )
                );
        }

        public Vector2 GetVertexUV0( uint index ) {
            Marshal.Copy( GetVertexUV0Ptr( index ), mReadFloatBuffer, 0, 2 );
            return new Vector2( mReadFloatBuffer[0], mReadFloatBuffer[1] );
        }

        public Vector2 GetVertexUV1( uint index ) {
            Marshal.Copy( GetVertexUV1Ptr( index ), mReadFloatBuffer, 0, 2 );
            return new Vector2( mReadFloatBuffer[0], mReadFloatBuffer[1] );
        }

        /// <summary>
        /// Counts from the last fill; all pointer arithmetic relies on them staying in step with
        /// the allocated memory.
        /// </summary>
        protected int mNumVertices = 0;
        protected int mNumIndices = 0;
        protected int mNumEdgeVertices = 0;

        protected bool mUseLargeIndices = false;

        protected RenderConst.PrimitiveType mPrimitiveType = RenderConst.PrimitiveType._Invalid;

        protected bool disposed = false;

        protected List<Vector3> mTriangleNormals = null;
        /// <summary>
        /// One pair per edge segment: the normals of the faces on the forward and reversed side of
        /// the edge.
        /// </summary>
        protected List<Pair<Vector3, Vector3>> mEdgeNormals = null;
        protected List<ArcEdge> mArcEdges = null;

        protected bool mDoubleSided = false;

        /// <summary>
        /// Colors go through the effects manager while it is active, otherwise straight to the
        /// renderer.
        /// </summary>
        protected void SetDrawColor( System.Drawing.Color color ) {
            if( Render.EffectsManager.IsActive ) {
                Render.EffectsManager.SetColor( color, true );
            } else {
                Render.Impl.SetColor( color );
            }
        }

        /// <summary>
        /// Reads the subclass's vertex and edge vertex struct types, their sizes and the byte
        /// offsets of the fields named X, NX, R, U0 and U1. A type without a static
        /// GetVertexFieldMask keeps a mask of 0, so every setter skips writing. Must run before any
        /// fill, which checks mInited.
        /// </summary>
        protected virtual void Initialize( RenderConst.PrimitiveType primitiveType ) {
            mPrimitiveType = primitiveType;
            mVertexType = GetVertexType();
            // Marshal.SizeOf gives the unmanaged size, which is the stride used for every vertex
            // address.
            mSizeOfVertexType = Marshal.SizeOf( mVertexType );

            MethodInfo getVertexFieldMask = mVertexType.GetMethod( "GetVertexFieldMask" );
            if( getVertexFieldMask != null ) {
                // TALLENEX.OpenGL vertex type
                mVertexFieldMask = (VertexField)getVertexFieldMask.Invoke( null, null );
            }

            // An offset is only looked up for fields the mask declares; the others stay -1.
            if( mVertexFieldMask.HasFields( VertexField.POSITION ) )
                mVertexFieldOffsetPosition = Marshal.OffsetOf( mVertexType, "X" ).ToInt32();

            if( mVertexFieldMask.HasFields( VertexField.NORMAL ) )
                mVertexFieldOffsetNormal = Marshal.OffsetOf( mVertexType, "NX" ).ToInt32();

            if( mVertexFieldMask.HasFields( VertexField.COLOR ) )
                mVertexFieldOffsetColor = Marshal.OffsetOf( mVertexType, "R" ).ToInt32();

            if( mVertexFieldMask.HasFields( VertexField.UV0 ) )
                mVertexFieldOffsetUV0 = Marshal.OffsetOf( mVertexType, "U0" ).ToInt32();

            if( mVertexFieldMask.HasFields( VertexField.UV1 ) )
                mVertexFieldOffsetUV1 = Marshal.OffsetOf( mVertexType, "U1" ).ToInt32();

            // Edge vertices use a separate struct and its own mask and offsets, read the same way.
            mEdgeVertexType = GetEdgeVertexType();
            mSizeOfEdgeVertexType = Marshal.SizeOf( mEdgeVertexType );

            getVertexFieldMask = mEdgeVertexType.GetMethod( "GetVertexFieldMask" );
            if( getVertexFieldMask != null ) {
                // TALLENEX.OpenGL vertex type
                mEdgeVertexFieldMask = (VertexField)getVertexFieldMask.Invoke( null, null );
            }

            if( mEdgeVertexFieldMask.HasFields( VertexField.POSITION ) )
                mEdgeVertexFieldOffsetPosition = Marshal.OffsetOf( mEdgeVertexType, "X" ).ToInt32();

            if( mEdgeVertexFieldMask.HasFields( VertexField.NORMAL ) )
                mEdgeVertexFieldOffsetNormal = Marshal.OffsetOf( mEdgeVertexType, "NX" ).ToInt32();

            if( mEdgeVertexFieldMask.HasFields( VertexField.COLOR ) )
                mEdgeVertexFieldOffsetColor = Marshal.OffsetOf( mEdgeVertexType, "R" ).ToInt32();

            if( mEdgeVertexFieldMask.HasFields( VertexField.UV0 ) )
                mEdgeVertexFieldOffsetUV0 = Marshal.OffsetOf( mEdgeVertexType, "U0" ).ToInt32();

            if( mEdgeVertexFieldMask.HasFields( VertexField.UV1 ) )
                mEdgeVertexFieldOffsetUV1 = Marshal.OffsetOf( mEdgeVertexType, "U1" ).ToInt32();

            // Marks the layout as ready; FillFaceArrays, ReBuildEdges and AddEdgesAndRebuild check
            // this.
            mInited = true;
        }

        public abstract void Draw( Matrix4 transform, System.Drawing.Color faceColor, System.Drawing.Color edgeColor );

        /// <summary>
        /// Double-sided solids turn off culling here; PostDraw sets back-face culling again, so the
        /// two calls must be made as a pair.
        /// </summary>
        protected virtual void PreDraw( Matrix4 transform ) {
            if( Render.EffectsManager.IsActive ) {
                Render.EffectsManager.SetMatrices( transform, Render.Impl.Camera.ViewMatrix, Render.Impl.Camera.ProjectionMatrix, false );
                Render.EffectsManager.SetVertexFormat( mVertexType, false );
                Render.EffectsManager.UpdateUniforms();
            }
            if( mDoubleSided )
                Render.Impl.SetCullFace( RenderConst.CullFace.None );
        }

        /// <summary>
        /// Restores back-face culling only after a double-sided draw; single-sided draws leave
        /// culling as it was.
        /// </summary>
        protected virtual void PostDraw() {
            if( mDoubleSided )
                Render.Impl.SetCullFace( RenderConst.CullFace.Back );
        }

        public abstract Type GetVertexType();
        public abstract Type GetEdgeVertexType();

        /// <summary>
        /// Filled by Initialize from the vertex type; 0 means no field will be written.
        /// </summary>
        protected VertexField mVertexFieldMask = 0;

        /// <summary>
        /// -1 until Initialize finds the field; only read for fields the mask declares.
        /// </summary>
        protected int mVertexFieldOffsetPosition = -1;
        protected int mVertexFieldOffsetNormal = -1;
        protected int mVertexFieldOffsetColor = -1;
        protected int mVertexFieldOffsetUV0 = -1;
        protected int mVertexFieldOffsetUV1 = -1;
        protected Type mVertexType;
        protected int mSizeOfVertexType = -1;

        protected VertexField mEdgeVertexFieldMask = 0;
        protected int mEdgeVertexFieldOffsetPosition = -1;
        protected int mEdgeVertexFieldOffsetNormal = -1;
        protected int mEdgeVertexFieldOffsetColor = -1;
        protected int mEdgeVertexFieldOffsetUV0 = -1;
        protected int mEdgeVertexFieldOffsetUV1 = -1;
        protected Type mEdgeVertexType;
        protected int mSizeOfEdgeVertexType = -1;

        // Unmanaged memory pointers
        protected IntPtr mVertices = IntPtr.Zero;
        /// <summary>
        /// Exactly one of mIndices and mShortIndices is allocated, chosen by mUseLargeIndices.
        /// </summary>
        protected IntPtr mIndices = IntPtr.Zero;
        protected IntPtr mShortIndices = IntPtr.Zero;
        /// <summary>
        /// Line-list positions, two per segment; replaced on every FillEdgeArrays.
        /// </summary>
        protected IntPtr mEdgeVertices = IntPtr.Zero;

    #endregion
    }
}
