// The using lines the part's files leave to the project.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Threading.Tasks;
// Types/ and Parameters/ read paths as uris with the runtime's string helper (Rhino.Runtime.Code.Text).
global using Rhino.Runtime.Code.Text;
// Parameters/BaseScriptParam.cs adds the input-is-path state tag without importing the part's Tags namespace.
global using RhinoCodePluginGH.Tags;
// Types/ScriptType.cs reads binary archives with GH_ArchiveIO (part 021's RhinoCodePlatform.GH1.IO); it imports RhinoCodePlatform.GH.IO.
global using RhinoCodePlatform.GH1.IO;
// The components' canvas attributes (GH_ScriptComponentAttributes<>) sit in part 001's older node-editor namespace, their only copy.
global using RhinoCodePlatform.Rhino3D.GH1;
// The converters the parameters offer as type hints (CastConverter, GooConverter, FilePathConverter, PythonDynamicConverter) have their only copies there too.
global using RhinoCodePlatform.Rhino3D.GH1.Converters;
// The script environment handed to scripts as "ghenv" (ProxyScriptEnv) is the only copy, in that namespace's Legacy.
global using RhinoCodePlatform.Rhino3D.GH1.Legacy;
// The editor commands over a script context (ScriptContextCommand<,>, part 001 src/GH/, built in part 016) sit in the middle generation's namespace.
global using RhinoCodePlatform.Rhino3D.GH;
// Eto.Forms has a Theme type too; the files mean the editor's theme.
global using Theme = RhinoCodeEditor.Themes.Theme;

// Namespaces the files import but use nothing of.
namespace RhinoCodePlatform.GH.IO { }
namespace Rhino.Runtime.Code.Env { }
namespace RhinoCodePluginGH.Properties { }
namespace RhinoCodeEditor.Themes.Defaults { }
namespace Grasshopper.Kernel.Components { }
