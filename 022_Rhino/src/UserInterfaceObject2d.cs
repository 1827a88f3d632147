/*
 * Mirrors a screen-space UI object that lives in native Rhino code and is identified by the serial
 * number that Enable gets back. One static draw delegate and one static mouse delegate are handed
 * to native code as function pointers. When native code calls them with a serial number, the
 * static dictionary routes the call to the matching instance's virtual OnDraw, OnMouseEnter or
 * OnMouseLeave. Size, location, tracking point and SVG are kept in fields, so values set before
 * Enable are pushed to the native object once Enable succeeds.
 */
using System.Drawing;
using Point = System.Drawing.Point;

using Rhino.Geometry;
using Rhino.Display;
using Rhino.Input.Custom;
using Rhino.Runtime.InteropWrappers;
using System.Runtime.InteropServices;
using System;
using Rhino.Input;

using Rhino.DocObjects;

namespace Rhino
{
  namespace UI
  {

    internal class UserInterfaceObject2d
    {
      /// <summary>
      /// Lets the static callbacks find the managed instance for a native serial number; entries
      /// are only added, in Enable.
      /// </summary>
      private static System.Collections.Generic.Dictionary <uint, UserInterfaceObject2d> _enabledObjects = new System.Collections.Generic.Dictionary<uint, UserInterfaceObject2d>();

      #region Constructors
      public UserInterfaceObject2d()
      {

      }
      public UserInterfaceObject2d( Point location, Size size)
      {
        Location = location;
        Size = size;
      }

      #endregion

      #region Methods

      #region Enable Disable methods

      public void Enable(bool onlyActiveView)
      {
        // The handles are static, so each delegate is pinned and its function pointer taken once,
        // shared by every instance; the GCHandle keeps the delegate reachable while native code
        // holds its pointer.
        if (!_drawCallbackHandle.IsAllocated)
        {
          _drawCallbackHandle = GCHandle.Alloc(_drawCallback);
#pragma warning disable CA1416
          _drawCallbackFunctionPointer = Marshal.GetFunctionPointerForDelegate(_drawCallback);
#pragma warning restore CA1416
        }

        if (!_mouseCallbackHandle.IsAllocated)
        {
          _mouseCallbackHandle = GCHandle.Alloc(_mouseCallback);
#pragma warning disable CA1416
          _mouseCallbackFunctionPointer = Marshal.GetFunctionPointerForDelegate(_mouseCallback);
#pragma warning restore CA1416
        }

        // Sends the current serial, which is 0 before the first Enable and after Disable, and
        // stores whatever serial native code returns; a returned 0 skips all registration below.
        _nativeRuntimeSerialNumber = UnsafeNativeMethods.CRhinoScreenSpaceUIObject_Enable(_drawCallbackFunctionPointer, _mouseCallbackFunctionPointer, _nativeRuntimeSerialNumber);
        if (_nativeRuntimeSerialNumber != 0)
        {

          _enabledObjects[_nativeRuntimeSerialNumber] = this;
          // Pushes the cached state, so Size, Location, tracking point or SVG set while disabled
          // take effect now.
          UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetSize(_nativeRuntimeSerialNumber, _size.Width, _size.Height);
          UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetLocation(_nativeRuntimeSerialNumber, _location.X, _location.Y);
          UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetTrackingPoint(_nativeRuntimeSerialNumber, _trackingPoint);
          // An SVG that is null, empty or whitespace is not sent.
          if (!string.IsNullOrWhiteSpace(_svg))
          {
            UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetSvg(_nativeRuntimeSerialNumber, _svg);
          }

        }
      }
      public void Disable()
      {
        UnsafeNativeMethods.CRhinoScreenSpaceUIObject_Disable(_nativeRuntimeSerialNumber);
        // With the serial at 0, the Size and Location setters stop forwarding, and the next Enable
        // passes 0 again.
        _nativeRuntimeSerialNumber = 0;
      }
      #endregion


      #region overridable methods
      protected virtual void OnDraw(DrawEventArgs args)
      {
        // Default drawing is done natively through the pipeline pointer; an override that does not
        // call base skips it.
        UnsafeNativeMethods.CRhinoScreenSpaceUIObject_Draw(_nativeRuntimeSerialNumber, args.m_ptr_display_pipeline);
      }
      protected virtual void OnMouseEnter(MouseState args)
      {

      }
      protected virtual void OnMouseLeave(MouseState args)
      {

      }
      #endregion


