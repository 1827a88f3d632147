/*
 * Keeps a registry of recently opened code. Each entry is a title, a uri and a UTC timestamp.
 * Registering a code replaces any entry with the same uri. Enumeration yields entries newest
 * first, hiding entries with no language or that storage no longer has, and stops at MaxFiles.
 * Writing saves the MaxFiles newest entries, and reading drops entries without a uri.
 */
using System.Collections;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Properties;

internal class RecentCode : StorageEntry
{
  public DateTime TimeStamp { get; set; } = DateTime.UtcNow;

  public RecentCode()
  {
  }

  public RecentCode(string title, Uri uri)
    : base(uri)
  {
    Title = title;
  }

  public override void Read(IReader reader)
  {
    this.ReadTitle(reader, "title");
    this.ReadUri(reader, "uri");

    // A missing timestamp leaves the construction time of DateTime.UtcNow in place.
    if (reader.TryReadDateTime("timestamp", out var ts))
    {
      TimeStamp = ts;
    }
    // Runs only after the title and uri are restored; entries whose LanguageSpec is still Any are
    // later hidden by GetEnumerator.
    SetLanguageSpec();
  }

  public override void Write(IWriter writer)
  {
    this.WriteTitle(writer, "title");
    this.WriteUri(writer, "uri");
    writer.WriteDateTime("timestamp", TimeStamp);
  }
}

internal class RecentCodesRegistry : IEnumerable<RecentCode>, ISerializable
{
  HashSet<RecentCode> _recentCodes = [];

  public int MaxFiles { get; set; } = 42;

  [DataConstructor]
  public RecentCodesRegistry()
  {
  }

  public RecentCodesRegistry(IEnumerable<RecentCode> codes)
  {
    _recentCodes = new HashSet<RecentCode>(codes);
  }

  public void Register(Code code)
  {
    var uri = code.Uri;
    if (uri != null)
    {
      // Matching is by Uri. The old entry is removed and a new one with a fresh TimeStamp is
      // added, so registering again moves a code to the front of the newest-first order.
      var existing = _recentCodes.FirstOrDefault(
        rc => uri.Equals(rc.Uri));
      if (existing != null)
      {
        _recentCodes.Remove(existing);
      }

      _recentCodes.Add(new RecentCode(code.Title, uri));
    }
  }

  public void Clear()
  {
    _recentCodes.Clear();
  }

  #region IEnumerable

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  public IEnumerator<RecentCode> GetEnumerator()
  {
    // Only entries that pass the filter are counted, so up to MaxFiles visible entries are yielded
    // even when hidden ones sit among them.
    int counter = 0;
    foreach (var code in _recentCodes
      .OrderByDescending(t => t.TimeStamp)
      .Where(t =>
        t.LanguageSpec != LanguageSpec.Any &&
        RhinoCode.StorageSites.Exists(t)))
    {
      if (counter >= MaxFiles)
      {
        break;
      }

      counter++;
      yield return code;
    }
  }

  #endregion

  #region Serialization

  public void Read(IReader reader)
  {
    if (reader.TryReadArray<RecentCode>(out var codes))
    {
      _recentCodes = new HashSet<RecentCode>(codes.Where(r => r.HasUri()));
    }
  }

  public void Write(IWriter writer)
  {
    // The language and storage filter is not applied here, so hidden entries can still be written
    // as long as they are among the MaxFiles newest.
    writer.WriteArray(_recentCodes
      .OrderByDescending(t => t.TimeStamp)
      .Take(MaxFiles));
  }

  #endregion
}
