/*
 * Checks that Ini returns the given default for string, int, float, bool and Color values when its
 * file does not exist, and that GreenCurtainModel.Reset sets threshold, blur size and color to
 * fixed defaults.
 */
using System.Drawing;
using System.IO;
using Xunit;
using Zenvitor.ZenneVex.Models;

namespace Zenvitor.ZenneVex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void IniGivesEachTypedDefaultWhenTheFileIsMissing()
        {
            // A random file name under the temp folder makes sure there is no file to read.
            Ini ini = new Ini(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini"));

            Assert.Equal("en-US", ini.Get("App", "Language", "en-US"));
            Assert.Equal(7, ini.Get("App", "Count", 7));
            Assert.Equal(0.5f, ini.Get("App", "Ratio", 0.5f));
            Assert.True(ini.Get("App", "Flag", true));
            Assert.Equal(Color.Red, ini.Get("App", "Color", Color.Red));
        }

        [Fact]
        public void GreenCurtainResetGivesTheDefaultsNotTheInitialValues()
        {
            GreenCurtainModel model = new GreenCurtainModel();

            model.Reset();

            Assert.Equal(0.25f, model.Threshhold);
            Assert.Equal(0.81f, model.BlurSize);
            Assert.Equal(32768, model.Color);
        }
    }
}
