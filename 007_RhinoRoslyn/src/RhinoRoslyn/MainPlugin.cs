/*
 * Registers a Roslyn-backed C# scripting language with Rhino's code runtime when the plug-in
 * loads. Rhino constructs the plug-in, and the constructor publishes it through Instance. OnLoad
 * then creates the Rhino3D platform, builds the language, attaches three example script templates
 * and registers it. An exception while building or registering is logged and turned into a load
 * failure shown in a dialog.
 */
using System;
using System.IO;
using Rhino.PlugIns;
using Rhino.Runtime.Code.Languages;
using Rhino.UI;
using Rhino.Runtime.Code;
using Rhino3D = RhinoCodePlatform.Rhino3D.Rhino3DPlatform;

namespace RhinoRoslyn
{
  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class RhinoRoslynPlugin : PlugIn
  {
    public RhinoRoslynPlugin()
    {
      // Stores the object Rhino created, so static code can reach the plug-in through Instance.
      Instance = this;
    }

    ///<summary>Gets the only instance of the RhinoRoslyn plug-in.</summary>
    public static RhinoRoslynPlugin Instance { get; private set; }

    /// <summary>
    /// Recomputed from the loaded assembly's file path on each access; Resolve uses it as its
    /// second folder to search.
    /// </summary>
    public static string PluginLocation => Path.GetDirectoryName(typeof(RhinoRoslynPlugin).Assembly.Location);
    public static Version PluginVersion { get; } = typeof(RhinoRoslynPlugin).Assembly.GetName().Version;

    public override PlugInLoadTime LoadTime
    {
      // AtStartup makes Rhino call OnLoad while it starts, so the language is available without a
      // command loading the plug-in first.
      get { return PlugInLoadTime.AtStartup; }
    }

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      // Runs outside the try, so an exception here is not logged or converted by the handler
      // below.
      Rhino3D.Create();
      try
      {
        var lang = new TelteRaCSharp();

        // Keys are file names. The bodies are verbatim strings, where doubled quotes stand for
        // single quotes in the script text.
        lang.Templates.Add("Example 1.cs", @"// Create a Rhino mesh
using System;
using System.Diagnostics;

using Rhino;

var doc = RhinoDoc.ActiveDoc;
var mesh = new Rhino.Geometry.Mesh();

mesh.Vertices.Add(0.0, 0.0, 10.0); //0
mesh.Vertices.Add(1.0, 0.0, 1.0); //1
mesh.Vertices.Add(2.0, 0.0, 1.0); //2
mesh.Vertices.Add(3.0, 0.0, 0.0); //3
mesh.Vertices.Add(0.0, 1.0, 1.0); //4
mesh.Vertices.Add(1.0, 1.0, 2.0); //5
mesh.Vertices.Add(2.0, 1.0, 1.0); //6
mesh.Vertices.Add(3.0, 1.0, 0.0); //7
mesh.Vertices.Add(0.0, 2.0, 1.0); //8
mesh.Vertices.Add(1.0, 2.0, 1.0); //9
mesh.Vertices.Add(2.0, 2.0, 1.0); //10
mesh.Vertices.Add(3.0, 2.0, 1.0); //11

mesh.Faces.AddFace(0, 1, 5, 4);
mesh.Faces.AddFace(1, 2, 6, 5);
mesh.Faces.AddFace(2, 3, 7, 6);
mesh.Faces.AddFace(4, 5, 9, 8);
mesh.Faces.AddFace(5, 6, 10, 9);
mesh.Faces.AddFace(6, 7, 11, 10);
mesh.Normals.ComputeNormals();
mesh.Compact();

Console.WriteLine($""PartitionCount: {mesh.PartitionCount}"");

if (doc.Objects.AddMesh(mesh) != Guid.Empty)
    doc.Views.Redraw();
");

        lang.Templates.Add("Example 2.cs", @"// top level statements as a C# script
using System;

var m = new MyScript();
m.Main();

public class MyScript {
    public void Main() {
        int m = this.Value;
        Console.WriteLine(m);
        Console.WriteLine(""Testing C#"");
    }

    public int Value => 12;
}
");

        lang.Templates.Add("Example 3 (Async).cs", @"/*
Note:
Notice the 'async:true' specifier below. This ensures the associated run,
debug, and profile commands run this script on a non-ui thread so Rhino
UI does not get locked when script is running.
*/
// #! async:true
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;

var ts = new List<Task>();

ts.Add(Task.Run(() => DoWork(0)));
ts.Add(Task.Run(() => DoWork(1)));

Task.WaitAll(ts.ToArray());

void DoWork(int thread)
{
    Console.WriteLine($""{thread}: Doing Work"");
}
");

        RhinoCode.Languages.Register(lang);

        return LoadReturnCode.Success;
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error("Error registering language | " + ex.Message);
        // The log keeps only ex.Message, not the stack trace, and ErrorShowDialog reports the
        // failed load to the user.
        return LoadReturnCode.ErrorShowDialog;
      }
    }

    private System.Reflection.Assembly Resolve(object sender, ResolveEventArgs args)
    {
      var name = args.Name; // "Microsoft.CodeAnalysis.Workspaces, Version=1.2.0.6, Culture=neutral, PublicKeyToken=31bf3856ad364e35"
      // The match is on the version text inside the full display name, so other versions of the
      // assembly fall through to null.
      if (name.Contains("System.Collections.Immutable, Version=1.2.3.0"))
      {
        var lp = Path.Combine(PluginLocation, "System.Collections.Immutable.dll");
        var mp = Path.Combine(typeof(PlugIn).Assembly.Location, "System.Collections.Immutable.dll");
        if (File.Exists(mp))
        {
          return System.Reflection.Assembly.LoadFile(mp);
        }
        else if (File.Exists(lp))
        {
          return System.Reflection.Assembly.LoadFile(lp);
        }
      }

      return null;
    }


  }
}
