// Stands in for the CAD host's node editor window: loads node-editor libraries, puts a component on a document, sets its inputs, solves it and prints its outputs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;

namespace Host
{
  public static class NodeEditor
  {
    static readonly Dictionary<string, Type> s_components = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<Guid, IGH_UpgradeObject> s_upgraders = new Dictionary<Guid, IGH_UpgradeObject>();

    /// <summary>The assembly-info objects of the loaded libraries.</summary>
    public static List<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();

    /// <summary>The document components are put on.</summary>
    public static GH_Document Document { get; private set; }

    /// <summary>The component placed last on the document; null before any.</summary>
    public static GH_Component LastPlaced => Document?.Objects.OfType<GH_Component>().LastOrDefault();

    /// <summary>Runs the library's priority hooks, makes its assembly-info objects and registers its components (by name) and upgraders (by the object they replace).</summary>
    public static void Load(Assembly assembly)
    {
      if (Document == null)
      {
        Instances.DocumentServer.AddDocument(Document = new GH_Document());
        // The editor window (with a display) and its canvas, which shows the document (nothing is drawn).
        Instances.ActiveCanvas = new Grasshopper.GUI.Canvas.GH_Canvas { Document = Document };
        if (Environment.GetEnvironmentVariable("DISPLAY") != null)
          Instances.DocumentEditor = new System.Windows.Forms.Form { Text = "Node Editor" };
      }
      var types = assembly.GetTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
      // The library's priority hooks run first; one that aborts keeps its components from loading.
      foreach (var type in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
        if (((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad() == GH_LoadingInstruction.Abort)
          return;
      foreach (var type in types)
      {
        if (typeof(GH_AssemblyInfo).IsAssignableFrom(type))
          Libraries.Add((GH_AssemblyInfo)Activator.CreateInstance(type));
        else if (typeof(GH_Component).IsAssignableFrom(type))
          s_components[((GH_Component)Activator.CreateInstance(type)).Name] = type;
        else if (typeof(IGH_UpgradeObject).IsAssignableFrom(type))
        {
          var upgrader = (IGH_UpgradeObject)Activator.CreateInstance(type);
          s_upgraders[upgrader.UpgradeFrom] = upgrader;
        }
      }
    }

    public static string ReadLine(string prompt, bool trim = true)
    {
      Console.Write(prompt + ": ");
      var line = Program.NextLine(out bool scripted);
      if (scripted || Console.IsInputRedirected)
        Console.WriteLine(line);
      return trim ? line?.Trim() : line;
    }

    /// <summary>
    /// Plays the user at a script editor window: prints its title and code (editable lines marked "> "), replaces each
    /// editable block by the lines typed up to a "." line (Enter first keeps the block), then presses the button named on
    /// the next line (such as OK); Enter presses none and closes the window.
    /// </summary>
    public static void Answer(Grasshopper.GUI.Script.IGH_ScriptEditor editor)
    {
      var window = (Eto.Forms.Window)editor;
      RhinoApp.WriteLine(window.Title);
      var blocks = editor.GetSourceCodeAsync().Result;
      foreach (var block in blocks)
        foreach (var line in block.Lines)
          RhinoApp.WriteLine((block.ReadOnly ? "  " : "> ") + line);
      int count = blocks.Count(b => !b.ReadOnly);
      for (int i = 0; i < count; i++)
      {
        var line = ReadLine($"Editable block {i + 1} of {count} (lines up to a \".\" line, Enter keeps it)", false);
        if (string.IsNullOrEmpty(line))
          continue;
        var lines = blocks.GetMutableCodeBlock(i).Lines;
        lines.Clear();
        for (; line != null && line.Trim() != "."; line = ReadLine("...", false))
          lines.Add(line);
      }
      editor.SetSourceCode(blocks);
      var name = ReadLine("Button (Enter closes the window)");
      var button = window.Children.OfType<Eto.Forms.Button>().FirstOrDefault(b => b.Text == name);
      if (button != null)
        button.PerformClick();
      else
        window.Close();
    }

    /// <summary>A new component of the name on the document, its state read from an archive file when one is named; null when there is no such component.</summary>
    public static GH_Component Place(string name, string archiveFile)
    {
      if (!s_components.TryGetValue(name ?? string.Empty, out var type))
      {
        RhinoApp.WriteLine($"Unknown component: {name}");
        return null;
      }
      var component = (GH_Component)Activator.CreateInstance(type);
      if (!string.IsNullOrEmpty(archiveFile))
      {
        var archive = new GH_Archive { Path = Path.GetFullPath(archiveFile) };
        archive.Deserialize_Xml(File.ReadAllText(archiveFile));
        component.Read(archive.GetRootNode);
      }
      Document.AddObject(component, false);
      return component;
    }

    /// <summary>Replaces the component by its successor through the upgrader registered for it; the component itself when there is none.</summary>
    public static IGH_DocumentObject Upgrade(GH_Component component)
    {
      if (!s_upgraders.TryGetValue(component.ComponentGuid, out var upgrader))
        return component;
      return upgrader.Upgrade(component, Document) ?? component;
    }

    /// <summary>Sets an input from text: comma-separated items, each an integer, a number, True/False or text.</summary>
    public static bool SetInput(GH_Component component, string nickname, string text)
    {
      var param = component.Params.Input.FirstOrDefault(p => p.NickName == nickname);
      if (param == null)
        return false;
      var values = text.Split(',').Select(s => s.Trim()).Select(s =>
        int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i :
        double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d :
        bool.TryParse(s, out var b) ? (object)b : s).ToArray();
      param.GetType().GetMethod("SetPersistentData").Invoke(param, new object[] { values });
      return true;
    }

    /// <summary>Solves the document and prints the component's runtime messages and each output's items by branch.</summary>
    public static void SolveAndPrint(GH_Component component)
    {
      Document.NewSolution(false);
      foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning })
        foreach (var message in component.RuntimeMessages(level))
          RhinoApp.WriteLine($"{level}: {message}");
      foreach (var output in component.Params.Output)
        foreach (var path in output.VolatileData.Paths)
          RhinoApp.WriteLine($"{output.NickName} {path}: {string.Join(", ", output.VolatileData.get_Branch(path).Cast<object>().Select(o => o?.ToString() ?? "null"))}");
    }

    /// <summary>Reads "name=value" input lines until an empty line.</summary>
    public static void ReadInputs(GH_Component component)
    {
      for (var line = ReadLine("Input (name=value, Enter to solve)"); !string.IsNullOrEmpty(line); line = ReadLine("Input (name=value, Enter to solve)"))
      {
        int eq = line.IndexOf('=');
        if (eq <= 0 || !SetInput(component, line.Substring(0, eq).Trim(), line.Substring(eq + 1)))
          RhinoApp.WriteLine($"No such input: {line}");
      }
    }
  }

