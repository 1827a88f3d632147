// Stands in for the CAD host's scripting platform and its start for editing (part 001's Rhino3DPlatform and Registrar.StartScriptEditing, which 012's plug-in class calls once they build): the host scripts run in, and the editor's theme.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Platform;

namespace Host
{
  sealed class HostPlatform : Platform
  {
    /// <summary>Registers the platform and gives the editor its theme.</summary>
    public static void StartScriptEditing()
    {
      Rhino.Runtime.Code.RhinoCode.Platforms.Register(new HostPlatform());
      RhinoCodeEditor.CodeEditor.ActiveTheme = new RhinoCodePlatform.Themes.Rhino3DTheme();
    }

    public override PlatformIdentity Id { get; } = new PlatformIdentity("Host", "Host", string.Empty, "host", "host", new Version(8, 0));

    public override IEnumerable<CompileReference> References => Enumerable.Empty<CompileReference>();

    public override IDebugControls CreateDebugControls() => new DebugControls();

    public override void Pause(PauseContext context) { }

    public override void Resume() { }
  }
}
