// Stands in for the scripting runtime code's run checks, package restore and storing: whether a code runs, debugs and profiles, and writing its text back to its storage.
using System;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    public enum RestoreStatus
    {
      Unrestored,
      Restored,
    }

    volatile bool m_restored;

    public bool CanExecute => Language.Capabilities.CanExecute;

    /// <summary>Unrestored until the code's packages are restored once.</summary>
    public RestoreStatus RestoredStatus => m_restored ? RestoreStatus.Restored : RestoreStatus.Unrestored;

    /// <summary>Resolves the packages the code names (none resolve to anything here) and reports the end.</summary>
    public void RestorePackages(IProgress<ProgressReport> reporter)
    {
      QueryPackageSpecs().TryResolveReferences(Uri, Environ, out _, out _);
      m_restored = true;
      reporter?.Report(new ProgressReport(1f, "Restored"));
    }

    /// <summary>Loads the text again from the code's own storage.</summary>
    public void Load() => Load(Storage ?? throw new InvalidOperationException($"{Title} has no storage"));

    /// <summary>The stand-in runs a code from its text as it is; there is nothing to stage.</summary>
    public void Stage() { }

    /// <summary>Writes the text to the code's storage; it then counts as stored.</summary>
    public void Store()
    {
      if (!HasStorage)
        throw new InvalidOperationException($"{Title} has no storage");
      if (!Permissions.AllowStore)
        throw new InvalidOperationException($"{Title} may not be stored");
      Storage.Store(new StorageCharData((string)Text));
      m_storedText = Text;
    }
  }
}