  /// <summary>Puts a component on the node-editor document (its state read from an archive file when one is named), sets its inputs, solves and prints its outputs.</summary>
  public class NodeSolveCommand : Command
  {
    public override string EnglishName => "NodeSolve";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => Run(false);

    /// <summary>Places the component, upgrades it first when asked, then reads its inputs, solves and prints.</summary>
    internal static Result Run(bool upgrade)
    {
      var component = NodeEditor.Place(NodeEditor.ReadLine("Component"), NodeEditor.ReadLine("Archive file (Enter for none)"));
      if (component == null)
        return Result.Failure;
      if (upgrade)
      {
        if (!(NodeEditor.Upgrade(component) is GH_Component upgraded) || upgraded == component)
        {
          RhinoApp.WriteLine($"{component.Name} has no upgrade");
          return Result.Failure;
        }
        RhinoApp.WriteLine($"Upgraded {component.Name} to {upgraded.Name}");
        component = upgraded;
      }
      NodeEditor.ReadInputs(component);
      NodeEditor.SolveAndPrint(component);
      return Result.Success;
    }
  }

  /// <summary>Like NodeSolve, but first replaces the component by its successor through its upgrader.</summary>
  public class NodeUpgradeCommand : Command
  {
    public override string EnglishName => "NodeUpgrade";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => NodeSolveCommand.Run(true);
  }

  /// <summary>Writes the state of the component placed last to an archive file, which NodeSolve reads back.</summary>
  public class NodeSaveCommand : Command
  {
    public override string EnglishName => "NodeSave";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var component = NodeEditor.LastPlaced;
      var path = NodeEditor.ReadLine("Archive file");
      if (component == null || string.IsNullOrEmpty(path))
        return Result.Cancel;
      var archive = new GH_Archive();
      component.Write(archive.CreateTopLevelNode("Component"));
      File.WriteAllText(path, archive.Serialize_Xml());
      RhinoApp.WriteLine($"Saved {component.Name} to {path}");
      return Result.Success;
    }
  }

  /// <summary>Lists the loaded node-editor libraries as their assembly-info objects describe them.</summary>
  public class NodeLibrariesCommand : Command
  {
    public override string EnglishName => "NodeLibraries";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var library in NodeEditor.Libraries)
        RhinoApp.WriteLine($"{library.Name} {library.Version} {library.Id} ({library.AuthorName}, {library.License}, icon {(library.Icon == null ? "none" : $"{library.Icon.Width}x{library.Icon.Height}")}): {library.Description}");
      return Result.Success;
    }
  }

  /// <summary>Shows the context menu of the component placed last, clicks the item named on the next line (in a submenu too), then solves and prints.</summary>
  public class NodeMenuCommand : Command
  {
    public override string EnglishName => "NodeMenu";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var component = NodeEditor.LastPlaced;
      if (component == null)
        return Result.Nothing;
      var menu = new System.Windows.Forms.ContextMenuStrip();
      component.AppendMenuItems(menu);
      var items = Flatten(menu.Items).ToList();
      foreach (var item in items)
        RhinoApp.WriteLine($"  {item.Text.Replace("&", "")}{(item.Checked ? " [x]" : "")}{(item.Enabled ? "" : " (disabled)")}");
      var text = NodeEditor.ReadLine("Menu item");
      var chosen = items.FirstOrDefault(i => i.Text.Replace("&", "") == text);
      if (chosen == null)
        return Result.Cancel;
      var shown = Eto.Forms.Application.Instance.Windows.ToList();
      chosen.PerformClick();
      // A script editor window the item opened is answered on the next lines.
      foreach (var editor in Eto.Forms.Application.Instance.Windows.Except(shown).OfType<Grasshopper.GUI.Script.IGH_ScriptEditor>().ToList())
        NodeEditor.Answer(editor);
      NodeEditor.SolveAndPrint(component);
      return Result.Success;
    }

    static IEnumerable<System.Windows.Forms.ToolStripMenuItem> Flatten(System.Windows.Forms.ToolStripItemCollection items) =>
      items.OfType<System.Windows.Forms.ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(Flatten(i.DropDownItems)));
  }
}
