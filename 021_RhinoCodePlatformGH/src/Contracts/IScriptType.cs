using System;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.GH;

/// <summary> Implemented by every script value type (scripts and script libraries) carried through Grasshopper. </summary>
public interface IScriptType
{
  /// <summary> Overwrite the current <see cref="LanguageSpec"/>. </summary>
  LanguageSpec LanguageSpec { get; set; }
  /// <summary> The <see cref="Uri"/> of the script or library. </summary>
  Uri Uri { get; }
}
