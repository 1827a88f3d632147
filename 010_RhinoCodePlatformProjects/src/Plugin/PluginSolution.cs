/*
 * Writes a solution file around the generated plugin projects. AddProject writes a project's
 * sources, plus its icon when given, under root/<project name>/ and remembers the .csproj path.
 * Create then emits one solution entry per remembered project with Debug and Release configuration
 * lines, and writes <AssemblyName>.sln into the root. AddProject calls have to come first, since
 * Create lists only what was added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Projects;

namespace RhinoCodePlatform.Projects.Plugin
{
    internal sealed class PluginSolution : BaseBuilder
    {
        private readonly string _rootPath;
        /// <summary>
        /// Source paths of .csproj files; a path added twice is listed once.
        /// </summary>
        private readonly HashSet<string> _projects = new HashSet<string>();

        public PluginSolution(BuildInfo buildInfo, string path) : base(buildInfo)
        {
            _rootPath = path;
        }

        public void Create()
        {
            var buffer = GetTemplateSource("ProjectSolution.sln");

            var projects = new StringBuilder();
            var postSolution = new StringBuilder();
            var cnt = 0;
            foreach (var project in _projects)
            {
                // A fresh project GUID on every Create call, tying the entry to its configuration
                // lines.
                var projId = Guid.NewGuid().ToString();

                var projName = Path.GetFileName(project);
                var projTitle = Path.GetFileNameWithoutExtension(project);

                projects.Append("Project(\"{");
                // The C# project type GUID is written into the project type GUID slot of each entry.
                projects.Append("FAE04EC0-301F-11D3-BF4B-00C04F79EFBC");
                projects.Append("}\") = \"");
                // The entry path is Title\Name, such as
                // "Tools.Components\Tools.Components.csproj", matching the folder AddProject
                // writes to.
                projects.Append(projTitle);
                projects.Append("\", \"");
                projects.Append(projTitle);
                projects.Append('\\');
                projects.Append(projName);
                projects.Append("\", \"{");
                projects.Append(projId);
                projects.AppendLine("}\"");
                projects.AppendLine("EndProject");

                postSolution.Append("\t\t{");
                postSolution.Append(projId);
                postSolution.AppendLine("}.Debug|Any CPU.ActiveCfg = Debug|Any CPU");

                postSolution.Append("\t\t{");
                postSolution.Append(projId);
                postSolution.AppendLine("}.Debug|Any CPU.Build.0 = Debug|Any CPU");

                postSolution.Append("\t\t{");
                postSolution.Append(projId);
                postSolution.AppendLine("}.Release|Any CPU.ActiveCfg = Release|Any CPU");

                postSolution.Append("\t\t{");
                postSolution.Append(projId);
                postSolution.Append("}.Release|Any CPU.Build.0 = Release|Any CPU");

                // A newline separates project blocks but none follows the last one, which leaves
                // the layout after the placeholder to the template.
                if (cnt < _projects.Count - 1)
                {
                    postSolution.AppendLine();
                }

                cnt += 1;
            }

            buffer = buffer.Replace("[[PROJECTS]]", projects.ToString());
            buffer = buffer.Replace("[[POST-SOLUTION]]", postSolution.ToString());
            WriteSource(Path.Combine(_rootPath, AssemblyName) + ".sln", buffer);
        }

        public void AddProject(IEnumerable<CompileSource> sources, PluginIcon icon = null)
        {
            // A source list without a .csproj is skipped entirely: nothing is written and no
            // project is listed.
            var project = sources.FirstOrDefault(s => s.Path.EndsWith(".csproj"));
            if (project != null)
            {
                _projects.Add(project.Path);
                var name = Path.GetFileNameWithoutExtension(project.Path);

                foreach (var source in sources)
                {
                    // Relative source paths keep their subfolders, so "Legacy/ScriptEnv.cs" lands
                    // in root/<name>/Legacy/.
                    WriteSource(Path.Combine(_rootPath, name, source.Path), source.Text);
                }

                if (icon != null)
                {
                    var res = icon;
                    // The icon goes to root/<name>/Resources/projectIcon.ico.
                    var resPath = Path.Combine(_rootPath, name, "Resources", res.FileName);
                    WriteSource(resPath, res.Stream);
                }
            }
        }
    }
}
