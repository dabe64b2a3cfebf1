/*
 * Carries one set of import choices as a plain value: which model element kinds to bring in, the
 * colours to draw them with, which viewer features to show, and the model, StruCad and export
 * paths. Each choice is a public field, so a caller fills a copy and hands it on, and later
 * changes to that copy do not reach it. Paired Default members hold the starting value for the
 * matching field.
 */
using System.Drawing;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Imports;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public struct ImportSelectionResult
    {
        /// <summary>
        /// Flag defaults can be const because bool is a compile-time type. The colour defaults
        /// below must be static readonly, since Color cannot be const. The struct has no
        /// constructor that reads these defaults, so new or default(ImportSelectionResult) leaves
        /// every flag false.
        /// </summary>
        public const bool ImportMembersDefault = true;
        public const bool ImportPlatesDefault = true;
        public const bool ImportCleatsDefault = true;
        public const bool ImportBoltsDefault = true;
        public const bool ImportWeldsDefault = true;
        public const bool ImportGridsDefault = true;
        public const bool ImportClashesDefault = true;
        public const bool ImportAnnotationsDefault = true;
        public const bool ImportEUAsDefault = true;
        public const bool ImportFileAttachmentsDefault = true;
        public const bool UseLayerColorDefault = true;
        public const bool UseOptionsDefault = true;

        public bool ImportMembers;
        public bool ImportPlates;
        public bool ImportCleats;
        public bool ImportBolts;
        public bool ImportWelds;
        public bool ImportGrids;
        public bool ImportClashes;
        public bool ImportAnnotations;
        public bool ImportEUAs;
        public bool ImportFileAttachments;
        public bool UseLayerColor;

        /// <summary>
        /// Three-argument FromArgb gives an opaque colour with alpha 255. Until set, each colour
        /// field holds Color.Empty and not its Default.
        /// </summary>
        public System.Drawing.Color MemberColor;
        public static readonly System.Drawing.Color MemberColorDefault = System.Drawing.Color.FromArgb(46, 230, 230);

        public System.Drawing.Color PlateColor;
        public static readonly System.Drawing.Color PlateColorDefault = System.Drawing.Color.FromArgb(46, 230, 46);

        public System.Drawing.Color CleatColor;
        public static readonly System.Drawing.Color CleatColorDefault = System.Drawing.Color.FromArgb(232, 232, 46);

        public System.Drawing.Color BoltColor;
        public static readonly System.Drawing.Color BoltColorDefault = System.Drawing.Color.FromArgb(230, 69, 230);

        public System.Drawing.Color WeldColor;
        public static readonly System.Drawing.Color WeldColorDefault = System.Drawing.Color.FromArgb(204, 204, 204);

        /// <summary>
        /// Its starting value is UseOptionsDefault, which is true.
        /// </summary>
        public bool UseOptions;

        public System.Drawing.Color GridColor;
        public static readonly System.Drawing.Color GridColorDefault = System.Drawing.Color.Yellow;

        public System.Drawing.Color AxesColor;
        public static readonly System.Drawing.Color AxesColorDefault = System.Drawing.Color.Red;

        public System.Drawing.Color EdgeColor;
        public static readonly System.Drawing.Color EdgeColorDefault = System.Drawing.Color.Black;

        /// <summary>
        /// These display flags have no Default constant and start false.
        /// </summary>
        public bool DisplayAxes;
        public bool DisplayModelGrid;
        public bool DisplayClashes;
        public bool DisplayClipPlanes;
        public bool DisplayGroundPlane;
        public bool DisplayShadows;
        public bool DisplayReflections;
        public bool DisplayTerrain;
        public bool DisplayLensFlare;

        /// <summary>
        /// Each path stays null until assigned.
        /// </summary>
        public string ModelPath;
        public string StruCadPath;
        public string ExportPath;
    }
}
