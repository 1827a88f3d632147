using System;
using System.IO;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoRoslyn;

namespace CSharpScript
{
  /// <summary>
  /// Runs a C# script file (default Primes.cs) with the integer input 'limit' (default 30) and
  /// prints its console output and its integer output 'count'.
  /// usage: CSharpScript.exe [script.cs] [limit]
  /// </summary>
  static class Program
  {
    static int Main(string[] args)
    {
      var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      var path = args.Length > 0 ? args[0] : Path.Combine(folder, "Primes.cs");
      var limit = args.Length > 1 ? int.Parse(args[1]) : 30;

      // As part 007's plug-in does when the host loads it.
      RhinoCode.Languages.Register(new TelteRaCSharp());

      var language = RhinoCode.Languages.QueryLatest(LanguageSpec.CSharp);
      Console.WriteLine($"Language: {language.Id.Name} {language.Id}");
      var code = language.CreateCode();
      code.Text.Set(File.ReadAllText(path));
      code.Inputs.Add(new Param("limit", typeof(int)));
      code.Outputs.Add(new Param("count", typeof(int)));

      var context = new RunContext { OutputStream = Console.OpenStandardOutput() };
      context.Inputs.Set("limit", limit);
      try
      {
        code.Run(context);
        Console.WriteLine($"count = {context.Outputs.Get("count")}");
        return 0;
      }
      catch (ExitException e)
      {
        Console.WriteLine($"exit code {e.ExitCode}");
        return e.ExitCode;
      }
      catch (ExecuteException e)
      {
        Console.WriteLine($"error at line {e.Position.LineNumber}: {e.Message}");
        return 1;
      }
    }
  }
}
