// Stands in for the scripting runtime's code storage and build check: the storage a code is loaded from, and a build that reports its diagnosis.
using System;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    public const string DefaultTitle = "Untitled";

    /// <summary>A new code has an unsaved storage (StoredStatus None) until it is loaded from or stored to another.</summary>
    public IStorage Storage { get; internal set; }
    public bool HasStorage => Storage is not null;
    public Guid EnvironId { get; set; }

    /// <summary>Takes the storage's uri, title and text.</summary>
    public void Load(IStorage storage)
    {
      var previous = Storage;
      Storage = storage;
      Uri = storage.Uri;
      Title = storage.Title;
      Text.Set(StorageCharData.GetCharacters(storage.Load().Data, null));
      m_storedText = Text;
      if (!ReferenceEquals(previous, storage))
        OnStorageSet(new CodeStorageSetEventArgs(previous));
    }

    /// <summary>Writes the text to another storage, which the code keeps from then on (its uri and title too).</summary>
    public void Store(IStorage storage)
    {
      var previous = Storage;
      Storage = storage;
      Uri = storage.Uri;
      Title = storage.Title;
      Store();
      if (!ReferenceEquals(previous, storage))
        OnStorageSet(new CodeStorageSetEventArgs(previous));
    }

    /// <summary>Detaches the code from its storage: it keeps its text and is stored nowhere yet (an unsaved storage).</summary>
    public void Unstore()
    {
      var previous = Storage;
      Storage = new UnsavedStorage(new Uri("memory:///" + Id));
      m_storedText = null;
      OnStorageSet(new CodeStorageSetEventArgs(previous));
    }

    /// <summary>Drops the edits: the text goes back to what the storage holds.</summary>
    public void Restore()
    {
      if (HasStorage)
        Load(Storage);
    }

    public bool TryBuild(RunContext context, out Diagnosis diagnosis)
    {
      try
      {
        Build(context);
        diagnosis = Diagnosis.Empty;
        return true;
      }
      catch (CompileException ex)
      {
        diagnosis = ex.Diagnosis;
        return false;
      }
    }
  }
}
