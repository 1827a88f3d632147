/*
 * Exercises UserInterfaceObject2d without the native core. The private static mouse callback is
 * invoked by reflection, and an object is registered by writing into the private static
 * _enabledObjects table under a serial number. The callback sends each event to the object stored
 * under that number, and a number with no entry is ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Rhino.UI;
using Xunit;

namespace HostSdk.Tests
{
  public class UserInterfaceObjectTests
  {
    class Recorder : UserInterfaceObject2d
    {
      public readonly List<string> Events = new List<string>();
      protected override void OnMouseEnter(MouseState args) { Events.Add("enter"); }
      protected override void OnMouseLeave(MouseState args) { Events.Add("leave"); }
    }

    // What the native core does: calls the mouse callback with the object's serial number.
    static void NativeMouse(int which, uint serialNumber)
    {
      typeof(UserInterfaceObject2d).GetMethod("MouseUserInterfaceObject", BindingFlags.Static | BindingFlags.NonPublic)
        .Invoke(null, new object[] { IntPtr.Zero, which, serialNumber });
    }

    [Fact]
    public void MouseEventsReachTheRegisteredObject()
    {
      var ui = new Recorder();
      var enabled = (Dictionary<uint, UserInterfaceObject2d>)typeof(UserInterfaceObject2d)
        .GetField("_enabledObjects", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
      enabled[77] = ui;
      try
      {
        NativeMouse(0, 77);
        NativeMouse(1, 77);
        // Only codes 0 and 1 should leave a trace: code 2 adds no event, and serial number 78 has
        // no registered object.
        NativeMouse(2, 77);
        NativeMouse(0, 78);
      }
      finally
      {
        // The table is static and shared by all tests, so the entry is removed even if a call
        // fails.
        enabled.Remove(77);
      }
      Assert.Equal(new[] { "enter", "leave" }, ui.Events);
    }

    [Fact]
    public void LocationAndSizeKeptWhileNotEnabled()
    {
      var ui = new UserInterfaceObject2d(new Point(1, 2), new Size(3, 4));
      ui.Enable(true);   // the native core is not here: the object stays disabled
      // Location and Size set on an object that stayed disabled are still stored and read back.
      ui.Location = new Point(5, 6);
      ui.Size = new Size(7, 8);
      Assert.Equal((new Point(5, 6), new Size(7, 8)), (ui.Location, ui.Size));
    }
  }
}
