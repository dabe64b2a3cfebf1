using System;

namespace TALLENEX.Shared.StruCad.Constants
{
    /// <summary>
    /// Sizes and defaults of the model records. The sizes agree with the record layouts that
    /// Cad3DFile and CadHeaderFile read and write.
    /// </summary>
    public static class ModelManager
    {
        /// <summary>
        /// Coordinates in a stored position or direction.
        /// </summary>
        public const int PositionSize = 3;

        /// <summary>
        /// Viewports kept in the cad3d model header.
        /// </summary>
        public const int NumberOfViewports = 5;

        /// <summary>
        /// Doubles in one member load; a member holds two loads.
        /// </summary>
        public const int LoadsSize = 12;

        /// <summary>
        /// User attribute indexes stored with a member.
        /// </summary>
        public const int NumUserAttsPerMember = 50;

        /// <summary>
        /// Characters of a layer (and UCS) name, the width of the header's layer name fields.
        /// </summary>
        public const int LayerNameSize = 52;

        /// <summary>
        /// Characters of a block name, the width of the header's block name fields.
        /// </summary>
        public const int BlockNameSize = 52;

        public const double LinearTolerance = 0.01;
        public const double DegreesToRadians = Math.PI / 180.0;

        public const double TextAspectRatio = 1.0;
        public const double TextSpaceRatio = 0.5;

        /// <summary>
        /// Default of the PROFILEPOS cad mode.
        /// </summary>
        public const double MemberProfilePos = 0.5;

        public enum CommonButtonPresses
        {
            OK,
            Cancel
        }

        /// <summary>
        /// Flags of the attributes that differ between two versions of an item.
        /// </summary>
        [Flags]
        public enum ContentItemModified
        {
            None = 0
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// How a member is drawn in wireframe, stored as a short in the member record.
        /// </summary>
        public enum WireDisplayMode : short
        {
            Default = 0
        }
    }

    public enum MemberVisibility
    {
        enShow,
        enHide,
        enHideAllExceptThis,
        enShowAllExceptThis
    }
}
