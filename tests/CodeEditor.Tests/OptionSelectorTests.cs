using EtoHeadless;
using RhinoCodeEditor.Editor.Controls;
using Xunit;

namespace CodeEditor.Tests
{
  public class OptionSelectorTests
  {
    // A language option is unset (null: the shared default applies), on or off; an option the
    // language does not support reads as unset, whatever was set before.
    [Theory]
    [InlineData(null, false, null)]
    [InlineData(true, false, true)]
    [InlineData(false, false, false)]
    [InlineData(true, true, null)]
    public void OptionReadsBackWhatWasSet(bool? value, bool disable, bool? expected)
    {
      HeadlessPlatform.Initialize();
      var option = new OptionSelector("Show Minimap") { DisabledText = "Not Supported", DefaultValue = true };

      option.Set(value);
      if (disable)
        option.Disable();

      Assert.Equal(expected, option.Get());
    }
  }
}
