// Stands in for the host SDK's Rhino.Input.Custom.CommandLineOption: the option a command-line get was answered with.
namespace Rhino.Input.Custom
{
  public class CommandLineOption
  {
    /// <summary>The index AddOption returned for the option.</summary>
    public int Index { get; }
    public string EnglishName { get; }

    internal CommandLineOption(int index, string englishName)
    {
      Index = index;
      EnglishName = englishName;
    }
  }

  /// <summary>An option with no value: naming it answers the get.</summary>
  sealed class PlainOption : ICommandLineOptionValue
  {
    public PlainOption(bool hidden) { Hidden = hidden; }

    public bool Hidden { get; }
    public string Text => string.Empty;
    public bool TrySet(string text, out string error) { error = null; return true; }
    public bool Flip() => true;
  }
}
