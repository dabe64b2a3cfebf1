/*
 * Draws an indexed mesh's faces, plus an optional line list of edges, with OpenGL. It uses one of
 * three paths: immediate-mode calls in safe rendering mode, vertex buffer objects once created, or
 * client-side arrays otherwise. PreDraw and PostDraw bracket each draw, applying the transform and
 * two-sided lighting only when no effect is active. The Create*BufferObjects methods upload
 * vertex, index and edge data, and queue any earlier buffers for deletion through the renderer.
 * Faces and edges are each drawn only when their colour is not Color.Empty and they have data.
 */
using System;
using System.Drawing;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
	public class GLRenderableSolid : RenderableSolid
    {
        /// <summary>
        /// True only when both the vertex and index buffers received a nonzero name; it selects the
        /// VBO path in Draw.
        /// </summary>
        private bool mVBOValid;
        /// <summary>
        /// One-element arrays holding GL buffer names for vertices, edge vertices and indices; 0
        /// means none.
        /// </summary>
        private uint[] mVBO = new uint[1];
        private uint[] mEVBO = new uint[1];
        private uint[] mIBO = new uint[1];

        public GLRenderableSolid()            
		{
        }

		/// <summary>
		/// With an effect active, the transform is left to the base. Otherwise it is multiplied
		/// onto a pushed matrix that PostDraw pops, so the two must always run in pairs.
		/// </summary>
		protected override void PreDraw(Matrix4 transform)
		{
			base.PreDraw(transform);

			if (!Render.EffectsManager.IsActive)
			{
				Render.Impl.PushMatrix();
				Render.Impl.MultMatrix(transform);

				// Two-sided lighting also lights back faces; PostDraw switches it off again under
				// the same condition.
				if (mDoubleSided)
					OpenGL.glLightModeli(OpenGL.GL_LIGHT_MODEL_TWO_SIDE, 1);
			}
		}

		protected override void PostDraw()
		{	
			base.PostDraw();

			if (!Render.EffectsManager.IsActive)
			{
				Render.Impl.PopMatrix();

				if (mDoubleSided)
					OpenGL.glLightModeli(OpenGL.GL_LIGHT_MODEL_TWO_SIDE, 0);
			}
		}

		/// <summary>
		/// With neither indices nor edge vertices, nothing runs, not even PreDraw and PostDraw.
		/// Safe rendering mode takes priority over VBOs.
		/// </summary>
		public override void Draw(Matrix4 transform, Color faceColor, Color edgeColor)
		{
			if (mNumIndices != 0 || NumEdgeVertices != 0)
			{
                PreDraw(transform);

                if (Render.SafeRenderingMode)
                    DrawUsingDynamicPrimitives(faceColor, edgeColor);
                else if (mVBOValid)
                    DrawUsingVBO(faceColor, edgeColor);
                else
                    DrawUsingClientState(faceColor, edgeColor);

                PostDraw();
			}
		}

        /// <summary>
        /// Sends every indexed vertex through immediate-mode calls. One of four loops is chosen by
        /// whether UV1 and vertex colour exist, so the check happens once rather than per vertex.
        /// </summary>
        private void DrawUsingDynamicPrimitives(Color faceColor, Color edgeColor)
        {
            bool hasFaces = (faceColor != Color.Empty && mNumIndices != 0);
            bool hasEdges = (edgeColor != Color.Empty && mNumEdgeVertices != 0);

            if (hasFaces)
            {
                SetDrawColor(faceColor);

                bool hasUV1 = mVertexFieldMask.HasFields(VertexField.UV1);
                bool hasVertexColor = mVertexFieldMask.HasFields(VertexField.COLOR);

                Render.Impl.BeginPrimitive(mPrimitiveType);

                if (!hasUV1)
                {
                    if (hasVertexColor)
                    {
                        for (int i = 0; i < mNumIndices; i++)
                        {
                            UInt32 index = GetIndex(i);

                            // Texcoord, normal and colour are set before Vertex3, because the
                            // vertex call takes whatever attributes are current.
                            Render.Impl.TexCoord2(GetVertexUV0(index));
                            Render.Impl.Normal3(GetVertexNormal(index));
                            Render.Impl.SetColor(GetVertexColor(index));
                            Render.Impl.Vertex3(GetVertexPos(index));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < mNumIndices; i++)
                        {
                            UInt32 index = GetIndex(i);

                            Render.Impl.TexCoord2(GetVertexUV0(index));
                            Render.Impl.Normal3(GetVertexNormal(index));
                            Render.Impl.Vertex3(GetVertexPos(index));
                        }
                    }
                }
                else
                {
                    if (hasVertexColor)
                    {
                        for (int i = 0; i < mNumIndices; i++)
                        {
                            UInt32 index = GetIndex(i);

                            // UV0 and UV1 go to texture units 0 and 1.
                            Render.Impl.MultiTexCoord2(0, GetVertexUV0(index));
                            Render.Impl.MultiTexCoord2(1, GetVertexUV1(index));
                            Render.Impl.SetColor(GetVertexColor(index));
                            Render.Impl.Normal3(GetVertexNormal(index));
                            Render.Impl.Vertex3(GetVertexPos(index));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < mNumIndices; i++)
                        {
                            UInt32 index = GetIndex(i);

                            Render.Impl.MultiTexCoord2(0, GetVertexUV0(index));
                            Render.Impl.MultiTexCoord2(1, GetVertexUV1(index));
                            Render.Impl.Normal3(GetVertexNormal(index));
                            Render.Impl.Vertex3(GetVertexPos(index));
                        }
                    }
                }

                Render.Impl.EndPrimitive();
            }

            if (hasEdges)
            {
                SetDrawColor(edgeColor);

                // LessEqual lets edges lying at the same depth as faces pass the test; it is set
                // back to Less afterwards.
                Render.Impl.SetDepthFunction(RenderConst.Function.LessEqual);

                Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.LineList);

                for (int i = 0; i < mNumEdgeVertices; i++)
                {
                    Render.Impl.Vertex3(GetEdgeVertex(i));
                }

                Render.Impl.EndPrimitive();

                Render.Impl.SetDepthFunction(RenderConst.Function.Less);
            }
        }

        /// <summary>
        /// Attribute locations come from the active shader program, or from the GLProgram defaults
        /// when none is active. All face attributes read one interleaved buffer with stride
        /// mSizeOfVertexType.
        /// </summary>
        private void DrawUsingVBO(Color faceColor, Color edgeColor)
        {
            uint locationPos;
            uint locationNormal;
            uint locationColor;
            uint locationTex0;
            uint locationTex1;

            Program activeProgram = Render.EffectsManager.ActiveProgram;

            if (activeProgram != null)
            {
                locationPos = activeProgram.GetLocationPos();
                locationNormal = activeProgram.GetLocationNormal();
                locationColor = activeProgram.GetLocationColor();
                locationTex0 = activeProgram.GetLocationUV0();
                locationTex1 = activeProgram.GetLocationUV1();
            }
            else
            {
                locationPos = GLProgram.DefaultVertexLocation;
                locationNormal = GLProgram.DefaultNormalLocation;
                locationColor = GLProgram.DefaultColorLocation;
                locationTex0 = GLProgram.DefaultTex0Location;
                locationTex1 = GLProgram.DefaultTex1Location;
            }

            bool hasFaces = (faceColor != Color.Empty && mNumIndices != 0);
            bool hasEdges = (edgeColor != Color.Empty && mNumEdgeVertices != 0);

            if (hasFaces)
            {
                SetDrawColor(faceColor);

                bool hasUV1 = mVertexFieldMask.HasFields(VertexField.UV1);
                bool hasVertexColor = mVertexFieldMask.HasFields(VertexField.COLOR);

                OpenGLExtensions.BindBufferARB(OpenGL.GL_ARRAY_BUFFER_ARB, mVBO[0]);

                // Position, normal and UV0 are always enabled; UV1 and colour only when the vertex
                // mask has them.
                OpenGLExtensions.EnableVertexAttribArrayARB(locationPos);
                OpenGLExtensions.EnableVertexAttribArrayARB(locationNormal);
                OpenGLExtensions.EnableVertexAttribArrayARB(locationTex0);

                if (hasUV1)
                    OpenGLExtensions.EnableVertexAttribArrayARB(locationTex1);

                if (hasVertexColor)
                    OpenGLExtensions.EnableVertexAttribArrayARB(locationColor);

                // With an array buffer bound, the last argument is a byte offset into that buffer,
                // not a memory address.
                OpenGLExtensions.VertexAttribPointerARB(locationPos, 3, OpenGL.GL_FLOAT, false, mSizeOfVertexType, (IntPtr)(mVertexFieldOffsetPosition));
                OpenGLExtensions.VertexAttribPointerARB(locationNormal, 3, OpenGL.GL_FLOAT, false, mSizeOfVertexType, (IntPtr)(mVertexFieldOffsetNormal));

                // Without a shader the fixed-function lighting takes its normals from the normal
                // array; the generic attribute alone leaves it the current normal of whatever was
                // drawn last.
                if (activeProgram == null)
                {
                    OpenGL.glEnableClientState(OpenGL.GL_NORMAL_ARRAY);
                    OpenGL.glNormalPointer(OpenGL.GL_FLOAT, mSizeOfVertexType, (IntPtr)(mVertexFieldOffsetNormal));
                }

                OpenGLExtensions.VertexAttribPointerARB(locationTex0, 2, OpenGL.GL_FLOAT, false, mSizeOfVertexType, (IntPtr)(mVertexFieldOffsetUV0));

                if (hasUV1)
                    OpenGLExtensions.VertexAttribPointerARB(locationTex1, 2, OpenGL.GL_FLOAT, false, mSizeOfVertexType, (IntPtr)(mVertexFieldOffsetUV1));

                // Vertex colour is read as four floats.
                if (hasVertexColor)
                    OpenGLExtensions.VertexAttribPointerARB(locationColor, 4, OpenGL.GL_FLOAT, false, mSizeOfVertexType, (IntPtr)(mVertexFieldOffsetColor));

                OpenGLExtensions.BindBufferARB(OpenGL.GL_ELEMENT_ARRAY_BUFFER_ARB, mIBO[0]);

                // The index type follows mUseLargeIndices, 4 or 2 bytes, matching the sizes
                // uploaded in CreateFaceBufferObjects.
                OpenGL.glDrawElements(GLRender.UnAbstract(mPrimitiveType), mNumIndices, mUseLargeIndices ? OpenGL.GL_UNSIGNED_INT : OpenGL.GL_UNSIGNED_SHORT, (IntPtr)mVertexFieldOffsetPosition);

                // Position stays enabled when edges follow, since the edge pass reuses that
                // location.
                if (!hasEdges)
                    OpenGLExtensions.DisableVertexAttribArrayARB(locationPos);

                OpenGLExtensions.DisableVertexAttribArrayARB(locationNormal);
                OpenGL.glDisableClientState(OpenGL.GL_NORMAL_ARRAY);

                if (hasVertexColor)
                    OpenGLExtensions.DisableVertexAttribArrayARB(locationColor);

                OpenGLExtensions.DisableVertexAttribArrayARB(locationTex0);

                if (hasUV1)
                    OpenGLExtensions.DisableVertexAttribArrayARB(locationTex1);
            }

            if (hasEdges)
            {
                // Lighting is switched off for edges and restored afterwards, so lines show the
                // plain edge colour.
                bool lightingWasEnabled = Render.Impl.IsLightingEnabled();

                if (lightingWasEnabled)
                    Render.Impl.SetLightingEnabled(false);

                SetDrawColor(edgeColor);

                Render.Impl.SetDepthFunction(RenderConst.Function.LessEqual);

                // Drop depth writes for these, so we don't z-fight with faces when 
                // fixed function texture programs are in use..
                bool wasWritingDepth = false;
                RenderConst.BlendMode savedBlendMode = RenderConst.BlendMode.None;

                // Only an edge colour with alpha below 255 changes depth writes and blending; both
                // states are saved first and restored after the draw.
                if (edgeColor.A != 255)
                {
                    wasWritingDepth = Render.Impl.IsEnabled(RenderConst.DepthStencilState.DepthWriteMask);
                    savedBlendMode = Render.Impl.GetBlendMode();

                    if (wasWritingDepth)
                        Render.Impl.DisableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);

                    if (savedBlendMode != RenderConst.BlendMode.Translucent)
                        Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
                }

                // Edge positions live in their own buffer, with stride mSizeOfEdgeVertexType.
                OpenGLExtensions.BindBufferARB(OpenGL.GL_ARRAY_BUFFER_ARB, mEVBO[0]);

                if (!hasFaces)
                    OpenGLExtensions.EnableVertexAttribArrayARB(locationPos);

                OpenGLExtensions.EnableVertexAttribArrayARB(0);

                OpenGLExtensions.VertexAttribPointerARB(locationPos, 3, OpenGL.GL_FLOAT, false, mSizeOfEdgeVertexType, (IntPtr)(mVertexFieldOffsetPosition));

                // GL_LINES consumes vertices in pairs, so 24 edge vertices draw 12 segments.
                OpenGL.glDrawArrays(OpenGL.GL_LINES, 0, mNumEdgeVertices);

                OpenGLExtensions.DisableVertexAttribArrayARB(locationPos);

                // Attribute 0 needs a separate disable only when it is not the position location,
                // which the line above already disabled.
                if (locationPos != 0)
                    OpenGLExtensions.DisableVertexAttribArrayARB(0);

                Render.Impl.SetDepthFunction(RenderConst.Function.Less);

                if (edgeColor.A != 255)
                {
                    if (wasWritingDepth)
                        Render.Impl.EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);

                    if (savedBlendMode != RenderConst.BlendMode.Translucent)
                        Render.Impl.SetBlendMode(savedBlendMode);
                }

                if (lightingWasEnabled)
                    Render.Impl.SetLightingEnabled(true);
            }
        }

        /// <summary>
        /// Follows the same face-then-edge order using fixed-function client arrays that point into
        /// the vertex data in memory, not into GL buffers.
        /// </summary>
        private void DrawUsingClientState(Color faceColor, Color edgeColor)
        {
            bool hasFaces = (faceColor != Color.Empty && mNumIndices != 0);
            bool hasEdges = (edgeColor != Color.Empty && mNumEdgeVertices != 0);

            if (hasFaces)
            {
                SetDrawColor(faceColor);
												
                bool hasUV1 = mVertexFieldMask.HasFields(VertexField.UV1);
                bool hasVertexColor = mVertexFieldMask.HasFields(VertexField.COLOR);

                // With UV1 present, four floats per vertex are read as texture coordinates
                // starting at the UV0 field; otherwise two.
                int numUVChannels = hasUV1 ? 4 : 2;

                OpenGL.glEnableClientState(OpenGL.GL_VERTEX_ARRAY);
                OpenGL.glEnableClientState(OpenGL.GL_NORMAL_ARRAY);
                OpenGL.glEnableClientState(OpenGL.GL_TEXTURE_COORD_ARRAY);

                if (hasVertexColor)
                    OpenGL.glEnableClientState(OpenGL.GL_COLOR_ARRAY);

                OpenGL.glVertexPointer(3, OpenGL.GL_FLOAT, mSizeOfVertexType, GetVertexPositionPtr(0));
                OpenGL.glNormalPointer(OpenGL.GL_FLOAT, mSizeOfVertexType, GetVertexNormalPtr(0));

                OpenGL.glTexCoordPointer(numUVChannels, OpenGL.GL_FLOAT, mSizeOfVertexType, GetVertexUV0Ptr(0));
                
                if (hasVertexColor)
                    OpenGL.glColorPointer(4, OpenGL.GL_FLOAT, mSizeOfVertexType, GetVertexColorPtr(0));

                if (mUseLargeIndices)
                    OpenGL.glDrawElements(GLRender.UnAbstract(mPrimitiveType), mNumIndices, OpenGL.GL_UNSIGNED_INT, mIndices);
                else
                    OpenGL.glDrawElements(GLRender.UnAbstract(mPrimitiveType), mNumIndices, OpenGL.GL_UNSIGNED_SHORT, mShortIndices);

                // The vertex array stays enabled when edges follow, because the edge pass draws
                // with it.
                if (!hasEdges)
                    OpenGL.glDisableClientState(OpenGL.GL_VERTEX_ARRAY);

                OpenGL.glDisableClientState(OpenGL.GL_NORMAL_ARRAY);

                if (hasVertexColor)
                    OpenGL.glDisableClientState(OpenGL.GL_COLOR_ARRAY);               

                OpenGL.glDisableClientState(OpenGL.GL_TEXTURE_COORD_ARRAY);
            }

            if (hasEdges)
            {
                SetDrawColor(edgeColor);

                Render.Impl.SetDepthFunction(RenderConst.Function.LessEqual);

                // Drop depth writes for these, so we don't z-fight with faces when 
                // fixed function texture programs are in use..
                if (edgeColor.A != 255)
                    Render.Impl.DisableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);

                if (!hasFaces)
                    OpenGL.glEnableClientState(OpenGL.GL_VERTEX_ARRAY);

                // A stride of 0 means the edge positions are tightly packed groups of 3 floats.
                OpenGL.glVertexPointer(3, OpenGL.GL_FLOAT, 0, mEdgeVertices);
                OpenGL.glDrawArrays(OpenGL.GL_LINES, 0, mNumEdgeVertices);

                OpenGL.glDisableClientState(OpenGL.GL_VERTEX_ARRAY);

                Render.Impl.SetDepthFunction(RenderConst.Function.Less);

                if (edgeColor.A != 255)
                    Render.Impl.EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
            }
        }
		
		/// <summary>
		/// Runs only when VBOs are supported and shader setup has not failed; otherwise mVBOValid
		/// is untouched and Draw keeps to client arrays. Any existing buffers are queued for
		/// deletion first.
		/// </summary>
		protected override void CreateFaceBufferObjects()
		{
            if (OpenGLExtensions.VertexBufferObjectSupported && !Render.EffectsManager.ShaderFailedInit)
            {
                DestroyFaceBufferObjectsSafe();
                
                OpenGLExtensions.GenBuffersARB(1, mVBO);
                OpenGLExtensions.BindBufferARB(OpenGL.GL_ARRAY_BUFFER_ARB, mVBO[0]);
                // The size is in bytes: 100 vertices of 32 bytes give 3200.
                OpenGLExtensions.BufferDataARB(OpenGL.GL_ARRAY_BUFFER_ARB, (uint)(mNumVertices * mSizeOfVertexType), mVertices, OpenGL.GL_STATIC_DRAW_ARB);

                OpenGLExtensions.GenBuffersARB(1, mIBO);
                OpenGLExtensions.BindBufferARB(OpenGL.GL_ELEMENT_ARRAY_BUFFER_ARB, mIBO[0]);
                // Index bytes are count times 4 or 2; for example, 300 indices give 1200 or 600
                // bytes.
                OpenGLExtensions.BufferDataARB(OpenGL.GL_ELEMENT_ARRAY_BUFFER_ARB, (uint)(mNumIndices * (mUseLargeIndices ? 4 : 2)), mUseLargeIndices ? mIndices : mShortIndices, OpenGL.GL_STATIC_DRAW_ARB);
                
                mVBOValid = ((mVBO[0] != 0) && (mIBO[0] != 0));
            }
		}
		
		/// <summary>
		/// Hands nonzero names to the renderer for later deletion instead of deleting them
		/// immediately, then zeroes them. Without a renderer, the names are left unchanged.
		/// </summary>
		private void DestroyFaceBufferObjectsSafe()
		{
            if (Render.HasImpl())
            {
                if (mVBO[0] != 0)
                {
                    Render.Impl.RegisterBufferObjectForDelete(mVBO[0]);
                    mVBO[0] = 0;
                }

                if (mIBO[0] != 0)
                {
                    Render.Impl.RegisterBufferObjectForDelete(mIBO[0]);
                    mIBO[0] = 0;
                }
            }
		}

		/// <summary>
		/// Same guard as the face buffers; uploads mNumEdgeVertices times mSizeOfEdgeVertexType
		/// bytes of edge data.
		/// </summary>
		protected override void CreateEdgeBufferObjects()
		{
            if (OpenGLExtensions.VertexBufferObjectSupported && !Render.EffectsManager.ShaderFailedInit)
            {
                DestroyEdgeBufferObjectsSafe();
 
                OpenGLExtensions.GenBuffersARB(1, mEVBO);
                OpenGLExtensions.BindBufferARB(OpenGL.GL_ARRAY_BUFFER_ARB, mEVBO[0]);
                OpenGLExtensions.BufferDataARB(OpenGL.GL_ARRAY_BUFFER_ARB, (uint)(mNumEdgeVertices * mSizeOfEdgeVertexType), mEdgeVertices, OpenGL.GL_STATIC_DRAW_ARB);  
            }
		}
		
		private void DestroyEdgeBufferObjectsSafe()
		{
            if (Render.HasImpl())
            {
                if (mEVBO[0] != 0)
                {
                    Render.Impl.RegisterBufferObjectForDelete(mEVBO[0]);
                    mEVBO[0] = 0;
                }
            }
		}

		/// <summary>
		/// Queues all three buffers for deletion before the base dispose runs, and does nothing
		/// when already disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

            DestroyFaceBufferObjectsSafe();
            DestroyEdgeBufferObjectsSafe();

			base.Dispose(disposing);
		}

        /// <summary>
        /// The vertex layouts used by this solid: position, normal and one UV for faces, and
        /// position only for edges.
        /// </summary>
        public override Type GetVertexType()
        {
            return typeof(VertexV3fN3fT2f);            
        }

        public override Type GetEdgeVertexType()
        {
            return typeof(VertexV3f);
        }
	}
}
