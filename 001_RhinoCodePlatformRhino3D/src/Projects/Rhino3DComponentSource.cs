/*
 * Holds a Grasshopper file that supplies component scripts and extracts those scripts on demand.
 * GetScripts loads the document from storage once, yields either one contextual script for the
 * whole file or one script per script object of the requested language, and applies per-Id
 * metadata overrides kept in _scriptData. Components record their edits through SetScriptData, and
 * the overrides are serialized under "scripts". While storage is watched, the script array is
 * cached until a storage change clears it and the document, raises OnCodeChanged and restarts the
 * watch.
 */
using Grasshopper.Kernel;
using GH_IO.Serialization;
using RhinoCodePlatform.Rhino3D.GH;
using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Templates;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation = Rhino.UI.Localization;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Platform;

namespace RhinoCodePlatform.Rhino3D.Projects
{
  /// <summary>
  /// A source code for a Rhino 3D component.
  /// </summary>
  sealed class Rhino3DComponentSource : Rhino3DCode
  {
    /// <summary>
    /// Loaded once by EnsureDocument and cleared on a storage change; HasAnyContextualComponents
    /// needs it loaded.
    /// </summary>
    Grasshopper.Kernel.GH_Document _ghdoc;
    bool _isWatchingStorage;
    IStorage _storage;
    /// <summary>
    /// Reused by GetScripts only while storage is watched.
    /// </summary>
    IScript[] _scripts;

    // NOTE: name/metadata edits for component scripts
    HashSet<ScriptMetadata> _scriptData = new HashSet<ScriptMetadata>();

    [DataConstructor]
    Rhino3DComponentSource() { }

    /// <summary>
    /// Only this constructor starts watching storage; copies do not.
    /// </summary>
    public Rhino3DComponentSource(ICode code)
      : base(code)
    {
      LanguageSpec = Grasshopper1.Grasshopper1Spec;
      Uri = code.Uri;

      // NOTE: make changes to the component code source reflect in all references
      BeginWatch();
    }

    public Rhino3DComponentSource(Rhino3DComponentSource code)
      : base(code)
    {
      LanguageSpec = Grasshopper1.Grasshopper1Spec;
      Uri = code.Uri;
      // The copy shares the same set instance, so later SetScriptData calls on either are seen by
      // both.
      _scriptData = code._scriptData ?? new HashSet<ScriptMetadata>();
    }

    public override ProjectCode Duplicate() =>
      new Rhino3DComponentSource(this);

    /// <summary>
    /// Never edited directly; components record their edits through SetScriptData.
    /// </summary>
    public override bool CanEdit<TControl>() => false;

    /// <summary>
    /// Equality and hashing use Id alone, so a set holds at most one entry per script.
    /// </summary>
    class ScriptMetadata : ISerializable, IEquatable<ScriptMetadata>
    {
      public Guid Id { get; private set; } = Guid.Empty;

      public string Name { get; private set; } = string.Empty;

      public string Nickname { get; private set; } = string.Empty;

      public string Description { get; private set; } = string.Empty;

      public string SubCategory { get; private set; } = string.Empty;

      public ScriptExposure? Exposure { get; private set; } = null;

      public ImageSet Image { get; private set; } = ImageSet.Empty;

      [DataConstructor]
      ScriptMetadata() { }

      public ScriptMetadata(IScript script)
      {
        Id = script.Id;
        Name = script.Title;
        Nickname = script.Nickname;
        Description = script.Description;
        SubCategory = script.Group;
        Exposure = script.Exposure;
        Image = script.Image;
      }

      /// <summary>
      /// An entry with an empty Id changes nothing; otherwise only non-empty text fields, a set
      /// exposure and an image with content override the script.
      /// </summary>
      public void Update(IScript script)
      {
        if (Id == Guid.Empty)
          return;

        if (!string.IsNullOrEmpty(Name)) script.Title = Name;
        if (!string.IsNullOrEmpty(Nickname)) script.Nickname = Nickname;
        if (!string.IsNullOrEmpty(Description)) script.Description = Description;
        if (!string.IsNullOrEmpty(SubCategory)) script.Group = SubCategory;
        if (Exposure.HasValue) script.Exposure = Exposure.Value;

        if (Image is not null && Image.HasImage)
          script.Image = Image;
      }

      public bool Equals(ScriptMetadata other)
      {
        if (other is null)
          return false;

        return Id == other.Id;
      }

      public override bool Equals(object obj) =>
        Equals(obj as ScriptMetadata);

      public override int GetHashCode() =>
        Id.GetHashCode();

      public void Read(IReader reader)
      {
        Id = reader.ReadGuid("id");
        if (reader.TryReadString("name", out var name)) Name = name;
        if (reader.TryReadString("nickname", out var nickname)) Nickname = nickname;
        if (reader.TryReadString("description", out var description)) Description = description;
        if (reader.TryReadString("subcat", out var subcat)) SubCategory = subcat;
        // Exposure may be stored as a Grasshopper exposure name; when it also reads as a
        // ScriptExposure, that value wins.
        if (reader.TryReadString("exposure", out var val)
          && Enum.TryParse<GH_Exposure>(val, out var exposure))
        {
          Exposure = Grasshopper1Script.ConvertToExposure(exposure);
        }
        if (reader.TryReadEnum<ScriptExposure>("exposure", out var val1))
        {
          Exposure = val1;
        }

        if (reader.TryRead<ImageSet>("image", out var image)) Image = image;
      }

