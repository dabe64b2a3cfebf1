/*
 * Shader is the abstract base for one pipeline stage. Init builds the source file name from a base
 * name, a stage-specific extension and a common extension, then records the stage type. Backend
 * subclasses load and compile the source and can use LoadFileWithIncludeDirective to expand
 * #include directives textually. Program.Init reads the Inited, LoadedSource and Compiled flags to
 * decide which step to run next.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TALLENEX.Shared.Graphics3D
{
    public abstract class Shader
    {
        protected string mSourceFilename;
        protected bool mInited;
        protected bool mLoadedSource;
        protected bool mCompiled;
        protected RenderConst.ShaderType mShaderType;
        /// <summary>
        /// Shared by the recursive include calls on this instance. The finally block restores it
        /// even when a nested load throws.
        /// </summary>
        private int mIncludeRecursionCount;

        public abstract bool LoadSource();
        public abstract bool Compile(List<Type> vertexTypes);
        public abstract string GetFilenameExtension();
        public abstract string GetVertexShaderFilenameExtension();
        public abstract string GetFragmentShaderFilenameExtension();
        public abstract string GetGeometryShaderFilenameExtension();
        public abstract Type GetDefaultVertexType();

        protected Shader()
        {
        }

        public bool Inited
        {
            get { return mInited; }
        }

        public bool LoadedSource
        {
            get { return mLoadedSource; }
        }

        public bool Compiled
        {
            get { return mCompiled; }
        }

        /// <summary>
        /// The file name is sourceFilename followed by the stage extension and then the common
        /// extension. An unknown type throws before any field is set, so Inited stays false in that
        /// case.
        /// </summary>
        public void Init(string sourceFilename, RenderConst.ShaderType type)
        {
            if (type == RenderConst.ShaderType.VERTEX)
            {
                mSourceFilename = sourceFilename + GetVertexShaderFilenameExtension() + GetFilenameExtension();
            }
            else if (type == RenderConst.ShaderType.FRAGMENT)
            {
                mSourceFilename = sourceFilename + GetFragmentShaderFilenameExtension() + GetFilenameExtension();
            }
            else if (type == RenderConst.ShaderType.GEOMETRY)
            {
                mSourceFilename = sourceFilename + GetGeometryShaderFilenameExtension() + GetFilenameExtension();
            }
            else
            {
                throw new Exception("Unknown shader type: " + type);
            }
            mShaderType = type;
            mInited = true;
        }

        /// <summary>
        /// Reads the file and replaces each #include "name" directive with the named file's
        /// contents, resolved against path and expanded recursively. Returns an empty string when
        /// the file is missing. The counter tracks the current nesting depth, so includes nested
        /// more than 5 deep throw.
        /// </summary>
        protected string LoadFileWithIncludeDirective(string path, string filename)
        {
            string source = string.Empty;
            string fullPath = Path.Combine(path, filename);
            if (File.Exists(fullPath))
            {
                using (StreamReader reader = new StreamReader(fullPath))
                {
                    source = reader.ReadToEnd();
                }
                int position = 0;
                // The scan starts at 0 and repeats until no further "#include" is found after the
                // current position.
                while (position == 0 || position != -1)
                {
                    position = source.IndexOf("#include", position);
                    if (position != -1)
                    {
                        mIncludeRecursionCount++;
                        if (mIncludeRecursionCount > 5)
                        {
                            throw new Exception("Shader #include infinite recursion!");
                        }
                        // The name is taken between the first two double quotes after the
                        // directive. For example, in #include "common.h" at position p, nameStart
                        // is p+10, nameEnd is p+18 and the name is "common.h". The opening quote
                        // must lie within 50 characters of the directive, and the name must be at
                        // most 50 characters long.
                        int nameStart = source.IndexOf("\"", position) + 1;
                        int nameEnd = source.IndexOf("\"", nameStart);
                        if (nameStart == -1 || nameStart - position > 50)
                        {
                            throw new Exception("Failed to parse #include directive in shader" + mSourceFilename);
                        }
                        if (nameEnd == -1 || nameEnd - nameStart > 50)
                        {
                            throw new Exception("Failed to parse #include directive in shader" + mSourceFilename);
                        }
                        string includeName = source.Substring(nameStart, nameEnd - nameStart);
                        string includePath = Path.Combine(path, includeName);
                        // Removes the directive text from '#' through the closing quote; anything
                        // after that on the line stays.
                        source = source.Remove(position, nameEnd - position + 1);
                        if (!File.Exists(includePath))
                        {
                            throw new Exception("Shader include file not found: " + includePath);
                        }
                        string includeSource;
                        try
                        {
                            includeSource = LoadFileWithIncludeDirective(path, includeName);
                        }
                        finally
                        {
                            mIncludeRecursionCount--;
                        }
                        source = source.Insert(position, includeSource);
                        // Skips past the inserted text, whose own includes the recursive call has
                        // already expanded, so the scan resumes after it.
                        position += includeSource.Length;
                    }
                }
            }
            return source;
        }

        /// <summary>
        /// Defaults to false. A subclass returning true lets Program.Init compile a stage that has
        /// no loaded source.
        /// </summary>
        public virtual bool UsePreCompiledShaders()
        {
            return false;
        }
    }
}
