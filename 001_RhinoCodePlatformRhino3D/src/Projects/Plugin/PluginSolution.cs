/*
 * Writes a Visual Studio solution together with the project folders it references. Each AddProject
 * call writes one project's sources into a folder named after its .csproj file and remembers that
 * project. Create, which must run after all AddProject calls, fills the solution template with a
 * project block and build configuration lines for each remembered project.
 */
using System.Text;

using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  sealed class PluginSolution : BaseBuilder
  {
    private readonly string _rootPath;
    private readonly HashSet<string> _projects = new();

    public override string Name { get; }

    public PluginSolution(BuildInfo buildInfo, string path) : base(buildInfo)
    {
      _rootPath = path;
      Name = buildInfo.Identity.Name;
    }

    public void Create()
    {
      var sourceTemplate = GetTemplateSource("ProjectSolution.sln");

      // projects
      var projectsSb = new StringBuilder();
      var postSolutionSb = new StringBuilder();
      foreach (var projectPath in _projects)
      {
        // A new GUID is generated on every Create, so project GUIDs differ between runs.
        var guid = Guid.NewGuid();
        string fileName = Path.GetFileName(projectPath);
        string baseName = Path.GetFileNameWithoutExtension(projectPath);

        // Produces a line like Project("{FAE04EC0-...}") = "Tools.GH", "Tools.GH\Tools.GH.csproj",
        // "{guid}". The relative path matches the folder AddProject writes to.
        projectsSb.Append("Project(\"{");
        // The C# project type GUID is written where the solution expects a project type GUID.
        projectsSb.Append("FAE04EC0-301F-11D3-BF4B-00C04F79EFBC");
        projectsSb.Append("}\") = \"");
        projectsSb.Append(baseName);
        projectsSb.Append("\", \"");
        projectsSb.Append(baseName);
        projectsSb.Append('\\');
        projectsSb.Append(fileName);
        projectsSb.Append("\", \"{");
        projectsSb.Append(guid.ToString());
        projectsSb.AppendLine("}\"");
        projectsSb.AppendLine("EndProject");

        // Both Debug and Release configurations are marked to build for each project.
        postSolutionSb.Append('{');
        postSolutionSb.Append(guid.ToString());
        postSolutionSb.AppendLine("}.Debug|Any CPU.Build.0 = Debug|Any CPU");
        postSolutionSb.Append('{');
        postSolutionSb.Append(guid.ToString());
        postSolutionSb.AppendLine("}.Release|Any CPU.Build.0 = Release|Any CPU");
      }
      sourceTemplate = sourceTemplate.Replace("[[PROJECTS]]", projectsSb.ToString());
      sourceTemplate = sourceTemplate.Replace("[[POST-SOLUTION]]", postSolutionSb.ToString());

      // write

      WriteSource(_rootPath + Name + ".sln", sourceTemplate);
    }

    public void AddProject(IEnumerable<CompileSource> sources)
    {
      // Only the first .csproj is used. Without one, nothing is written or recorded.
      var proj = sources.FirstOrDefault(s => s.Path.EndsWith(".csproj"));
      if (proj != null)
      {
        _projects.Add(proj.Path);

        string projDir = Path.GetFileNameWithoutExtension(proj.Path);
        foreach (var source in sources)
        {
          // Source paths keep any subfolders, e.g. "Legacy/ScriptEnv.cs" lands in
          // <root>/<project>/Legacy/.
          WriteSource($"{_rootPath}/{projDir}/{source.Path}", source.Text);
        }
      }
    }
  }
}
