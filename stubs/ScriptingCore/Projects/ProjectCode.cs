// Stands in for the scripting runtime's project code: one script of a project, by uri or by its embedded text, with its title, language, icon and exposure.
using System;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>How a project shows a code: codes below Utility are built into the project's plug-in (plain ones, and those shown on a primary or secondary panel), the others are not.</summary>
  public enum ProjectCodeExposure
  {
    Viewable,
    Visible,
    Secondary,
    Utility,
    Unsupported,
    /// <summary>Shown as an older script kept for compatibility.</summary>
    Legacy,
    /// <summary>Left out of the build by the user.</summary>
    Excluded,
    Regular = Viewable,
    Included = Viewable,
    Primary = Visible,
  }

  public abstract class ProjectCode : ISerializable, ICode
  {
    /// <summary>As a code: the embedded text, and no parameters of its own.</summary>
    Text.TextContainer ICode.Text => new Text.TextContainer(HasText() ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Text)) : string.Empty);
    System.Collections.Generic.IEnumerable<Execution.Param> ICode.Inputs => Enumerable.Empty<Execution.Param>();
    System.Collections.Generic.IEnumerable<Execution.Param> ICode.Outputs => Enumerable.Empty<Execution.Param>();

    public Guid Id { get; set; } = Guid.NewGuid();
    public Uri Uri { get; set; }
    public string Title { get; set; }
    public LanguageSpec LanguageSpec { get; set; } = LanguageSpec.Any;
    public Guid EnvironId { get; set; }
    public ImageSet Image { get; set; } = ImageSet.Empty;
    public ProjectCodeExposure Exposure { get; set; }
    public bool CanExecute { get; set; }
    /// <summary>The embedded source (base64 of its bytes) of a code kept without a uri.</summary>
    public string Text { get; set; }

    protected ProjectCode() { }

    protected ProjectCode(Uri uri, string title)
    {
      Uri = uri;
      Title = title;
    }

    protected ProjectCode(Uri uri) : this(uri, uri?.GetEndpointTitle()) { }

    protected ProjectCode(ICode code) : this(code.Uri, code.Title)
    {
      LanguageSpec = code.LanguageSpec;
      EnvironId = code.EnvironId;
    }

    protected ProjectCode(ProjectCode code)
    {
      Id = code.Id;
      Uri = code.Uri;
      Title = code.Title;
      LanguageSpec = code.LanguageSpec;
      EnvironId = code.EnvironId;
      Image = code.Image;
      Exposure = code.Exposure;
      CanExecute = code.CanExecute;
      Text = code.Text;
    }

    public bool HasUri() => Uri is not null;

    bool m_readOnly;

    /// <summary>A code marked read-only, or whose file is.</summary>
    public bool IsReadOnly
    {
      get => m_readOnly || HasUri() && Uri.IsAbsoluteUri && Uri.IsFile && System.IO.File.Exists(Uri.LocalPath) && new System.IO.FileInfo(Uri.LocalPath).IsReadOnly;
      set => m_readOnly = value;
    }
    public bool HasText() => !string.IsNullOrEmpty(Text);
    public bool HasTitle() => !string.IsNullOrEmpty(Title);

    public bool EqualsUri(ICode code) => HasUri() && Uri.Equals(code?.Uri);

    public ILanguage GetLanguage() => RhinoCode.Languages.QueryLatest(LanguageSpec) ?? throw new LanguageMissingException(LanguageSpec);

    public abstract ProjectCode Clone();

    public abstract Code CreateCode();

    /// <summary>Gives the created code the id of this project code.</summary>
    protected static Code ResetCodeId(Code code, Guid id)
    {
      code.Id = id;
      return code;
    }

    /// <summary>Whether the code offers an editor of its template in a widget of the type.</summary>
    public virtual bool CanEdit<TWidget>() => false;

    /// <summary>The editor of the code's template within the library (its project); the plain code offers none.</summary>
    public virtual Editing.ITemplateEditContext Edit<TWidget>(ILibrary library, Editing.EditorTheme theme) =>
      throw new NotSupportedException($"{this} has no template editor");

    public virtual bool TryDiagnose(out Diagnosis diagnosis)
    {
      diagnosis = null;
      return false;
    }

    /// <summary>A copy whose uri is relative to the location when the location holds it.</summary>
    public ProjectCode ToRelativeCode(Uri location)
    {
      var code = Clone();
      if (HasUri() && Uri.IsAbsoluteUri && location.IsBaseOf(Uri))
        code.Uri = location.GetRelativeUri(Uri);
      return code;
    }

    /// <summary>A copy whose relative uri is made absolute against the location.</summary>
    public ProjectCode ToAbsoluteCode(Uri location)
    {
      var code = Clone();
      if (HasUri() && !Uri.IsAbsoluteUri)
        code.Uri = new Uri(location, Uri);
      return code;
    }

    protected void ReadText(IReader reader)
    {
      if (reader.TryReadString("text", out var text))
        Text = text;
    }

    protected void WriteText(IWriter writer)
    {
      if (HasText())
        writer.WriteString("text", Text);
    }

    public virtual void Read(IReader reader)
    {
      if (reader.TryReadGuid("id", out var id)) Id = id;
      if (reader.TryReadString("uri", out var uri)) Uri = new Uri(uri, UriKind.RelativeOrAbsolute);
      if (reader.TryReadString("title", out var title)) Title = title;
      if (reader.TryRead<LanguageSpec>("language", out var spec)) LanguageSpec = spec;
      if (reader.TryReadEnum("exposure", out ProjectCodeExposure exposure)) Exposure = exposure;
      if (reader.TryRead<ImageSet>("image", out var image)) Image = image;
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteGuid("id", Id);
      if (HasUri()) writer.WriteString("uri", Uri.OriginalString);
      writer.WriteString("title", Title);
      writer.Write("language", LanguageSpec);
      if (Exposure != ProjectCodeExposure.Viewable) writer.WriteEnum("exposure", Exposure);
      if (Image.HasImage) writer.Write("image", Image);
    }

    public override string ToString() => Title ?? Uri?.ToString() ?? Id.ToString();
  }

  public static class ProjectCodeExtensions
  {
    /// <summary>The spec of a project code by its uri's extension.</summary>
    public static bool TryQuerySpec(this LanguageRegistry registry, ProjectCode code, out LanguageSpec spec)
    {
      spec = code.Uri is null ? null : registry.SpecOfExtension(code.Uri.GetEndpointExt());
      return spec is not null;
    }

    public static Code CreateCode(this ILanguage language, Guid id)
    {
      var code = language.CreateCode();
      code.Id = id;
      return code;
    }

    /// <summary>Loads the code's text from stored data, without a storage to store back to.</summary>
    public static void Load(this Code code, StorageState state)
    {
      code.Uri = state.Uri;
      code.Text.Set(new StorageCharData(state.Data).WithoutBOM().Characters);
    }

    public static void SetTitle(this Code code, ProjectCode projectCode) => code.Title = projectCode.Title;

    public static void SetEnviron(this Code code, ProjectCode projectCode) => code.EnvironId = projectCode.EnvironId;
  }
}
