using System.Runtime.CompilerServices;
using Rhino.FileIO;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Memory;

namespace RhinoCodeEditor;

/// <summary>
/// Represents the changeset to be applied to a <see cref="BrowserFilter"/>
/// </summary>
public enum BrowserFilterAction
{
  /// <summary>
  /// Representative of no change
  /// </summary>
  Default = 0,
  /// <summary>
  /// Representative of including a symbol, symbols included are visible only.
  /// This action disregards exclusion identities even if they are the same identity.
  /// </summary>
  Include = 1 << 1,
  /// <summary>
  /// Representative of exclusion a symbol
  /// </summary>
  Exclude = 1 << 2
}
