using System;
using System.IO;
using TALLENEX.DSTV;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Applications.StruWalker.Controls.LayoutMarking
{
    /// <summary>
    /// Where a secondary part sits: relative to the main part, and its NC data relative to the
    /// main part's NC data.
    /// </summary>
    public class SeconardaryPartTransformations
    {
        public Matrix4 SecondaryToMainPart { get; set; }
        public Matrix4 DstvSecondaryPartToDstvMain { get; set; }
    }

    /// <summary>
    /// How much of a cellular beam's opening an infill plate closes.
    /// </summary>
    public enum InfillType
    {
        NotSet,
        Full,
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// Reading the NC data that belongs to a part.
    /// </summary>
    public static class DstvDataExtensions
    {
        /// <summary>
        /// The NC data in the file; null when there is no such file.
        /// </summary>
        public static DstvData GetDstvData(string camFileName)
        {
            if (string.IsNullOrEmpty(camFileName) || !File.Exists(camFileName))
            {
                return null;
            }
            var reader = new TALLENEX.DstvReader.Reader();
            reader.Read(camFileName);
            return reader.ProcessAsDstvFile();
        }

        /// <summary>
        /// Extracts the part's NC file, which its body's CamFile attribute names, into the temp
        /// folder and gives its path; empty when the part has none.
        /// </summary>
        public static string GetCamFileName(this Entity entity)
        {
            string camFile;
            if (entity.Body == null || !entity.Body.GetAttribute("CamFile", out camFile) || string.IsNullOrEmpty(camFile))
            {
                return string.Empty;
            }
            return entity.ParentModel.CamFileContainer.ExtractSingleCamFile2(camFile, Path.GetTempPath()) ?? string.Empty;
        }

        /// <summary>
        /// The part's NC data; null when it has none.
        /// </summary>
        public static DstvData GetDstvDataForEntity(this Entity entity)
        {
            return GetDstvData(entity.GetCamFileName());
        }
    }
}

namespace TALLENEX.Applications.StruWalker.Core.LayoutMarking
{
    /// <summary>
    /// Why a secondary part could not be laid out on its main part.
    /// </summary>
    public enum WeldLayoutPlacementResult
    {
        OK,
        FAIL_BendsInDSTV,
        FAIL_UnSupportedSecondaryPart,
        FAIL_NoValidTransformFound
    }

    /// <summary>
    /// The sections that layout marks can be made for: plates, I sections, angles and tees.
    /// </summary>
    public static class SupportedShapes
    {
        public static bool SecondaryShapeSupported(DstvData dstvData)
        {
            switch (dstvData.Header.Shape)
            {
                case DstvUtility.Shape.Plate:
                case DstvUtility.Shape.I:
                case DstvUtility.Shape.UC:
                case DstvUtility.Shape.UB:
                case DstvUtility.Shape.L:
                case DstvUtility.Shape.UA:
                case DstvUtility.Shape.T:
                    return true;
                default:
                    return false;
            }
        }
    }
}

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking.DSTVExport
{
    public static class Transforms
    {
        /// <summary>
        /// The secondary part's placement seen from the main part.
        /// </summary>
        public static void CalculateSecondaryToMainPartTransformation(Entity mainPart, Entity secondaryPart, out Matrix4 secondaryToMainPart)
        {
            Matrix4 mainInverse;
            mainPart.EntityTransform.GetInverseAffine(out mainInverse);
            secondaryToMainPart = mainInverse * secondaryPart.EntityTransform;
        }
    }
}
