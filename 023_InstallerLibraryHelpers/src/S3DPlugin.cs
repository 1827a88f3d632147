/*
 * Describes one embedded plug-in resource, parsed from its dotted manifest name into a numeric
 * feature Id and a display name used by ToString.
 */
using InstallerLibrary.Helpers.Classes;
using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace InstallerLibrary.Helpers
{
    /// <summary>
    /// PlugIn class helper
    /// </summary>
    public class S3DPlugin : S3DFeature
    {
        public int Id { get; set; }

        public S3DPlugin(string PlugiIn)
        {
            // For "Asm.PlugIns.F285.My_Tool_rhino6_x64.rhp" the segment after PlugIns, "F285",
            // loses its first character to give Id 285, and the next segment gives ListName "My
            // Tool". A failed parse sets ReadingError.
            List<string> split = new List<string>(PlugiIn.Split(".".ToCharArray()));
            int plugins = split.IndexOf("PlugIns");
            int id = plugins + 1;
            ListName = split[id + 1].Replace("_rhino6_x64", string.Empty).Replace("_", " ");
            Name = PlugiIn;
            if (int.TryParse(split[id].Remove(0, 1), out int num))
            {
                Id = num;
            }
            else
                ReadingError = "Invalid Feature ID";
        }

        public override string ToString()
        {
            return ListName;
        }

        public string Filename { get; set; }
        public byte[] Content { get; set; }
        public ZipArchiveEntry Entry { get; set; }
        public string ListName { get; private set; }
    }
}
