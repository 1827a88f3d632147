namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// A browser tray whose selection may be a folder or a code; each is returned only when it is of
/// the asked type.
/// </summary>
internal interface ICodeBrowser
{
  bool TryGetSelectedPath<TPath>(out TPath path) where TPath : class;

  bool TryGetSelectedCode<TCode>(out TCode code) where TCode : class;
}
