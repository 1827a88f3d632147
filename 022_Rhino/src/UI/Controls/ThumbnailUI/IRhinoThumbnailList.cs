/*
 * Declares two thumbnail-list contracts. The first extends IRhRdkThumbnailList with a settings
 * path, a search pattern, appearance handling and lookup of content by thumb id. The second adds
 * height, visibility, colour, a view model, tree mode and units display on top of
 * IRhRdkContentEditorThumbnailList.
 */
using System;
using System.Drawing;

namespace Rhino.UI.Controls.ThumbnailUI
{
  interface IRhRdkContentThumbnailList : IRhRdkThumbnailList
  {
    void SetSettingsPath(string w);

    void SetSearchPattern(string w);

    void SaveMetaDataToDocument();

    Render.PreviewAppearance SelectedAppearance();

    bool PropagateSelectedAppearance();

    Render.RenderContent ContentFromThumbId(ref Guid uuidThumb);
  }

  internal interface IThumbnailList : IRhRdkContentEditorThumbnailList
  {
    int Height { get; }

    bool Hidden { get; }

    Color BackgroundColor { get; set; }

    RdkThumbnaillistViewModel ViewModel { get; }

    bool TreeModeOnly { get; set; }
    void ViewModelActivated();

    void ParentSet();

    bool ShowUnits { get; set; }
  }
}
