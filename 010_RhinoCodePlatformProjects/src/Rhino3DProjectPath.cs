/*
 * Project path entry for Grasshopper files that adds only constructors forwarding to ProjectPath
 * and a missing-file diagnostic.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;

using Rhino.Runtime.Code.Diagnostics;

using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.UI;


using System;

namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents a <see cref="ProjectPath"/> associated with a Rhino3D specific Grasshopper file.
/// </summary>
public sealed class Rhino3DProjectPath : ProjectPath
{
  #region Constructors

  public Rhino3DProjectPath
  (
    Guid id,
    Uri uri,
    bool readOnly = false,
    bool readOnlyCollection = false
  )
  : base(id, uri, readOnly, readOnlyCollection)
  { }

  public Rhino3DProjectPath
  (
    Guid id,
    Uri uri,
    LanguageSpec languageSpec,
    bool readOnly = false,
    bool readOnlyCollection = false
  )
  : base(id, uri, languageSpec, readOnly, readOnlyCollection)
  { }

  // Paths of the project's tree: a folder, and one the project makes up itself (the editable project's paths).
  public Rhino3DProjectPath(Guid id, Uri uri, LanguageSpec languageSpec, bool isDirectory, bool isSpecial, bool readOnly = false)
  : base(id, uri, languageSpec, isDirectory, isSpecial, readOnly)
  { }

  /// <summary>
  /// Passes a null language spec to the base.
  /// </summary>
  public Rhino3DProjectPath(Guid id, Uri uri, bool isDirectory, bool isSpecial, bool readOnly = false)
  : base(id, uri, null, isDirectory, isSpecial, readOnly)
  { }

  #endregion

  public override bool TryDiagnose(out Diagnosis diagnosis)
  {
    diagnosis = null;

    // Warns only for an absolute URI that cannot be found; base-scheme URIs count as present, and
    // a null or relative URI returns false with a null diagnosis.
    if (TryUriExists(Uri, out bool exists) && !exists)
    {
      diagnosis = new Diagnosis(new Diagnostic
      (
        severity: DiagnosticSeverity.Warning,
        message: Localization.LocalizeString("Grasshopper file is missing", 29)
      ));
      return true;
    }

    return false;
  }

  /// <summary>
  /// Returns false when existence cannot be checked, and otherwise returns true with the lookup
  /// result in exists.
  /// </summary>
  private bool TryUriExists(Uri uri, out bool exists)
  {
    exists = false;
    if (uri?.IsAbsoluteUri != true) return false;
    else if (uri.Scheme == RhinoCode.Base.Scheme) exists = true;
    else exists = RhinoCode.StorageSites.Exists(uri);
    return true;
  }
}
