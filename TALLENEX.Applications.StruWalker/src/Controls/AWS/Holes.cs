/*
 * Decides whether parts and welds can be handled under the AWS welding rules. For a model entity,
 * GetCamFileName reads its CamFile attribute and extracts that CAM file into the temp folder; the
 * Entity overloads then load the file with Reader, convert it to DstvData and apply the shape
 * checks. Main parts must be UC, UB or UA sections without bend lines, and secondary parts must be
 * unbent plates without weld preparation. A weld qualifies when it is a shop weld with at least
 * one fillet or edge path.
 */
using System;
using System.Linq;
using System.IO;

using TALLENEX.DSTV;
using TALLENEX.DstvReader;
using TALLENEX.StruCam;
using TALLENEX.StruCam.Profile;
using TALLENEX.Applications.StruWalker.Controls.Welding;
using TALLENEX.Applications.Cam.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Applications.StruWalker.Controls.AwsExport;
using static TALLENEX.DSTV.DstvUtility;


namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
    /// <summary>
    /// Provides methods to support welding in DSTV files/CAM profiles
    /// </summary>
    public static class AwsWeldingRules
    {
        /*
            Supported Shapes

            0 - UC
            1 - UB
            3 - UA
            6 - Plate
        */

        internal static bool MainPartIsWeldable(DstvData dstvData)
        {
            var supportedFlag = (dstvData.Header.Shape == Shape.UC || dstvData.Header.Shape == Shape.UB || dstvData.Header.Shape == Shape.UA);
            var unbentFlag = !dstvData.HasBendLines;

            return (supportedFlag && unbentFlag);
        }

        internal static bool IsSecondaryPartSupported(Entity member)
        {
            var dd = new DstvData();

            // An empty name means the entity has no CamFile attribute, so the part is reported as
            // unsupported without any file being read.
            var camFile = GetCamFileName(member);
            var loaded = false;
            var reader = new Reader();
            if (!string.IsNullOrEmpty(camFile))
            {
                reader.Read(camFile);
                dd = reader.ProcessAsDstvFile();
                loaded = true;
            }

            if (loaded)
            {
                loaded = IsSecondaryPartSupported(dd);
            }

            return loaded;
        }

        internal static bool IsPrimaryPartSupported(Entity member)
        {
            var dd = new DstvData();

            var camFile = GetCamFileName(member);
            var loaded = false;
            var reader = new Reader();
            if (!string.IsNullOrEmpty(camFile))
            {
                reader.Read(camFile);
                dd = reader.ProcessAsDstvFile();
                loaded = true;
            }

            if (loaded)
            {
                loaded = MainPartIsWeldable(dd);
            }

            return loaded;
        }

        internal static bool IsSecondaryPartSupported(DstvData dstvData)
        {
            return dstvData.Header.Shape == Shape.Plate && !PlateHasWeldPrep(dstvData) && !dstvData.HasBendLines;
        }

        private static bool PlateHasWeldPrep(DstvData dstvData)
        {
            if (dstvData.Header.Shape != Shape.Plate)
            {
                return false;
            }

            // An end mitre of more than 0.01 in magnitude at either end counts as weld
            // preparation, as does bevel data on any external contour of the plate face.
            if (Math.Abs(dstvData.Header.FlangeStartMitre) > 0.01 || Math.Abs(dstvData.Header.FlangeEndMitre) > 0.01)
            {
                return true;
            }

            return dstvData.ExternalContours.Where(x => x.Face == TALLENEX.StruCam.Face.Plate).Any(contour => contour.HasBevelData);
        }

        /// <summary>
        /// Identifies if the weld is a shop weld and will be preformed in the shop
        /// </summary>
        /// <param name="weld">The provided Weld object</param>
        /// <returns>True if the weld is a shop weld and is doable</returns>
        internal static bool IsWeldDoable(Weld weld)
        {
            // A shop weld passes if either side's path exists and is a supported type; a null path
            // on one side does not fail the other side.
            return weld.ShopWeld && ((weld.AbovePath != null && IsWeldTypeSupported(weld.AbovePath)) ||
                                     (weld.BelowPath != null && IsWeldTypeSupported(weld.BelowPath)));
        }

        /// <summary>
        /// Only fillet and edge welds are supported
        /// </summary>
        /// <param name="weldPath">The provided WeldPath object</param>
        /// <returns>True if the weld is a fillet or edge weld</returns>
        internal static bool IsWeldTypeSupported(WeldPath weldPath)
        {
            // Every weld type other than the two listed cases falls through and returns false.
            var isSupported = false;
            switch (weldPath.WeldType)
            {
                case Weld.WeldTypeEnum.Fillet:
                case Weld.WeldTypeEnum.Edge:
                    isSupported = true;
                    break;
            }

            return isSupported;
        }

        private static string GetCamFileName(Entity mainMember)
        {
            var tempFolderString = Path.GetTempPath();
            var fileName = string.Empty;
            if (mainMember.Body.GetAttribute("CamFile", out string camFileName))
            {
                // Extracts the named CAM file from the parent model's container into the system
                // temp folder and returns the extracted path.
                fileName = mainMember.Body.ParentModel.CamFileContainer.ExtractSingleCamFile2(camFileName, tempFolderString);
            }

            return fileName;
        }
    }

    /// <summary>
    /// Wraps a B-rep solid so it can be passed around as one object; the body is stored exactly as
    /// given.
    /// </summary>
    class SolidDef
    {
        internal BrepSolid Body;

        public SolidDef(BrepSolid body)
        {
            Body = body;
        }
    }
}
