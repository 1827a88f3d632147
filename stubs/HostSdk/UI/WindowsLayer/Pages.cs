// Stands in for the host's page and panel contracts (Rhino.UI): options and properties pages, the page service and the panels service the Windows layer implements.
using System;
using System.Drawing;

namespace Rhino.UI
{
  public abstract class StackedDialogPage
  {
    public virtual object PageControl => null;
  }

  public abstract class ObjectPropertiesPage
  {
    public virtual object PageControl => null;
  }

  public interface IStackedDialogPageService
  {
    IntPtr GetImageHandle(Image image, bool canBeNull);
    IntPtr GetImageHandle(Icon icon, bool canBeNull);
    bool SetNativeParent(IntPtr hwndParent, object host);
    IntPtr NativeHandle(object host);
    IntPtr GetNativePageWindow(object nativeObject, bool isRhinoPanel, bool applyPanelStyles, out object host);
    IntPtr GetNativePageWindow(object pageObject, bool isRhinoPanel, bool applyPanelStyles, out object nativeObject, out object host);
    void RedrawPageControl(object pageControl);
    bool TryGetControlMinimumSize(object controlObject, out SizeF size);
  }

  public interface IPanelsService
  {
    bool SupportedType(Type type, out string exceptionMessage);
    void DestroyNativeWindow(object host, object nativeObject, bool disposeOfNativeObject);
    void SetF1Hook(object nativeObject, EventHandler hook);
    bool CreateDockBar(object options);
    bool StartDraggingDockBar(Guid barId, Point mouseDownPoint, Point screenStartPoint);
    bool ResizeFloating(Guid barId, Size size);
    bool ToggleDocking(Guid barId);
    bool ShowDockBar(Guid barId, bool show);
    bool DockBarIdInUse(Guid barId);
    bool DockBarIsVisible(Guid barId);
    bool Float(Guid barId, Point point);
    bool UnhookDeleteAndDestroyDockBar(Guid id);
    void FactoryResetSettings();
  }
}
