/*
 * Visual Basic counterpart of the C# language. It uses the same Rhino assembly references, shared
 * environment and editable default text. Unlike the C# language, its constructor adds no system
 * reference assemblies, and its starter script is a class rather than top-level statements.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoRoslyn
{
  public sealed class TelteRaVisualBasic : VisualBasic<TelteRaVisualBasicCode>
  {
    public TelteRaVisualBasic() :
      base("VisualBasic", "teltera.roslyn.visualbasic")
    {
      Runtime.References.Add(new RuntimeAssembly(typeof(Rhino.RhinoApp).Assembly));
      Runtime.References.Add(new RuntimeAssembly(typeof(Rhino.UI.Dialogs).Assembly));
    }

    public override TelteRaVisualBasicCode CreateCode() => new TelteRaVisualBasicCode(this, Environs.Shared);
  }

  public sealed class TelteRaVisualBasicCode : VisualBasicCode
  {
    private static readonly string _default =
@"' Note:
' This project is work-in-progress and still in its infancy
' Reference to RhinoCommmon.dll is added by default

Imports System
Imports Rhino

Public Class MyScript
    Public Function Main()
        Console.WriteLine(""Testing VB"")
    End Function
End Class
";

    /// <summary>
    /// Uses the VisualBasicVersion reported by the language instance, so code objects follow that
    /// instance's language version.
    /// </summary>
    public TelteRaVisualBasicCode(TelteRaVisualBasic lang, IEnviron env) :
      base(lang, env, lang.VisualBasicVersion, _default, false)
    {
    }
  }

}
