using Microsoft.Win32;
using System.IO;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Success and failure counts of writing each settings file, kept in the user's registry.
  /// </summary>
  static class SettingsWriteErrorRegistry
  {
    const string ROOT = @"Software\TelteRa\SettingsWriteErrors";
    const string SUCCESS = "SuccessCount";
    const string FAILURE = "FailureCount";

    /// <summary>
    /// The file's key, named after the file name without its folder; with create false, null when the
    /// file has no record.
    /// </summary>
    public static RegistryKey GetRegistryKey(string fileName, bool create)
    {
      var path = ROOT + "\\" + Path.GetFileName(fileName ?? "");
      return create ? Registry.CurrentUser.CreateSubKey(path) : Registry.CurrentUser.OpenSubKey(path, true);
    }

    /// <summary>
    /// Counts kept under the key; 0 and 0 for a null key or missing values.
    /// </summary>
    public static void CountersFromRegistryKey(RegistryKey key, out int successCount, out int failureCount)
    {
      successCount = key?.GetValue(SUCCESS) is int s ? s : 0;
      failureCount = key?.GetValue(FAILURE) is int f ? f : 0;
    }

    public static void SetCounter(RegistryKey key, bool successful, int value)
    {
      key.SetValue(successful ? SUCCESS : FAILURE, value, RegistryValueKind.DWord);
    }
  }
}
