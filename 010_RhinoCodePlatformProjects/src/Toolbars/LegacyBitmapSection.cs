using System;
using System.Runtime.CompilerServices;

using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects.Toolbars;

/// <summary>
/// Defines a set of legacy bitmaps for a single visual representation of a command.
/// </summary>
public class LegacyBitmapSection : ILegacyBitmapSection, ISerializable
{
  #region constants

  /// <summary>
  /// An empty bitmap section.
  /// </summary>
  public static LegacyBitmapSection Empty { get; } = new LegacyBitmapSection();

  #endregion

  #region fields

  /// <summary>
  /// Holds the encoded bitmap bytes; it starts empty so GetData never returns null for an unread
  /// section.
  /// </summary>
  protected byte[] m_data = [];

  #endregion

  #region (con|de)structors

  /// <summary>
  /// Data constructor.
  /// </summary>
  [DataConstructor]
  private LegacyBitmapSection() {}

  /// <inheritdoc />
  public LegacyBitmapSection(ILegacyBitmapSection bitmapSection)
  {
    // Shares the other section's array rather than copying it, unless GetData returns a copy.
    m_data = bitmapSection.GetData();
  }

  #endregion

  /// <inheritdoc />
  public void AddImage(Bitmap bitmap, int index)
  {
    throw new NotImplementedException();
  }

  /// <inheritdoc />
  public virtual byte[] GetData()
  {
    return m_data;
  }

  #region serialisation

  /// <inheritdoc />
  public virtual void Read(IReader reader)
  {
    // The whole section is one unnamed base64 string; it must mirror Write exactly.
    m_data = Convert.FromBase64String(reader.ReadString());
  }

  /// <inheritdoc />
  public virtual void Write(IWriter writer)
  {
    writer.WriteString(Convert.ToBase64String(GetData()));
  }

  #endregion
}
