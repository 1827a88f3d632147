/*
 * Property change that carries its scope flags and a test for a given scope.
 */
namespace RhinoCodeEditor.Editor;

interface IPropertyChange<TScope> where TScope : Enum
{
  TScope Scope { get; }

  bool HasScope(TScope scope);
}
