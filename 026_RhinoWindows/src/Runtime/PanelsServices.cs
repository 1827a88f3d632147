/*
 * Implements the Windows side of Rhino.UI.IPanelsService. It checks which panel types can be
 * hosted, tears down panel host controls and native windows on the UI thread, routes F1 presses to
 * a help hook, and creates, places and drives dock bars. Every dock bar operation after creation
 * looks the bar up by Guid through DockBar.FromDictionary, so the Guid is the only state callers
 * share with it. FactoryResetSettings stands apart and deletes one registry subtree under the
 * current user's scheme path.
 */
using Eto.Wpf.Controls;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Internal.TabPanels;
using RhinoWindows.Controls;
using RhinoWindows.Interop;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RhinoWindows.Runtime
{
  internal class PanelsServices : Rhino.UI.IPanelsService
  {
    /// <summary>
    /// Used only by StartDraggingDockBar, to drop a mouse capture held on this thread.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetCapture")]
    private static extern IntPtr GetCapture();

    [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
    private static extern bool ReleaseCapture();

    /// <summary>
    /// Accepts any interface whose simple name is IWin32Window, matched by name only. IsSubclassOf
    /// is false for FrameworkElement and Eto.Forms.Control themselves, so those exact base types
    /// are rejected. The message is set even when the result is true.
    /// </summary>
    public bool SupportedType(Type type, out string exceptionMessage)
    {
      exceptionMessage = "panelType must implement IWin32Window or be derived from System.Windows.FrameworkElement or Eto.Forms.Controls";
      return type.GetInterface("IWin32Window") is object || type.IsSubclassOf(typeof(FrameworkElement)) || type.IsSubclassOf(typeof(Eto.Forms.Control));
    }

    /// <summary>
    /// Returns at once when both arguments are null; otherwise the teardown runs through Eto's
    /// Application.Invoke on the UI thread.
    /// </summary>
    public void DestroyNativeWindow(object host, object nativeObject, bool disposeOfNativeObject)
    {
      if (host == null && nativeObject == null)
        return;

      Eto.Forms.Application.Instance.Invoke(() =>
      {
        try
        {
          // The host wins when both arguments are Windows Forms controls; nativeObject is used as
          // the control only when host is not one.
          System.Windows.Forms.Control hostControl = host as System.Windows.Forms.Control ?? nativeObject as System.Windows.Forms.Control;
          if (hostControl is object)
          {
            if (hostControl is WpfElementHost hostElement)
            {
              if (hostElement.ViewModel is IDisposable vmDisposable)
                vmDisposable.Dispose();
            }
            hostControl.Visible = false;
            hostControl.Parent = null;
            if (!hostControl.IsDisposed)
              hostControl.Dispose();
            // When the disposed control was nativeObject itself, clearing the flag keeps the last
            // step from disposing it a second time.
            if (object.ReferenceEquals(hostControl, nativeObject))
              disposeOfNativeObject = false;
          }
          else
          {
            // With no Windows Forms control, a nativeObject that exposes a Win32 handle has its
            // window destroyed, but only while IsWindow still reports the handle as live.
            var window = nativeObject as System.Windows.Forms.IWin32Window;
            if (window is object && RhinoWindows.Interop.UnsafeNativeMethods.IsWindow(window.Handle))
              RhinoWindows.Interop.UnsafeNativeMethods.DestroyWindow(window.Handle);
          }
          if (disposeOfNativeObject)
          {
            if (nativeObject is IDisposable disposable)
              disposable.Dispose();
          }
        }
        catch (Exception ex)
        {
          // Failures are not rethrown; the message and stack trace of each exception in the inner
          // chain go to debug output.
          Exception e = ex;
          while (e is object)
          {
            System.Diagnostics.Debug.WriteLine(e.Message);
            System.Diagnostics.Debug.WriteLine(e.StackTrace);
            e = e.InnerException;
          }
        }
      });
    }

    /// <summary>
    /// Does nothing for a null object, a null hook, or a type outside the three checked kinds.
    /// Windows Forms is tested before WPF and Eto, and the hook receives nativeObject with empty
    /// args, not the event's sender. Handlers are added on every call, so two calls fire the hook
    /// twice per F1 press.
    /// </summary>
    public void SetF1Hook(object nativeObject, EventHandler hook)
    {
      if (nativeObject is null || hook is null)
        return;
      if (nativeObject is System.Windows.Forms.Control c)
      {
        c.KeyDown += (sender, args) =>
        {
          if (args.KeyCode == System.Windows.Forms.Keys.F1)
          {
            hook(nativeObject, EventArgs.Empty);
          }
        };
      }
      else if (nativeObject is FrameworkElement fe)
      {
        fe.KeyDown += (sender, args) =>
        {
          if (args.Key == Key.F1)
          {
            hook(nativeObject, EventArgs.Empty);
          }
        };
      }
      else if (nativeObject is Eto.Forms.Control ec)
      {
        ec.KeyDown += (sender, args) =>
        {
          if (args.Key == Eto.Forms.Keys.F1)
          {
            hook(nativeObject, EventArgs.Empty);
          }
        };
      }
    }

    /// <summary>
    /// Returns false without creating anything when optionsObject is not a ControlBarCreateOptions,
    /// and throws when its Id is empty.
    /// </summary>
    public bool CreateDockBar(object optionsObject)
    {
      var rc = false;

      var options = optionsObject as ControlBarCreateOptions;

      if(options != null)
      {
        var id = options.Id;
        if (id == Guid.Empty)
        {
          throw new ArgumentNullException("Id");
        }

        var dockbar = new TabPanelDockBar(options, id);

        // Docked size
        if (!options.DockedSize.IsEmpty)
        {
          // Any other location leaves both stored sizes untouched.
          switch (options.ControlLocation)
          {
            case ControlBarDockLocation.left:
            case ControlBarDockLocation.right:
              dockbar.Sizes.DockedRightOrLeft = options.DockedSize;
              break;
            case ControlBarDockLocation.top:
            case ControlBarDockLocation.bottom:
              dockbar.Sizes.DockedTopOrButtom = options.DockedSize;
              break;
          }
        }

        var dockBarOptions = new RhinoWindows.Controls.DockBarCreateOptions
        {
          Visible = options.Visible,
          FloatPoint = options.FloatPoint,
          DockLocation = options.ControlLocation,
          DockStyle = options.ControlStyle
        };

        // Saved placement info overrides visibility, float point and location. A floating bar maps
        // to Floating; otherwise MruDockId is cast straight to a DockBarDockLocation value.
        if (options.PlacementInfo is object)
        {
          dockBarOptions.Visible = options.PlacementInfo.Visible;
          dockBarOptions.DockLocation = options.PlacementInfo.Floating ? RhinoWindows.Controls.DockBarDockLocation.Floating : (RhinoWindows.Controls.DockBarDockLocation)options.PlacementInfo.MruDockId;
          dockBarOptions.FloatPoint= options.PlacementInfo.MruFloatPos;
        }

        // IMPORTANT: This will break the splitter movement positions
        // So set it to hidden and then shown later
        bool visible = dockBarOptions.Visible;
        dockBarOptions.Visible = false;
        rc = dockbar.Create(dockBarOptions);

        if (rc) // Created OK
        {
          if (dockBarOptions.DockLocation == RhinoWindows.Controls.DockBarDockLocation.Floating)
          {
            // The saved float position is used whenever placement info exists. Otherwise
            // FloatPoint is used, and an empty point (0,0) becomes (100,100).
            var float_point = options.PlacementInfo?.MruFloatPos ?? options.FloatPoint;
            if (float_point.IsEmpty)
              float_point = new System.Drawing.Point(100, 100);

            if (float_point.X == 0 && float_point.Y == 0)
            {
              // Use the screen of the mouse wherever it is and ignore defaults
              Rectangle area = System.Windows.Forms.Screen.FromPoint(float_point).WorkingArea;
              float_point.X = area.X + area.Width / 2;
              float_point.Y = area.Y + area.Height / 2;
            }
            RhinoWindows.Controls.DockBar.Float(dockbar.Id, float_point);
          }
          else
          {
            // Dock by location
            RhinoWindows.Controls.DockBar.Dock(dockbar.Id, dockBarOptions.DockLocation);
          }

          // The visibility captured before Create is applied only here, after the bar has been
          // floated or docked.
          if (visible)
            RhinoWindows.Controls.DockBar.Show(dockbar.Id, true);

          // The saved placement is copied field by field into a DockBarInfo and handed to the bar.
          if(options.PlacementInfo is object)
          {
            var dbInfo = new RhinoWindows.Controls.DockBarInfo
            {
              BarId = options.PlacementInfo.BarId,
              DockBar = options.PlacementInfo.DockBar,
              Docking = options.PlacementInfo.Docking,
              DpiRead = options.PlacementInfo.DpiRead,
              Floating = options.PlacementInfo.Floating,
              Horz = options.PlacementInfo.Horz,
              MruDockId = options.PlacementInfo.MruDockId,
              MruDockPos = options.PlacementInfo.MruDockPos,
              MruFloatPos = options.PlacementInfo.MruFloatPos,
              MruFloatStyle = options.PlacementInfo.MruFloatStyle,
              MruWidth = options.PlacementInfo.MruWidth,
              Position = options.PlacementInfo.Position,
              Visible = options.PlacementInfo.Visible
            };
            dockbar.SetBarInfo(dbInfo);
          }
        }
      }

      return rc;
    }

    /// <summary>
    /// Returns false for an unknown id. Any capture is released before the bar starts its drag from
    /// screenStartPoint.
    /// </summary>
    public bool StartDraggingDockBar(Guid barId, System.Drawing.Point mouseDownPoint, System.Drawing.Point screenStartPoint)
    {
      var DockBar = RhinoWindows.Controls.DockBar.FromDictionary(barId);
      if (DockBar is null)
        return false;

      if (GetCapture() != IntPtr.Zero)
        ReleaseCapture();

      DockBar.StartDrag(screenStartPoint);
      return true;
    }

    public bool ResizeFloating(Guid barId, System.Drawing.Size size)
    {
      var DockBar = RhinoWindows.Controls.DockBar.FromDictionary(barId);
      if (DockBar is null)
        return false;

      DockBar.ResizeFloating(size);
      return true;
    }

    public bool ToggleDocking(Guid barId)
    {
      var DockBar = RhinoWindows.Controls.DockBar.FromDictionary(barId);
      if (DockBar is null)
        return false;

      DockBar.ToggleDocking();
      return true;
    }

    /// <summary>
    /// Returns false for an unknown id; otherwise it passes on whatever Hide or Show returns.
    /// </summary>
    public bool ShowDockBar(Guid barId, bool show)
    {
      var DockBar = RhinoWindows.Controls.DockBar.FromDictionary(barId);
      if (DockBar is null)
        return false;
      if(show == false)
        return DockBar.Hide();
      return DockBar.Show();
    }

    public bool DockBarIdInUse(Guid barId)
    {
      return RhinoWindows.Controls.DockBar.FromDictionary(barId) is object;
    }

    public bool DockBarIsVisible(Guid barId)
    {
      return RhinoWindows.Controls.DockBar.FromDictionary(barId)?.IsVisible ?? false;
    }

    /// <summary>
    /// The result says only whether a bar with this id exists.
    /// </summary>
    public bool Float(Guid barId, System.Drawing.Point point)
    {
      var dockBar = RhinoWindows.Controls.DockBar.FromDictionary(barId);
      dockBar?.Float(point);
      return dockBar is object;
    }

    public bool UnhookDeleteAndDestroyDockBar(Guid id)
    {
      return RhinoWindows.Controls.DockBar.UnhookDeleteAndDestroyDockBar(id);
    }

    /// <summary>
    /// Native code fills a StringHolder with the scheme registry path; the Install\rhiexec subtree
    /// under that path in HKEY_CURRENT_USER is then deleted. Exceptions go to
    /// HostUtils.ExceptionReport, not to the caller.
    /// </summary>
    public void FactoryResetSettings()
    {
      try
      {
        string currentPath;
        using (Rhino.Runtime.InteropWrappers.StringHolder sh = new StringHolder())
        {
          var ptr = sh.NonConstPointer();
          UnsafeNativeMethods.CRhinoApp_GetRhinoSchemeRegistryPath(true, ptr);
          currentPath = sh.ToString();
        }
        if (!string.IsNullOrEmpty(currentPath))
        {
          // only blow away a subtree with a scheme name - do not
          // blow away 'Rhino 4.0' subkey by accident
          int schemeNameStart = currentPath.LastIndexOf("scheme:", StringComparison.OrdinalIgnoreCase);
          // Only a match after index 0 trims the path, and the extra -1 drops the separator, so
          // Root\Sub\scheme: Name becomes Root\Sub. With no match the whole path is used.
          if (schemeNameStart > 0)
          {
            currentPath = currentPath.Substring(0, schemeNameStart - 1);
          }

          // The subtree is deleted only if it opens, so a missing key is not an error.
          if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(currentPath + "\\Install\\rhiexec") != null)
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(currentPath + "\\Install\\rhiexec");
        }
      }
      catch (Exception e)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(e);
      }
    }
  }
}
