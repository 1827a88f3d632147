using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

namespace ShrinkWrap.Tests
{
  // The start program with its plug-ins loaded; commands are typed with their command-line input.
  static class HostSession
  {
    static HostSession()
    {
      Host.Program.Start();
    }

    // Loads the plug-ins (once, on first use of the session).
    public static void Start()
    {
    }

    public static RhinoDoc Doc => RhinoDoc.ActiveDoc;

    // Runs a command with the lines it reads; returns its result and what it wrote.
    public static Result Run(string command, string input, out string output)
    {
      var stdin = Console.In;
      var stdout = Console.Out;
      var commandLine = new StringWriter();
      Console.SetIn(new StringReader(input));
      Console.SetOut(commandLine);
      try
      {
        return Host.Program.RunCommand(command);
      }
      finally
      {
        Console.SetIn(stdin);
        Console.SetOut(stdout);
        output = commandLine.ToString();
      }
    }

    // Empties the document and the selection.
    public static void Clear()
    {
      Doc.Objects.Delete(Doc.Objects.Select(o => o.Id).ToList(), true);
    }

    // Imports the text as a plain mesh or point file; returns the new objects' serial numbers, unselected.
    public static uint[] Import(string objText)
    {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj");
      File.WriteAllText(path, objText);
      Run("Import", path + "\n", out var output);
      File.Delete(path);
      Doc.Objects.UnselectAll(false);
      return Regex.Matches(output, @"Added \w+ (\d+)").Cast<Match>().Select(m => uint.Parse(m.Groups[1].Value)).ToArray();
    }

    // A closed box with outward quads, from the corner and edge length.
    public static string Box(double x, double y, double z, double size)
    {
      var text = new StringBuilder();
      for (int i = 0; i < 8; i++)
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", x + (i & 1) * size, y + ((i >> 1) & 1) * size, z + ((i >> 2) & 1) * size));
      text.Append("f 1 3 4 2\nf 5 6 8 7\nf 1 2 6 5\nf 3 7 8 4\nf 1 5 7 3\nf 2 4 8 6\n");
      return text.ToString();
    }

    // Points spread over a sphere of radius 5 around (20, 0, 0); with point elements, as point objects.
    public static string Sphere(int count, bool pointObjects)
    {
      var text = new StringBuilder();
      for (int i = 0; i < count; i++)
      {
        double z = 1 - 2 * (i + 0.5) / count, r = Math.Sqrt(1 - z * z), t = i * Math.PI * (3 - Math.Sqrt(5));
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", 20 + 5 * r * Math.Cos(t), 5 * r * Math.Sin(t), 5 * z));
      }
      if (pointObjects)
        text.AppendLine("p " + string.Join(" ", Enumerable.Range(1, count)));
      return text.ToString();
    }

    // The document's meshes other than the 8-vertex boxes imported.
    public static List<Mesh> MadeMeshes()
    {
      return Doc.Objects.Select(o => o.Geometry).OfType<Mesh>().Where(m => m.Vertices.Count != 8).ToList();
    }
  }
}
