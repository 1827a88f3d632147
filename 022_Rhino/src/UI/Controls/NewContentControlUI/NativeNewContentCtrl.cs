/*
 * Declares the new-content control contracts without implementing them. INewContentCtrl adds
 * height, visibility, background colour, its view model and setting a selection to the window and
 * native-backing contracts. IRhRdkNewContentCtrl lists the control's operations on instance ids,
 * buttons, the context menu, drop-down thumbnails, creating and editing content, and
 * notifications.
 */
using System;
using System.Drawing;

using Rhino.Render.DataSources;
using Rhino.Render;

namespace Rhino.UI.Controls.NewContentControlUI
{
  interface INewContentCtrl : IRhRdkNewContentCtrl, IWindow, IHasCppImplementation, IDisposable
  {
    int Height { get; }

    bool Hidden { get; }

    Color BackgroundColor { get; set; }

    RdkNewContentCtrlViewModel ViewModel { get; }
    void ViewModelActivated();

    bool SetSelection(RenderContentCollection content_array);
  }
  
  interface IRhRdkNewContentCtrl
  {
    /// <summary>
    /// A single instance id travels as a Variant and several as an InstanceIdArray; both setters
    /// take a flag that says whether to notify.
    /// </summary>
    Variant InstanceId();
    bool SetInstanceId(Variant vInstance, bool bNotify);

    bool GetInstanceIdArray(InstanceIdArray aInstanceOut);
    bool SetInstanceIdArray(InstanceIdArray aInstance, bool bNotify);

    bool HarvestOnCreateNew();
    void SetHarvestOnCreateNew(bool bHarvest);

    void SetButtonGap(int iDU);

    bool ShowButtons();
    void SetShowButtons(bool bShow);

    bool ShowContextMenu();
    void SetShowContextMenu(bool bShow);

    bool ShowNewButtonInDropDown();
    void SetShowNewButtonInDropDown(bool bShow);

    bool PrepareDropDownThumbs();

    bool IsEmpty();

    bool IsDropDownThumbsOpen();

    bool IsEditEnabled(RenderContent c);

    bool OpenContextMenu(Point point);
    bool OpenDropDownThumbs();
    bool CloseDropDownThumbs();

    void SetSendNotifications(bool b);

    bool CreateNewContent(uint ui);

    string Kind();

    bool ExecuteEdit();
    bool WantEditButton();

    void UpdateView();

    string DebugText();

    RhinoDoc RdkDocument();

    void OnCreateNewEnded(RhinoDoc c);

    /// <summary>
    /// Fills the caller's rectangle through ref instead of returning a new one.
    /// </summary>
    void GetThumbDropRect(ref Rectangle rectOut);

    void OnBeginContextMenu();
    void OnEndContextMenu();
  }
}