      public void Write(IWriter writer)
      {
        writer.WriteGuid("id", Id);
        if (!string.IsNullOrEmpty(Name)) writer.WriteString("name", Name);
        if (!string.IsNullOrEmpty(Nickname)) writer.WriteString("nickname", Nickname);
        if (!string.IsNullOrEmpty(Description)) writer.WriteString("description", Description);
        if (!string.IsNullOrEmpty(SubCategory)) writer.WriteString("subcat", SubCategory);
        // Level1 is not written, so it reads back as null and Update then leaves the script's
        // exposure as it is.
        if (Exposure.HasValue && Exposure != ScriptExposure.Level1)
          writer.WriteEnum("exposure", Exposure.Value);

        if (Image.HasImage)
          writer.Write("image", Image);
      }
    }

    /// <summary>
    /// Retrieve all available script components.
    /// </summary>
    public IEnumerable<IScript> GetScripts(LanguageSpec languageSpec)
    {
      // Without a watch the scripts are rebuilt on every call from the document loaded once; with
      // a watch the cached array is returned as is, whatever languageSpec is passed.
      if (!_isWatchingStorage || _scripts == null)
      {
        // NOTE: always extract the document to have fresh component data
        EnsureDocument();

        if (HasAnyContextualComponents())
        {
          // A file with contextual parameters becomes a single script, and languageSpec is not
          // applied to it.
          _scripts = ExtractContextualScripts().ToArray();
        }
        else
        {
          _scripts = ExtractScripts().Where(s => languageSpec.Matches(s.LanguageSpec)).ToArray();
        }

        // NOTE: apply local stored script metadata
        foreach (var script in _scripts)
        {
          // Overrides match by script Id; scripts without an entry keep their extracted metadata.
          var e = _scriptData?.FirstOrDefault(sd => sd.Id == script.Id);
          e?.Update(script);
        }
      }

      return _scripts;
    }

    public void SetScriptData(IScript script)
    {
      // NOTE: update script data in case the user renamed the component
      var r = _scriptData?.FirstOrDefault(sd => sd.Id == script.Id);
      // Removing first is needed because HashSet.Add would not replace an entry with the same Id.
      if (r != null)
        _scriptData.Remove(r);

      // The new entry records every current metadata field of the script.
      _scriptData?.Add(new ScriptMetadata(script));
    }

    /// <summary>
    /// Watch for changes in component data stored in a Grasshopper document.
    /// </summary>
    public void BeginWatch()
    {
      // If no storage resolves from the Uri, nothing is watched and GetScripts never caches.
      if (Uri.TryGetStorage(out var storage))
      {
        _storage = storage;
        _storage.Events = true;
        _storage.EventsFilter = Rhino.Runtime.Code.Storage.StorageEventFilter.Changes;
        _storage.Changed += OnComponentSourceChanged;
        _isWatchingStorage = true;
      }
    }

    public void EndWatch()
    {
      if (_storage == null)
        return;

      // Turns events off on the storage and forgets it, so GetScripts stops reusing the cached
      // array.
      _storage.Events = false;
      _storage = null;
      _isWatchingStorage = false;
    }

    bool HasAnyContextualComponents() =>
      _ghdoc.Objects.OfType<IGH_ContextualParameter>().Any();

    IEnumerable<IScript> ExtractContextualScripts()
    {
      // The whole stored file is read as an archive and wrapped as one script with this source's
      // Id and Title.
      var archive = Grasshopper1.ReadArchive(GetStorageState());
      yield return new Grasshopper1Script_Contextual(Id, Title, archive);
    }

    IEnumerable<IScript> ExtractScripts()
    {
      // Contextual files yield nothing here; GetScripts takes the contextual path for them.
      if (HasAnyContextualComponents())
        yield break;

      // Only script objects that hold a script become scripts.
      foreach (var script in _ghdoc.Objects.OfType<IScriptObject>().Where(so => so.HasScript))
      {
        yield return new Grasshopper1Script(script);
      }
    }

    void EnsureDocument()
    {
      if (_ghdoc == null)
        _ghdoc = Grasshopper1.ExtractDocument(GetStorageState());
    }

    void OnComponentSourceChanged(IStorage storage, StorageChangedEventArgs args)
    {
      // Caches are cleared before OnCodeChanged, so any GetScripts call it triggers re-extracts
      // from the changed file.
      _ghdoc = null;
      _scripts = null;

      OnCodeChanged();

      // Restarting resolves the storage again from the Uri and subscribes anew.
      EndWatch();
      BeginWatch();
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);

      // A missing array keeps the current set, which starts empty.
      if (reader.TryReadArray<ScriptMetadata>("scripts", out var scripts))
        _scriptData = new HashSet<ScriptMetadata>(scripts);
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);

      // The set is always written, even when empty.
      writer.WriteArray<ScriptMetadata>("scripts", _scriptData);
    }
  }
}
