/*
 * Counts successful and failed writes of each settings file in registry keys through
 * SettingsWriteErrorRegistry. Once failures pile up, it shows an error dialog for that file, at
 * most once per process, using the static g_displayed list.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoWindows.Runtime
{
  internal class WinSettingsWriteErrorService : Rhino.Runtime.ISettingsWriteErrorService
  {
    static readonly System.Collections.Generic.List<string> g_displayed = new System.Collections.Generic.List<string>();

    public void GeErrorInfo(string fileName, out int successCount, out int failureCount)
    {
      SettingsWriteErrorRegistry.CountersFromRegistryKey(
        SettingsWriteErrorRegistry.GetRegistryKey(fileName, false),
        out successCount,
        out failureCount);

    }

    public void LogSuccess(string fileName)
    {
      WriteErrorInfo(fileName, true, out int succ, out int fail);
    }

    public void LogFailure(string fileName, Exception exception)
    {
      if (!WriteErrorInfo(fileName, false, out int successCount, out int failureCount))
        return;

      bool shouldDisplayDialog = false;

      // Fewer than 10 failures never shows anything. With no successes, 10 failures are enough;
      // otherwise failures divided by successes must reach 0.2. For example, 10 failures against
      // 50 successes show the dialog, but against 51 they do not.
      if (failureCount < 10)
        return;

      if (successCount < 1)
        shouldDisplayDialog = true;
      else
        shouldDisplayDialog = ((float)failureCount / (float)successCount) >= 0.2f;

      if (shouldDisplayDialog && !g_displayed.Contains(fileName))
      {
        g_displayed.Add(fileName);
        SettingsWriteErrorPanel.ShowErrorDialog(fileName, successCount, failureCount, exception, false);
      }
    }

    /// <summary>
    /// A success is counted only when the file already has a key, while a failure opens it with
    /// true. The counter is read, incremented and written back. The outputs are 0 when there is no
    /// key and -1 after an exception.
    /// </summary>
    bool WriteErrorInfo(string fileName, bool successful, out int successCount, out int failureCount)
    {
      try
      {
        if (successful && null == SettingsWriteErrorRegistry.GetRegistryKey(fileName, false))
        {
          failureCount = successCount = 0;
          return false;
        }

        var key = SettingsWriteErrorRegistry.GetRegistryKey(fileName, true);
        if (null == key)
        {
          failureCount = successCount = 0;
          return false;
        }
        SettingsWriteErrorRegistry.CountersFromRegistryKey(key, out successCount, out failureCount);
        if (successful)
          SettingsWriteErrorRegistry.SetCounter(key, successful, ++successCount);
        else
          SettingsWriteErrorRegistry.SetCounter(key, successful, ++failureCount);
        return true;
      }
      catch
      {
        failureCount = successCount = -1;
        return false;
      }
    }
  }
}
