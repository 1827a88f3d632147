/*
 * Builds two in-memory source libraries of starter scripts under the runtime's base URI scheme.
 * The templates library holds one annotated starter each for Python 3, IronPython 2 and C#. The
 * examples library holds three Python 3 and three C# samples. Each entry is a TemplateSource whose
 * URI is resolved against its library URI, and the relative path's first segment names a
 * per-language folder. When a script is created from an entry, TemplateSource gives it a fresh id
 * and a default title, so new scripts are distinct from the template they came from.
 */
using System;
using System.IO;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Rhino3D.Languages;

#region Templates
/// <summary>
/// Static factory holder; nothing here keeps state, so each call builds new library objects.
/// </summary>
public sealed class Rhino3DLanguages
{
    /// <summary>
    /// Returns the "new script" starters, whose text explains the header directives each runtime
    /// reads, such as package requirements, environment paths and the language marker line.
    /// </summary>
    public static SourceLibrary GetTemplatesLibrary()
    {
        // The host part of the URI is fixed, and only the scheme comes from the runtime, so these
        // URIs follow whatever scheme RhinoCode.Base uses.
        var templates = new Uri(RhinoCode.Base.Scheme + "://teltera.rhino3d.rhino/templates");
        // The collection initializer adds each TemplateSource to the library in order, and the
        // library is marked as generated.
        return new SourceLibrary(templates, generated: true)
        {
            new TemplateSource(LanguageSpec.Python3, "\"\"\"\nNOTE:\n\n- Reference to RhinoCommmon.dll is added by default\n\n- You can specify your script requirements like:\n\n    # r: <package-specifier> [, <package-specifier>]\n    # requirements: <package-specifier> [, <package-specifier>]\n\n    For example this line will ask the runtime to install\n    the listed packages before running the script:\n\n    # requirements: pytoml, keras\n\n    You can install specific versions of a package\n    using pip-like package specifiers:\n\n    # r: pytoml==0.10.2, keras>=2.6.0\n\n- Use env directive to add an environment path to sys.path automatically\n    # env: /path/to/your/site-packages/\n\"\"\"\n#! python3\n\nimport rhinoscriptsyntax as rs\nimport scriptcontext as sc\nimport math\n\nimport System\nimport System.Collections.Generic\nimport Rhino\n", new Uri(templates, "Python 3/New Python 3 (With Notes).py")),
            new TemplateSource(LanguageSpec.Python2, "\"\"\"\nNOTE:\n\n- Reference to RhinoCommmon.dll is added by default\n\n- Python 2 is out of support and 'pip' package manager\n  does not work for python 2. You can specify your script requirements like:\n    \n    # wheel: <wheel-file-name.whl>\n\n    For example this line will ask the runtime to install\n    the listed packages before running the script:\n\n    # wheel: natsort-3.5.5-py2.py3-none-any.whl\n\n    You can download wheel files from PyPI.org for required packages.\n    Make sure to choose a version that supports python >=2.7\n\n- Use env directive to add an environment path to sys.path automatically\n    # env: /path/to/your/site-packages/\n\"\"\"\n#! python 2\n\nimport rhinoscriptsyntax as rs\nimport scriptcontext as sc\nimport math\n\nimport System\nimport System.Collections.Generic\nimport Rhino\n\n", new Uri(templates, "IronPython 2/New IronPython 2 (With Notes).py2")),
            new TemplateSource(LanguageSpec.CSharp, "// NOTE:\n// - Reference to RhinoCommmon.dll is added by default\n// - Use #r \"nuget: <package name>, <package version>\" to install and reference nuget packages.\n//       e.g. #r \"nuget: Rhino.Scripting, 0.7.0\"\n//       e.g. #r \"nuget: RestSharp, 106.11.7\"\n// - Use #r \"<assembly name>\" to reference other assemblies\n//       e.g. #r \"System.Text.Json.dll\"\n//       e.g. #r \"path/to/your/Library.dll\"\n//       e.g. #r \"path/to/your/Plugin.gha\"\n\nusing System;\nusing Rhino;\n\nConsole.WriteLine(\"Testing CS\");\n\n", new Uri(templates, "CSharp/New CSharp 9 (With Notes).cs"))
        };
    }

