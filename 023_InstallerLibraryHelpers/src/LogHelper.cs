/*
 * Appends lines stamped with DateTime.Now to LogPath, by default a log under My Documents,
 * creating its folder first. An empty or whitespace message writes a blank line. Any failure is
 * rethrown wrapped in a MethodException.
 */
using System;
using System.IO;

namespace InstallerLibrary.Helpers
{
    public static class LogHelper
    {
        public static string LogPath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Norviren.net\\log.txt";

        public static void WriteLine(string message)
        {
            try
            {
                var directory = Path.GetDirectoryName(LogPath);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);

                using var writer = new StreamWriter(LogPath, true);

                if (!string.IsNullOrWhiteSpace(message))
                    writer.WriteLine($"{DateTime.Now}: {message}");
                else
                    writer.WriteLine();
            }
            catch (Exception ex) { throw new MethodException(ex); }
        }
    }
}
