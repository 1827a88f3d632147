/*
 * Defines the C# script component. Its constructor fixes the language to C# and sets the archive
 * identifier. The two factory methods build an instance with a title and icon, one using supplied
 * source and one using the C# script-instance template text.
 */
using System.Drawing;

using Grasshopper.Kernel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodePlatform.GH1.IO;

using RhinoCodePlatform.Rhino3D.Languages.GH1;

namespace RhinoCodePluginGH.Components
{
  public sealed class CSharpComponent : BaseLanguageComponent
  {
    public static IGH_Component Create(string title, Bitmap icon = null)
    {
      return BaseLanguageComponent.Create<CSharpComponent>(title, ((Template)Grasshopper1Script.CSScriptInstance).Text, icon);
    }

    public static IGH_Component Create(string title, string source, Bitmap icon = null)
    {
      return BaseLanguageComponent.Create<CSharpComponent>(title, source, icon);
    }

    public CSharpComponent()
      : base(LanguageSpec.CSharp, GH_ArchiveIO.GH1ScriptComponentCSharp, "CSharpComponent", "C# Script", "C#", "C# scripting component")
    {
    }
  }
}
