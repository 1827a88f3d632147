/*
 * Tests the installer's static helpers directly, with no state shared between tests. It covers
 * comparing versions by their numeric parts, reading output from processes that end quickly or
 * write a lot of error text, checking feature-file names and plugin names, and the key check.
 */
using InstallerLibrary.Helpers;
using Xunit;

namespace InstallerLibrary.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// A true row means the second version is higher, compared part by part. For example, "1.9"
        /// against "1.10" compares 9 with 10 as numbers and gives true, where comparing them as
        /// strings would not.
        /// </summary>
        [Theory]
        [InlineData("1.2.3", "1.3.0", true)]
        [InlineData("1.3.0", "1.2.3", false)]
        [InlineData("1.2.3", "1.2.3", false)]
        [InlineData("1.2-beta", "1.2", false)]   // "-beta" is dropped: equal
        [InlineData("1.1-beta", "1.2-beta", true)]
        [InlineData("1.2.1", "1.3", true)]       // shorter second version
        [InlineData("1.2.1", "1.2", false)]
        [InlineData("1.2", "1.2.1", false)]      // longer second version: extra parts ignored
        [InlineData("1.9", "1.10", true)]        // parts compare as numbers
        public void VersionIsGreater_ComparesParts(string ver1, string ver2, bool greater)
        {
            Assert.Equal(greater, MiscHelper.VersionIsGreater(ver1, ver2));
        }

        [Fact]
        public void ExecuteProcessWithOutput_ReadsAProcessThatEndsAtOnce()
        {
            // A process may end before the output is first looked at: its output is still read.
            for (int i = 0; i < 20; i++)
                Assert.Equal("hello", DosHelper.ExecuteProcessWithOutput("/bin/echo", "hello"));
        }

        [Fact]
        public void ExecuteProcessWithOutput_ReadsErrorTextThatFillsItsPipe()
        {
            // 200000 characters of error text: more than a pipe holds while the output is read.
            var run = System.Threading.Tasks.Task.Run(() => DosHelper.ExecuteProcessWithOutput("/bin/sh", "-c \"echo out; head -c 200000 /dev/zero | tr -c e e >&2\""));
            // The thirty-second limit makes a hung read fail this assertion instead of stalling
            // the test run.
            Assert.True(run.Wait(System.TimeSpan.FromSeconds(30)));
            // The expected text is standard output first ("out\n"), then the 200000 'e' characters
            // that tr makes from the zero bytes on standard error.
            Assert.Equal("out\n" + new string('e', 200000), run.Result);
        }

        [Fact]
        public void VersionIsGreater_WithoutDot_ThrowsMethodException()
        {
            // A version without a dot throws on either side, and the message names the method.
            var ex = Assert.Throws<MethodException>(() => MiscHelper.VersionIsGreater("12", "1.2"));
            Assert.Contains("MiscHelper.VersionIsGreater", ex.Message);
            Assert.Throws<MethodException>(() => MiscHelper.VersionIsGreater("1.2", "12"));
        }

        [Fact]
        public void FeatureNames_GiveIdAndCheckParts()
        {
            // The id is the number after the leading F, up to the first dot, so "F12.1.0.0.0.rhp"
            // gives 12. A name with no F-number gives 0.
            Assert.Equal(285, S3DInstallHelper.FeatureFile("F285.rhp"));
            Assert.Equal(12, S3DInstallHelper.FeatureFile("/tmp/F12.1.0.0.0.rhp"));
            Assert.Equal(0, S3DInstallHelper.FeatureFile("Tool.rhp"));

            Assert.True(S3DInstallHelper.CheckName("F285.rhp"));
            Assert.True(S3DInstallHelper.CheckName("F285.1.2.3.4.rhp"));
            // Only a bare name or a four-part numeric version passes.
            Assert.False(S3DInstallHelper.CheckName("F285.1.2.rhp"));
            Assert.False(S3DInstallHelper.CheckName("F285.1.x.3.4.rhp"));

            // "Shrink_Tool_rhino6_x64" becomes "Shrink Tool": underscores turn into spaces and the
            // rhino and platform suffixes are dropped.
            var plugin = new S3DPlugin("Setup.PlugIns.F285.Shrink_Tool_rhino6_x64.rhp");
            Assert.Equal(285, plugin.Id);
            Assert.Equal("Shrink Tool", plugin.ToString());
        }

        [Fact]
        public void CheckKey_IsRefused()
        {
            Assert.False(S3DInstallHelper.CheckKey());
        }
    }
}
