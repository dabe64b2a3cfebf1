/*
 * Owns the shader programs of a renderer and the uniform data they read. At startup it builds a
 * description of each program (accepted vertex types, plain uniforms, uniform blocks, and
 * block-member substitutes), creates every program from shader files, and registers the shared
 * uniform and block objects. A stack of pushed programs decides which program is active. Setters
 * write into CPU-side structs and raise per-category dirty flags, and UpdateUniforms sends only
 * the dirty categories to the active program, either as whole blocks or as individual uniforms.
 * Initialise must succeed first, because every setter does nothing until mInitialised is true;
 * platform subclasses supply the abstract hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TALLENEX.Shared.Geometry;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;


namespace TALLENEX.Shared.Graphics3D
{
  /// <summary>
  /// Abstract base: a platform-specific subclass supplies matrix and clip-plane conversion, shader
  /// file naming, whether uniform blocks are used, and the callbacks declared at the end of the
  /// class.
  /// </summary>
  public abstract class EffectsManager : IDisposable
  {
    /// <summary>
    /// Identifies each shader program. Initialise walks the integer values from 0 up to COUNT, so
    /// INVALID gets a ProgramInfo entry but never a program. A new program must be added before
    /// COUNT, needs an entry in InitializeProgramInfo, and needs shader files named after its enum
    /// name.
    /// </summary>
    public enum ProgramId
    {
      INVALID,
      LITTEX,
      LINE,
      PICKSINGLEPASS,
      PICK,
      PICKLINE,
      PICKDEPTHPOLY,
      PICKDEPTHLINE,
      /// <summary>
      /// Sentinel used only as the loop bound and never created as a program; its integer value
      /// equals the number of entries before it.
      /// </summary>
      COUNT,
    }

    /// <summary>
    /// Calls Init on each CPU-side uniform struct so they hold their initial contents before
    /// Initialise or any setter writes into them.
    /// </summary>
    protected EffectsManager()
    {
      mMatriceData.Init();
      mGlobalData.Init();
      mMaterialData.Init();
      mLightsData.Init();
      mVertexFormatData.Init();
      mPickData.Init();
      mLineData.Init();
    }

    /// <summary>
    /// True only when shader objects are supported, no program failed to compile or link, and at
    /// least one usable program was counted.
    /// </summary>
    public bool IsInitialised
    {
      get { return mInitialised; }
    }

    /// <summary>
    /// Reset to zero at the start of every Initialise call and counted only inside the first
    /// successful pass.
    /// </summary>
    public int NumValidShaderPrograms
    {
      get { return mNumValidShaderPrograms; }
    }

    /// <summary>
    /// Set when any InitializeProgram call reports a compile or link error. Nothing in this class
    /// clears it again.
    /// </summary>
    public bool ShaderFailedInit
    {
      get { return mShaderFailedInit; }
    }

    /// <summary>
    /// Derived from ActiveProgramID, so it is false whenever mActiveProgram is null.
    /// </summary>
    public bool IsActive
    {
      get { return ActiveProgramID != EffectsManager.ProgramId.INVALID; }
    }

    public EffectsManager.ProgramId ActiveProgramID
    {
      get
      {
        if (mActiveProgram != null)
        {
          return mActiveProgram.Id;
        }
        return EffectsManager.ProgramId.INVALID;
      }
    }

    public Program ActiveProgram
    {
      get { return mActiveProgram; }
    }

    /// <summary>
    /// Forces every category to be sent on the next UpdateUniforms call. SetActiveProgram needs
    /// this because the cached values were only uploaded to the previously active program.
    /// </summary>
    public void SetAllUniformsDirty()
    {
      mMaterialDirty = mMatriceDirty = mLightsDirty = mGlobalDirty = mVertexFormatDirty = mPickDirty = mLineDirty = true;
    }

    #region Init
    /// <summary>
    /// Runs the creation pass at most once. The order is fixed: the shader language version is
    /// resolved, the log header is written, the info table is built, and then each program is
    /// created from that table. PostInitialiseValidate runs on every call, including repeat calls
    /// after success.
    /// </summary>
    public void Initialise()
    {
      mNumValidShaderPrograms = 0;
      if (!mInitialised)
      {
        // Without shader object support no program is created, so the valid count stays 0 and
        // mInitialised ends false below.
        if (Render.Impl.IsShaderObjectSupported())
        {
          ResolveShaderLanguageVersion();
          // Write log message indicating render paths and APIs selected
          Program.WriteLogHeader();

          // First initialize the table describing the desired uniforms for each
          // program
          InitializeProgramInfo();

          // Now create the desired programs
          for (int i = 0; i < (int)ProgramId.COUNT; i++)
          {
            // A failure only records the flag; the loop goes on so the remaining programs are
            // still created and registered. ProgramId.INVALID (i == 0) returns true without
            // creating anything.
            if (!InitializeProgram((ProgramId)i))
            {
              mShaderFailedInit = true;
            }
            // Returns null for programs that were never added (no shader stage or a compile/link
            // error) and for unlinked ones, so only linked programs with a stage are counted.
            Program p = GetProgramForEffect((ProgramId)i);
            if (p != null)
            {
              if (p.HasVertexShader || p.HasFragmentShader || p.HasGeometryShader)
              {
                mNumValidShaderPrograms++;
              }
            }
          }
        }
        // One failed program disables the whole manager. For example, if six programs load and one
        // has a link error, mShaderFailedInit is true and mInitialised stays false even though six
        // programs are usable.
        mInitialised = !mShaderFailedInit;
        if (mNumValidShaderPrograms == 0)
        {
          mInitialised = false;
        }
      }
      // Subclass hook that runs whether or not initialisation succeeded.
      PostInitialiseValidate();
    }

    /// <summary>
    /// Fills mProgramInfo, which InitializeProgram indexes by id, so this must run before the
    /// program loop. Dictionary.Add throws if an id is already present.
    /// </summary>
    private void InitializeProgramInfo()
    {
      ProgramInfo pinfo = null;
      // Creates an entry for every id, including INVALID, so lookups in InitializeProgram never
      // miss.
      for (int i = 0; i < (int)ProgramId.COUNT; i++)
      {
        ProgramId id = (ProgramId)i;
        mProgramInfo.Add(id, new ProgramInfo());
        mProgramInfo[id].mID = id;
      }

      // Lights use uniforms on OpenGL
      mLightsUseUniforms = Render.Impl.GetAPI() == RenderAPI.OpenGL;

      // Textured lit program
      pinfo = mProgramInfo[ProgramId.LITTEX];
      // These vertex types are handed to Program.Init for this program.
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      if (Render.Impl.GetAPI() == RenderAPI.OpenGL)
      {
        // Sampler uniforms exist only on OpenGL. UpdateUniforms binds tex0 to unit 0 and tex1 to
        // unit 1 when the program holds them.
        pinfo.mUniforms.Add(new UniformInfo("tex0", "mTexture0"));
        pinfo.mUniforms.Add(new UniformInfo("tex1", "mTexture1"));
      }
      // The arguments are the binding index, the GLSL block name, the Program field name, and the
      // marshalled size of the matching CPU struct. The struct layout must therefore match the
      // GLSL block byte for byte, or FillBufferFromObject writes misaligned data.
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "MaterialBlock", "mMaterialBlock", Marshal.SizeOf(typeof(MaterialUniformBlock)), 2));
      // On OpenGL the lights go as individual uniforms registered further down, so no LightsBlock
      // is declared there.
      if (!mLightsUseUniforms)
      {
        pinfo.mUniformBlocks.Add(new UniformBlockInfo(3, "LightsBlock", "mLightsBlock", Marshal.SizeOf(typeof(AllLightsUniformBlock)), 2));
      }
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(4, "VertexFormatBlock", "mVertexFormatBlock", Marshal.SizeOf(typeof(VertexFormatUniformBlock)), 2));

      // Uniforms to sub in GLSL for uniform block access for D3d
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("material.frontLightModelProductColor", "mMatFrontLightModelProductColor"));
      // This substitute list is registered only when ShadersUseUniformBlocks returns false. Each
      // entry maps one block member name in the GLSL to the Program field that UpdateUniforms sets
      // individually.
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("material.ambient", "mMatAmbient"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("material.diffuse", "mMatDiffuse"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("material.specular", "mMatSpecular"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("material.shininess", "mMatShininess"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("material.numTextures", "mMatNumTextures"));

      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("matriceData.worldViewMat", "mMatriceView"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("matriceData.projectionViewWorldMat", "mMatriceViewProj"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("matriceData.normalMat", "mMatriceNormal"));

      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("vertexFormat.VertexFormatColor", "mVertexFormatColor"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("vertexFormat.VertexFormatUV0", "mVertexFormatUV0"));
      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("vertexFormat.VertexFormatUV1", "mVertexFormatUV1"));

      pinfo.mUniformsToSubstituteBlocks.Add(new UniformInfo("globalData.texScale", "mGlobalTexScale"));
      // These uniforms are registered in both the block and non-block paths, because on OpenGL
      // UpdateUniforms always sends lighting through them.
      if (mLightsUseUniforms)
      {
        pinfo.mUniforms.Add(new UniformInfo("enableLighting", "mEnableLighting"));
        pinfo.mUniforms.Add(new UniformInfo("numLights", "mNumLights"));

        // Since light uniforms are an array of local structs, a uniform
        // needs to be instantiated for each field of the each struct
        // instance.
        for (int i = 0; i < Render.Impl.MaxLights; ++i)
        {
          // For i = 0 this yields GLSL names such as "lights[0].position" paired with
          // "mLightUniforms[0].mPos". Each light adds twelve uniforms, so a MaxLights of 8 would
          // add 96 entries.
          string lightStr = "lights[" + i + "].";
          string lightUniformStr = "mLightUniforms[" + i + "].";
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "modelViewMat", lightUniformStr + "mViewMat"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "position", lightUniformStr + "mPos"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "ambient", lightUniformStr + "mAmbient"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "diffuse", lightUniformStr + "mDiffuse"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "specular", lightUniformStr + "mSpecular"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "halfVector", lightUniformStr + "mHalfVector"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "spotDirection", lightUniformStr + "mSpotDir"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "spotCosCutoff", lightUniformStr + "mSpotCosCutoff"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "spotExponent", lightUniformStr + "mSpotExponent"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "constantAttenuation", lightUniformStr + "mConstantAttenuation"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "linearAttenuation", lightUniformStr + "mLinearAttenuation"));
          pinfo.mUniforms.Add(new UniformInfo(lightStr + "quadraticAttenuation", lightUniformStr + "mQuadraticAttenuation"));
        }
      }

      // Line program
      pinfo = mProgramInfo[ProgramId.LINE];
      // The line program has no substitute list, so when uniform blocks are off only tex0 is
      // registered for it beyond the shared plain uniforms.
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      if (Render.Impl.GetAPI() == RenderAPI.OpenGL)
      {
        pinfo.mUniforms.Add(new UniformInfo("tex0", "mTexture0"));
      }
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "MaterialBlock", "mMaterialBlock", Marshal.SizeOf(typeof(MaterialUniformBlock)), 2));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(3, "LineBlock", "mLineBlock", Marshal.SizeOf(typeof(LineUniformBlock)), 6));

      // PickSinglePass program
      pinfo = mProgramInfo[ProgramId.PICKSINGLEPASS];
      // The pick programs declare no texture samplers and no substitute uniforms, so without
      // uniform blocks they receive only what their plain uniform list holds, and that list is
      // empty.
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      // PickBlock reuses binding index 2, which MaterialBlock uses in other programs; this program
      // does not declare MaterialBlock.
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "PickBlock", "mPickBlock", Marshal.SizeOf(typeof(PickUniformBlock)), 7));

      // Pick program
      pinfo = mProgramInfo[ProgramId.PICK];
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "PickBlock", "mPickBlock", Marshal.SizeOf(typeof(PickUniformBlock)), 5));

      // PickLine program
      pinfo = mProgramInfo[ProgramId.PICKLINE];
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "PickBlock", "mPickBlock", Marshal.SizeOf(typeof(PickUniformBlock)), 5));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(3, "LineBlock", "mLineBlock", Marshal.SizeOf(typeof(LineUniformBlock)), 6));

      // PickDepthPoly program
      pinfo = mProgramInfo[ProgramId.PICKDEPTHPOLY];
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "PickBlock", "mPickBlock", Marshal.SizeOf(typeof(PickUniformBlock)), 3));

      // PickDepthLine program
      pinfo = mProgramInfo[ProgramId.PICKDEPTHLINE];
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV3fN3fC4fT2fT2f));
      pinfo.mVertexTypes.Add(typeof(VertexV4fN3fC4fT2fT2f));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(0, "MatriceBlock", "mMatriceBlock", Marshal.SizeOf(typeof(MatriceUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(1, "GlobalBlock", "mGlobalBlock", Marshal.SizeOf(typeof(GlobalUniformBlock)), 1));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(2, "PickBlock", "mPickBlock", Marshal.SizeOf(typeof(PickUniformBlock)), 3));
      pinfo.mUniformBlocks.Add(new UniformBlockInfo(3, "LineBlock", "mLineBlock", Marshal.SizeOf(typeof(LineUniformBlock)), 6));
    }

    /// <summary>
    /// Returns false only on a compile or link error. A program whose Init produced no shader stage
    /// is neither stored nor reported as a failure, and INVALID is skipped entirely.
    /// </summary>
    private bool InitializeProgram(ProgramId ID)
    {
      bool success = true;
      ProgramInfo pinfo = mProgramInfo[ID];
      if (ID != ProgramId.INVALID)
      {

        // ToString("F") gives the enum name, so LITTEX loads files based on "LITTEX" followed by
        // the platform postfix.
        string filenameBase = ID.ToString("F") + GetShaderFilenamePostfix();
        Program new_program = Render.Factory.CreateProgram();
        new_program.Init(filenameBase, ID, pinfo.mVertexTypes);

        // A program with no vertex, fragment, or geometry shader is dropped without being added to
        // mPrograms.
        if (new_program.HasFragmentShader || new_program.HasGeometryShader || new_program.HasVertexShader)
        {
           
          if (new_program.HadCompileLinkError)
          {
            // Had compile/link error - fail program
            success = false;
          }
          else
          {
            // Each program registers either its uniform blocks or the uniforms that substitute for
            // them, never both; plain uniforms are registered in either case. The same
            // ShadersUseUniformBlocks answer must hold later in UpdateUniforms, or it will read
            // fields that were never registered.
            if (ShadersUseUniformBlocks())
            {
              // Register any uniform blocks used by the program
              foreach (UniformBlockInfo block in pinfo.mUniformBlocks)
              {
                RegisterUniformBlock(new_program, block);
              }
            }
            else
            {
              // Register uniforms to substitute for uniform blocks
              foreach (UniformInfo uni in pinfo.mUniformsToSubstituteBlocks)
              {
                RegisterUniform(new_program, uni);
              }
            }
            // Register any uniforms used by the program
            foreach (UniformInfo uni in pinfo.mUniforms)
            {
              RegisterUniform(new_program, uni);
            }

            // Dictionary.Add throws on a duplicate id. The program is stored before the subclass
            // RegisterProgram hook sees it.
            mPrograms.Add(ID, new_program);
            RegisterProgram(new_program);
          }
        }
      }

      return success;
    }
    #endregion

    /// <summary>
    /// The single lookup for a usable program. It returns null when the id was never stored or when
    /// the stored program is not linked.
    /// </summary>
    private Program GetProgramForEffect(ProgramId effectId)
    {
      Program ret = null;
      if (mPrograms.ContainsKey(effectId))
      {
        Program p = mPrograms[effectId];
        if (p.Linked)
        {
          ret = p;
        }
      }
      return ret;
    }
    #region ActiveProgramControl
    /// <summary>
    /// Makes programID active and records it on the stack. It returns null and pushes nothing when
    /// the manager is not initialised, shaders are unsupported, the subclass reports Disabled, or
    /// the program is unavailable. Callers should pair a PopActiveProgram only with a non-null
    /// result, because Pop throws on an empty stack.
    /// </summary>
    public Program PushActiveProgram(ProgramId programID)
    {
      Program program = null;

      if (mInitialised && Render.Impl.IsShaderObjectSupported() && !Disabled())
      {
        if (ActiveProgramID != programID)
        {
          // If this is not the program that is currently active,
          // Make it the active program and save the prior active program
          program = SetActiveProgram(programID);
          if (program != null)
          {
            // The pushed entry comes from another SetActiveProgram call with the same id, so the
            // top of the stack is always the program now in mActiveProgram.
            mActiveProgramStack.Push(SetActiveProgram(programID));
          }
        }
        else
        {
          // This is already the active program - just save it in the
          // save stack for pop later
          // This is needed both for performance reasons as well as
          // to handle cases such as when a shader program is already
          // active when a VBO render be encountered which pushes
          // the VBO shader, renders, then pops the VBO shader. We need
          // to be sure that doing that leaves the shader that was neeed
          // active active!
          program = mActiveProgram;
          // Pushing the same program again keeps push/pop pairs balanced without re-binding the
          // program or marking every uniform dirty.
          mActiveProgramStack.Push(mActiveProgram);
        }
      }
      return program;
    }

    /// <summary>
    /// Removes the top entry. If the stack is now empty, no program stays active. If the new top
    /// has a different id, that program is re-activated. For example, pushing LITTEX then PICK and
    /// popping re-activates LITTEX with all uniforms dirty, while pushing LITTEX twice and popping
    /// changes nothing. It always returns true.
    /// </summary>
    public bool PopActiveProgram()
    {
      bool ret = false;
      if (mActiveProgramStack.Count <= 0)
        throw new Exception("PopActiveProgram - stack empty!");

      // Throws an InvalidOperationException from Stack.Pop when the stack is empty; the check
      // above throws first with its own message.
      ProgramId popProgId = mActiveProgramStack.Pop().Id;
      if (mActiveProgramStack.Count == 0)
      {
        Stop();
      }
      else
      {
        // Only the id is compared, so a repeated entry of the same program is not re-bound.
        ProgramId peekProgId = mActiveProgramStack.Peek().Id;
        if (popProgId != peekProgId)
        {
          // Existing program changed to a different -
          // Set it active
          SetActiveProgram(peekProgId);
        }
      }
      ret = true;
      return ret;
    }

    /// <summary>
    /// Throws when any push is still outstanding. Call it at a point where every push should
    /// already have been matched by a pop.
    /// </summary>
    public void CheckProgramStackEmpty()
    {
      if (mActiveProgramStack.Count != 0)
        throw new Exception("The active shader program stack is not empty! There is a PushActiveProgram somewhere without matching PopActiveProgram");
    }

    /// <summary>
    /// Binds the program for programID and resets dependent state. If the program is unavailable,
    /// mActiveProgram ends null, ActiveProgramID reports INVALID, and the uniform steps below do
    /// nothing useful until another program is set.
    /// </summary>
    private Program SetActiveProgram(ProgramId programID)
    {
      // While shader picking is in progress, switching to any non-pick program is flagged on the
      // render implementation.
      if (Render.Impl.IsShaderPicking
        && programID != ProgramId.PICK
        && programID != ProgramId.PICKLINE
        && programID != ProgramId.PICKDEPTHPOLY
        && programID != ProgramId.PICKDEPTHLINE
        && programID != ProgramId.PICKSINGLEPASS)
      {
        Render.Impl.ShaderChangeDuringPickDetected = true;
      }

      // Stop fires OnActiveProgramChanged if a program was active, so the hook can run twice
      // during one switch.
      Stop();
      mActiveProgram = GetProgramForEffect(programID);
      if (mActiveProgram != null)
      {
        mActiveProgram.Use();
      }

      // This may leave the vertex format clean when the default type matches the cached one. The
      // SetAllUniformsDirty call that follows still forces the format to be sent to the new
      // program.
      SetDefaultVertexFormat();
      SetAllUniformsDirty();
      OnActiveProgramChanged();
      return mActiveProgram;
    }

    /// <summary>
    /// Does nothing unless initialised with an active program. It does not touch the stack, so a
    /// later PopActiveProgram can re-activate an entry after a direct Stop.
    /// </summary>
    public void Stop()
    {
      if (mInitialised && mActiveProgram != null)
      {
        mActiveProgram.Stop();
        mActiveProgram = null;
        OnActiveProgramChanged();
      }
    }
    #endregion

    #region UniformSetters
    /// <summary>
    /// All setters follow one pattern: they do nothing before initialisation, and they raise the
    /// category's dirty flag only when the value differs from the cache. forceUniformRefresh
    /// flushes every dirty category through UpdateUniforms, not just this one.
    /// </summary>
    public void SetNumTextures(int num, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (num != mMaterialData.Numtextures)
        {
          mMaterialData.Numtextures = num;
          mMaterialDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    public void SetTextureScale(float value, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (value != mGlobalData.TexScale)
        {
          mGlobalData.TexScale = value;
          mGlobalDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    public void SetLineWidth(float width, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (width != mLineData.LineWidth)
        {
          mLineData.LineWidth = width;
          mLineDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    public void SetLineStippleEnabled(bool enabled, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        // Stored as 1 or 0 because the line struct holds the flag as an integer.
        int value = enabled ? 1 : 0;
        if (value != mLineData.LineStippleEnabled)
        {
          mLineData.LineStippleEnabled = value;
          mLineDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    public void SetLineStippleTextureWidth(float width, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (width != mLineData.LineStippleTextureWidth)
        {
          mLineData.LineStippleTextureWidth = width;
          mLineDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// A change in either dimension dirties the global block, and both values are always written
    /// together.
    /// </summary>
    public void SetViewPortSize(float width, float height, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if ((width != mGlobalData.ViewPortWidth) ||
            (height != mGlobalData.ViewPortHeight))
        {
          mGlobalData.ViewPortWidth = width;
          mGlobalData.ViewPortHeight = height;
          mGlobalDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Starts as Color.Empty, so the first call with an ordinary colour always updates the
    /// material.
    /// </summary>
    Color mCacheColor = Color.Empty;
    public void SetColor(Color color, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (color != mCacheColor)
        {
          mCacheColor = color;

          // The colour channels are divided by 255 into the 0–1 range. Ambient and diffuse both
          // receive this normalised colour. The front product is that colour multiplied by a fixed
          // light-model ambient of (0.2, 0.2, 0.2, 1); the zero vector added to it does not change
          // it.
          Vec4 ambient = ((Vec4)mCacheColor).Divide(255.0f);
          Vec4 modelLighting = new Vec4(0.2f, 0.2f, 0.2f, 1.0f);
          Vec4 front = new Vec4(0.0f, 0.0f, 0.0f, 0.0f) + (ambient * modelLighting);
          mMaterialData.FrontLightModelProductColor = front;
          mMaterialData.Ambient = ambient;
          mMaterialData.Diffuse = ambient;
          mMaterialDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    Color mCacheSpecularColor = Color.Empty;
    /// <summary>
    /// Specular colour is cached separately, but shininess is compared directly against the
    /// material struct. A change in either one rewrites both values.
    /// </summary>
    public void SetSpecular(Color color, float shininess, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if ((color != mCacheSpecularColor) || (shininess != mMaterialData.Shininess))
        {
          mCacheSpecularColor = color;
          mMaterialData.Specular = ((Vec4)color).Divide(255.0f);
          mMaterialData.Shininess = shininess;
          mMaterialDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Unlike the other setters, this one always raises mMatriceDirty without comparing against the
    /// previous matrices. It reads ActiveProgramID when called, so the pick and line extras below
    /// are filled only if the matching program is already active.
    /// </summary>
    public void SetMatrices(Matrix4 worldMat, Matrix4 viewMat, Matrix4 projectMat, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        // View times world gives the world-to-eye transform. The near plane below uses only the
        // view matrix.
        Matrix4 viewWorldMat = viewMat * worldMat;
        Matrix4 worldViewNormalMat = viewWorldMat;
        // The normal matrix is the inverse transpose of the view-world matrix. The cheaper affine
        // inverse is used when the matrix has no projective part.
        if (worldViewNormalMat.IsAffine())
        {
          worldViewNormalMat.InvertAffine();
        }
        else
        {
          worldViewNormalMat.Invert();
        }
        worldViewNormalMat.Transpose();

        // ToShaderMatrix is the subclass hook that produces the float layout the shaders expect.
        mMatriceData.ViewWorldMat = this.ToShaderMatrix(viewWorldMat);
        mMatriceData.ProjectionViewWorldMat = this.ToShaderMatrix(projectMat * viewWorldMat);
        mMatriceData.WorldMat = this.ToShaderMatrix(worldMat);
        mMatriceData.NormalMat = this.ToShaderMatrix(worldViewNormalMat);
        // Reset to zero on every call, so programs other than PICK, PICKSINGLEPASS, and LINE, or
        // orthographic and screen-space passes, always receive a zero near plane.
        mMatriceData.NearPlane = (Vec4)new Vector4(0, 0, 0, 0.0);
        ProgramId progId = this.ActiveProgramID;
        // Only these three programs receive a computed near plane, and only the pick pair also
        // receives pick matrices.
        if (progId == EffectsManager.ProgramId.PICK ||
          progId == EffectsManager.ProgramId.PICKSINGLEPASS ||
          progId == EffectsManager.ProgramId.LINE)
        {
          if (!Render.Impl.IsScreenSpacePushed())
          {
            if (Render.Impl.Camera.IsPerspective)
            {
              Matrix4 inViewMat = viewMat;
              if (inViewMat.IsAffine())
              {
                inViewMat.InvertAffine();
              }
              else
              {
                inViewMat.Invert();
              }
              // vRotZ is the negated third row of the view matrix. camPos starts from the
              // translation column of the inverted view and is then moved along vRotZ by that
              // vector's length.
              Vector3 vRotZ = new Vector3(-viewMat.M31, -viewMat.M32, -viewMat.M33);
              Vector3 camPos = new Vector3(inViewMat.M14, inViewMat.M24, inViewMat.M34);
              camPos += vRotZ;
              // Builds the plane with normal vRotZ through the moved point, using d = -(vRotZ %
              // camPos), and converts it with the subclass clip-plane hook.
              mMatriceData.NearPlane = (Vec4)ToShaderClipPlane(new Vector4(vRotZ.X, vRotZ.Y, vRotZ.Z, -(vRotZ % camPos)), viewMat, projectMat);
            }
          }
          // The pick projection-view matrix leaves out the world matrix, unlike
          // ProjectionViewWorldMat.
          if (progId == EffectsManager.ProgramId.PICK ||
            progId == EffectsManager.ProgramId.PICKSINGLEPASS)
          {
            mPickData.ProjectionViewMat = ToShaderMatrix(projectMat * viewMat);
            mPickDirty = true;
          }
        }

        mMatriceDirty = true;

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Only the light count is reset; the light array keeps its entries. The individual-uniform
    /// path uploads just the first mNumLights entries.
    /// </summary>
    public void DisableAllLights(bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (mLightsData.mNumLights != 0)
        {
          mLightsData.mNumLights = 0;
          mLightsDirty = true;
        }


        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// lightNumber indexes lightArray directly with no range check here. The count grows to
    /// lightNumber + 1: for example, SetLight(2, …) with a count of 0 sets the count to 3, and
    /// entries 0 and 1 keep whatever they held before.
    /// </summary>
    public void SetLight(uint lightNumber, Light light, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        // The count never shrinks here; only DisableAllLights lowers it.
        if (lightNumber + 1 > mLightsData.mNumLights)
        {
          mLightsData.mNumLights = ((int)lightNumber) + 1;
        }

        light.RefreshUniformBlock();
        // RefreshUniformBlock runs first so the copied block reflects the light's current
        // settings. The light always marks lighting dirty, even if it is unchanged.
        mLightsData.lightArray[lightNumber] = light.UniformBlock;
        mLightsDirty = true;

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// mEnabled holds 1 or 0, and only a real change of state dirties the lights.
    /// </summary>
    public void SetLightingEnabled(bool enabled, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if ((enabled && mLightsData.mEnabled == 0) ||
            (!enabled && mLightsData.mEnabled == 1))
        {
          mLightsData.mEnabled = (enabled) ? 1 : 0;
          mLightsDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Recomputes shader clip planes from the cached planes using the current camera matrices,
    /// since SetClipPlanes converts each plane with the camera's view and projection at call time.
    /// Call it after the camera changes. The copy is needed because SetClipPlanes clears
    /// mCachedClipPlanes before reading its argument, so passing the cache itself would leave no
    /// planes.
    /// </summary>
    public void RefreshClipPlanes()
    {
      List<ClipPlane> newClips = new List<ClipPlane>();
      for (int i = 0; i < mCachedClipPlanes.Count; ++i)
      {
        newClips.Add(new ClipPlane(mCachedClipPlanes[i].Rotation, mCachedClipPlanes[i].Origin, mCachedClipPlanes[i].Enabled, mCachedClipPlanes[i].Active));
      }
      SetClipPlanes(newClips);
    }

    /// <summary>
    /// Enabled planes are packed into the leading ClipVert slots in order, and the rest of the six
    /// slots are zeroed. For example, planes [enabled, disabled, enabled] fill slots 0 and 1 from
    /// planes 0 and 2, and slots 2–5 become zero.
    /// </summary>
    public void SetClipPlanes(List<ClipPlane> clips, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        // The cache keeps every plane, enabled or not, so that RefreshClipPlanes can rebuild the
        // same list later.
        mCachedClipPlanes.Clear();
        for (int i = 0; i < clips.Count; ++i)
        {
          mCachedClipPlanes.Add(new ClipPlane(clips[i].Rotation, clips[i].Origin, clips[i].Enabled, clips[i].Active));
        }
        int numClipPlanesEnabled = 0;
        for (int i = 0; i < clips.Count; ++i)
        {
          if (clips[i].Enabled)
          {
            mGlobalData.ClipVert[numClipPlanesEnabled] = (Vec4)this.ToShaderClipPlane(clips[i], Render.Impl.Camera.ViewMatrix, Render.Impl.Camera.ProjectionMatrix);
            numClipPlanesEnabled++;
          }
        }

        // Zeroing the unused slots ensures planes left from a previous call with more enabled
        // planes do not stay in effect.
        for (int i = numClipPlanesEnabled; i < 6; i++)
        {
          mGlobalData.ClipVert[i] = new Vec4(0.0f, 0.0f, 0.0f, 0.0f);
        }

        mGlobalDirty = true;

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    #endregion

    #region UniformBlockSetters


    /// <summary>
    /// Caches method handles for the two static methods looked up by name on each vertex type, so
    /// the reflection lookup runs once per type.
    /// </summary>
    private struct VertexTypeMethods
    {
      public RuntimeMethodHandle mGetFieldMask;
      public RuntimeMethodHandle mGetCommonVertexType;
    }

    /// <summary>
    /// The type last passed to SetVertexFormat and its common vertex type; a repeat call with the
    /// same type skips all reflection.
    /// </summary>
    Type mCachedVertexType = null;
    RenderConst.CommonVertexType mCachedCommonVertexType = RenderConst.CommonVertexType._Invalid;
    /// <summary>
    /// Each vertex type must expose public static parameterless methods named GetVertexFieldMask
    /// and GetCommonVertexType. If either is missing, GetMethod returns null and reading
    /// MethodHandle throws. Both methods are called with a null target, which works only for static
    /// methods.
    /// </summary>
    public void SetVertexFormat(Type vertexType, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (vertexType != mCachedVertexType)
        {

          VertexField fieldMask;
          VertexTypeMethods vertexTypeCachedMethods;
          // Cached handles are keyed by Type.GUID rather than by the Type object.
          if (mVertexTypeMethodHandles.ContainsKey(vertexType.GUID))
          {
            vertexTypeCachedMethods = mVertexTypeMethodHandles[vertexType.GUID];
          }
          else
          {
            vertexTypeCachedMethods = new VertexTypeMethods();
            vertexTypeCachedMethods.mGetFieldMask = vertexType.GetMethod("GetVertexFieldMask").MethodHandle;
            vertexTypeCachedMethods.mGetCommonVertexType = vertexType.GetMethod("GetCommonVertexType").MethodHandle;
            mVertexTypeMethodHandles.Add(vertexType.GUID, vertexTypeCachedMethods);
          }

          MethodBase method = MethodInfo.GetMethodFromHandle(vertexTypeCachedMethods.mGetFieldMask);
          MethodBase methodCommonVertexType = MethodInfo.GetMethodFromHandle(vertexTypeCachedMethods.mGetCommonVertexType);
          if (method != null)
          {
            // The field mask becomes three integer flags of 1 or 0: vertex colour, first UV set,
            // second UV set.
            fieldMask = (VertexField)method.Invoke(null, null);
            mVertexFormatData.VertexFormatColor = fieldMask.HasFields(VertexField.COLOR) ? 1 : 0;
            mVertexFormatData.VertexFormatUV0 = fieldMask.HasFields(VertexField.UV0) ? 1 : 0;
            mVertexFormatData.VertexFormatUV1 = fieldMask.HasFields(VertexField.UV1) ? 1 : 0;
          }

          RenderConst.CommonVertexType newCommonVertexType = RenderConst.CommonVertexType._Invalid;
          if (methodCommonVertexType != null)
          {
            newCommonVertexType = (RenderConst.CommonVertexType)methodCommonVertexType.Invoke(null, null);
          }
          mCachedVertexType = vertexType;
          // The dirty flag is raised only when the common vertex type differs from the cached one,
          // and the colour and UV flags written above are sent along with it.
          if (newCommonVertexType != mCachedCommonVertexType)
          {
            mCachedCommonVertexType = newCommonVertexType;
            mVertexFormatDirty = true;
          }
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Uses the active program's default vertex type; it does nothing when no program is active.
    /// </summary>
    public void SetDefaultVertexFormat(bool forceUniformRefresh = false)
    {
      if (mInitialised && mActiveProgram != null)
      {
        Type defaultVertexType = mActiveProgram.GetDefaultvertexType();
        SetVertexFormat(defaultVertexType, forceUniformRefresh);
      }
    }

    /// <summary>
    /// The NAMEINVERTEXW flag is set or cleared on every call, and the name is stored as an
    /// unsigned value.
    /// </summary>
    public void SetPickName(int name, bool pickNameMirroredInPrimitiveVertexW, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (pickNameMirroredInPrimitiveVertexW)
        {
          EnablePickFlags(PickUniformBlock.FLAGS.NAMEINVERTEXW);
        }
        else
        {
          DisablePickFlags(PickUniformBlock.FLAGS.NAMEINVERTEXW);
        }
        if (name != mPickData.PickName)
        {
          mPickData.PickName = (uint)name;
          mPickDirty = true;
        }


        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Dirties the pick data only when some requested bit is missing. For example, Flags 0b01 with
    /// a request of 0b11 gives 0b01 &amp; 0b11 = 0b01, which is not 0b11, so Flags becomes 0b11.
    /// </summary>
    public void EnablePickFlags(PickUniformBlock.FLAGS flags, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if ((mPickData.Flags & (uint)flags) != (uint)flags)
        {
          mPickData.Flags |= (uint)flags;
          mPickDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Dirties only when some requested bit is currently set. For example, clearing 0b10 from 0b11
    /// leaves 0b01, while clearing it again changes nothing.
    /// </summary>
    public void DisablePickFlags(PickUniformBlock.FLAGS flags, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if ((mPickData.Flags & (uint)flags) != 0)
        {
          mPickData.Flags &= ~(uint)flags;
          mPickDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    public void SetPickNameOffset(uint offset, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (offset != mPickData.PickNameOffset)
        {
          mPickData.PickNameOffset = offset;
          mPickDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    public void SetPickPolyResultsFBOSize(uint size, bool forceUniformRefresh = false)
    {
      if (mInitialised)
      {
        if (size != mPickData.FBOSize)
        {
          mPickData.FBOSize = size;
          mPickDirty = true;
        }

        if (forceUniformRefresh)
        {
          UpdateUniforms();
        }
      }
    }

    /// <summary>
    /// Uploads each dirty category to the active program, either by copying the whole CPU struct
    /// into its block or by setting individual uniforms, and then clears that category's flag.
    /// Without an active program nothing happens and the flags stay raised. A flag is cleared even
    /// when the program lacks the matching block, so that category is simply skipped for it.
    /// </summary>
    public void UpdateUniforms()
    {
      if (mInitialised && (null != mActiveProgram))
      {
        // This answer must match the one used during registration, since each path reads only the
        // fields that registration filled.
        bool useUniformBlocks = ShadersUseUniformBlocks();

        if (mMaterialDirty)
        {
          if (useUniformBlocks)
          {
            if (mActiveProgram.mMaterialBlock != null)
            {
              mActiveProgram.mMaterialBlock.FillBufferFromObject(mMaterialData);
            }
          }
          else
          {
            mActiveProgram.mMatFrontLightModelProductColor.SetValue(mMaterialData.FrontLightModelProductColor);
            mActiveProgram.mMatAmbient.SetValue(mMaterialData.Ambient);
            mActiveProgram.mMatDiffuse.SetValue(mMaterialData.Diffuse);
            mActiveProgram.mMatSpecular.SetValue(mMaterialData.Specular);
            mActiveProgram.mMatShininess.SetValue(mMaterialData.Shininess);
            mActiveProgram.mMatNumTextures.SetValue(mMaterialData.Numtextures);
          }
          mMaterialDirty = false;
        }
        if (mMatriceDirty)
        {
          if (useUniformBlocks)
          {
            if (mActiveProgram.mMatriceBlock != null)
            {
              mActiveProgram.mMatriceBlock.FillBufferFromObject(mMatriceData);
            }
          }
          else
          {
            mActiveProgram.mMatriceView.SetValueMatrix(mMatriceData.ViewWorldMat);
            mActiveProgram.mMatriceViewProj.SetValueMatrix(mMatriceData.ProjectionViewWorldMat);
            mActiveProgram.mMatriceNormal.SetValueMatrix(mMatriceData.NormalMat);
          }
          mMatriceDirty = false;
        }
        if (mLightsDirty)
        {
          // Light uniform refresh condition extends the normal one for platforms with useUniformBlocks
          // set to true because on these platforms the lights array in the GLSL program's Lights
          // block is defined as an array with a variable size! Therefore it must be the last element
          // in the Lights block, so the normal block works for setting all but it, so we must check for
          // the special case if (lights block uniforms forced on) AND (shaders support them) AND (we do
          // have a LightsBlock)
          if (!mLightsUseUniforms && useUniformBlocks)
          {
            // A program without a LightsBlock skips lights entirely in this branch.
            if (null != mActiveProgram.mLightsBlock)
            {
              mActiveProgram.mLightsBlock.FillBufferFromObject(mLightsData);
            }
          }
          else
          {
            // This path also serves OpenGL when uniform blocks are on. Only the first mNumLights
            // entries are sent, so stale entries beyond the count are never uploaded.
            mActiveProgram.mEnableLighting.SetValue(mLightsData.mEnabled);
            mActiveProgram.mNumLights.SetValue(mLightsData.mNumLights);
            for (int i = 0; i < mLightsData.mNumLights; ++i)
            {
              mActiveProgram.mLightUniforms[i].mViewMat.SetValueMatrix(mLightsData.lightArray[i].mModelView);
              mActiveProgram.mLightUniforms[i].mPos.SetValue(mLightsData.lightArray[i].mPosition);
              mActiveProgram.mLightUniforms[i].mAmbient.SetValue(mLightsData.lightArray[i].mAmbient);
              mActiveProgram.mLightUniforms[i].mDiffuse.SetValue(mLightsData.lightArray[i].mDiffuse);
              mActiveProgram.mLightUniforms[i].mSpecular.SetValue(mLightsData.lightArray[i].mSpecular);
              mActiveProgram.mLightUniforms[i].mSpotDir.SetValue(mLightsData.lightArray[i].mSpotDirection);
              mActiveProgram.mLightUniforms[i].mSpotCosCutoff.SetValue(mLightsData.lightArray[i].mSpotCosCutoff);
              mActiveProgram.mLightUniforms[i].mSpotExponent.SetValue(mLightsData.lightArray[i].mSpotExponent);
              mActiveProgram.mLightUniforms[i].mConstantAttenuation.SetValue(mLightsData.lightArray[i].mConstantAttenuation);
              mActiveProgram.mLightUniforms[i].mLinearAttenuation.SetValue(mLightsData.lightArray[i].mLinearAttenuation);
              mActiveProgram.mLightUniforms[i].mQuadraticAttenuation.SetValue(mLightsData.lightArray[i].mQuadraticAttenuation);
            }
          }
          mLightsDirty = false;
        }
        // Sampler units are reassigned whenever global data is dirty, which includes every program
        // switch.
        if (mGlobalDirty)
        {
          if (mActiveProgram.mTexture0 != null)
            mActiveProgram.mTexture0.SetValue(0);
          if (mActiveProgram.mTexture1 != null)
            mActiveProgram.mTexture1.SetValue(1);
          if (useUniformBlocks)
          {
            if (mActiveProgram.mGlobalBlock != null)
            {
              mActiveProgram.mGlobalBlock.FillBufferFromObject(mGlobalData);
            }
          }
          else
          {
            mActiveProgram.mGlobalTexScale.SetValue(mGlobalData.TexScale);
          }
          mGlobalDirty = false;
        }
        if (mVertexFormatDirty)
        {
          if (useUniformBlocks)
          {
            if (mActiveProgram.mVertexFormatBlock != null)
            {
              mActiveProgram.mVertexFormatBlock.FillBufferFromObject(mVertexFormatData);
            }
          }
          else
          {
            mActiveProgram.mVertexFormatColor.SetValue(mVertexFormatData.VertexFormatColor);
            mActiveProgram.mVertexFormatUV0.SetValue(mVertexFormatData.VertexFormatUV0);
            mActiveProgram.mVertexFormatUV1.SetValue(mVertexFormatData.VertexFormatUV1);
          }
          // The vertex layout is applied only for a valid common vertex type, and it is applied
          // together with the format flags.
          if (mCachedCommonVertexType != RenderConst.CommonVertexType._Invalid)
          {
            mActiveProgram.SetVertexLayout(mCachedCommonVertexType);
          }
          mVertexFormatDirty = false;
        }
        if (mPickDirty)
        {
          if (useUniformBlocks)
          {
            if (mActiveProgram.mPickBlock != null)
            {
              mActiveProgram.mPickBlock.FillBufferFromObject(mPickData);
            }
          }
          else
          {
            // Without uniform blocks only the pick name reaches the shader, converted to float.
            // Flags, offset, and FBO size travel only in PickBlock.
            if (mActiveProgram.mPickName != null)
            {
              mActiveProgram.mPickName.SetValue((float)mPickData.PickName);
            }
          }
          mPickDirty = false;
        }
        // Line data has no individual-uniform path, yet the flag is still cleared when blocks are
        // off.
        if (mLineDirty)
        {
          if (useUniformBlocks)
          {
            if (mActiveProgram.mLineBlock != null)
            {
              mActiveProgram.mLineBlock.FillBufferFromObject(mLineData);
            }
          }
          mLineDirty = false;
        }
      }
    }
    #endregion
    /// <summary>
    /// Builds the plane equation from the clip plane's A, B, C, and D and passes it to the subclass
    /// conversion hook along with the same matrices.
    /// </summary>
    public Vector4 ToShaderClipPlane(ClipPlane clipPlane, Matrix4 matView, Matrix4 matProj)
    {
      return ToShaderClipPlane(new Vector4(clipPlane.Plane.A, clipPlane.Plane.B, clipPlane.Plane.C, clipPlane.Plane.D), matView, matProj);
    }

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose(true);
      // Take yourself off the Finalization queue 
      // to prevent finalization code for this object
      // from executing a second time.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only records that disposal happened, once. An override can check disposed before releasing
    /// its own resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        // Note disposing has been done.
        disposed = true;
      }
    }
    #endregion

    /// <summary>
    /// Uniform objects are shared across programs by name. The first program to register a name is
    /// the one passed to Initialize, and every later program gets the same object through
    /// program.RegisterUniform. For example, "tex0" is created for LITTEX and reused by LINE.
    /// </summary>
    protected virtual Uniform RegisterUniform(Program program, UniformInfo info)
    {
      Uniform uniform;

      // The key is the GLSL name, so equal names in different programs must refer to the same
      // uniform.
      if (!mUniforms.ContainsKey(info.mName))
      {
        uniform = Render.Factory.CreateUniform();
        uniform.Initialize(info.mName, program);
        mUniforms.Add(info.mName, uniform);
      }
      else
      {
        uniform = mUniforms[info.mName];
      }

      program.RegisterUniform(uniform, info);
      return uniform;
    }

    /// <summary>
    /// Blocks are shared by name in the same way as uniforms. The binding index and size passed to
    /// Initialize come from the first registration; later programs with the same name reuse that
    /// block whatever their own info says. MatriceBlock, for example, takes binding 0 and its size
    /// from LITTEX.
    /// </summary>
    protected virtual UniformBlock RegisterUniformBlock(Program program, UniformBlockInfo info)
    {
      UniformBlock block;
      if (!mUniformBlocks.ContainsKey(info.mName))
      {
        block = Render.Factory.CreateUniformBlock();
        block.Initialize(info.mName, program, info.mBindingIndex, info.mSize);
        mUniformBlocks.Add(info.mName, block);
      }
      else
      {
        block = mUniformBlocks[info.mName];
      }
      program.RegisterUniformBlock(block, info);
      return block;
    }

    // Platform specific derived classes must implement these fucntions
    // to supply information for creating shader programs
    public abstract void PostInitialiseValidate();
    /// <summary>
    /// When this returns true, PushActiveProgram activates nothing and returns null.
    /// </summary>
    public abstract bool Disabled();
    public abstract void OnActiveProgramChanged();
    public abstract void RegisterProgram(Program program);
    /// <summary>
    /// Produces the float arrays stored in the matrix structs and the pick data.
    /// </summary>
    public abstract float[] ToShaderMatrix(Matrix4 m);
    public abstract Vector4 ToShaderClipPlane(Vector4 planeEquation, Matrix4 matView, Matrix4 matProj);
    public abstract void ResolveShaderLanguageVersion();
    /// <summary>
    /// Consulted both when programs are registered and on every UpdateUniforms call, so its answer
    /// must stay the same for the life of the manager.
    /// </summary>
    public abstract bool ShadersUseUniformBlocks();
    /// <summary>
    /// Appended to the ProgramId name to form each program's shader file name.
    /// </summary>
    public abstract string GetShaderFilenamePostfix();

    // Data
    private Dictionary<ProgramId, ProgramInfo> mProgramInfo = new Dictionary<ProgramId, ProgramInfo>();
    /// <summary>
    /// Holds only programs that compiled and linked without a reported error and had at least one
    /// shader stage.
    /// </summary>
    private Dictionary<ProgramId, Program> mPrograms = new Dictionary<ProgramId, Program>();
    /// <summary>
    /// Shared uniform and block objects keyed by GLSL name, filled during program registration.
    /// </summary>
    private Dictionary<string, Uniform> mUniforms = new Dictionary<string, Uniform>();
    private Dictionary<string, UniformBlock> mUniformBlocks = new Dictionary<string, UniformBlock>();

    /// <summary>
    /// Keyed by each vertex type's GUID and filled on first use by SetVertexFormat.
    /// </summary>
    private Dictionary<Guid, VertexTypeMethods> mVertexTypeMethodHandles = new Dictionary<Guid, VertexTypeMethods>();

    /// <summary>
    /// The top entry is the active program while the stack is non-empty. Entries are added only by
    /// PushActiveProgram and removed only by PopActiveProgram.
    /// </summary>
    private Stack<Program> mActiveProgramStack = new Stack<Program>();
    private bool mInitialised = false;
    private bool mShaderFailedInit = false;
    protected bool disposed = false;
    private bool mLightsUseUniforms = false;
    protected Program mActiveProgram;
    protected int mNumValidShaderPrograms = 0;

    // Uniform cache
    List<ClipPlane> mCachedClipPlanes = new List<ClipPlane>();

    /// <summary>
    /// One flag per uniform category. Setters raise them, SetAllUniformsDirty raises all of them,
    /// and only UpdateUniforms clears them.
    /// </summary>
    bool mMaterialDirty = false;
    bool mMatriceDirty = false;
    bool mLightsDirty = false;
    bool mGlobalDirty = false;
    bool mVertexFormatDirty = false;
    bool mPickDirty = false;
    bool mLineDirty = false;
    
    /// <summary>
    /// CPU-side copies of every uniform category. They are prepared in the constructor, written by
    /// the setters, and copied wholesale into blocks or read field by field in UpdateUniforms.
    /// </summary>
    MatriceUniformBlock mMatriceData;
    GlobalUniformBlock mGlobalData;
    MaterialUniformBlock mMaterialData;
    AllLightsUniformBlock mLightsData;
    VertexFormatUniformBlock mVertexFormatData;
    PickUniformBlock mPickData;
    LineUniformBlock mLineData;

  }
}
