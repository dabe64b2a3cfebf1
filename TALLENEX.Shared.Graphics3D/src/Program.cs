/*
 * Program is the abstract base for a shader program. Init creates vertex, fragment and geometry
 * shaders through Render.Factory, loads and compiles them, and then calls the backend's Link.
 * Uniforms and uniform blocks are registered in two ways: by name in dictionaries, and by
 * reflection into public fields named by their info. That includes per-light entries written as
 * "mLightUniforms[i].member". The name-based setters and getters look entries up in those
 * dictionaries and report a missing name as false, null or 0. Subclasses supply linking, binding,
 * attribute locations and the reactions to each new registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public abstract class Program
    {
        protected string mName;
        protected EffectsManager.ProgramId mId;
        /// <summary>
        /// Set only by Init, and only when linking fails while at least one stage compiled.
        /// </summary>
        protected bool mHadCompileLinkError;
        protected bool mLinked;
        protected bool mActive;
        protected bool mHasFragmentShader;
        protected bool mHasGeometryShader;
        protected bool mHasVertexShader;
        protected Shader mFragmentShader;
        protected Shader mVertexShader;
        protected Shader mGeometryShader;
        /// <summary>
        /// Passed unchanged to every stage's Compile call.
        /// </summary>
        protected List<Type> mVertexTypes;

        /// <summary>
        /// Filled by SetField when a registered block's info names one of these fields; any field
        /// not named stays null.
        /// </summary>
        public UniformBlock mMatriceBlock;
        public UniformBlock mGlobalBlock;
        public UniformBlock mMaterialBlock;
        public UniformBlock mLightsBlock;
        public UniformBlock mVertexFormatBlock;
        public UniformBlock mPickBlock;
        public UniformBlock mLineBlock;

        /// <summary>
        /// Filled the same way as the block fields above, from UniformInfo.mSetFieldName during
        /// RegisterUniform.
        /// </summary>
        public Uniform mTexture0;
        public Uniform mTexture1;
        public Uniform mPickName;
        public Uniform mMatFrontLightModelProductColor;
        public Uniform mMatAmbient;
        public Uniform mMatDiffuse;
        public Uniform mMatSpecular;
        public Uniform mMatShininess;
        public Uniform mMatNumTextures;
        public Uniform mMatriceView;
        public Uniform mMatriceViewProj;
        public Uniform mMatriceNormal;
        public Uniform mVertexFormatColor;
        public Uniform mVertexFormatUV0;
        public Uniform mVertexFormatUV1;
        public Uniform mGlobalTexScale;
        public Uniform mEnableLighting;
        public Uniform mNumLights;

        public abstract void OnRegisteredUniform(Uniform uniform);
        public abstract void OnRegisteredUniformBlock(UniformBlock uniformBlock, int shaderTypeBindingBitMask);
        public abstract string WriteLinkLog();
        public abstract bool Link();
        public abstract bool Use();
        public abstract bool Stop();
        public abstract uint GetLocationPos();
        public abstract uint GetLocationNormal();
        public abstract uint GetLocationColor();
        public abstract uint GetLocationUV0();
        public abstract uint GetLocationUV1();
        public abstract bool SetVertexLayout(RenderConst.CommonVertexType vertexType);
        public abstract void DEBUGOutputActiveUniforms();

        /// <summary>
        /// Keyed by the Name of the uniform or block. The first registration under a name is kept,
        /// and later ones with the same name are not added.
        /// </summary>
        protected Dictionary<string, Uniform> mUniforms = new Dictionary<string, Uniform>();
        protected Dictionary<string, UniformBlock> mUniformBlocks = new Dictionary<string, UniformBlock>();

        /// <summary>
        /// Eight slots are created up front so that SetField can write into an existing element's
        /// fields. A name with index 8 or more leaves them untouched.
        /// </summary>
        public LightUniforms[] mLightUniforms = new LightUniforms[]
        {
            new LightUniforms(), new LightUniforms(), new LightUniforms(), new LightUniforms(),
            new LightUniforms(), new LightUniforms(), new LightUniforms(), new LightUniforms()
        };

        protected Program()
        {
        }

        /// <summary>
        /// The finalizer uninitializes every registered block and empties the block registry.
        /// </summary>
        ~Program()
        {
            foreach (KeyValuePair<string, UniformBlock> pair in mUniformBlocks)
            {
                pair.Value.UnInitialize();
            }
            mUniformBlocks.Clear();
        }

        public EffectsManager.ProgramId Id
        {
            get { return mId; }
        }

        public bool Linked
        {
            get { return mLinked; }
        }

        public bool Active
        {
            get { return mActive; }
        }

        public bool HadCompileLinkError
        {
            get { return mHadCompileLinkError; }
        }

        public bool HasFragmentShader
        {
            get { return mHasFragmentShader; }
        }

        public bool HasGeometryShader
        {
            get { return mHasGeometryShader; }
        }

        public bool HasVertexShader
        {
            get { return mHasVertexShader; }
        }

        /// <summary>
        /// Appends a blank line and a header line to ShaderLog.txt, under a fixed subfolder of the
        /// common application data folder, and creates that folder if needed. The header holds the
        /// UTC time, the type of Render.Impl and this assembly's version. Only
        /// UnauthorizedAccessException is swallowed; other I/O errors reach the caller.
        /// </summary>
        public static void WriteLogHeader()
        {
            try
            {
                string logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrivoRix Ltd\\BIMReview");
                string logPath = Path.Combine(logDirectory, "ShaderLog.txt");
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }
                using (StreamWriter writer = new StreamWriter(logPath, true))
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    writer.WriteLine("");
                    writer.WriteLine("----- " + DateTime.UtcNow.ToString() + " | " + Render.Impl.GetType() + " | " + version.ToString() + " -----");
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Assigns value to the public Program field named fieldName, but only when that field's
        /// type equals fieldType exactly. A null or empty name does nothing. A bracketed name
        /// targets a member of an array element. For example, "mLightUniforms[3].mPos" gives '[' at
        /// 14 and ']' at 16, so the index is 3, the array is "mLightUniforms", and the member, read
        /// from closeBracket + 2 after skipping "].", is "mPos".
        /// </summary>
        private void SetField(string fieldName, Type fieldType, object value)
        {
            if (fieldName != null && fieldName.Length > 0)
            {
                FieldInfo field = null;
                int openBracket = fieldName.IndexOf("[");
                if (openBracket != -1)
                {
                    int closeBracket = fieldName.IndexOf("]");
                    int index = -1;
                    string indexText = fieldName.Substring(openBracket + 1, closeBracket - openBracket - 1);
                    try
                    {
                        index = Convert.ToInt32(indexText);
                    }
                    catch (Exception)
                    {
                    }
                    string arrayName = fieldName.Substring(0, openBracket);
                    string memberName = fieldName.Substring(closeBracket + 2);
                    // The lookup uses typeof(Program), so only public instance fields declared on
                    // this class are reachable, not fields added by subclasses.
                    FieldInfo arrayField = typeof(Program).GetField(arrayName, BindingFlags.Instance | BindingFlags.Public);
                    if (arrayField != null && arrayField.FieldType.IsArray)
                    {
                        IList items = (IList)arrayField.GetValue(this);
                        if (index < items.Count)
                        {
                            object item = items[index];
                            // The member is looked up on the element's runtime type with the
                            // default public binding.
                            field = item.GetType().GetField(memberName);
                            if (field != null && field.FieldType == fieldType)
                            {
                                field.SetValue(item, value);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    field = typeof(Program).GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
                    if (field != null && field.FieldType == fieldType)
                    {
                        field.SetValue(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// The field assignment runs on every call, even for a block name that is already
        /// registered. Only a new name is stored and passed to OnRegisteredUniformBlock along with
        /// the stage binding bitmask.
        /// </summary>
        public void RegisterUniformBlock(UniformBlock block, UniformBlockInfo info)
        {
            SetField(info.mSetFieldName, typeof(UniformBlock), block);
            if (!mUniformBlocks.ContainsKey(block.Name))
            {
                mUniformBlocks.Add(block.Name, block);
                OnRegisteredUniformBlock(block, info.mShaderTypeBindingBitMask);
            }
        }

        /// <summary>
        /// Same order as RegisterUniformBlock. The field is set every time, but only a new name is
        /// stored and reported to OnRegisteredUniform.
        /// </summary>
        public void RegisterUniform(Uniform uniform, UniformInfo info)
        {
            SetField(info.mSetFieldName, typeof(Uniform), uniform);
            if (!mUniforms.ContainsKey(uniform.Name))
            {
                mUniforms.Add(uniform.Name, uniform);
                OnRegisteredUniform(uniform);
            }
        }

        /// <summary>
        /// Returns 0 when no block is registered under the name.
        /// </summary>
        public int GetUniformBlockSize(string name)
        {
            int size = 0;
            UniformBlock block = GetUniformBlock(name);
            if (block != null)
            {
                size = block.GetSize();
            }
            return size;
        }

        /// <summary>
        /// Returns false for an unknown name. Otherwise the block copies obj into its buffer, and
        /// the method reports true.
        /// </summary>
        public bool SetUniformBlockFromObject(string name, object obj)
        {
            bool ret = false;
            UniformBlock block = GetUniformBlock(name);
            if (block != null)
            {
                block.FillBufferFromObject(obj);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Each SetUniform overload looks the uniform up by name, returns false if it is not
        /// registered, and otherwise delegates to the matching SetValue overload and returns true.
        /// </summary>
        public bool SetUniform(string name, float value)
        {
            bool ret = false;
            Uniform uniform = GetUniform(name);
            if (uniform != null)
            {
                uniform.SetValue(value);
                ret = true;
            }
            return ret;
        }

        public bool SetUniform(string name, int value)
        {
            bool ret = false;
            Uniform uniform = GetUniform(name);
            if (uniform != null)
            {
                uniform.SetValue(value);
                ret = true;
            }
            return ret;
        }

        public bool SetUniform(string name, Vec4 value)
        {
            bool ret = false;
            Uniform uniform = GetUniform(name);
            if (uniform != null)
            {
                uniform.SetValue(value);
                ret = true;
            }
            return ret;
        }

        public bool SetUniform(string name, TALLENEX.Shared.Geometry.Matrix4 value)
        {
            bool ret = false;
            Uniform uniform = GetUniform(name);
            if (uniform != null)
            {
                uniform.SetValue(value);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A raw float array goes to SetValueMatrix rather than to SetValue.
        /// </summary>
        public bool SetUniformMatrix(string name, float[] value)
        {
            bool ret = false;
            Uniform uniform = GetUniform(name);
            if (uniform != null)
            {
                uniform.SetValueMatrix(value);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns null when the name is not registered.
        /// </summary>
        public UniformBlock GetUniformBlock(string name)
        {
            UniformBlock block;
            if (mUniformBlocks.ContainsKey(name))
            {
                block = mUniformBlocks[name];
            }
            else
            {
                block = null;
            }
            return block;
        }

        /// <summary>
        /// Returns null when the name is not registered.
        /// </summary>
        public Uniform GetUniform(string name)
        {
            Uniform uniform;
            if (mUniforms.ContainsKey(name))
            {
                uniform = mUniforms[name];
            }
            else
            {
                uniform = null;
            }
            return uniform;
        }

        /// <summary>
        /// Runs the whole setup and returns the link result. The steps are: create all three
        /// shaders, name their source files after the program name, load sources, compile the
        /// stages that have a source or use precompiled shaders, link if any stage compiled, and
        /// then record which stages compiled.
        /// </summary>
        public virtual bool Init(string name, EffectsManager.ProgramId id, List<Type> vertexTypes)
        {
            mName = name;
            mId = id;
            mVertexTypes = vertexTypes;

            mVertexShader = Render.Factory.CreateShader();
            mFragmentShader = Render.Factory.CreateShader();
            mGeometryShader = Render.Factory.CreateShader();

            mVertexShader.Init(mName, RenderConst.ShaderType.VERTEX);
            mFragmentShader.Init(mName, RenderConst.ShaderType.FRAGMENT);
            mGeometryShader.Init(mName, RenderConst.ShaderType.GEOMETRY);

            // Vertex and fragment sources are loaded together or not at all. The geometry source
            // is loaded on its own.
            if (mVertexShader.Inited && mFragmentShader.Inited)
            {
                mVertexShader.LoadSource();
                mFragmentShader.LoadSource();
            }
            if (mGeometryShader.Inited)
            {
                mGeometryShader.LoadSource();
            }

            // UsePreCompiledShaders lets a stage compile even though no source was loaded.
            if (mVertexShader.LoadedSource || mVertexShader.UsePreCompiledShaders())
            {
                mVertexShader.Compile(mVertexTypes);
            }
            if (mFragmentShader.LoadedSource || mFragmentShader.UsePreCompiledShaders())
            {
                mFragmentShader.Compile(mVertexTypes);
            }
            if (mGeometryShader.LoadedSource || mGeometryShader.UsePreCompiledShaders())
            {
                mGeometryShader.Compile(mVertexTypes);
            }

            // One compiled stage is enough to attempt Link. If none compiled, mLinked keeps its
            // prior value.
            if (mVertexShader.Compiled || mFragmentShader.Compiled || mGeometryShader.Compiled)
            {
                mLinked = Link();
            }

            // These flags reflect compile status only, whatever the link outcome.
            mHasFragmentShader = mFragmentShader != null && mFragmentShader.Compiled;
            mHasGeometryShader = mGeometryShader != null && mGeometryShader.Compiled;
            mHasVertexShader = mVertexShader != null && mVertexShader.Compiled;

            // A program with no compiled stage is treated as absent rather than failed. If, say,
            // the vertex stage compiled but Link returned false, the program is flagged and a
            // message is printed.
            if (!mLinked)
            {
                if (mHasFragmentShader || mHasVertexShader || mHasGeometryShader)
                {
                    Console.WriteLine("Program '" + mName + "' found but failed to compile or link.");
                    mHadCompileLinkError = true;
                }
            }
            return mLinked;
        }

        /// <summary>
        /// Delegates to the vertex shader, so Init must have run first.
        /// </summary>
        public Type GetDefaultvertexType()
        {
            return mVertexShader.GetDefaultVertexType();
        }

        /// <summary>
        /// Plain holder for one light's uniforms. Its fields are assigned by SetField through names
        /// such as "mLightUniforms[0].mDiffuse".
        /// </summary>
        public class LightUniforms
        {
            public Uniform mViewMat;
            public Uniform mPos;
            public Uniform mAmbient;
            public Uniform mDiffuse;
            public Uniform mSpecular;
            public Uniform mHalfVector;
            public Uniform mSpotDir;
            public Uniform mSpotCosCutoff;
            public Uniform mSpotExponent;
            public Uniform mConstantAttenuation;
            public Uniform mLinearAttenuation;
            public Uniform mQuadraticAttenuation;

            public LightUniforms()
            {
            }
        }
    }
}
