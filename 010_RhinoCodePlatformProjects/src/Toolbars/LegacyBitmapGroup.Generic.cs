using System;
using System.Collections.Generic;

using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

using RhinoCodePlatform.GH.Display;

namespace RhinoCodePlatform.Projects.Toolbars;

/// <summary>
/// Defines a set of bitmaps for a single <see cref="RenderedSet"/> value.
/// </summary>
/// <typeparam name="TBitmapSection">The type of bitmap data to store.</typeparam>
public abstract class LegacyBitmapGroup<TBitmapSection> : Image, ILegacyBitmapGroup, ISerializable
  where TBitmapSection : ILegacyBitmapSection
{
  #region constants

  /// <summary>
  /// The value for the small (16px) width and height of the images on the Legacy frame.
  /// </summary>
  public static int Size_S { get; } = 16;

  /// <summary>
  /// The value for the normal (24px) width and height of the images on the Legacy frame.
  /// </summary>
  public static int Size_N { get; } = 24;

  /// <summary>
  /// The value for the large (32px) width and height of the images on the Legacy frame.
  /// </summary>
  public static int Size_L { get; } = 32;

  #endregion

  #region fields

  /// <summary>
  /// Each entry maps a command id to the slot its image occupies in all three size sections.
  /// </summary>
  private HashSet<GuidIndex> _indices = [];
  /// <summary>
  /// Starts at -1 so the first added image takes slot 0; HasImage stays false until then.
  /// </summary>
  private int _index = -1;

  #endregion

  #region properties

  /// <summary>
  /// Gets the light theme and small bitmap data.
  /// </summary>
  ILegacyBitmapSection ILegacyBitmapGroup.S => S;

  /// <summary>
  /// Gets the light theme and small bitmap data.
  /// </summary>
  public TBitmapSection S { get; protected set; }

  /// <summary>
  /// Gets the light theme and normal bitmap data.
  /// </summary>
  ILegacyBitmapSection ILegacyBitmapGroup.N => N;

  /// <summary>
  /// Gets the light theme and normal bitmap data.
  /// </summary>
  public TBitmapSection N { get; protected set; }

  /// <summary>
  /// Gets the light theme and large bitmap data.
  /// </summary>
  ILegacyBitmapSection ILegacyBitmapGroup.L => L;

  /// <summary>
  /// Gets the light theme and large bitmap data.
  /// </summary>
  public TBitmapSection L { get; protected set; }

  /// <inheritdoc />
  public override bool HasImage => _index >= 0;

  #endregion

  #region (con|de)structors

  protected LegacyBitmapGroup() { }

  protected LegacyBitmapGroup(TBitmapSection s, TBitmapSection n, TBitmapSection l)
  {
    S = s;
    N = n;
    L = l;
  }

  /// <summary>
  /// The index map is copied so adding to this group leaves the source group's map unchanged, while
  /// the three sections are shared.
  /// </summary>
  protected LegacyBitmapGroup(LegacyBitmapGroup<TBitmapSection> bitmapSet)
  {
    _indices = new HashSet<GuidIndex>(bitmapSet._indices);
    _index = bitmapSet._index;
    S = bitmapSet.S;
    N = bitmapSet.N;
    L = bitmapSet.L;
  }

  #endregion

  #region methods

  /// <summary>
  /// Only the small image is checked; the normal and large sets are assumed to be present whenever
  /// the small one is.
  /// </summary>
  public virtual bool TryAddImage(Guid id, RenderedSet image_S, RenderedSet image_N, RenderedSet image_L)
  {
    if (!image_S.HasImage) return false;

    // One index is shared by all three sizes, so S, N and L stay aligned slot for slot.
    _index++;
    _indices.Add(new GuidIndex(id, _index));
    S.AddImage(image_S.Light, _index);
    N.AddImage(image_N.Light, _index);
    L.AddImage(image_L.Light, _index);
    return true;
  }

  /// <summary>
  /// Linear scan over the map; a missing id returns false with index 0, which is also a valid slot,
  /// so check the result.
  /// </summary>
  public bool TryGetIndex(Guid id, out int index)
  {
    index = 0;
    foreach (var i in _indices)
    {
      if (id != i.Id) continue;

      index = i.Index;
      return true;
    }

    return false;
  }

  public override void Read(IReader reader)
  {
    // Reading replaces the map and restores _index to the highest slot among the stored entries.
    _indices = new HashSet<GuidIndex>(reader.ReadArray<GuidIndex>("guidMap")!);
    _index = -1;
    foreach (var i in _indices)
      if (i.Index > _index) _index = i.Index;
    S = reader.Read<TBitmapSection>("small");
    N = reader.Read<TBitmapSection>("normal");
    L = reader.Read<TBitmapSection>("large");
  }

  public override void Write(IWriter writer)
  {
    // Keys must match those in Read, or stored groups will not load back.
    writer.WriteArray("guidMap", _indices);
    writer.Write("small", S);
    writer.Write("normal", N);
    writer.Write("large", L);
  }

  #endregion

  /// <summary>
  /// Pairs an id with a slot; it overrides no equality, so the set does not merge two entries with
  /// the same id.
  /// </summary>
  private sealed class GuidIndex : ISerializable
  {
    public Guid Id { get; private set; } = Guid.Empty;
    public int Index { get; private set; } = -1;

    [DataConstructor]
    private GuidIndex() { }

    public GuidIndex(Guid id, int index)
    {
      Id = id;
      Index = index;
    }

    public void Read(IReader reader)
    {
      Id = reader.ReadGuid("guid");
      Index = reader.ReadInt32("index");
    }

    public void Write(IWriter writer)
    {
      writer.WriteGuid("guid", Id);
      writer.WriteInt32("index", Index);
    }
  }
}
