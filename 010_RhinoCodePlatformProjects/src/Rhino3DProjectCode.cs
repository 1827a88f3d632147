/*
 * Wraps one script entry of a Rhino3D project and turns it into a runnable Code object through the
 * registered language. The public constructors that take a URI or an ICode run InitCode, which can
 * raise the language spec, sets CanExecute and detects binary Grasshopper 1 archives. CreateCode
 * loads from the URI when there is one, and otherwise from GetStorageState, which decodes the
 * base64 Text. ToggleSupported and m_originalExposure share state: the exposure in place is saved
 * when the code is marked unsupported and restored when it is marked supported again.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Diagnostics;

using RhinoCodePlatform.GH;

using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.UI;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents an instance of Rhino3D project <see cref="ProjectCode"/>.
/// </summary>
[DataSerializer(typeof(Rhino3DCodeConverter))]
public class Rhino3DProjectCode : ProjectCode
{
  /// <summary>
  /// Gets the <see cref="LanguageSpec"/> associated with RhinoScript.
  /// </summary>
  public static LanguageSpec RhinoScriptSpec { get; } = new LanguageSpec("*.*.rhinoscript");

  /// <summary>
  /// Gets whether the <see cref="ProjectCode"/> is a binary format.
  /// </summary>
  public bool IsBinarySource { get; private set; }

  /// <summary>
  /// Gets whether the <see cref="ProjectCode"/> is a Grasshopper format.
  /// </summary>
  public bool IsGrasshopper => ScriptSpecs.Grasshopper.Matches(LanguageSpec);

  /// <summary>
  /// Gets whether the <see cref="ProjectCode"/> is a Grasshopper 1.0 (legacy) format.
  /// </summary>
  public bool IsGrasshopper1 => ScriptSpecs.Grasshopper1.Matches(LanguageSpec);

  #region Code

  public override Code CreateCode()
  {
    // A missing language and a language whose runtime reports errors both throw, so a Code object
    // is only built once a working language is found.
    if (RhinoCode.Languages.QueryLatest(LanguageSpec) is not { } language)
    {
      throw new LanguageException(
        string.Format(Localization.LocalizeString("Can not determine code language for {0}", 25), this));
    }
    else if (language.Status.IsErrored)
    {
      throw new LanguageException(
        Localization.LocalizeString("Language runtime initialization has errors", 26));
    }
    else
    {
      var code = language.CreateCode(Id);

      // URI-backed entries load from their storage site, and entries with no URI load the embedded
      // text.
      if (HasUri())
        code.Load(Uri.GetStorage());
      else
        code.Load(GetStorageState());

      // Title and environment are applied after loading.
      code.SetTitle(this);
      code.SetEnviron(this);

      return code;
    }
  }

  #endregion

  #region Lifecycle

  [DataConstructor]
  protected Rhino3DProjectCode() { }
  public Rhino3DProjectCode(Uri uri, string title) : base(uri, title) => InitCode();
  public Rhino3DProjectCode(Uri uri) : base(uri) => InitCode();
  public Rhino3DProjectCode(ICode code) : base(code) => InitCode();
  /// <summary>
  /// Copies IsBinarySource directly and does not run InitCode, so a clone neither queries languages
  /// nor reopens the archive.
  /// </summary>
  public Rhino3DProjectCode(Rhino3DProjectCode code) : base(code)
  {
    IsBinarySource = code.IsBinarySource;
  }

  /// <summary>
  /// Sets code exposure property for a specific project type.
  /// </summary>
  public virtual void SetExposure(Rhino3DProject project) { }

  /// <summary>
  /// Creates a <see cref="Rhino3DProjectCode"/> copy of this instance.
  /// </summary>
  /// <returns>The created copy.</returns>
  public override ProjectCode Clone() => new Rhino3DProjectCode(this);

  public override bool TryDiagnose(out Diagnosis diagnosis)
  {
    diagnosis = null;
    var diagnostics = new List<Diagnostic>();

    // No warning is raised for a null or relative URI, because TryUriExists returns false for
    // those.
    if (TryUriExists(Uri, out bool uriExists) && !uriExists)
    {
      diagnostics.Add(new Diagnostic
      (
        severity: DiagnosticSeverity.Warning,
        message: Localization.LocalizeString("Script file is missing", 27)
      ));
    }

    if (ProjectCodeExposure.Unsupported == Exposure)
    {
      diagnostics.Add(new Diagnostic
      (
        severity: DiagnosticSeverity.Warning,
        message: Localization.LocalizeString("Script is unsupported for selected build target", 28)
      ));
    }

    // Returns true only when at least one warning was collected; otherwise diagnosis stays null.
    if (diagnostics.Any())
    {
      diagnosis = new Diagnosis(diagnostics);
      return true;
    }

    return false;
  }

  #endregion

  #region IO

  protected StorageState GetStorageState()
  {
    StorageState state;
    // The extension of this name follows IsBinarySource: .gh for binary content, .ghx otherwise.
    var uri = new Uri(IsBinarySource ? "file:///script.gh" : "file:///script.ghx");
    // Text is decoded as base64; without text the content is loaded from the URI's storage.
    if (HasText())
      state = new StorageState(uri, StorageData.FromBase64(Text));
    else
      state = Uri.GetStorage().Load();

    return state;
  }

  public override void Read(IReader reader)
  {
    base.Read(reader);
    ReadText(reader);

    // As InitCode does; a code whose language is not registered is read as not executable.
    CanExecute = RhinoCode.Languages.QueryLatest(LanguageSpec) is { } language && language.Capabilities.CanExecute;

    // The flag is present only when Write stored it, and a missing flag leaves the current value
    // in place.
    if (reader.TryReadBoolean("binary", out bool binary))
      IsBinarySource = binary;

    InitBinarySource();
  }

  public override void Write(IWriter writer)
  {
    base.Write(writer);
    WriteText(writer);

    // Only embedded binary sources write the flag, because URI-backed sources have it worked out
    // again from the file by InitBinarySource.
    if (!HasUri() && IsBinarySource)
      writer.WriteBoolean("binary", IsBinarySource);
  }

  #endregion

  #region Events

  public event Rhino3DProjectCodeChangedHandler Changed;

  protected virtual void OnCodeChanged() => Changed?.Invoke(Id);

  #endregion

  #region Implementation

  protected virtual void InitCode()
  {
    if (RhinoCode.Languages.TryQuerySpec(this, out var languageSpec))
    {
      // The spec only moves upward: a queried spec that does not compare greater is ignored.
      if (languageSpec > LanguageSpec)
        LanguageSpec = languageSpec;
    }

    CanExecute = GetLanguage().Capabilities.CanExecute;

    InitBinarySource();
  }

  protected void InitBinarySource()
  {
    if (IsGrasshopper1 && HasUri())
    {
      // GetValueOrDefault turns an undetermined result into false.
      IsBinarySource = RhinoCodePlatform.GH1.IO.GH_ArchiveIO.IsBinaryArchive(Uri).GetValueOrDefault();
    }
  }

  protected void ToggleSupported(bool supported)
  {
    if (supported)
    {
      // Example: when Exposure is X, ToggleSupported(false) saves X and sets Unsupported, and a
      // second false call changes nothing, so X is kept; ToggleSupported(true) then restores X and
      // clears the saved value.
      if (Exposure is ProjectCodeExposure.Unsupported)
      {
        // With no saved value, this falls back to the enum's default.
        Exposure = m_originalExposure.GetValueOrDefault();
        m_originalExposure = null;
      }
    }
    else
    {
      if (Exposure is not ProjectCodeExposure.Unsupported)
      {
        m_originalExposure = Exposure;
        Exposure = ProjectCodeExposure.Unsupported;
      }
    }
  }

  protected ProjectCodeExposure? m_originalExposure = null;

  private static bool TryUriExists(Uri uri, out bool exists)
  {
    exists = false;
    // URIs with the base scheme count as existing without a lookup.
    if (uri?.IsAbsoluteUri != true) return false;
    else if (uri.Scheme == RhinoCode.Base.Scheme) exists = true;
    else exists = RhinoCode.StorageSites.Exists(uri);
    return true;
  }

  #endregion
}
