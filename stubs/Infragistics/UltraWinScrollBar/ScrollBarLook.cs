// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinScrollBar): the look of a
// control's scroll bars. The stand-in controls use the standard scroll bars, so these are plain holders.
namespace Infragistics.Win.UltraWinScrollBar
{
    public enum ScrollBarViewStyle { Default, Office2007, VisualStudio2005 }

    public class ScrollBarLook
    {
        private Appearance mAppearance, mButtonAppearance, mThumbAppearance, mTrackAppearance;

        public ScrollBarViewStyle ViewStyle { get; set; }
        public Appearance Appearance { get { return mAppearance ?? (mAppearance = new Appearance()); } set { mAppearance = value; } }
        public Appearance ButtonAppearance { get { return mButtonAppearance ?? (mButtonAppearance = new Appearance()); } set { mButtonAppearance = value; } }
        public Appearance ThumbAppearance { get { return mThumbAppearance ?? (mThumbAppearance = new Appearance()); } set { mThumbAppearance = value; } }
        public Appearance TrackAppearance { get { return mTrackAppearance ?? (mTrackAppearance = new Appearance()); } set { mTrackAppearance = value; } }
    }
}
