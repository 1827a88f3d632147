using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects;

/// <summary>
/// A library kept in a project by proxy, stored with the project and giving back the library it stands for.
/// </summary>
public interface IProxy : ILanguageLibrary, ISerializable
{
  /// <summary>
  /// Gets the library this proxy stands for.
  /// </summary>
  ILanguageLibrary GetLibrary();
}
