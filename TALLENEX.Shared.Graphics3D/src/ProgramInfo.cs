/*
 * Describes a shader program for the effects manager: its id, its vertex types, its uniform blocks
 * and its uniforms. Each uniform-block and uniform entry pairs a name used in the shader with the
 * name of a program field.
 */
using System;
using System.Collections.Generic;

namespace TALLENEX.Shared.Graphics3D
{
    public class UniformBlockInfo
    {
        /// <summary>
        /// The parameter order differs from the field order: bindingIndex comes first, nameInShader
        /// goes to mName and programFieldName goes to mSetFieldName.
        /// </summary>
        public UniformBlockInfo(int bindingIndex, string nameInShader, string programFieldName, int size, int shaderTypeBindingBitMask)
        {
            mName = nameInShader;
            mSize = size;
            mShaderTypeBindingBitMask = shaderTypeBindingBitMask;
            mBindingIndex = bindingIndex;
            mSetFieldName = programFieldName;
        }
        public string mName;
        public int mSize;
        /// <summary>
        /// Stored exactly as given; this class does not check which bits are set.
        /// </summary>
        public int mShaderTypeBindingBitMask;
        public int mBindingIndex;
        public string mSetFieldName;
    };

    public class UniformInfo
    {
        public UniformInfo(string name, string programFieldName)
        {
            mName = name;
            mSetFieldName = programFieldName;
        }
        public string mName;
        public string mSetFieldName;
    }

    public class ProgramInfo
    {
        public EffectsManager.ProgramId mID;
        public List<Type> mVertexTypes = new List<Type>();
        public List<UniformBlockInfo> mUniformBlocks = new List<UniformBlockInfo>();
        public List<UniformInfo> mUniformsToSubstituteBlocks = new List<UniformInfo>();
        public List<UniformInfo> mUniforms = new List<UniformInfo>();
    }
}
