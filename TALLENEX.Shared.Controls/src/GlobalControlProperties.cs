/*
 * Three shared background image slots, each null until some caller assigns it.
 */
using System.Drawing;

namespace TALLENEX.Shared.Controls
{
    public class GlobalControlProperties
    {
        public static Image mBlueColorBackground = null;
        public static Image mSilverColorBackground = null;
        public static Image mBlackColorBackground = null;
    }
}
