// Stands in for the CAD host's Import command: reads a plain mesh or point file into the document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

namespace Host
{
  /// <summary>
  /// Reads a file in the plain OBJ form: "v x y z" vertices, "f a b c [d ...]" faces (1-based, or
  /// negative counting back) and "p a [b ...]" point elements. Faces make one mesh, point elements
  /// make point objects, and vertices with neither make one point cloud. The new objects are
  /// selected, and their serial numbers printed, as picks for the next command.
  /// </summary>
  public class ImportCommand : Command
  {
    public override string EnglishName => "Import";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var read = Program.ReadFileName("Name of the file to import", out var path);
      if (read != Result.Success)
        return read;

      var vertices = new List<Point3d>();
      var mesh = new Mesh();
      var points = new List<Point3d>();
      foreach (var line in File.ReadLines(path))
      {
        var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
          continue;
        if (parts[0] == "v" && parts.Length >= 4)
        {
          var xyz = parts.Skip(1).Take(3).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
          vertices.Add(new Point3d(xyz[0], xyz[1], xyz[2]));
        }
        else if (parts[0] == "f" && parts.Length >= 4)
        {
          var corners = parts.Skip(1).Select(s => Index(s, vertices.Count)).ToArray();
          if (corners.Length == 4)
            mesh.Faces.AddFace(corners[0], corners[1], corners[2], corners[3]);
          else
            for (int i = 1; i + 1 < corners.Length; i++)
              mesh.Faces.AddFace(corners[0], corners[i], corners[i + 1]);
        }
        else if (parts[0] == "p")
          points.AddRange(parts.Skip(1).Select(s => vertices[Index(s, vertices.Count)]));
      }

      doc.Objects.UnselectAll(false);
      var ids = new List<Guid>();
      if (mesh.Faces.Count > 0)
      {
        mesh.Vertices.AddVertices(vertices);
        mesh.Vertices.CullUnused();
        ids.Add(doc.Objects.AddMesh(mesh));
      }
      foreach (var point in points)
        ids.Add(doc.Objects.AddPoint(point));
      if (mesh.Faces.Count == 0 && points.Count == 0 && vertices.Count > 0)
        ids.Add(doc.Objects.AddPointCloud(new PointCloud(vertices)));

      ids.RemoveAll(id => id == Guid.Empty);
      foreach (var id in ids)
      {
        doc.Objects.Select(id);
        var obj = doc.Objects.FindId(id);
        RhinoApp.WriteLine($"Added {obj.ObjectType} {obj.RuntimeSerialNumber}");
      }
      return ids.Count > 0 ? Result.Success : Result.Failure;
    }

    // OBJ indices count from 1; negative ones count back from the last vertex read.
    static int Index(string token, int vertexCount)
    {
      int index = int.Parse(token.Split('/')[0], CultureInfo.InvariantCulture);
      return index < 0 ? vertexCount + index : index - 1;
    }
  }
}
