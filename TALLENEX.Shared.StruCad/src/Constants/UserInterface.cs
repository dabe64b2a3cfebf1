using System.Drawing;

namespace TALLENEX.Shared.StruCad.Constants
{
    public static class UserInterface
    {
        /// <summary>
        /// The help id of a form or control that has no topic of its own; help then opens at the
        /// start of the help file.
        /// </summary>
        public const int DefaultContextHelpID = 0;

        public const string DefaultApplicationFont = "Tahoma";
        public const float DefaultApplicationFontSize = 8.25f;
        public const int DefaultStruCadTitleFontSize = 14;

        public static readonly Color DefaultBlueHeaderColour = Color.FromArgb(101, 147, 207);
        public static readonly Color DefaultSilverHeaderColour = Color.FromArgb(165, 172, 181);
        public static readonly Color DefaultBlueTextColour = Color.FromArgb(21, 66, 139);
        public static readonly Color DefaultBlueFooterColour = Color.FromArgb(191, 219, 255);
        public static readonly Color DefaultBlackFooterColour = Color.FromArgb(83, 83, 83);
        public static readonly Color Office2007BlueBackColour = Color.FromArgb(191, 219, 255);
        public static readonly Color Office2007SilverBlackBackColour = Color.FromArgb(208, 212, 221);
    }

    /// <summary>
    /// Keys of the status bar panels.
    /// </summary>
    public static class StatusBar
    {
        public const string ChildTextPanel = "ChildTextPanel";
        public const string SharedProgressbarPanel = "SharedProgressbarPanel";
        public const string SharedTrackbarPanel = "TrackbarPanel";
    }
}
