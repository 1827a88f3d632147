/*
 * Defines the C# language the plug-in registers, and the code object type it creates. The
 * constructor adds the system reference assemblies plus the assemblies holding Rhino.RhinoApp and
 * Rhino.UI.Dialogs to the runtime references. CreateCode makes each new code object in the shared
 * environment, prefilled with editable default text.
 */
using Rhino.Runtime;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoRoslyn
{
  /// <summary>
  /// "teltera.roslyn.csharp" is the language id, and "C#" is the display name.
  /// </summary>
  public sealed class TelteRaCSharp : CSharp<TelteRaCSharpCode>
  {
    public TelteRaCSharp() : base("C#", "teltera.roslyn.csharp")
    {
      // References are added in the constructor, so they are in place before CreateCode is called
      // on this instance.
      foreach (var assemblyFile in HostUtils.GetSystemReferenceAssemblies())
      {
        Runtime.References.Add(new RuntimeAssembly(assemblyFile));
      }
      Runtime.References.Add(new RuntimeAssembly(typeof(Rhino.RhinoApp).Assembly));
      Runtime.References.Add(new RuntimeAssembly(typeof(Rhino.UI.Dialogs).Assembly));
    }

    public override TelteRaCSharpCode CreateCode() => new TelteRaCSharpCode(this, Environs.Shared);
  }

  public sealed class TelteRaCSharpCode : CSharpCode
  {

    /// <summary>
    /// Starting text for each new code object. It is a verbatim string, so doubled quotes appear as
    /// single quotes in the script.
    /// </summary>
    private static readonly string _default =
@"// NOTE:
// This project is work-in-progress and still in its infancy
// - Reference to RhinoCommmod.dll is added by default
// - Use // r ""<assembly name>"" to reference other assemblies
//       e.g. // r ""System.Text.Json""
//       e.g. // r ""path/to/your/Library.dll""
// - Use // r nuget ""<package name>==<package version>"" to install and reference nuget packages.
//   >= and > are also accepted instead of ==
//       e.g. // r nuget ""RestSharp==106.12.0""
//       e.g. // r nuget ""RestSharp>=106.10.1""
// - Use #r ""nuget: <package name>, <package version>"" to install and reference nuget packages.
//       e.g. #r ""nuget: RestSharp, 106.11.7""

using System;
using Rhino;

Console.WriteLine(""Testing CS"");

";

    /// <summary>
    /// readOnly is false, so the text can be edited.
    /// </summary>
    public TelteRaCSharpCode(TelteRaCSharp lang, IEnviron env)
      : base(lang, env, lang.CSharpVersion, _default, false)
    {

    }
  }
}
