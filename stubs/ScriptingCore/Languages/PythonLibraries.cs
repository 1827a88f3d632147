// Stands in for the scripting runtime's Python libraries: a stored Python module and its sources in memory.
using Rhino.Runtime.Code.Languages;
using System;

namespace Rhino.Runtime.Code.Languages.PythonNet
{
  public abstract class PythonModule : LanguageStoredLibrary
  {
    protected PythonModule(LanguageSpec pythonSpec, Uri uri) : base(pythonSpec, uri) { }
  }

  public abstract class PythonSourceModule : LanguageSourceLibrary
  {
    protected PythonSourceModule(LanguageSpec pythonSpec, ILanguageLibrary library) : base(pythonSpec, library) { }
  }
}
