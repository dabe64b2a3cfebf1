/*
 * Turns one welded assembly into a welding description file built from DSTV NC data: the main
 * member's cam file becomes the main part, and each weldable secondary part becomes a child part
 * plus a connection with weld lines. Export finds the main member and loads its cam file, then
 * CreateAwsFile runs the pipeline. GetDoAbleWelds picks the welds and fills the part-order lists,
 * which AddConnections and the dependency helpers read afterwards, so it must run first. Weld
 * geometry is taken from world space into main-member space, shifted to the DSTV origin, and then
 * taken into each plate's space. Dump separately writes a solid's faces, edges, vertices and loops
 * to a text file.
 */
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using BIMReview.Common.Core.Logging;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
  public class AwsExport
  {
   
    /// <summary>
    /// Written into the header by AddHeader as the XML and MRP version numbers.
    /// </summary>
    private const int AWSXMLVERSION = 1;
    private const int AWSMRPVERSION = 1;
    /// <summary>
    /// Filled by PartOrder in GetDoAbleWelds and read by AddConnectionDependencies; each cluster
    /// lists parts in weld order.
    /// </summary>
    private List<PartCluster> partClusterList;
    private List<Entity> otherParts;
    /// <summary>
    /// Part-order dependencies between a weld and a part; GetWeldDependencies uses the first active
    /// entry that matches a weld.
    /// </summary>
    private List<Dependency> dependencies;

    /// <summary>
    /// Only cleared, by the list overload of Export.
    /// </summary>
    private readonly Dictionary<object, int> mIndexer = new Dictionary<object, int>();
    private Dictionary<BrepSolid, SolidDef> mSolidDefIndexer = new Dictionary<BrepSolid, SolidDef>();

    /// <summary>
    /// Static, so every instance shares it; each call to the assembly Export replaces it with a
    /// logger for that output file.
    /// </summary>
    public static ILogger mTextFileLogger;
    /// <summary>
    /// Suffixes that keep above-line and below-line weld IDs apart, e.g. weld "57" gives "57_A" and
    /// "57_B".
    /// </summary>
    private const string ABOVELINEWELDPOSTFIX = "_A";
    private const string BELOWLINEWELDPOSTFIX = "_B";

    /// <summary>
    /// The lists start empty and non-null because FindPartOrder receives them as inputs; they are
    /// replaced only when the order has to be calculated.
    /// </summary>
    public AwsExport()
    {
      partClusterList = new List<PartCluster>();
      otherParts = new List<Entity>();
      dependencies = new List<Dependency>();
    }

    public void Export(UnitsOfMeasurement units, Assembly assembly, AssemblyWelding assemblyWelding, string fileName)
    {
      // The log sits beside the output with a .log extension, e.g. "out/A1.xml" logs to
      // "out/A1.log". It is registered with the shared Logger at Debug level for the length of the
      // export.
      mTextFileLogger = new TextFileLogger(Path.ChangeExtension(fileName, "log"));
      Logger logObserver = Logger.Instance;
      logObserver.SetLoggingLevel(LogDetailLevel.Debug);
      logObserver.RegisterObserver(mTextFileLogger);

      string modelName = assembly.ParentModel.Name;

      int assemblyID;
      // Without an ID or an "Assembly Number" attribute, or with no main part, no file is written.
      if (!assembly.GetAttribute("ID", out assemblyID)) return;
      string assemblyMark;
      if(!assembly.GetAttribute("Assembly Number", out assemblyMark)) return;
      Entity mainMember = assemblyWelding.GetMainPart(assembly);
      if (mainMember == null) return;

      int mainMemberId;
      // If the main member has no ID attribute, nothing is written.
      if (mainMember.GetAttribute("ID", out mainMemberId))
      {
        string profileCamFile = GetCamFileName(mainMember);
        mTextFileLogger.LogMessage($"Main cam file name {Path.GetFileName(profileCamFile)}", LogMessageType.Information);
        // GetDstvData returns an unread, freshly constructed DstvData, not null, when the cam file
        // path is empty.
        DstvData dstvData = GetDstvData(profileCamFile);
        if (dstvData != null)
        {
          CreateAwsFile(fileName, dstvData, mainMember, assemblyWelding, mainMemberId, assemblyMark, profileCamFile);
        }
        else
        {
          mTextFileLogger.LogMessage($"Could not load cam file{profileCamFile}", LogMessageType.Error);
        }
      }
     
      
      logObserver.UnregisterObserver(mTextFileLogger);

    }
    
    private static void AddHoleForDebugPurposes(DstvData dstvData, DstvHole hole, Vector3 adjustedPoint, StruCam.Face dstvFaceForWeld)
    {
    }

    private void CreateAwsFile(string fileName, DstvData dstvData, Entity mainMember,  AssemblyWelding assemblyWelding, int mainMemberId, string assemblyMark, string profileCamFile)
    {
      // A main profile that fails the welding rules produces no output file.
      if (!AwsWeldingRules.MainPartIsWeldable(dstvData))
      {
        return;
      }

      double mainMemberFlangeWidth = dstvData.Header.FlangeWidth;
      double mainMemberProfileHeight = dstvData.Header.ProfileHeight;
      double mainMemberWebThickness = dstvData.Header.WebThickness;
      List<Weld> availableWelds = new List<Weld>();
      Dictionary<string, DstvData> secondaryDstvFiles = new Dictionary<string, DstvData>();
      // Fills availableWelds and secondaryDstvFiles, keyed by cam file GUID, and also sets the
      // part-order fields that the dependency lookups read later.
      GetDoAbleWelds(assemblyWelding, mainMemberId, availableWelds, secondaryDstvFiles);

      // No output file is written when no weld survives the rules or the part order is not
      // critical.
      if (availableWelds.Count <= 0) return;
      Description awsXml = new Description();
      AddMainPart(profileCamFile, awsXml);
      // The "workpiece" element may be missing; UpdateAttribute and
      // GetProjectNameFromMainPartOrderField both accept null.
      XmlNode mainPartNC = awsXml.MainPart.NC.SelectSingleNode("workpiece");
      // Sets count to "1" only if the workpiece already has a count attribute.
      UpdateAttribute(mainPartNC, "count", "1");
      var projectName = GetProjectNameFromMainPartOrderField(mainPartNC);
      AddHeader(assemblyMark, projectName, awsXml);

      if (mainPartNC != null)
        {
        XmlDocument ownerDoc = mainPartNC.OwnerDocument;
        if (ownerDoc != null)
          {
            XmlNode partInfoNode = ownerDoc.CreateNode(XmlNodeType.Element, "part-info", null);
            XmlNode commonNode = ownerDoc.CreateNode(XmlNodeType.Element, "common", null);

            XmlAttribute textAttrib = ownerDoc.CreateAttribute("text");
            string guid;
            // A part-info/common element carrying the GUID as its text attribute is added only
            // when the main member has a GUID attribute.
            if (mainMember.GetAttribute("GUID", out guid))
            {
              textAttrib.Value = guid;
              if (commonNode.Attributes != null)
                {
                  commonNode.Attributes.Append(textAttrib);
                }
              partInfoNode.AppendChild(commonNode);
              mainPartNC.AppendChild(partInfoNode);
              mainPartNC.AppendChild(partInfoNode);
              }
            }
        }


      // Connections have to exist before child parts are added, because the child part counts come
      // from them.
      AddConnections(mainMember, mainMemberFlangeWidth, mainMemberProfileHeight, availableWelds, secondaryDstvFiles, awsXml);
      // get child part count
      Dictionary<string, int> conectionPartsQuantity = awsXml.Connections.GroupBy(s => s.ChildPartID).Select(g => new { PartName = g.Key, Count = g.Count() })
        .ToDictionary(t => t.PartName, t => t.Count);

      // Counts connections per ChildPartID, e.g. three connections with the same ChildPartID give
      // a count of 3. AddChildParts writes a count only where that ID equals a cam file key.
      AddChildParts(secondaryDstvFiles, awsXml, conectionPartsQuantity);

      Exception saveException;
      // Save failures are reported through the out exception and logged, not thrown.
      awsXml.SaveToFile(fileName, out saveException);
      if (saveException != null)
      {
        mTextFileLogger.LogMessage($"Could not save file {fileName}: {saveException.Message}", LogMessageType.Error);
      }
    }

    /// <summary>
    /// Uses the workpiece's "order" attribute as the project name and returns an empty string when
    /// the node or attribute is missing.
    /// </summary>
    private static string GetProjectNameFromMainPartOrderField(XmlNode nodes)
    {
      var projectName =  string.Empty;
      if (nodes != null && nodes.Attributes != null)
      {
        XmlAttribute orderAttribute = nodes.Attributes["order"];
        if (orderAttribute != null)
        {
          projectName = orderAttribute.Value;
        }
      }

      return projectName;
    }

    /// <summary>
    /// Overwrites only an attribute that already exists and never creates one; a null node or
    /// missing attribute leaves the XML unchanged.
    /// </summary>
    private static void UpdateAttribute(XmlNode nodes, string attributeName, string value)
    {
      if (nodes != null)
      {
        if ((nodes.Attributes != null) && (nodes.Attributes[attributeName] != null))
        {
          nodes.Attributes[attributeName].Value = value;
        }
      }
    }

    private static DstvData GetDstvData(string profileCamFile)
    {
      DstvData dstvData = new DstvData();
      TALLENEX.DstvReader.Reader dstvReaderforMainPart = new TALLENEX.DstvReader.Reader();
      if (!string.IsNullOrEmpty(profileCamFile))
      {
        dstvReaderforMainPart.Read(profileCamFile);
        dstvData = dstvReaderforMainPart.ProcessAsDstvFile();
      }

      return dstvData;
    }

    /// <summary>
    /// Fills the header with the fixed version constants, a fixed customer string, phase "0", an
    /// empty drawing and the assembly mark as ID.
    /// </summary>
    private static void AddHeader( string assemblyMark, string projectName, Description awsXml)
    {
      awsXml.AWS_XML_Version = AWSXMLVERSION;
      awsXml.AWS_MRP_Version = AWSMRPVERSION;
      awsXml.Customer = "Voortman";
      awsXml.Project = projectName;
      awsXml.Fase = "0";
      awsXml.Drawing = "";
      awsXml.ID = assemblyMark;
    }

    /// <summary>
    /// Each secondary part becomes one connection: its plate orientation is solved relative to the
    /// shifted main member, and all of its welds are turned into weld lines in that plate's space.
    /// </summary>
    private void AddConnections(Entity mainMember, double profileWidth, double profileHeight, List<Weld> availableWelds, Dictionary<string, DstvData> secondaryDstvFiles, Description awsXml)
    {
      double mainMemberProfileMinXpos = mainMember.Body.ExtractBrepSolid().VertexList.Min(x => x.Position.X);
      Matrix4 mainMemberInv;
      mainMember.EntityTransform.GetInverseAffine(out mainMemberInv);
      DumpTransformation("Main member", mainMember.EntityTransform);
      DumpTransformation("Main member inverse", mainMemberInv);
      // Shifts main-member coordinates so the smallest body X becomes 0, and adds half the profile
      // height in Y and half the flange width in Z. For example, minX -250, height 300 and width
      // 150 give (250, 150, 75).
      Vector3 mainMemberTranslationAdjustment = new Vector3(-mainMemberProfileMinXpos, 0.5 * profileHeight, 0.5 * profileWidth);
      // Groups the welds by secondary part, so a part welded by several welds still gives one
      // connection.
      var availableSecondaryParts = availableWelds.GroupBy(w => w.SecondaryPart).Select(g => new {weldsIngroup = g});
      foreach (var secWelds in availableSecondaryParts)
        {
          string camFile;
          DstvData secondaryDstvFile;
          Entity secondaryPart = secWelds.weldsIngroup.Key;
          // Parts whose cam file GUID was not collected by GetDoAbleWelds have no DSTV data and
          // are skipped.
          if (!secondaryPart.Body.GetAttribute("CamFile", out camFile) || !secondaryDstvFiles.TryGetValue(camFile, out secondaryDstvFile))
          {
            continue; // shouldn't happen
          }
          Matrix4 plateTransformation;
          DstvPlateOrientation plateOrientation = new DstvPlateOrientation(secondaryDstvFile, secondaryPart, mainMember.EntityTransform, mainMemberTranslationAdjustment );
          // If the plate cannot be oriented against the main member, the whole part and its welds
          // are left out.
          if (!plateOrientation.OrientatePlate(out plateTransformation))
          { continue;}

          string childPartId = secondaryPart.InstanceID;
          if (string.IsNullOrEmpty(childPartId))
            continue;
          DescriptionConnection connection = new DescriptionConnection(childPartId.ToString(CultureInfo.InvariantCulture), camFile);

          // The connection's object space is the plate transformation: its first two columns
          // become the X and Y axes and its translation the origin.
          LocalAxis connectionObjectSpaceLocalAxis = GetLocalAxis(ref plateTransformation);
          connection.ObjectSpace = connectionObjectSpaceLocalAxis;
          // Process welds
          foreach (Weld weld in secWelds.weldsIngroup)
            {
              AddWeld(weld, mainMemberInv, mainMemberTranslationAdjustment, plateTransformation, connection, camFile);
            }

          AddConnectionDependencies(childPartId, connection);
          // A connection is kept only if at least one weld line was made; for example, a part
          // whose welds are all neither fillet nor edge adds nothing.
          if (connection.WeldLines.Count > 0)
            {
              awsXml.Connections.Add(connection);
            }
        }
    }

    /// <summary>
    /// For every cluster containing this part, adds the IDs of all parts before it. In cluster [A,
    /// B, C], part C depends on A and B, and A depends on nothing. A part that appears in several
    /// clusters collects entries from each.
    /// </summary>
    private void AddConnectionDependencies(string secondaryPartId, DescriptionConnection connection)
    {
      connection.ChildDependency = new List<string>();

      for (int j = 0; j < partClusterList.Count; j++)
      {
        PartCluster cluster = partClusterList[j];
        
        // Note that the first part the group is not weilded to another part
        for (int i = 0; i < cluster.Parts.Count; i++)
        {
          string id = cluster.Parts[i].InstanceID;

          if (secondaryPartId != id) continue;
          
          if (i > 0)
          {
            for (int k = 0; k < i; k++)
            {
              id = cluster.Parts[k].InstanceID;
              connection.ChildDependency.Add(id);
            }
          }
        }
      }
    }

    /// <summary>
    /// Welds without an InstanceID are skipped. Each path that exists gives weld lines with IDs
    /// such as "57_A_1" and "57_B_1", all sharing one weld-to-plate matrix and at most one
    /// dependency.
    /// </summary>
    private void AddWeld(Weld weld, Matrix4 mainMemberInv, Vector3 mainMemberTranslationAdjustment, Matrix4 plateTransformation, DescriptionConnection connection, string fittingCamFile)
    {
      string weldAssemblyId = weld.InstanceID;
      if (string.IsNullOrEmpty(weldAssemblyId))
        return;
      Matrix4 weldToPlateSpace;
      GetMatrixWeldToPlateSpace(weld, ref mainMemberInv, ref mainMemberTranslationAdjustment, ref plateTransformation, out weldToPlateSpace);

      string weldId = weldAssemblyId.ToString(CultureInfo.InvariantCulture);
      string weldDependency;
      GetWeldDependencies(weldAssemblyId, out weldDependency);

      if (weld.AbovePath != null)
        {
          WeldProperties abovePropreties = CreateWeldProperties(weld, true);
          string aboveWeldId = weldId + ABOVELINEWELDPOSTFIX;
          AddWeldLinesforWeldPath(connection, weldDependency, weld.AbovePath, weldToPlateSpace, aboveWeldId, abovePropreties, fittingCamFile, weld.ParentModel.WeldStandard);
        }
      if (weld.BelowPath != null)
        {
          WeldProperties belowPropreties = CreateWeldProperties(weld, false);
          string belowWeldId = weldId + BELOWLINEWELDPOSTFIX;
          AddWeldLinesforWeldPath(connection, weldDependency, weld.BelowPath, weldToPlateSpace, belowWeldId, belowPropreties, fittingCamFile, weld.ParentModel.WeldStandard);
        }
    }

    /// <summary>
    /// Returns the part ID of the first active dependency whose weld ID matches, or an empty
    /// string; CreateNewWeldLine then adds no dependency.
    /// </summary>
    private void GetWeldDependencies(string weldAssemblyId, out string weldDependencies)
    {
      for (int i = 0; i < dependencies.Count; i++)
      {
        Dependency dependency = dependencies[i];
        string id = dependency.Weld.InstanceID;

        if (!dependency.Active || id != weldAssemblyId) continue;
        // Only do this for active dependecies and only for the parts this
        // weld is connected to
        string weldDependency = dependency.Part.InstanceID;
        weldDependencies = weldDependency;
        return;
      }
      weldDependencies = string.Empty;
    }

    /// <summary>
    /// Combines the main member's inverse with the weld's world transform to express the weld in
    /// main-member space, shifts it by the DSTV origin adjustment, and then applies the plate's
    /// inverse rotation to the rotation and to the translation offset from the plate origin.
    /// </summary>
    private void GetMatrixWeldToPlateSpace(Weld weld, ref Matrix4 mainMemberInv, ref Vector3 mainMemberTranslationAdjustment, ref Matrix4 plateTransformation, out Matrix4 weldToPlateSpace)
    {
      Matrix4 weldToMainPart = mainMemberInv * weld.EntityTransform;
      DumpTransformation("Weld transform", weld.EntityTransform);
      AdjustforDstvOrigin(ref weldToMainPart, mainMemberTranslationAdjustment);
      Matrix4 plateInverse;
      plateTransformation.GetInverseAffine(out plateInverse);

      Matrix3 rot;
      Vector3 loc1, loc2;
      // The second location output of DecomposeMatrix is the one used as the translation below.
      weldToMainPart.DecomposeMatrix(out rot, out loc1, out loc2);

      weldToPlateSpace = new Matrix4()
      {
        Matrix3 = plateInverse.Matrix3 * rot,
        Translation = plateInverse.Matrix3 * (loc2 - plateTransformation.Translation),
        M44 = 1
      };
    }

    private static void DebugOutputWebContour(DstvPlateOrientation plateOrientation, Matrix4 mat)
    {
      DstvContour contour = plateOrientation.DstvHelper.GetWebContour();
      for (int i = 0; i < contour.ContourPoints.Count; i++)
      {
        Vector3 point = new Vector3(contour.ContourPoints[i].X, contour.ContourPoints[i].Y, 0.0);
        Vector3 translatePoint = mat * point;
      }
    }

    /// <summary>
    /// Picks the above or below path. Enums are converted by name, so Enum.Parse throws if a source
    /// name has no match in the target enum.
    /// </summary>
    private static WeldProperties CreateWeldProperties(Weld weld, bool bIsAbovePath)
    {
      WeldPath weldPath = bIsAbovePath ? weld.AbovePath : weld.BelowPath;
      // A weld counts as a stitch weld only when both length and pitch exceed 0.001, e.g. length
      // 50 and pitch 150; a zero pitch gives a continuous weld.
      bool stitchWeld = weldPath.StitchLength > 0.001 && weldPath.StitchPitch > 0.001;
      WeldProperties weldProperties = new WeldProperties()
      {
        Contour = (WeldContour)Enum.Parse(typeof(WeldContour),weldPath.Contour.ToString()),
        EffectiveThroat = weldPath.EffectiveThroat,
        Finish = (WeldFinish)Enum.Parse(typeof(WeldFinish),weld.Finish.ToString()),
        RootFace = weld.RootFace,
        RootOpening = weld.RootOpening,
        Size = weldPath.Size,
        Type = (WeldType)Enum.Parse(typeof(WeldType),weldPath.WeldType.ToString()),
        StitchWeld = stitchWeld,
        Length = weldPath.StitchLength,
        Pitch = weldPath.StitchPitch,
        Standard = weld.Standard
      };

      return weldProperties;
    }

    /// <summary>
    /// Adds the adjustment to the translation column only, e.g. translation (10, 0, 0) plus (250,
    /// 150, 75) gives (260, 150, 75). The rotation is unchanged.
    /// </summary>
    private static void AdjustforDstvOrigin(ref Matrix4 matrix, Vector3 mainMemberTranslationAdjustment)
    {
      matrix.M14 += mainMemberTranslationAdjustment.X;
      matrix.M24 += mainMemberTranslationAdjustment.Y;
      matrix.M34 += mainMemberTranslationAdjustment.Z;
    }

    private void DumpTransformation(string p, Matrix4 matrix4)
    {
      for (int i = 0; i < 4; i++)
      {
      }
    }

    private static void DebugWeldPath(List<WeldLeg> weldLegs, Matrix4 matrix)
    {
      foreach (WeldLeg leg in weldLegs)
      {
        var startPoint = matrix * (leg.StartVertex.Position);
        var endPoint = matrix * (leg.EndVertex.Position);
      }
    }

    /// <summary>
    /// Rebuilds matrices from the connection's and each weld line's local axes and passes the weld
    /// points through them.
    /// </summary>
    private void OutputConnectionToFile(DescriptionConnection connection)
    {
      Matrix4 connectionObjectSpaceMat = GetRotationMatrixFromObjectSpace(connection.ObjectSpace);

      foreach (Weldline weldLine in connection.WeldLines)
      {
        Matrix4 weldLineObjectSpaceMat = GetRotationMatrixFromObjectSpace(weldLine.ObjectSpace);
        DebugOutputWeldLine(weldLine, weldLineObjectSpaceMat, connectionObjectSpaceMat);
      }
    }



    /// <summary>
    /// Inverse of GetLocalAxis: the X and Y axes become the first two columns, the third column is
    /// the Vector3 product xVect*yVect, and the origin goes into the translation column with M44 =
    /// 1.
    /// </summary>
    private Matrix4 GetRotationMatrixFromObjectSpace(LocalAxis localAxis)
    {
      Matrix4 mat = new Matrix4();
      mat.M11 = localAxis.Xx;
      mat.M21 = localAxis.Xy;
      mat.M31 = localAxis.Xz;
      mat.M12 = localAxis.Yx;
      mat.M22 = localAxis.Yy;
      mat.M32 = localAxis.Yz;
      var xVect = new Vector3(localAxis.Xx, localAxis.Xy, localAxis.Xz);
      var yVect = new Vector3(localAxis.Yx, localAxis.Yy, localAxis.Yz);
      var zVect = xVect*yVect;
      mat.M13 = zVect.X;
      mat.M23 = zVect.Y;
      mat.M33 = zVect.Z;
      mat.M14 = localAxis.X;
      mat.M24 = localAxis.Y;
      mat.M34 = localAxis.Z;
      mat.M44 = 1;

      return mat;
    }

    private static void DebugOutputWeldLine(Weldline weldLine, Matrix4 weldMatrix, Matrix4 connectionMatrix)
    {

      foreach (Point point in weldLine.WeldPoints)
      {
        var vector = new Vector3(point.X, point.Y, point.Z);
        var weldLocalPoint = weldMatrix * vector;
        var rotatePoint = connectionMatrix * weldLocalPoint;
      }
    }

    /// <summary>
    /// Keeps only the first two columns and the translation; the third axis is not stored and is
    /// rebuilt from the other two by GetRotationMatrixFromObjectSpace.
    /// </summary>
    private LocalAxis GetLocalAxis(ref Matrix4 mat)
    {
      return new LocalAxis()
      {
        X = mat.M14,
        Y = mat.M24,
        Z = mat.M34,
        Xx = mat.M11,
        Xy = mat.M21,
        Xz = mat.M31,
        Yx = mat.M12,
        Yy = mat.M22,
        Yz = mat.M32
      };
    }

    /// <summary>
    /// Each collected cam file becomes a child part whose ID is the cam file GUID key, with its NC
    /// generated from the in-memory DSTV data.
    /// </summary>
    private void AddChildParts(Dictionary<string, DstvData> secondaryDstvFiles, Description awsXml, Dictionary<string, int> conectionPartsQuantity)
    {
      foreach (KeyValuePair<string, DstvData> secondaryDstvFile in secondaryDstvFiles)
      {
        DescriptionChildPart childPart = new DescriptionChildPart {ID = secondaryDstvFile.Key};
        XmlDocument childNC;
        OutputXML(secondaryDstvFile.Value, out childNC);
        XmlNode childNCWorkpiece = childNC.SelectSingleNode("workpiece");

        int partQuantity;
        // Parts without a matching connection keep whatever count the generated NC already has.
        if (conectionPartsQuantity.TryGetValue(secondaryDstvFile.Key, out partQuantity))
        {
          UpdateAttribute(childNCWorkpiece, "count", partQuantity.ToString());
        }

        childPart.NC = childNC;
        awsXml.ChildParts.Add(childPart);
      }
    }

    /// <summary>
    /// The main part is the origin of the description, so its object space is the identity: origin
    /// (0, 0, 0), X axis (1, 0, 0) and Y axis (0, 1, 0).
    /// </summary>
    private void AddMainPart(string profileCamFile, Description awsXml)
    {
      XmlDocument mainNC;
      OutputXML(profileCamFile, out mainNC);

      awsXml.MainPart.ObjectSpace.X = 0.0;
      awsXml.MainPart.ObjectSpace.Y = 0.0;
      awsXml.MainPart.ObjectSpace.Z = 0.0;
      awsXml.MainPart.ObjectSpace.Xx = 1;
      awsXml.MainPart.ObjectSpace.Xy = 0;
      awsXml.MainPart.ObjectSpace.Xz = 0;
      awsXml.MainPart.ObjectSpace.Yx = 0;
      awsXml.MainPart.ObjectSpace.Yy = 1;
      awsXml.MainPart.ObjectSpace.Yz = 0;
      awsXml.MainPart.NC = mainNC;
    }

    /// <summary>
    /// Extracts the cam file named by the body's "CamFile" GUID attribute into the temp folder and
    /// returns its path, or an empty string if the attribute is missing.
    /// </summary>
    private string GetCamFileName(Entity mainMember)
    {
      var tempPath = Path.GetTempPath();
      string mainCamFileName = string.Empty;
      string camFileGuid;
      if (mainMember.Body.GetAttribute("CamFile", out camFileGuid))
      {
        mainCamFileName = mainMember.Body.ParentModel.CamFileContainer.ExtractSingleCamFile2(camFileGuid, tempPath);
      }
      return mainCamFileName;
    }

    

    /// <summary>
    /// Splits a weld path into weld lines at every gap between legs. Legs whose start equals the
    /// previous leg's end join the current line, and each break closes the line and starts a new
    /// one with the next numeric suffix.
    /// </summary>
    private void AddWeldLinesforWeldPath(DescriptionConnection connection, string weldDependency, WeldPath path, Matrix4 trans, string weldId, WeldProperties weldProperties, string childPartId, Weld.WeldStandard weldStandard)
    {
      int weldIdPostfix = 0;

      List<WeldLeg> weldLegs = path.GetWeldLegs(weldStandard);
      // An empty leg list and any weld type other than fillet or edge produce no weld line.
      if(weldLegs.Count == 0)
        return;
      LocalAxis localAxis = GetLocalAxis(ref trans);

      // aws file does not support saw cut welds
      if (!(path.WeldType == Weld.WeldTypeEnum.Fillet || path.WeldType == Weld.WeldTypeEnum.Edge)) return;

      // Create Weldline
      weldIdPostfix++;
      string weldIdPostFix = weldId + "_" + weldIdPostfix;
      // The first leg adds its start, its midpoint if it is an arc, and its end. It also sets the
      // line's approach vector, so each line keeps the approach of the leg that opened it.
      Weldline weldLine = CreateNewWeldLine(localAxis, weldDependency, weldIdPostFix, weldProperties);
      WeldLeg lastLeg = weldLegs[0];
      AddWeldSegment(weldLine, lastLeg);
      if (weldLegs.Count == 1)
      {
        // All legs of the weld path have been added
        connection.WeldLines.Add(weldLine);
        return;
      }
      // A straight leg followed by an arc has its end point flagged as an arc point, because that
      // point is where the arc starts and the arc's start is not added again.
      if (!lastLeg.IsArc && weldLegs[1].IsArc)
        weldLine.WeldPoints[weldLine.WeldPoints.Count - 1].ArcPoint = true;
      Vector3 endOfPath = lastLeg.LineSegment.EndPoint;

      // For the remaining legs of weld path
      for (int i = 1; i < weldLegs.Count; i++)
      {
        WeldLeg nextLeg = (i < (weldLegs.Count - 1)) ? weldLegs[i + 1] : null;
        lastLeg = weldLegs[i];
        // Endpoints are compared with ==. For example, legs (0,0,0)-(100,0,0),
        // (100,0,0)-(100,50,0) and (200,0,0)-(300,0,0) give "57_A_1" with three points and
        // "57_A_2" with two.
        if (endOfPath == lastLeg.LineSegment.StartPoint)
        {
          // Part of the same weldline
          AddRemainingPartofLeg(weldLine, lastLeg, nextLeg);
          endOfPath = lastLeg.LineSegment.EndPoint;
        }
        else
        {
          // Separate welline
          connection.WeldLines.Add(weldLine);
          weldIdPostfix++;
          weldIdPostFix = weldId + "_" + weldIdPostfix;
          weldLine = CreateNewWeldLine(localAxis, weldDependency, weldIdPostFix, weldProperties);
          AddWeldSegment(weldLine, lastLeg);
          endOfPath = lastLeg.LineSegment.EndPoint;
        }
        // The last leg closes whichever line is open, whether it was extended or just started.
        if (i == (weldLegs.Count - 1))
        {
          // Last leg of path
          connection.WeldLines.Add(weldLine);
        }
      }
    }

    /// <summary>
    /// The leg's start point is already in the line, so only what follows is added: an arc adds its
    /// midpoint and end, both flagged as arc points, and a straight leg adds its end, flagged when
    /// the next leg is an arc. A leg marked as an arc that is not an ArcWeldLeg adds nothing.
    /// </summary>
    private static void AddRemainingPartofLeg(Weldline weldLine, WeldLeg leg, WeldLeg nextLeg)
    {
      bool isArc = nextLeg != null && nextLeg.IsArc;
      Point p;
      if (leg.IsArc)
      {
        var arcLeg = leg as ArcWeldLeg;
        if (arcLeg != null)
        {
          p = new Point()
          {
            ArcPoint = true,
            X = arcLeg.MidPoint.X,
            Y = arcLeg.MidPoint.Y,
            Z = arcLeg.MidPoint.Z
          };
          weldLine.WeldPoints.Add(p);
          p = new Point()
          {
            ArcPoint = true,
            X = arcLeg.LineSegment.EndPoint.X,
            Y = arcLeg.LineSegment.EndPoint.Y,
            Z = arcLeg.LineSegment.EndPoint.Z
          };
          weldLine.WeldPoints.Add(p);
        }
      }
      else
      {
        p = new Point()
        {
          ArcPoint = isArc,
          X = leg.LineSegment.EndPoint.X,
          Y = leg.LineSegment.EndPoint.Y,
          Z = leg.LineSegment.EndPoint.Z
        };
        weldLine.WeldPoints.Add(p);
      }
    }

    /// <summary>
    /// Starts a line with all points of the leg and overwrites the line's approach vector with this
    /// leg's approach.
    /// </summary>
    private static  void AddWeldSegment(Weldline weldLine, WeldLeg leg)
    {
      weldLine.ApproachVector = new Vector()
      {
        vX = leg.ApproachVector.X,
        vY = leg.ApproachVector.Y,
        vZ = leg.ApproachVector.Z
      };

      AddWeldPointToWeldLine(weldLine, leg.LineSegment.StartPoint, leg);
      if (leg.IsArc)
      {
        var arcLeg = leg as ArcWeldLeg;
        if (arcLeg != null)
        {
          AddWeldPointToWeldLine(weldLine, arcLeg.MidPoint, leg);
        }
      }
      AddWeldPointToWeldLine(weldLine, leg.LineSegment.EndPoint, leg);
    }

    private static void AddWeldPointToWeldLine(Weldline weldLine, Vector3 point, WeldLeg leg)
    {
      Point p = new Point
      {
        X = point.X,
        Y = point.Y,
        Z = point.Z,
        ArcPoint = leg.IsArc
      };

      weldLine.WeldPoints.Add(p);
    }

    private Weldline CreateNewWeldLine(LocalAxis localAxis, string weldDependency, string iD, WeldProperties properties)
    {
      var weldLine = new Weldline()
      {
        WeldProperties = properties,
        ObjectSpace = localAxis,
        ID = iD
      };
      if (!string.IsNullOrEmpty(weldDependency))
        weldLine.WeldDependency.Add(weldDependency);
      return weldLine;
    }

    /// <summary>
    /// Tries three ways in turn: the entity whose "Part Number" equals the assembly's "Main Part
    /// Number", then the main part of the first weld, then the first non-weld entity. It returns
    /// null for an empty assembly.
    /// </summary>
    private Entity GetMainPart(Assembly assembly)
    {
      //find main part using attribute
      var mainPartName = string.Empty;
      if (assembly.GetAttribute("Main Part Number", out mainPartName))
      {
        foreach (var entity in assembly.Entities)
        {
          var entityPartnumber = string.Empty;
          if (entity.GetAttribute("Part Number", out entityPartnumber))
          {
            if (entityPartnumber == mainPartName)
            {
              return entity;
            }
          }
        }
      }

      // find main part through welds
      foreach (var entity in assembly.Entities)
      {
        if (entity.Type == Entity.ElementType.Weld)
        {
          var weld = entity as Weld;
          if (weld != null)
          {
            return weld.MainPart;
          }
        }
      }

      // find the first part that is not a weld
      return assembly.Entities.FirstOrDefault(entity => entity.Type != Entity.ElementType.Weld);
    }

    /// <summary>
    /// Converts a cam file on disk into a DSTV-XML document; the overload below does the same from
    /// DSTV data already in memory.
    /// </summary>
    private void OutputXML(string camFile, out XmlDocument nc)
    {
      var dstvxmlObject = new DSTVXML.DSTVXML();
      dstvxmlObject.LoadFile(camFile);
      dstvxmlObject.CreateDSTVXML(false);
      nc = dstvxmlObject.XML;
    }

    private void OutputXML(DstvData data, out XmlDocument nc)
    {
      var dstvxmlObject = new DSTVXML.DSTVXML();
      dstvxmlObject.LoadDstvData(data);
      dstvxmlObject.CreateDSTVXML(false);
      nc = dstvxmlObject.XML;
    }

    /// <summary>
    /// Weld selection runs in two passes. Welds on the main member are kept when the secondary
    /// part's cam file passes the support rules and the weld is doable, which also caches that
    /// part's DSTV data. Then welds between two parts already cached are added too.
    /// </summary>
    private void GetDoAbleWelds(AssemblyWelding assemblyWelding, int mainMemberId, List<Weld> availableWelds, Dictionary<string, DstvData> secondaryDstvFiles)
    {
      PartOrder partOrder = new PartOrder();
      AssemblyInstance assemblyInstance;
      string tempPath = Path.GetTempPath();

      PartOrder.Status status = partOrder.FindPartOrder(assemblyWelding, out assemblyInstance, partClusterList, otherParts, dependencies);
      // A non-critical order returns with no welds, which makes CreateAwsFile stop.
      if (status == PartOrder.Status.NotCritical)
      { return; }

      if (status == PartOrder.Status.NotCalculated)
      {
        // Replaces the cluster and dependency lists with the newly calculated order.
        partOrder.CalculatePartOrder(assemblyWelding, out partClusterList, out dependencies);
      }

      partOrder.OrderWelds(assemblyWelding, partClusterList, dependencies);

      Assembly currentAssembly = assemblyWelding.CurrentAssembly;
      var allwelds = assemblyWelding.GetWeldList(currentAssembly);
      List<Weld> unprocessedWelds = new List<Weld>();
      foreach (Weld weld in allwelds)
      {
        CamFileContainer camFileContainer = weld.SecondaryPart.Body.ParentModel.CamFileContainer;
        int partId;
        // Welds whose parent entity has no ID attribute are dropped in both passes.
        if (weld.ParentEntity.GetAttribute("ID", out partId))
        {
          if (mainMemberId == partId)
          {
            string fileGuid;
            if (weld.SecondaryPart.Body.GetAttribute("CamFile", out fileGuid))
            {
              string camFileName = camFileContainer.ExtractSingleCamFile2(fileGuid, tempPath);

              TALLENEX.DstvReader.Reader dstvReader = new TALLENEX.DstvReader.Reader();
              dstvReader.Read(camFileName);
              DstvData dstvData = dstvReader.ProcessAsDstvFile();
              if (AwsWeldingRules.IsSecondaryPartSupported(dstvData) && AwsWeldingRules.IsWeldDoable(weld))
              {
                availableWelds.Add(weld);
                // Several welds can share one secondary part; the first DSTV data read for a GUID
                // is kept.
                if (!secondaryDstvFiles.ContainsKey(fileGuid))
                {
                  secondaryDstvFiles.Add(fileGuid, dstvData);
                }
              }
            }
          }
          else
          {
            unprocessedWelds.Add(weld);
          }
        }
      }

      foreach (Weld weld in unprocessedWelds)
      {
        string parCamGuid;
        string secCamGuid;
        // Keeps a weld between two secondary parts only when both cam file GUIDs already have
        // cached data, so that both parts exist as child parts.
        if (weld.ParentEntity.Body.GetAttribute("CamFile", out parCamGuid) && secondaryDstvFiles.ContainsKey(parCamGuid) && weld.SecondaryPart.Body.GetAttribute("CamFile", out secCamGuid) && secondaryDstvFiles.ContainsKey(secCamGuid))
        {
          availableWelds.Add(weld);
        }
      }
    }

    public void Export(List<Assembly> assemblyList, string fileName)
    {
      mIndexer.Clear();
      // The StreamWriter creates or truncates the file at this path.
      StreamWriter writer = new StreamWriter(fileName);
      foreach (Assembly assembly in assemblyList)
      {
      }

      writer.Close();
    }

    /// <summary>
    /// Writes a text dump of the solid's topology. Faces, surfaces, loops and coedges are
    /// identified by hash code, and edges and vertices by their position in the lists; IndexOf
    /// gives -1 when an item is not in a list.
    /// </summary>
    public void Dump(BrepSolid solid, string fileName)
    {
      StreamWriter writer = new StreamWriter(fileName);

      writer.WriteLine("Solid {0}", solid.GetHashCode());
      writer.WriteLine();

      List<Vertex> vertices = solid.VertexList.ToList<Vertex>();
      List<Edge> edges = solid.EdgeList.ToList<Edge>();
      List<Face> faces = solid.FaceList.ToList<Face>();

      foreach (Face face in faces)
      {
        int index = faces.IndexOf(face);
        string loops = string.Empty;
        foreach (Loop loop in face.LoopList)
          loops = loops + loop.GetHashCode() + " ";

        writer.WriteLine("Face {0}: Solid = {1} Surface = {2} Loops = {3}", index, face.ParentSolid.GetHashCode(), face.Surface.GetHashCode(), loops);
      }
      writer.WriteLine();

      foreach (Face face in faces)
      {
        Surface surface = face.Surface;
        if (surface is Plane)
        {
          Plane plane = surface as Plane;
          writer.WriteLine("Plane = {0} Normal = {1} {2} {3} Distance = {4}", plane.GetHashCode(), plane.Normal[0], plane.Normal[1], plane.Normal[2], plane.Distance);
        }
      }
      writer.WriteLine();

      foreach (Edge edge in edges)
      {
        int index = edges.IndexOf(edge);
        int start = vertices.IndexOf(edge.StartVertex);
        int end = vertices.IndexOf(edge.EndVertex);

        // -1 marks an edge without a forward or reversed coedge.
        int forwardCoedge = -1;
        if (edge.ForwardCoedge != null)
          forwardCoedge = edge.ForwardCoedge.GetHashCode();
        int reversedCoedge = -1;
        if (edge.ReversedCoedge != null)
          reversedCoedge = edge.ReversedCoedge.GetHashCode();
        writer.WriteLine("Edge = {0} Start = {1} End = {2} Forward = {3} Reversed = {4}", index, start, end, forwardCoedge, reversedCoedge);
      }
      writer.WriteLine();

      foreach (Vertex vertex in vertices)
      {
        int index = vertices.IndexOf(vertex);
        // At least three slots per vertex, with -1 where a vertex has fewer edges.
        int[] edgeIndices = Enumerable.Repeat(-1, Math.Max(3, vertex.EdgeList.Count)).ToArray();
        for (int i = 0; i < vertex.EdgeList.Count; i++)
        {
          edgeIndices[i] = edges.IndexOf(vertex.EdgeList[i]);
        }
        Vector3 position = vertex.Position;

        writer.WriteLine("Vertex = {0} Position = {1} {2} {3} Edges = {4}", index, position[0], position[1], position[2], string.Join(" ", edgeIndices));
      }
      writer.WriteLine();

      foreach (Face face in faces)
      {
        foreach (Loop loop in face.LoopList)
        {
          int faceIndex = faces.IndexOf(loop.ParentFace);
          writer.WriteLine("Loop = {0} Face = {1}", loop.GetHashCode(), faceIndex);
          foreach (Coedge ce in loop.CoedgeList)
          {
            // Prints F for a forward coedge, R for a reversed one and - for any other orientation.
            char orientation = '-';
            if (ce.Orientation == Coedge.Direction.Forward)
              orientation = 'F';
            else if (ce.Orientation == Coedge.Direction.Reversed)
              orientation = 'R';
            writer.WriteLine("\tCoedge = {0} Edge = {1} Orientation = {2}", ce.GetHashCode(), edges.IndexOf(ce.Edge), orientation);
          }
          writer.WriteLine();
        }
      }

      writer.Close();
    }
  }
}
