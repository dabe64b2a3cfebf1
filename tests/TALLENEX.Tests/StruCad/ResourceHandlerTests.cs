/*
 * Tests the string and image resource handlers, including what they return for a key that has no
 * resource.
 */
using System.Drawing;
using TALLENEX.Shared.StruCad;
using Xunit;

namespace TALLENEX.Tests.StruCad
{
    public class ResourceHandlerTests
    {
        [Fact]
        public void StringsAreLookedUpWithAFallbackForAMissingKey()
        {
            Assert.Equal("Yes", SystemStringHandler.GetString("YesCaption"));
            // A missing string key comes back as the key itself in square brackets, rather than
            // null or an exception.
            Assert.Equal("[NoSuchKeyCaption]", SystemStringHandler.GetString("NoSuchKeyCaption"));
            Assert.Equal("Span", SystemStringHandler.GetModelParString("SpanParamValueCaption"));
            // The help string for this parameter is expected to be empty.
            Assert.Equal(string.Empty, SystemStringHandler.GetModelParHelpString("SpanParamHelpCaption"));
            Assert.Equal(StruCadErrorStrings.InvalidSavePathError, ErrorStringHandler.GetPresetString(ErrorStringHandler.Preset.InvalidSavePathError));
        }

        [Fact]
        public void ImagesAreLookedUpWithAFallbackForAMissingKey()
        {
            Assert.IsType<Bitmap>(SystemImageHandler.GetImage("Landscape16"));
            // A missing image name still returns a Bitmap rather than null.
            Assert.IsType<Bitmap>(SystemImageHandler.GetImage("NoSuchImage16"));
            Assert.IsType<Icon>(SystemImageHandler.GetIcon("BIMREVIEW"));
            // GetResourceNames lists the image keys, with DELETE16 expected among them.
            Assert.Contains("DELETE16", SystemImageHandler.GetResourceNames());
        }
    }
}
