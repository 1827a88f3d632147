using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using RhinoCodePlatform.GH.Display;

namespace RhinoCodePlatform.GH1;

/// <summary> A script as stored in a node-editor document, with what a built component shows. </summary>
public interface IScriptArchive : ISerializable
{
  Guid Id { get; }
  /// <summary> Where the script comes from. </summary>
  Uri Base { get; }
  string Name { get; set; }
  string NickName { get; set; }
  string Description { get; set; }
  string SubCategory { get; set; }
  ScriptExposure Exposure { get; set; }
  ScriptImageSet Image { get; set; }

  LanguageSpec LanguageSpec { get; }
  string Text { get; }
  bool HasScript { get; }
  /// <summary> True when the script is a whole document run with contextual inputs and outputs. </summary>
  bool IsContextual { get; }

  IEnumerable<IScriptParameter> Inputs { get; }
  IEnumerable<IScriptParameter> Outputs { get; }
}
