/*
 * Answers string-named endpoint requests from the code platform. TryInvoke picks a handler, and
 * each handler reads typed values from context.Inputs, writes its result into context.Outputs and
 * returns true. A handler returns false when the endpoint is unknown, an input is missing or a
 * step throws, and failures are both logged through RhinoCode.Logger and printed to the Rhino
 * command line. Command runs compile a project's code once per command id and keep it in
 * _cachedCodes for the life of this server instance. Grasshopper script loading attaches assembly
 * and library references the same way command runs do, and the icon endpoints turn SVG images into
 * fixed-size System.Drawing bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Eto.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Extensions;
using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Projects;
using RhinoCodePlatform.Rhino3D.Projects.Plugin;

namespace RhinoCodePlatform.Rhino3D
{
  internal sealed class Rhino3DProjectServer : ProjectServer
  {
    /// <summary>
    /// Fixed pixel sizes for the icon endpoints: assembly and script icons render at 24x24,
    /// category icons at 16x16.
    /// </summary>
    private static readonly Size
      s_assemblyIconSize = new(24, 24),
      s_categoryIconSize = new(16, 16),
      s_scriptIconSize = new(24, 24);

    /// <summary>
    /// Compiled command code keyed by command id. It is filled only in TryRun and never removed
    /// here, so each id is compiled at most once per server instance and later runs reuse the same
    /// Code object.
    /// </summary>
    readonly Dictionary<Guid, Code> _cachedCodes = new Dictionary<Guid, Code>();

    /// <summary>
    /// Renders a Grasshopper assembly icon at 24x24 and returns null when svg is null.
    /// </summary>
    public static System.Drawing.Bitmap? GetGH1AssemblyIcon(Svg svg)
    {
      return GetIcon(svg, s_assemblyIconSize);
    }

    public static System.Drawing.Bitmap? GetGH1CategoryIcon(Svg svg)
    {
      return GetIcon(svg, s_categoryIconSize);
    }

    /// <summary>
    /// Shared conversion for every icon path: a null input gives null, otherwise the SVG is
    /// rasterized to an Eto bitmap at the given size and converted to a System.Drawing bitmap with
    /// ToSD.
    /// </summary>
    private static System.Drawing.Bitmap? GetIcon(Svg? svg, Size size)
    {
      if (svg == null)
        return null;

      return svg.ToEtoBitmap(size:size).ToSD();
    }

    /// <summary>
    /// Dispatches on the exact endpoint string; any string not listed falls through to false, so
    /// the caller can tell that this server did not handle it.
    /// </summary>
    public override bool TryInvoke(string endpoint, InvokeContext context)
    {
      switch (endpoint)
      {
        case "plugins/v1/deserialize":
          return TryDeserializeProject(context);

        case "plugins/v1/run":
          return TryRun(context);

        case "plugins/v1/gh/deserialize":
          return TryDeserializeGHScript(context);

        case "plugins/v1/gh/dispose":
          return TryDisposeGHScript(context);

        case "plugins/v1/icon/gh/assembly":
          // The assembly and category endpoints share one handler and differ only in the target
          // size.
          return TryGetGH1Icon(context, s_assemblyIconSize);

        case "plugins/v1/icon/gh/category":
          return TryGetGH1Icon(context, s_categoryIconSize);

        case "plugins/v1/icon/gh/script":
          return TryGetGH1ScriptIcon(context);
      }

      return false;
    }

    /// <summary>
    /// Needs the projectAssembly, projectId and projectData inputs; if any is missing it returns
    /// false without logging. The assembly and id serve only to name the plugin in error messages.
    /// </summary>
    private bool TryDeserializeProject(InvokeContext context)
    {
      // Load all scripting languages. We need python because it's common for
      // a project to share the Script commands, which are python or csharp.
      const LanguageSpec languageSpec = LanguageSpec.Any;
      Registrar.StartScriptingLanguages(languageSpec, suppressDefault:true);

      if (
        context.Inputs.TryGet ("projectAssembly", out Assembly? assembly) &&
        context.Inputs.TryGet("projectId", out Guid id) &&
        context.Inputs.TryGet("projectData", out string? data))
      {
        try
        {
          // actual deserialization of the project data with its' code files
          var project = Rhino3DProject.Deserialize(data!);

          // We want to block/ignore all language library events
          project.Libraries.Events = false;

          // output the project
          context.Outputs["project"] = project;
          return true;
        }
        catch (LoadAssemblyException error)
        {
          // LoadAssemblyException is caught before the general handler so that resource loading
          // failures get their own log text and localized message id; both paths end in a false
          // return.
          RhinoCode.Logger.Error($"Error loading rhino3d plugin resource | {error}");
          RhinoApp.WriteLine(
            string.Format(
              Rhino.UI.Localization.LocalizeString("Error loading plugin {0} ({1}) | {2}", 33),
              assembly!.GetName().Name,
              id,
              error)
            );
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error loading rhino3d plugin | {ex}");
          RhinoApp.WriteLine(
            string.Format(
              Rhino.UI.Localization.LocalizeString("Error loading plugin {0} ({1}) | {2}", 34),
              assembly!.GetName().Name, id, ex)
            );
        }
      }

      return false;
    }

    /// <summary>
    /// Needs the command, project, projectId, doc and runMode inputs; if any one is missing, it
    /// returns false without a message.
    /// </summary>
    private bool TryRun(InvokeContext context)
    {
      if (context.Inputs.TryGet("command", out Command? command) &&
        context.Inputs.TryGet("project", out Rhino3DProject? project) &&
        context.Inputs.TryGet("projectId", out Guid id) &&
        context.Inputs.TryGet("doc", out RhinoDoc? doc) &&
        context.Inputs.TryGet("runMode", out RunMode mode)
       )
      {
        try
        {
          // Caching compiled codes improve dev cycles a lot for command plugins.
          // The tradeoff is state maintained for commands, but commands are state-less
          // by design, so this is seen the best solution to improve dev experience.
          if (!_cachedCodes.TryGetValue(id, out var code))
          {
            // On a cache miss the code is looked up by id in the project. If it is not found, a
            // message is printed and false is returned without caching, so the next run looks it
            // up again.
            var projectCode = project!.Find(id);
            if (projectCode is not null)
            {
              // get code
              code = projectCode.CreateCode();
              code.Permissions.AllowStage = false;
              code.Permissions.AllowStore = false;

              // add assembly references
              var type = command!.GetType();
              // References are derived from the command's runtime type; any that fail TryLoad are
              // skipped without error, and the code keeps whatever did load.
              foreach (var reference in project.MakeAssemblyReferences(type))
              {
                if (reference.TryLoad())
                  code.References.Add(reference);
              }

              // add library references
              foreach (var (library, reference) in project.MakeLibraryReferences(type))
              {
                // Each library is always added to the code, while its paired reference is added
                // only if it loads.
                code.Libraries.Add(library);
                if (reference.TryLoad())
                  code.References.Add(reference);
              }

              // The code is cached only after its references and libraries are attached, so a
              // cache hit skips all of that setup.
              _cachedCodes[id] = code;
            }
            else
            {
              RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Can not find command \"{0}\"", 70), id));
              return false;
            }
          }

          // code will not be null at this point.
          Code runCode = code!;

          // A fresh RunContext is built on every run, so this context's inputs and options are new
          // each time even though the compiled code is reused.
          RunContext runContext = new RunContext(null, true, true);
          // Package restore is turned on, with progress reported through
          // Rhino3DRestoreProgressReporter.
          runContext.RestorePackages = true;
          runContext.ProgressReporter = new Rhino3DRestoreProgressReporter();

          // The runMode input reaches the script under the key "mode", not "runMode".
          runContext.Inputs["command"] = command;
          runContext.Inputs["doc"] = doc!;
          runContext.Inputs["mode"] = mode;

          runContext.Options["grasshopper.runner.asCommand"] = true;

          runCode.Run(runContext);

          RhinoCode.Logger.Info($"Successfully executed command \"{command!.EnglishName}\" of project \"{project!.Identity}\"");

          return true;
        }
        catch (Exception ex)
        {
          // Any exception from the lookup, reference loading or the run lands here. The command
          // line message names the command id, while the log names the command and the project.
          RhinoCode.Logger.Error($"Error executing command \"{command!.EnglishName}\" of project \"{project!.Identity}\" | {ex}");
          RhinoApp.WriteLine(
            string.Format(
              Rhino.UI.Localization.LocalizeString("Error occured running command \"{0}\" | {1}", 71),
              id, ex
            ));
        }
      }

      return false;
    }

    /// <summary>
    /// Needs component, project and scriptData. The script is deserialized and given references and
    /// libraries from the component's runtime type, following the same load rules as TryRun. It
    /// then registers the component's inputs, outputs and attributes before it is returned as
    /// "script".
    /// </summary>
    private bool TryDeserializeGHScript(InvokeContext context)
    {
      if (context.Inputs.TryGet("component", out GH_Component? component) &&
        context.Inputs.TryGet("project", out Rhino3DProject? project) &&
        context.Inputs.TryGet("scriptData", out string? scriptData))
      {
        try
        {
          // load GH1 script
          var script = PluginBuilder_Grasshopper1.Deserialize(scriptData!);

          // add assembly references
          var type = component!.GetType();

          foreach (var reference in project!.MakeAssemblyReferences(type))
          {
            if (reference.TryLoad())
              script.References.Add(reference);
          }

          // add library references
          foreach (var (library, reference) in project.MakeLibraryReferences(type))
          {
            script.Libraries.Add(library);
            if (reference.TryLoad())
              script.References.Add(reference);
          }

          // refresh component info
          script.RegisterInputs(component);
          script.RegisterOutputs(component);
          script.CreateAttributes(component);

          // output the project
          context.Outputs["script"] = script;
          return true;
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error loading grasshopper3d plugin component | {ex}");
          RhinoApp.WriteLine(
            string.Format(
              Rhino.UI.Localization.LocalizeString("Error loading Grasshopper component | {0}", 72),
              ex)
            );
        }
      }

      return false;
    }

    /// <summary>
    /// Also requires the component and project inputs, though only script is used; without either
    /// one the script is not disposed and false is returned.
    /// </summary>
    private bool TryDisposeGHScript(InvokeContext context)
    {
      if (context.Inputs.TryGet("component", out GH_Component? component) &&
        context.Inputs.TryGet("project", out Rhino3DProject? project) &&
        context.Inputs.TryGet("script", out IGrasshopper1Script? script))
      {
        try
        {
          script!.Dispose();
          return true;
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error disposing grasshopper3d plugin component | {ex}");
          RhinoApp.WriteLine(
            string.Format(
              Rhino.UI.Localization.LocalizeString("Error unloading Grasshopper component | {0}", 4),
              ex)
            );
        }
      }

      return false;
    }

    /// <summary>
    /// Accepts iconData in two forms: a string holding the base64 characters of a JSON ImageSet, or
    /// an Svg object. The string form is tried first.
    /// </summary>
    private bool TryGetGH1Icon(InvokeContext context, Size size)
    {
      if (context.Inputs.TryGet("iconData", out string? iconData))
      {
        try
        {
          // Decodes the base64 characters to text, then parses that text as JSON into an ImageSet.
          var imageSet = RhinoCodeJson.Deserialize<ImageSet>(
            StorageCharData.StringFromBase64Chars(iconData));

          // Only the Light image is used; if it is missing or not an Svg, the method falls through
          // to false without logging.
          if (imageSet?.Light is Svg svg)
          {
            context.Outputs["icon"] = GetIcon(svg, size);
            return true;
          }
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error deserializing bitmap | {ex}");
          RhinoApp.WriteLine(
           string.Format(
             Rhino.UI.Localization.LocalizeString("Error loading Grasshopper icon | {0}", 73),
             ex)
           );
        }
      }
      else if (context.Inputs.TryGet("iconData", out Svg? iconSvg))
      {
        try
        {
          // The Svg form skips decoding and goes straight to rasterizing.
          context.Outputs["icon"] = GetIcon(iconSvg, size);
          return true;
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error converting svg to bitmap | {ex}");
          RhinoApp.WriteLine(
           string.Format(
             Rhino.UI.Localization.LocalizeString("Error loading Grasshopper icon | {0}", 74),
             ex)
           );
        }
      }

      return false;
    }

    /// <summary>
    /// Reads the script's Light image and renders it at 24x24; a non-Svg image gives false without
    /// logging.
    /// </summary>
    private bool TryGetGH1ScriptIcon(InvokeContext context)
    {
      if (context.Inputs.TryGet("script", out IGrasshopper1Script? script))
      {
        try
        {
          var icon = script!.Image.Light as Svg;
          if (icon is not null)
          {
            context.Outputs["icon"] = GetIcon(icon, s_scriptIconSize);
            return true;
          }
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error converting svg to bitmap | {ex}");
          RhinoApp.WriteLine(
           string.Format(
             Rhino.UI.Localization.LocalizeString("Error loading Grasshopper component icon | {0}", 75),
             ex)
           );
        }
      }

      return false;
    }
  }
}