      #endregion
      internal delegate void UserInterfaceObjectDrawCallback(IntPtr pPipeline, uint serialNumber);
      internal delegate void UserInterfaceObjectMouseCallback(IntPtr pMouseEventArgs, int which, uint serialNumber);
      /// <summary>
      /// Static fields keep both delegates referenced for the life of the type, matching the static
      /// function pointers.
      /// </summary>
      private static UserInterfaceObjectDrawCallback _drawCallback = new UserInterfaceObjectDrawCallback(DrawUserInterfaceObject);
      private static IntPtr _drawCallbackFunctionPointer = IntPtr.Zero;
      private static UserInterfaceObjectMouseCallback _mouseCallback = new UserInterfaceObjectMouseCallback(MouseUserInterfaceObject);
      private static IntPtr _mouseCallbackFunctionPointer = IntPtr.Zero;

      #region private members
      /// <summary>
      /// 0 means no native object is linked.
      /// </summary>
      private uint _nativeRuntimeSerialNumber = 0;
      private Point _location = new Point(0, 0);
      private Size _size;
      private string _svg;
      /// <summary>
      /// Unset means no 3D point is tracked, so the Location getter returns the stored value.
      /// </summary>
      private Point3d _trackingPoint = Point3d.Unset;

      #endregion

      private static GCHandle _drawCallbackHandle;
      private static GCHandle _mouseCallbackHandle;


      #region calllbacks
      [MonoPInvokeCallback(typeof(UserInterfaceObjectDrawCallback))]
      static void DrawUserInterfaceObject(IntPtr pPipeline, uint serialNumber)
      {
        // Serials that are unknown or mapped to null are ignored.
        if (_enabledObjects.TryGetValue(serialNumber, out var uI) && (uI != null))
        {
          Rhino.Display.DrawEventArgs args = new Rhino.Display.DrawEventArgs(pPipeline, 0);
          uI.OnDraw(args);
        }
      }
      [MonoPInvokeCallback(typeof(UserInterfaceObjectDrawCallback))]
      static void MouseUserInterfaceObject(IntPtr pMouseEventArgs, int which, uint serialNumber)
      {
        if (_enabledObjects.TryGetValue(serialNumber, out var uI) && (uI != null))
        {
          Rhino.UI.MouseState args = new Rhino.UI.MouseState(pMouseEventArgs);
          // A which of 0 means enter, 1 means leave; any other value is ignored.
          switch (which)
          {
            case 0:
              uI.OnMouseEnter(args);
              break;
            case 1:
              uI.OnMouseLeave(args);
              break;
          }

        }
      }
      #endregion

      public void Track3dPoint(Point3d point)
      {
        _trackingPoint = point;
        // Forwarded even when the serial is 0, unlike the Size and Location setters.
        UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetTrackingPoint(_nativeRuntimeSerialNumber, point);
      }


      public void SetSvg(string svg)
      {
        _svg = svg;
        UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetSvg(_nativeRuntimeSerialNumber, svg);
      }

      public Size Size
      {
        get
        {
          return _size;
        }
        set
        {
          // An equal value makes no native call.
          if (_size != value)
          {
            _size = value;
            if (_nativeRuntimeSerialNumber != 0)
            {
              UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetSize(_nativeRuntimeSerialNumber, _size.Width, _size.Height);
            }
          }
        }
      }
      public Point Location
      {
        get
        {
          // While enabled and tracking a valid point, native code places the object, so the cached
          // location is refreshed from it; for example, with no valid tracking point the getter
          // returns the last value set.
          if (_nativeRuntimeSerialNumber > 0)
          {
            if (_trackingPoint.IsValid)
            {
              int xLocation = 0, yLocation = 0;
              UnsafeNativeMethods.CRhinoScreenSpaceUIObject_GetLocation(_nativeRuntimeSerialNumber, ref xLocation, ref yLocation);
              _location.X = xLocation;
              _location.Y = yLocation;
            }
          }
          return _location;
        }
        set
        {
          if (_location != value)
          {
            // While a valid point is tracked, this stored value is replaced by the native location
            // on the next get.
            _location = value;
            if (_nativeRuntimeSerialNumber != 0)
            {
              UnsafeNativeMethods.CRhinoScreenSpaceUIObject_SetLocation(_nativeRuntimeSerialNumber, _location.X, _location.Y);
            }
          }
        }
      }
    }
  }
}
