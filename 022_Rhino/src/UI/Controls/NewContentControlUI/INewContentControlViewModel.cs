/*
 * Declares the contract for a new-content control's view model. It covers thumbnail sizes and
 * display options (size, mode, shape, labels, units), and a main and a drop-down thumbnail
 * collection, each with its own preview item. It also covers preview image generation, metadata
 * saving and separate change events for the main view and the drop-down.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rhino.Render.DataSources;
using Rhino.UI.Controls.ThumbnailUI;
using System.Drawing;
using Rhino.Render;

namespace Rhino.UI.Controls.NewContentControlUI
{
  interface INewContentControlViewModel
  {
    int ThumbWidth { get; set; }
    int ThumbHeigth { get; set; }
    int DropDownThumbWidth { get; set; }
    int DropDownThumbHeigth { get; set; }

    Sizes Size { get; set; }
    Modes Mode { get; set; }
    bool ShowUnits { get; set; }
    bool ShowLabels { get; set; }
    Shapes Shape { get; set; }

    /// <summary>
    /// Write-only, matching the Selected setter of the breadcrumb view model.
    /// </summary>
    List<Guid> Selected { set; }

    ObservableCollection<InternalThumbData> Collection { get; }
    ObservableCollection<InternalThumbData> DropDownCollection { get; }

    int NmbOfSelected { get; }

    InternalThumbData PreviewInternalThumbData { get; set; }
    InternalThumbData DropDownPreviewInternalThumbData { get; set; }

    /// <summary>
    /// Besides the returned bitmap, the caller gets a second result through the ref uint. Width and
    /// height default to zero when omitted.
    /// </summary>
    Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason, ref uint rValue, int width = 0, int heigth = 0);
    void SaveMetaData(PreviewAppearance pa);

    void CreateDropDownPreviewImage(InternalThumbData thumb_data);

    void GetDropDownPreviewSettings();

    void DisplayDropDownContents();
    void ResetDropDownPreviewRequest(InternalThumbData thumb_data);

    event PropertyChangedEventHandler PropertyChanged;
    event PropertyChangedEventHandler DropDownChanged;
  }
}
