using System;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.GH;

/// <summary>
/// This is required by all OUTPUT <see cref="GH_Goo{ScriptValue}"/>.
/// </summary>
public interface IScriptValue
{
  /// <summary> Overwrite the current <see cref="LanguageSpec"/>. </summary>
  LanguageSpec LanguageSpec { get; set; }
  /// <summary> This forwards the <see cref="Uri"/> write to the <see cref="IScriptObject"/> for saving. </summary>
  Uri? Uri { get; }
}

/// <summary> This is required by all <see cref="ScriptEditor"/>. </summary>
public interface IScriptObject
{
  /// <summary> Returns the <see cref="ScriptStorage.Id"/> of the <see cref="IScriptObject"/>. </summary>
  Guid Id { get; }
  /// <summary> Returns the <see cref="ScriptStorage.Base"/> of the <see cref="IScriptObject"/>. </summary>
  Uri Base { get; }
  /// <summary> Returns the displayname. </summary>
  string Name { get; }
  /// <summary> Returns the parameters to replace the defaults of this object. </summary>
  ScriptParams Inputs { get; }
  /// <summary> Returns the outputs to replace the defaults of this object. </summary>
  ScriptParams Outputs { get; }

  /// <summary> Runs the <see cref="GH_DocumentObject.ExpireSolution"/> with the defined <see cref="BuildKind"/>. </summary>
  void ReCompute(BuildKind kind);
  /// <summary> Redraws the GH viewport. </summary>
  void ReDraw();

  /// <summary> Adds a message to the omniscient list. </summary>
  void AddInfoMessage(string message);
  /// <summary> Adds a warning to the omniscient list. </summary>
  void AddWarningMessage(string message);
  /// <summary> Adds an error to the omniscient list. Usually stops the execution. </summary>
  void AddErrorMessage(string message);
  /// <summary> Adds a faulting exception message to the omniscient list. Usually stops the execution. </summary>
  void AddExceptionMessage(string message, Exception exception);

  /// <summary> Clears the omniscient list of messages. </summary>
  void ClearMessages();

  /// <summary> Causes GH to mark the document as modified, when the stored code changed. </summary>
  void Modify();
  /// <summary> Causes GH to mark the document as modified if no default <see cref="IStorage"/> is available. </summary>
  void Save();
}
