// Stands in for the host SDK's Rhino.Input.Custom.GetOption: reads options from the command line until Enter.
namespace Rhino.Input.Custom
{
  public class GetOption : GetBaseClass
  {
    /// <summary>Option when a line set an option, Nothing on Enter (when accepted), Cancel when input ends.</summary>
    public GetResult Get()
    {
      while (true)
      {
        string line = CommandLineInput.ReadLine(PromptText());
        if (line == null)
        {
          m_result = Commands.Result.Cancel;
          return GetResult.Cancel;
        }
        m_result = Commands.Result.Success;
        if (line.Length == 0 && AcceptsNothing)
          return GetResult.Nothing;
        if (line.Length > 0 && TryOption(line))
          return GetResult.Option;
        if (line.Length > 0)
          RhinoApp.WriteLine("Unknown command option: " + line);
      }
    }
  }
}
