using RhinoRoslyn;

namespace Roslyn.Tests
{
  /// <summary>The one C# language of the test run, as part 007 makes it.</summary>
  static class Language
  {
    public static TelteRaCSharp CSharp { get; } = new TelteRaCSharp();
  }
}
