using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.GH;

/// <summary> A script component as a script: its identity, texts, language, parameters and shared libraries. </summary>
public interface IScriptComponent
{
  Guid Id { get; }
  /// <summary> The base the component's script storages are made under. </summary>
  Uri Base { get; }
  string Name { get; set; }
  string NickName { get; set; }
  string Description { get; set; }
  LanguageSpec LanguageSpec { get; set; }
  string Text { get; set; }
  Uri Uri { get; }
  bool MarshInputs { get; set; }
  bool MarshOutputs { get; set; }
  bool MarshGuids { get; set; }
  IEnumerable<IScriptParameter> Inputs { get; }
  IEnumerable<IScriptParameter> Outputs { get; }
  /// <summary> The libraries passed into the component, compiled with its script. </summary>
  IEnumerable<ILanguageLibrary> SharedLibraries { get; }
}
