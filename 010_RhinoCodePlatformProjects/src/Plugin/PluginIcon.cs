/*
 * Icon stream carried as a compile resource named "<plugin>.Resources.projectIcon.ico"; FileName
 * is its name on disk under the Resources folder.
 */
using System.IO;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Projects.Plugin
{
    public sealed class PluginIcon : CompileResource
    {
        public string FileName { get; } = "projectIcon.ico";

        public PluginIcon(string pluginName, Stream stream) : base($"{pluginName}.Resources.projectIcon.ico", stream)
        {
        }
    }
}
