// Stands in for the host SDK's native thumbnail list contracts (callers so far only name them).
namespace Rhino.UI.Controls.ThumbnailUI
{
  interface IRhRdkThumbnailList
  {
  }

  interface IRhRdkContentEditorThumbnailList : IRhRdkContentThumbnailList
  {
  }
}
