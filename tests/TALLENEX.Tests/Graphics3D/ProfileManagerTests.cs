/*
 * Checks that nested named sections are counted per parent under the profiler's base profile; the
 * PROFILE symbol is defined for this file alone, ahead of its calls into the profiler.
 */
#define PROFILE
using System.Reflection;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    public class ProfileManagerTests
    {
        [Fact]
        public void NamedSectionsAreCountedUnderTheBaseProfile()
        {
            ProfileManager profiler = new ProfileManager();
            profiler.Restart();
            profiler.StartProfile("Draw");
            profiler.StartProfile("Solids");
            profiler.EndProfile("Solids");
            profiler.EndProfile("Draw");
            profiler.StartProfile("Draw");
            profiler.EndProfile("Draw");
            profiler.End();

            // mBaseProfile is private, so it is read by reflection; renaming that field would
            // break the test at run time rather than at compile time.
            Profile baseProfile = (Profile)typeof(ProfileManager).GetField("mBaseProfile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(profiler);
            // Draw was entered twice and Solids once, inside the first Draw only.
            Assert.Equal(2, baseProfile.ChildProfiles["Draw"].NumTimesCalled);
            Assert.Equal(1, baseProfile.ChildProfiles["Draw"].ChildProfiles["Solids"].NumTimesCalled);
        }
    }
}
