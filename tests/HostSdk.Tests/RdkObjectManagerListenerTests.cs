/*
 * Drives the listener's static events the way the native core would, by invoking its callback
 * fields directly. Subscribing installs a callback, and adding the same handler twice still
 * delivers the event only once. Removing the handler sets the callback back to null. An exception
 * thrown by a handler is written to console output instead of escaping the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino.Render;
using Xunit;

namespace HostSdk.Tests
{
  public class RdkObjectManagerListenerTests
  {
    [Fact]
    public void HandlersInstallAndClearTheNativeCallback()
    {
      var seen = new List<uint>();
      EventHandler<ObjectManagerItemEventArgs> handler = (s, e) => seen.Add(e.DocumentSerialNumber);

      RdkObjectManagerListener.ItemAdded += handler;
      RdkObjectManagerListener.ItemAdded += handler;   // the same handler is kept once
      var callback = RdkObjectManagerListener.g_on_item_added_callback;
      Assert.NotNull(callback);
      callback(5, IntPtr.Zero);   // what the native core does when an item is added
      Assert.Equal(new uint[] { 5 }, seen);

      RdkObjectManagerListener.ItemAdded -= handler;
      Assert.Null(RdkObjectManagerListener.g_on_item_added_callback);
    }

    [Fact]
    public void HandlerExceptionIsReportedNotThrownToNativeCode()
    {
      EventHandler<ObjectManagerItemEventArgs> handler = (s, e) => throw new InvalidOperationException("handler fault");
      RdkObjectManagerListener.ItemDeleted += handler;
      var commandLine = new StringWriter();
      var stdout = Console.Out;
      // Console output is captured so the handler's message can be found in it. The finally block
      // restores the console and unsubscribes even if the callback throws.
      Console.SetOut(commandLine);
      try
      {
        RdkObjectManagerListener.g_on_item_deleted_callback(1, IntPtr.Zero);
      }
      finally
      {
        Console.SetOut(stdout);
        RdkObjectManagerListener.ItemDeleted -= handler;
      }
      Assert.Contains("handler fault", commandLine.ToString());
    }
  }
}
