// Stands in for the node editor's Grasshopper.Instances: the running editor's shared services (documents, settings, canvas, windows).
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
  public static class Instances
  {
    /// <summary>The host's active document.</summary>
    public static Rhino.RhinoDoc ActiveRhinoDoc => Rhino.RhinoDoc.ActiveDoc;

    /// <summary>The canvas; none when the editor runs without a window.</summary>
    public static GH_Canvas ActiveCanvas { get; set; }

    public static GH_CursorServer CursorServer { get; } = new GH_CursorServer();

    /// <summary>The editor's main window; none when the editor runs without a window.</summary>
    public static System.Windows.Forms.Form DocumentEditor { get; set; }

    public static Eto.Forms.Window EtoDocumentEditor { get; set; }

    public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();

    /// <summary>The document on the canvas; none without a canvas.</summary>
    public static GH_Document ActiveDocument => ActiveCanvas?.Document;

    public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();

    /// <summary>Redraws the canvas (none is drawn here).</summary>
    public static void RedrawCanvas() { }

    /// <summary>Redraws the canvas and the host's viewports (none are drawn here).</summary>
    public static void RedrawAll() { }

    public static GH_SettingsServer Settings { get; } = new GH_SettingsServer("grasshopper_kernel");
  }
}
