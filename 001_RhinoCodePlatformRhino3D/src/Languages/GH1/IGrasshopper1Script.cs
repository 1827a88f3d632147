using Grasshopper.Kernel;

using RhinoCodePlatform.GH1;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1;

/// <summary>
/// A script a node-editor component runs: a plain script or a whole document with contextual
/// inputs and outputs.
/// </summary>
public interface IGrasshopper1Script : IScriptArchive, IDisposable
{
  ICollection<Rhino.Runtime.Code.Languages.ILanguageLibrary> Libraries { get; }

  ICollection<CompileReference> References { get; }

  void Prepare();

  void CreateAttributes(GH_Component component);

  void RegisterInputs(GH_Component component);

  void RegisterOutputs(GH_Component component);
}
