// Stands in for the node editor's Grasshopper.Plugin.GH_RhinoScriptInterface: the host's handle on the editor (load it, show it, open a file, run a document as a command).
using Grasshopper.Kernel;
using GH_IO.Serialization;

namespace Grasshopper.Plugin
{
  public class GH_RhinoScriptInterface
  {
    public void DisableBanner() { }

    /// <summary>The editor is loaded with the host (nothing to load).</summary>
    public void LoadEditor() { }

    /// <summary>No window is shown here.</summary>
    public void ShowEditor() { }

    /// <summary>Reads the document file and adds it to the open documents.</summary>
    public bool OpenDocument(string filename)
    {
      var archive = new GH_Archive();
      if (!archive.ReadFromFile(filename))
        return false;
      var document = new GH_Document();
      if (!archive.ExtractObject(document, "Definition"))
        return false;
      document.FilePath = filename;
      Instances.DocumentServer.AddDocument(document);
      return true;
    }

    /// <summary>Solves the document as a command of the host's document.</summary>
    public Rhino.Commands.Result RunInCommandContext(GH_Document document, Rhino.Commands.Command command, Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      document.Enabled = true;
      document.NewSolution(false);
      return Rhino.Commands.Result.Success;
    }
  }
}
