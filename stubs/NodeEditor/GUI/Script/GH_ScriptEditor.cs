// Stands in for the node editor's Grasshopper.GUI.Script.GH_ScriptEditor: the script editor of a component, shown through the editor window a loaded library supplies.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Script
{
  public class GH_ScriptEditor
  {
    public delegate void SourceCodeChangedEventHandler(GH_ScriptEditor sender);

    public GH_ScriptEditor(GH_ScriptLanguage language) : this(language, null) { }

    /// <summary>Makes the first editor window (an IGH_ScriptEditor) found in the loaded libraries that build on this one.</summary>
    public GH_ScriptEditor(GH_ScriptLanguage language, IGH_DocumentObject owner)
    {
      var self = typeof(IGH_ScriptEditor).Assembly.GetName().Name;
      var type = AppDomain.CurrentDomain.GetAssemblies()
        .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == self))
        .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
        .FirstOrDefault(t => typeof(IGH_ScriptEditor).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null);
      if (type == null)
        throw new InvalidOperationException("No script editor window is loaded");
      EditorImplementation = (IGH_ScriptEditor)Activator.CreateInstance(type);
      EditorImplementation.Initialize(this, language, owner);
      EditorImplementation.SourceCodeChanged += () => SourceCodeChanged?.Invoke(this);
      EditorImplementation.EditorClosed += () => Closed?.Invoke(this, EventArgs.Empty);
    }

    public IGH_ScriptEditor EditorImplementation { get; }

    public event SourceCodeChangedEventHandler SourceCodeChanged;
    public event SourceCodeChangedEventHandler CompileCodeRequest;
    public event EventHandler Closed;

    public Point CurrentPosition => EditorImplementation.CurrentPosition;
    public void SetCurrentPosition(Point position) => EditorImplementation.SetCurrentPosition(position);
    public void RegisterAssemblies(List<GH_CustomReference> assemblies) => EditorImplementation.RegisterAssemblies(assemblies);
    public void AddButton(GH_ScriptEditorButton button) => EditorImplementation.AddButton(button);
    public void SetSourceCode(GH_CodeBlocks code) => EditorImplementation.SetSourceCode(code);
    public Task<GH_CodeBlocks> GetSourceCodeAsync() => EditorImplementation.GetSourceCodeAsync();
    public void FocusOnSource() => EditorImplementation.FocusOnSource();
    public void CenterFormOnCursor(bool limitToScreen) => EditorImplementation.CenterFormOnCursor(limitToScreen);

    public Eto.Forms.Window Owner
    {
      get { return EditorImplementation.Owner; }
      set { EditorImplementation.Owner = value; }
    }

    public bool Visible
    {
      get { return EditorImplementation.Visible; }
      set { EditorImplementation.Visible = value; }
    }

    public void Show() => EditorImplementation.Show();
    public void Show(object owner) => EditorImplementation.Show(owner);
    public void Close() => EditorImplementation.Close();

    /// <summary>The folder the cached scripts are kept in, one file each.</summary>
    public static string CacheFolder => Path.Combine(GH_SettingsServer.SettingsFolder, "ScriptCache");

    /// <summary>Writes the current text to a new file of the cache, each line marked read-only (R) or editable (E).</summary>
    public async Task CacheCurrentScriptAsync()
    {
      var blocks = await GetSourceCodeAsync();
      Directory.CreateDirectory(CacheFolder);
      var path = Path.Combine(CacheFolder, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + ".txt");
      File.WriteAllLines(path, blocks.SelectMany(b => b.Lines.Select(l => (b.ReadOnly ? "R" : "E") + l)));
    }

    /// <summary>Puts the text of a cached file back into the editor.</summary>
    public void RestoreScriptCache(string path)
    {
      var blocks = new GH_CodeBlocks();
      foreach (var line in File.ReadAllLines(path).Where(l => l.Length > 0))
        blocks.Add(line.Substring(1), line[0] == 'R');
      blocks.MergeConsecutiveBlocks();
      SetSourceCode(blocks);
    }

    /// <summary>The assemblies every script is compiled against: the framework's core, the host SDK and this library.</summary>
    public static IEnumerable<string> DefaultAssemblyLocations()
    {
      var types = new[]
      {
        typeof(object), typeof(Uri), typeof(Enumerable), typeof(System.Drawing.Color), typeof(System.Xml.XmlDocument),
        typeof(System.Xml.Linq.XDocument), typeof(System.Data.DataTable), typeof(System.Windows.Forms.Form), typeof(System.Numerics.Complex),
        typeof(Rhino.RhinoApp), typeof(GH_ScriptEditor), typeof(GH_IO.GH_ISerializable),
      };
      return types.Select(t => t.Assembly.Location);
    }
  }
}