    /// <summary>
    /// Returns ready-to-run samples: geometry creation through rhinoscriptsyntax and RhinoCommon, a
    /// parametric curve prompt, and two async samples that use the async:true header so they run
    /// off the UI thread.
    /// </summary>
    public static SourceLibrary GetExamplesLibrary()
    {
        // Same construction as the templates URI, but ending in "examples", so both libraries
        // share the host and differ only in the path.
        var examples = new Uri(RhinoCode.Base.Scheme + "://teltera.rhino3d.rhino/examples");
        // Entries keep this order; the three Python 3 samples are added before the three C# ones.
        return new SourceLibrary(examples, generated: true)
        {
            new TemplateSource(LanguageSpec.Python3, "#! python 3\nimport rhinoscriptsyntax as rs\n\nrs.MessageBox(\"Hello World\")\n\ncenterpoint = [1.0, 2.0, 4.0]\nrs.AddCircle(centerpoint, 5.0)\n\nstartPoint = [1.0, 2.0, 0.0]\nendPoint = [4.0, 5.0, 0.0]\nline1 = [startPoint, endPoint]\n\nline1ID = rs.AddLine(line1[0], line1[1])\n\nstartPoint2 = [1.0, 4.0, 0.0]\nendPoint2 = [4.0, 2.0, 0.0]\nline2 = [startPoint2, endPoint2]\n\nline2ID = rs.AddLine(line2[0], line2[1])\n\nllinter = rs.LineLineIntersection(line1ID, line2ID)\n\nprint(llinter)\n", new Uri(examples, "Python 3/Example 1.py")),
            new TemplateSource(LanguageSpec.Python3, "#! python 3\nimport rhinoscriptsyntax as rs\nimport math\n\n\ndef DrawParametricCurve(parametric_equation):\n    \"Create a interpolated curve based on a parametric equation.\"\n    t0 = rs.GetReal(\"Minimum t value\", 0.0)\n    if t0 is None:\n        return\n\n    t1 = rs.GetReal(\"Maximum t value\", 1.0)\n    if t1 is None:\n        return\n\n    count = rs.GetInteger(\"Number of points\", 50, 2)\n    if count is None or count < 1:\n        return\n\n    arrPoints = list()\n    point = parametric_equation(t0)\n    arrPoints.append(point)\n\n    for x in range(1, count - 2):\n        t = (1.0 - (x / count)) * t0 + (x / count) * t1\n        point = parametric_equation(t)\n        arrPoints.append(point)\n\n    point = parametric_equation(t1)\n    arrPoints.append(point)\n\n    rs.AddInterpCurve(arrPoints)\n\n\ndef __CalculatePoint(t):\n    x = (4 * (1 - t) + 1 * t) * math.sin(3 * 6.2832 * t)\n    y = (4 * (1 - t) + 1 * t) * math.cos(3 * 6.2832 * t)\n    z = 5 * t\n    return x, y, z\n\n\nif __name__ == \"__main__\":\n    DrawParametricCurve(__CalculatePoint)\n", new Uri(examples, "Python 3/Example 2.py")),
            new TemplateSource(LanguageSpec.Python3, "\"\"\"\nNOTE:\nNotice the 'async:true' specifier below. This ensures this script is run\non a non-ui thread so Rhino UI does not get locked when script is running.\n\"\"\"\n#! python 3\n# async:true\nimport threading\n\n\nclass Worker(threading.Thread):\n    def __init__(self, thread_id, name):\n        threading.Thread.__init__(self)\n        self.thread_id = thread_id\n        self.name = name\n\n    def run(self):\n        print(self.name)\n\n\nthreads = []\n\nthread1 = Worker(1, 'Worker-1')\nthread2 = Worker(2, 'Worker-2')\n\nthread1.start()\nthread2.start()\n\nthreads.append(thread1)\nthreads.append(thread2)\n\nfor t in threads:\n    t.join()\n\n", new Uri(examples, "Python 3/Example 3 (Async).py")),
            new TemplateSource(LanguageSpec.CSharp, "// Create a Rhino mesh\nusing System;\nusing System.Diagnostics;\n\nusing Rhino;\n\nvar doc = RhinoDoc.ActiveDoc;\nvar mesh = new Rhino.Geometry.Mesh();\n\nmesh.Vertices.Add(0.0, 0.0, 10.0); //0\nmesh.Vertices.Add(1.0, 0.0, 1.0); //1\nmesh.Vertices.Add(2.0, 0.0, 1.0); //2\nmesh.Vertices.Add(3.0, 0.0, 0.0); //3\nmesh.Vertices.Add(0.0, 1.0, 1.0); //4\nmesh.Vertices.Add(1.0, 1.0, 2.0); //5\nmesh.Vertices.Add(2.0, 1.0, 1.0); //6\nmesh.Vertices.Add(3.0, 1.0, 0.0); //7\nmesh.Vertices.Add(0.0, 2.0, 1.0); //8\nmesh.Vertices.Add(1.0, 2.0, 1.0); //9\nmesh.Vertices.Add(2.0, 2.0, 1.0); //10\nmesh.Vertices.Add(3.0, 2.0, 1.0); //11\n\nmesh.Faces.AddFace(0, 1, 5, 4);\nmesh.Faces.AddFace(1, 2, 6, 5);\nmesh.Faces.AddFace(2, 3, 7, 6);\nmesh.Faces.AddFace(4, 5, 9, 8);\nmesh.Faces.AddFace(5, 6, 10, 9);\nmesh.Faces.AddFace(6, 7, 11, 10);\nmesh.Normals.ComputeNormals();\nmesh.Compact();\n\nConsole.WriteLine($\"PartitionCount: {mesh.PartitionCount}\");\n\nif (doc.Objects.AddMesh(mesh) != Guid.Empty)\n    doc.Views.Redraw();\n", new Uri(examples, "CSharp/Example 1.cs")),
            new TemplateSource(LanguageSpec.CSharp, "// top level statements as a C# script\nusing System;\n\nvar m = new MyScript();\nm.Main();\n\npublic class MyScript {\n    public void Main() {\n        int m = this.Value;\n        Console.WriteLine(m);\n        Console.WriteLine(\"Testing C#\");\n    }\n\n    public int Value => 12;\n}\n", new Uri(examples, "CSharp/Example 2.cs")),
            new TemplateSource(LanguageSpec.CSharp, "/* NOTE:\nNotice the 'async:true' specifier below. This ensures this script is run\non a non-ui thread so Rhino UI does not get locked when script is running.\n*/\n// # async:true\nusing System;\nusing System.Linq;\nusing System.Threading;\nusing System.Threading.Tasks;\nusing System.Collections.Generic;\nusing System.Diagnostics;\n\nvar ts = new List<Task>();\n\nts.Add(Task.Run(() => DoWork(0)));\nts.Add(Task.Run(() => DoWork(1)));\n\nTask.WaitAll(ts.ToArray());\n\nvoid DoWork(int thread)\n{\n    Console.WriteLine($\"{thread}: Doing Work\");\n}\n", new Uri(examples, "CSharp/Example 3 (Async).cs")),
        };
    }

    /// <summary>
    /// A SourceCode whose CreateCode yields an independent script rather than one tied to the
    /// template's identity.
    /// </summary>
    public class TemplateSource : SourceCode
    {
        /// <summary>
        /// Adds nothing to construction; the language spec, text and URI all go straight to
        /// SourceCode.
        /// </summary>
        public TemplateSource(LanguageSpec langSpec, string text, Uri uri) : base(langSpec, text, uri) { }

        public override Code CreateCode()
        {
            // Replacing the id with a new Guid keeps two scripts created from the same template
            // from sharing an id.
            var code = ResetCodeId(base.CreateCode(), Guid.NewGuid());
            // Only the extension survives from the template title; for example a title of "Example
            // 1.cs" gives ".cs", so the new code is titled Code.DefaultTitle followed by ".cs".
            code.Title = Code.DefaultTitle + Path.GetExtension(this.Title);
            // The returned code carries the template text but with the fresh id and default title
            // set above.
            return code;
        }
    }
}
#endregion
