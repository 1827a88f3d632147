// Polyfill for .NET members .NET Framework lacks: File.Get/SetUnixFileMode with UnixFileMode (over Mono's POSIX layer) and ProcessStartInfo.ArgumentList.
using System.Collections.ObjectModel;
using System.Linq;
using Mono.Unix;
namespace System.IO
{
  [Flags]
  public enum UnixFileMode
  {
    None = 0, OtherExecute = 1, OtherWrite = 2, OtherRead = 4, GroupExecute = 8, GroupWrite = 16, GroupRead = 32,
    UserExecute = 64, UserWrite = 128, UserRead = 256, StickyBit = 512, SetGroup = 1024, SetUser = 2048,
  }

  public static class UnixFileModePolyfill
  {
    extension(File)
    {
      public static UnixFileMode GetUnixFileMode(string path) =>
        (UnixFileMode)((int)new UnixFileInfo(path).FileAccessPermissions & 0xFFF);

      public static void SetUnixFileMode(string path, UnixFileMode mode) =>
        new UnixFileInfo(path).FileAccessPermissions = (FileAccessPermissions)(int)mode;
    }
  }
}
namespace System
{
  // In the System namespace so files that name Process through an alias still find it.
  public static class ArgumentListPolyfill
  {
    extension(System.Diagnostics.ProcessStartInfo psi)
    {
      public Collection<string> ArgumentList => s_lists.GetValue(psi, p => new Arguments(p));
    }

    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<System.Diagnostics.ProcessStartInfo, Arguments> s_lists = new();

    private sealed class Arguments(System.Diagnostics.ProcessStartInfo psi) : Collection<string>
    {
      /// <summary>
      /// Only inserts rebuild psi.Arguments, quoting every item; removing, replacing or clearing
      /// items leaves the old string, while .NET reads ArgumentList itself when the process starts.
      /// </summary>
      protected override void InsertItem(int index, string item)
      {
        base.InsertItem(index, item);
        psi.Arguments = string.Join(" ", this.Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
      }
    }
  }
}
