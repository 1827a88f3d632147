// Stands in for the host SDK's data-source ids and change notices of the content UI (Rhino.UI.Controls.DataSource).
using System;

namespace Rhino.UI.Controls.DataSource
{
  /// <summary>The ids of the data providers a content view model reads and writes.</summary>
  public static class ProviderIds
  {
    public static readonly Guid NullGuid = Guid.Empty;
    public static readonly Guid ContentSelection = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a01");
    public static readonly Guid ContentLookup = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a02");
    public static readonly Guid ContentParam = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a03");
    public static readonly Guid ContentDatabase = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a04");
    public static readonly Guid ContentDisplayCollection = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a05");
    public static readonly Guid LinearWorkflow = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a06");
    public static readonly Guid PreviewSettings = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a07");
    public static readonly Guid ContentPreviewRendered = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a08");
    public static readonly Guid ContentEditorSettings = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a09");
    public static readonly Guid ContentUpdatePreview = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a0a");
    public static readonly Guid ContentUpdatePreviewMarkersEventInfo = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a0b");
    public static readonly Guid NewContentControlAssignBy = new Guid("6d1c6a38-1e21-4a49-9b4b-0b6f3d7c2a0c");
  }

  /// <summary>Which provider's data changed, and the native event data that tells how.</summary>
  public class EventInfoArgs : EventArgs
  {
    public EventInfoArgs(Guid dataType, IntPtr eventInfoPtr)
    {
      DataType = dataType;
      EventInfoPtr = eventInfoPtr;
    }

    public Guid DataType { get; }
    public IntPtr EventInfoPtr { get; }
  }
}
