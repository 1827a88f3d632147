// Stands in for the host SDK's content editor data providers (Rhino.Render.DataSources): the content lookup, preview settings and metadata, finished previews, editor settings and assign-by mode, held in memory; and the change notices, which point into native event data.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.UI.Controls;

namespace Rhino.Render.DataSources
{
  /// <summary>Finds the document's contents by id.</summary>
  public class RdkContentLookup
  {
    readonly IEnumerable<RenderContent> m_contents;

    public RdkContentLookup(IEnumerable<RenderContent> contents)
    {
      m_contents = contents;
    }

    public RenderContent LookUpContent(Guid id)
    {
      return m_contents.FirstOrDefault(c => c.Id == id);
    }
  }

  /// <summary>A content's preview metadata: how its preview is turned.</summary>
  public class MetaData
  {
    public MetaData(Guid contentId)
    {
      ContentId = contentId;
    }

    public Guid ContentId { get; }
    public double RotationX { get; set; }
    public double RotationY { get; set; }
    public PreviewAppearance.RotationTypes RotationType { get; set; }
  }

  public class PreviewSettings
  {
    readonly Dictionary<Guid, MetaData> m_metadata = new Dictionary<Guid, MetaData>();
    readonly Modes m_mode;
    readonly Sizes m_size;
    readonly bool m_show_units;
    readonly bool m_show_labels;

    public PreviewSettings(Modes mode, Sizes size, bool showUnits, bool showLabels)
    {
      m_mode = mode;
      m_size = size;
      m_show_units = showUnits;
      m_show_labels = showLabels;
    }

    public Modes Mode() { return m_mode; }
    public Sizes Size() { return m_size; }
    public bool ShowUnits() { return m_show_units; }
    public bool ShowLabels() { return m_show_labels; }

    public void AddMetaData(MetaData md)
    {
      m_metadata[md.ContentId] = md;
    }

    /// <summary>The metadata kept for the content, or a new one for it.</summary>
    public MetaData MetaDataForContent(RenderContent content)
    {
      MetaData md;
      return m_metadata.TryGetValue(content.Id, out md) ? md : new MetaData(content.Id);
    }
  }

  /// <summary>A preview the renderer finished: the job it answers and the image.</summary>
  public class ContentPreviewRendered
  {
    readonly PreviewJobSignature m_signature;
    readonly Bitmap m_dib;

    public ContentPreviewRendered(PreviewJobSignature signature, Bitmap dib)
    {
      m_signature = signature;
      m_dib = dib;
    }

    public PreviewJobSignature JobSignature() { return m_signature; }
    public Bitmap Dib() { return m_dib; }
  }

  /// <summary>The settings of one content editor: which editor, which kind of content it shows, its layout.</summary>
  public class ContentEditorSettings
  {
    readonly Guid m_editor_id;
    readonly RenderContentKind m_kind;
    readonly Layouts m_layout;
    readonly Dictionary<Splitters, int> m_splitters = new Dictionary<Splitters, int>();

    public enum Layouts
    {
      Grid
    }

    public enum Splitters
    {
      Main
    }

    public ContentEditorSettings(Guid editorId, RenderContentKind kind, Layouts layout)
    {
      m_editor_id = editorId;
      m_kind = kind;
      m_layout = layout;
    }

    public Guid EditorId() { return m_editor_id; }
    public RenderContentKind Kind() { return m_kind; }
    public Layouts Layout() { return m_layout; }

    public int SplitterPos(Splitters splitter)
    {
      int pos;
      return m_splitters.TryGetValue(splitter, out pos) ? pos : 0;
    }

    public void SetSplitterPos(Splitters splitter, int pos)
    {
      m_splitters[splitter] = pos;
    }
  }

  public enum AssignBys
  {
    Object
  }

  /// <summary>How the new-content control assigns a content it makes.</summary>
  public class NewContentControlAssignBy
  {
    public AssignBys AssignBy { get; private set; }

    public void Set(AssignBys assignBy)
    {
      AssignBy = assignBy;
    }
  }

  /// <summary>The change notices below read native event data; with no native core they carry no content.</summary>
  public class ContentParamEventInfo
  {
    public enum Types
    {
      All_Changed,
      GroupId,
      Notes,
      Tags,
      Removed
    }

    public ContentParamEventInfo(IntPtr pEventInfo) { }
    public RenderContent Content() { return null; }
    public Types Type() { return default(Types); }
  }

  public class ContentDatabaseEventInfo
  {
    public enum Types
    {
      Attached,
      Detached,
      Replaced
    }

    public ContentDatabaseEventInfo(IntPtr pEventInfo) { }
    public RenderContent Content() { return null; }
    public Types Type() { return default(Types); }
  }

  public class ContentUpdatePreviewEventInfo
  {
    public ContentUpdatePreviewEventInfo(IntPtr pEventInfo) { }
    public RenderContent Content() { return null; }
  }

  public class ContentUpdatePreviewMarkersEventInfo
  {
    public ContentUpdatePreviewMarkersEventInfo(IntPtr pEventInfo) { }
    public RenderContentKind Kind() { return RenderContentKind.None; }
  }
}
