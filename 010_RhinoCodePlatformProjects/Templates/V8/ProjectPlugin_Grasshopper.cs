using System;
using System.Drawing;
using System.IO;
using Grasshopper.Kernel;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin.GH
{
  /// <summary>
  /// The node-editor plug-in of a script project: its assembly information, and the project data
  /// its components hand to the project server when they solve.
  /// </summary>
  public sealed class AssemblyInfo : GH_AssemblyInfo
  {
    internal const string PROJECT_DATA = "[[PROJECT-DATA]]";

    internal static readonly Guid ProjectId = new Guid("[[PROJECT-UUID]]");

    public override Guid Id => new Guid("[[ASSEMBLY-UUID]]");
    public override string Name => "[[ASSEMBLY-NAME]]";
    public override string Version => "[[ASSEMBLY-VERSION]]";
    public override string Description => "[[ASSEMBLY-DESCRIPTION]]";
    public override string AuthorName => "[[ASSEMBLY-AUTHOR-NAME]]";
    public override string AuthorContact => "[[ASSEMBLY-AUTHOR-EMAIL]]";
    public override Bitmap Icon => ToBitmap("[[ASSEMBLY-ICON]]");

    internal const string Category = "[[ASSEMBLY-CATEGORY]]";
    internal static Bitmap CategoryIcon => ToBitmap("[[ASSEMBLY-CATEGORY-ICON]]");

    /// <summary>An icon from its base64 bytes; none when the placeholder was left unfilled.</summary>
    internal static Bitmap ToBitmap(string base64)
    {
      if (base64.StartsWith("[["))
        return null;
      return new Bitmap(new MemoryStream(Convert.FromBase64String(base64)));
    }
  }
}
