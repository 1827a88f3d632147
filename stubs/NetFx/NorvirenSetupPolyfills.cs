// Stands in for the .NET Core-only file and zip calls of part 006 (FileStreamOptions, StreamWriter(string, FileStreamOptions) with async dispose, ZipArchive.ExtractToDirectory(string, bool)).
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace System.IO
{
    /// <summary>
    /// Only Mode and Access; .NET's FileStreamOptions also carries share, buffer size and file
    /// options, which callers cannot set here.
    /// </summary>
    internal sealed class FileStreamOptions
    {
        public FileMode Mode { get; set; } = FileMode.Open;
        public FileAccess Access { get; set; } = FileAccess.Read;
    }
}

namespace System.IO.Compression
{
    internal static class ZipArchiveOverwriteExtensions
    {
        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName, bool overwriteFiles)
        {
            var root = Directory.CreateDirectory(destinationDirectoryName).FullName;
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            foreach (var entry in source.Entries)
            {
                var path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                if (!path.StartsWith(root, StringComparison.Ordinal))
                    throw new IOException("Extracting the zip entry would have resulted in a file outside the destination directory.");
                if (entry.Name.Length == 0)
                {
                    Directory.CreateDirectory(path);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                entry.ExtractToFile(path, overwriteFiles);
            }
        }
    }
}

// In the global namespace, so it wins name lookup over System.IO.StreamWriter in the callers.
internal class StreamWriter : System.IO.StreamWriter, IAsyncDisposable
{
    public StreamWriter(string path, FileStreamOptions options)
        : base(new FileStream(path, options.Mode, options.Access, FileShare.Read))
    {
    }

    /// <summary>
    /// Disposes synchronously and returns a completed task, where .NET's StreamWriter.DisposeAsync
    /// flushes asynchronously.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        Dispose();
        return default;
    }
}
