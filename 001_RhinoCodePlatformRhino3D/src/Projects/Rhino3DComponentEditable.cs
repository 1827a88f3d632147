/*
 * Wraps one script archive from an editable component source as a piece of project code. Its
 * title, nickname, description, subcategory, exposure and icon setters write straight into that
 * archive, so edits change the script itself. SetExposure reads the project's target host version
 * and marks the item unsupported when the project does not accept its language, or when the script
 * uses the additional-menu API on a host below 8.13. TryDiagnose reports that API case as an
 * error. OnEdited hands the archive back to the source and raises its change event.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.UI;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Rhino3D.Projects.Editors;

namespace RhinoCodePlatform.Rhino3D.Projects;

public class Rhino3DComponentEditable : Rhino3DProjectCode
{
  private static readonly HostVersionSpec s_anyRhino = new(8);
  private static readonly HostVersionSpec s_rhinoWithAdditionalMenuAPI = new(8, 13);

  protected readonly Rhino3DComponentSourceEditable m_source;
  protected readonly IScriptArchive m_script;
  protected bool m_definitelySupported;

  public new string? Title
  {
    get => base.Title;
    set
    {
      base.Title = value;
      // The archive name is read back from base.Title after assignment, so it matches whatever the
      // base setter stored.
      m_script.Name = base.Title!;
    }
  }

  public string? Nickname
  {
    get => m_script.NickName;
    set => m_script.NickName = value;
  }

  public string? Description
  {
    get => m_script.Description;
    set => m_script.Description = value;
  }

  public string? SubCategory
  {
    get => m_script.SubCategory;
    set
    {
      m_script.SubCategory = value;
      // An empty or null subcategory falls back to the source title, so after this setter the
      // archive does not keep an empty subcategory.
      if (string.IsNullOrEmpty(m_script.SubCategory))
        m_script.SubCategory = m_source.Title;
    }
  }

  public ScriptExposure ScriptExposure
  {
    get => m_script.Exposure;
    set
    {
      m_script.Exposure = value;
      ProjectCodeExposure? exposure = value switch
      {
        ScriptExposure.Primary => ProjectCodeExposure.Primary,
        ScriptExposure.Secondary => ProjectCodeExposure.Secondary,
        _ => null
      };

      // Only Primary and Secondary map to a project exposure, and the project exposure is raised
      // only while it is still below Visible. An item that is already visible keeps its current
      // exposure.
      if (exposure.HasValue && Exposure < ProjectCodeExposure.Visible)
        Exposure = exposure.Value;
    }
  }

  public Rhino.Runtime.Code.Display.ImageSet Image
  {
    get => m_script.Image;
    set => m_script.Image = new ScriptImageSet(value, RenderedSet.Empty);
  }

  public override Code CreateCode() =>
    ResetCodeId(m_source.CreateCode(), Id);

  public Rhino3DComponentEditable(Rhino3DComponentSourceEditable source, IScriptArchive script)
    : base(source)
  {
    m_source = source;
    m_script = script;
    Id = script.Id;
    LanguageSpec = script.LanguageSpec;
    Text = script.Text;
    Uri = script.Base;
    base.Title = script.Name;
    if (string.IsNullOrEmpty(m_script.SubCategory))
      SubCategory = m_source.Title;
    IsReadOnly = true;
    // This is assigned last so the exposure mapping runs after the archive and subcategory are
    // loaded.
    ScriptExposure = script.Exposure;
  }

  public Rhino3DComponentEditable(Rhino3DComponentEditable component)
    : this(component.m_source, component.m_script)
  {
  }

  public override void SetExposure(Rhino3DProject project)
  {
    var hostSpec = project.Settings.BuildTarget.Host.Version;
    // For example, a 8.13 target sets this flag. A plain 8 target counts as "any 8" and does not
    // make the item unsupported, but TryDiagnose still reports the error for it. A 8.10 target
    // with the API in the script gives requires8_13 and is unsupported.
    m_definitelySupported = hostSpec >= s_rhinoWithAdditionalMenuAPI;
    bool is8_0 = hostSpec == s_anyRhino;
    bool requires8_13 = HasAdditionalMenuAPI && !m_definitelySupported && !is8_0;
    bool supported = project.GetSupportedComponentSpecs().Matches(LanguageSpec) && !requires8_13;
    ToggleSupported(supported);
  }

  public override bool TryDiagnose(out Diagnosis? diagnosis)
  {
    diagnosis = null;
    var diagnosed = base.TryDiagnose(out Diagnosis? baseDiagnosis);
    if (HasAdditionalMenuAPI && !m_definitelySupported)
    {
      List<Diagnostic> diagnostics = [
        new Diagnostic(
          DiagnosticSeverity.Error,
          Localization.LocalizeString("Script is using \"AppendAdditionalMenuItems\" API only available in Rhino 8.13 and newer", 17)
          ),
      ];
      // The API error comes first and any base diagnostics follow it.
      if (baseDiagnosis is not null)
        diagnostics.AddRange(baseDiagnosis);
      baseDiagnosis = new Diagnosis(diagnostics);
      diagnosed = true;
    }
    if (diagnosed)
    {
      diagnosis = baseDiagnosis!;
      return true;
    }
    return false;
  }

  public void OnEdited()
  {
    m_source.SetScriptData(m_script);
    m_source.OnEdited();
  }

  /// <summary>
  /// This is a plain substring test, so the name also matches inside comments or strings.
  /// </summary>
  bool HasAdditionalMenuAPI => m_script!.Text.Contains("AppendAdditionalMenuItems");

  public override bool CanEdit<TWidget>()
  {
    // Only TableLayout itself or one of its base types qualifies.
    return typeof(TWidget).IsAssignableFrom(typeof(TableLayout));
  }

  public override ITemplateEditContext? Edit<TWidget>(ILibrary library, EditorTheme theme)
  {
    if (typeof(Control).IsAssignableFrom(typeof(TWidget)))
    {
      // Null is returned unless the widget type derives from Control and the library is a
      // Rhino3DProject.
      if (library is Rhino3DProject project)
        return new ComponentEditContext(project, this, theme);
    }
    return null;
  }
}
