/*
 * Holds the three code texts of a script (using, main and additional), a custom-using flag and a
 * list of assembly reference paths. Write and Read store these in a Grasshopper archive. Read also
 * normalizes newlines and, when references were saved, repairs paths whose files no longer exist.
 * Repair searches seed folders downward, then up to three parent levels, and finally asks the user
 * in a modal BrokenReferenceForm. Folders where a reference is found go into a static list shared
 * by all instances and searched first next time. CompareTo gives an ordinal ordering, and
 * WriteHashData writes the same fields to a binary stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.IO;
using System.IO;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using GH_IO;
using GH_IO.Serialization;
using Eto.Forms;
using Rhino;

namespace ScriptComponents
{
    public class ScriptSource : GH_ISerializable, IComparable<ScriptSource>
    {
        /// <summary>
        /// All three texts start null. The Has checks treat null, empty and whitespace-only text
        /// alike as absent.
        /// </summary>
        public string UsingCode { get; set; } = default;
        public string ScriptCode { get; set; } = default;
        public string AdditionalCode { get; set; } = default;
        /// <summary>
        /// New instances default to true, but Read sets the flag only from the presence of the
        /// 'CustomUsing' item, so an archive without that item reads back false.
        /// </summary>
        public bool CustomUsing { get; set; } = true;

        #region properties
        /// <summary>
        /// Decides weather this source contains using code.
        /// </summary>
        public bool HasUsingCode
        {
            get { return !string.IsNullOrWhiteSpace(UsingCode); }
        }

        /// <summary>
        /// Decides weather this source contains script code.
        /// </summary>
        public bool HasScriptCode
        {
            get { return !string.IsNullOrWhiteSpace(ScriptCode); }
        }

        /// <summary>
        /// Decides weather this source contains additional code.
        /// </summary>
        public bool HasAdditionalCode
        {
            get { return !string.IsNullOrWhiteSpace(AdditionalCode); }
        }
        #endregion

        #region (de)serialization
        /// <summary>
        /// Readonly fixes only the list object. Entries can still be added, cleared or replaced in
        /// place, which FixBrokenReferences does.
        /// </summary>
        public readonly List<string> References = new List<string>();

        /// <summary>
        /// Uses the same item names as the legacy ScriptUserData, plus 'UsingSource' and
        /// 'CustomUsing'. Empty texts are skipped and come back as empty strings, and CustomUsing
        /// is written only when true.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            if (!string.IsNullOrEmpty(ScriptCode))
                writer.SetString("ScriptSource", ScriptCode);

            if (!string.IsNullOrEmpty(AdditionalCode))
                writer.SetString("AdditionalSource", AdditionalCode);

            if (!string.IsNullOrEmpty(UsingCode))
                writer.SetString("UsingSource", UsingCode);

            writer.SetInt32("ReferenceCount", References.Count);
            for (int i = 0; i < References.Count; i++)
                writer.SetString("Reference", i, References[i]);

            if (CustomUsing)
				writer.SetBoolean("CustomUsing", true);

			return true;
        }

        public bool Read(GH_IReader reader)
        {
            // Falls back to the older 'UserCode' chunk when there is no 'ScriptSource' item. Every
            // text passes through Utility.FixNewlines.
            if (reader.ItemExists("ScriptSource"))
                ScriptCode = Utility.FixNewlines(reader.GetString("ScriptSource"));
            else if (reader.ChunkExists("UserCode"))
                ScriptCode = Utility.FixNewlines(reader.FindChunk("UserCode").GetString("Source"));
            else
                ScriptCode = string.Empty;

            if (reader.ItemExists("AdditionalSource"))
                AdditionalCode = Utility.FixNewlines(reader.GetString("AdditionalSource"));
            else
                AdditionalCode = string.Empty;

            if (reader.ItemExists("UsingSource"))
                UsingCode = Utility.FixNewlines(reader.GetString("UsingSource"));
            else
                UsingCode = string.Empty;

            References.Clear();
            if (reader.ItemExists("ReferenceCount"))
            {
				var count = reader.GetInt32("ReferenceCount");
				for (int i = 0; i < count; i++)
					References.Add(reader.GetString("Reference", i));

				// The archive's own folder is the only seed given. It is left out when the archive
				// has no file path or the path cannot be split. Repair may show a modal dialog, so
				// Read can block on user input.
				var folders = new List<string>();
				if (reader.Archive != null && reader.Archive.IsPath)
				{
					try
					{
						folders.Add(Path.GetDirectoryName(reader.Archive.Path));
					}
					catch { }
				}
				FixBrokenReferences(folders);
			}

			CustomUsing = false;
			if (reader.ItemExists("CustomUsing"))
				CustomUsing = true;

			return true;
        }
        #endregion

        #region comparison
        /// <summary>
        /// Orders by script code, then additional code, then using code, then references;
        /// CustomUsing is ignored. For each text, two present values compare ordinally, a present
        /// one sorts before an absent one, and two absent ones tie and move on. Example: 'b'
        /// against empty gives -1, and 'a' against 'b' gives a negative value. other must not be
        /// null, because its members are read without a check.
        /// </summary>
        public int CompareTo(ScriptSource other)
        {
            if (HasScriptCode && other.HasScriptCode)
            {
                var rc = string.Compare(ScriptCode, other.ScriptCode, StringComparison.Ordinal);
                if (rc != 0) return rc;
            }
            // This is reached when the two script codes are equal or at least one is empty. When
            // both are non-empty and equal, it goes on to the next field.
            else if (HasScriptCode) return -1;
            else if (other.HasScriptCode) return 1;

            if (HasAdditionalCode && other.HasAdditionalCode)
            {
                var rc = string.Compare(AdditionalCode, other.AdditionalCode, StringComparison.Ordinal);
                if (rc != 0) return rc;
            }
            else if (HasAdditionalCode) return -1;
            else if (other.HasAdditionalCode) return 1;

            if (HasUsingCode && other.HasUsingCode)
            {
                var rc = string.Compare(UsingCode, other.UsingCode, StringComparison.Ordinal);
                if (rc != 0) return rc;
            }
            else if (HasUsingCode) return -1;
            else if (other.HasUsingCode) return 1;

            // Count decides first, so three paths sort after two whatever their text. Equal counts
            // then compare path by path, ordinally.
            if (References.Count > other.References.Count) return 1;
            if (References.Count < other.References.Count) return -1;
            for (int i = 0; i < References.Count; i++)
            {
                var rc = string.Compare(References[i], other.References[i], StringComparison.Ordinal);
                if (rc != 0) return rc;
            }

            return 0;
        }
        #endregion

        #region instantiation
        /// <summary>
        /// The copy gets its own References list holding the same paths, so adding or fixing
        /// references on it leaves this instance untouched.
        /// </summary>
        public ScriptSource Duplicate()
        {
            var rc = new ScriptSource
                     {
                         CustomUsing = CustomUsing,
                         UsingCode = UsingCode,
                         ScriptCode = ScriptCode,
                         AdditionalCode = AdditionalCode
                     };
            rc.References.AddRange(References);
            return rc;
        }
        #endregion

        #region IsEmpty property
        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            // Whitespace-only code counts as empty here too.
            get
            {
                if (HasScriptCode)
                    return false;
                if (HasAdditionalCode)
                    return false;

                //It doesn't matter if we have using code, there's nothing to compile.

                return true;
            }
        }
        #endregion

        /// <summary>
        /// Each field is preceded by a fixed marker string, and BinaryWriter length-prefixes
        /// strings, so empty code writes only its marker. Using code is written only when
        /// CustomUsing is true, and as empty text when null. The reference count precedes the
        /// paths, so ['a'] and ['a','b'] differ.
        /// </summary>
        public void WriteHashData(BinaryWriter writer)
        {
            writer.Write("Script");
            if (!string.IsNullOrEmpty(ScriptCode))
                writer.Write(ScriptCode);

            writer.Write("Additional");
            if (!string.IsNullOrEmpty(AdditionalCode))
                writer.Write(AdditionalCode);

            if (CustomUsing)
            {
                writer.Write("Using");
                writer.Write(UsingCode ?? string.Empty);
            }

            writer.Write("References");
            writer.Write(References.Count);
            foreach (var rf in References)
                writer.Write(rf);
        }

        /// <summary>
        /// Only entries whose file is missing are changed. Seed folders are collected lazily on the
        /// first missing entry, so nothing is scanned when every file exists. An exception for one
        /// entry leaves it unchanged, and the loop moves on.
        /// </summary>
        public void FixBrokenReferences(IEnumerable<string> seeds)
        {
            List<string> seedFolders = null;

            for (int i = 0; i < References.Count; i++)
            {
                if (File.Exists(References[i])) continue;

                try
                {
					if (seedFolders == null)
						seedFolders = CollectSeedFolders(seeds);

					References[i] = FixReference(References[i], seedFolders);
				}
				catch
				{
					//Suppress
				}
			}
		}

		/// <summary>
		/// When a user moves a .gh script or Python component to another location on disk,
		/// attempt to fix missing referenced assemblies (paths cannot be relative, so moving a .ghx
		/// or Python component from one place to another can cause internal parts to go missing).
		/// </summary>
		/// <param name="seeds">
		/// List of folders on disk to search
		/// </param>
		private string FixReference(string @ref, IEnumerable<string> seeds)
        {
            var folder = Path.GetDirectoryName(@ref);
            var file = Path.GetFileName(@ref);
            // One visited table is shared by every seed and both passes, so no subtree is searched
            // twice. Matching uses the file name alone, so the first same-named file found wins.
            var marked = new SortedDictionary<string, bool>();
            foreach (var seed in seeds)
            {
                string fix = DownwardsFolderSearch(seed, file, marked);
                if (fix != null)
                    return fix;
            }

            // Each seed climbs up to three parent levels, but only after every downward search has
            // failed.
            foreach (var seed in seeds)
            {
                string fix = UpwardsFolderSearch(seed, file, 3, marked);
                if (fix != null)
                    return fix;
            }

            // As a last step the user is asked. The folder of an accepted path is upper-cased and
            // added to m_map so later repairs search it first; cancelling returns the original
            // path.
            var sr = new BrokenReferenceForm();
            sr.SetupReferenceBrowser(@ref);

            var owner = Instances.EtoDocumentEditor;
            if (sr.ShowModal(owner))
            {
                var nref = sr.NewPathBox.Path;
                // Remember the fixed folder declaration
                var fixFldr = Path.GetDirectoryName(nref).ToUpperInvariant();

                if (m_map == null)
					m_map = new List<string>();

				if (!m_map.Contains(fixFldr))
					m_map.Add(fixFldr);

				return nref;
            }

            //This is the name of last resort.
            return @ref;
        }

        /// <summary>
        /// Static, so it is shared by all ScriptSource instances for the life of the process. It
        /// holds the upper-cased folders where references were found or chosen.
        /// </summary>
        private static List<string> m_map = null;

		/// <summary>
		/// Builds seeds in priority order: remembered m_map folders, then the given seeds, then
		/// each open document's FilePath, then the desktop. Entries are upper-cased and skipped if
		/// already present, and a document whose FilePath lookup throws is skipped.
		/// </summary>
		private List<string> CollectSeedFolders(IEnumerable<string> initialSeeds)
        {
            var rc = new List<string>();

            if (m_map != null)
            {
                rc.AddRange(m_map);
            }

            if (initialSeeds != null)
            {
                foreach (var r in initialSeeds)
                    if (!rc.Contains(r.ToUpperInvariant()))
                        rc.Add(r.ToUpperInvariant());
            }

            for (int i = 0; i < Instances.DocumentServer.DocumentCount; i++)
            {
                try
                {
                    var d = Instances.DocumentServer[i].FilePath.ToUpperInvariant();
                    if (d.Length == 0) continue;

                    if (!rc.Contains(d))
                        rc.Add(d);
                }
                catch
                {
                    //Suppress
                }
            }

            var desk = Environment.GetFolderPath(Environment.SpecialFolder.Desktop).ToUpperInvariant();
            if (!rc.Contains(desk))
                rc.Add(desk);

            return rc;
        }

        /// <summary>
        /// Depth-first search. It marks the folder (upper-cased) as visited, returns the first
        /// match in it, and otherwise recurses into each subfolder in turn. A folder already in the
        /// table returns null at once, which also stops cycles. Unreadable folders are skipped by
        /// the empty catches, and a hit records its folder in m_map.
        /// </summary>
        private string DownwardsFolderSearch(string folder, string file, SortedDictionary<string, bool> table)
        {
            if (table.ContainsKey(folder.ToUpperInvariant()))
            {
                return null;
            }
            table.Add(folder.ToUpperInvariant(), true);

            try
            {
                var r = Directory.GetFiles(folder, file, SearchOption.TopDirectoryOnly);
                if ((r != null) && (r.Length != 0))
                {
                    if (m_map == null)
                        m_map = new List<string>();

                    if (!m_map.Contains(folder.ToUpperInvariant()))
                        m_map.Add(folder.ToUpperInvariant());

                    return r[0];
                }
            }
            catch
            {
                //Suppress
            }

            try
            {
                var folders = Directory.GetDirectories(folder);
                if ((folders != null) && (folders.Length != 0))
                {
                    foreach (var fld in folders)
                    {
                        string rc = DownwardsFolderSearch(fld, file, table);
                        if (rc != null)
                            return rc;
                    }
                }
            }
            catch
            {
                //Suppress
            }

            return null;
        }

        /// <summary>
        /// depth counts the parent levels left to climb. From C:\A\B\C with depth 3, it searches
        /// C:\A\B, then C:\A, then C:\, each downward, skipping subtrees already marked.
        /// </summary>
        private string UpwardsFolderSearch(string folder, string file, int depth, SortedDictionary<string, bool> table)
        {
            if (depth <= 0) return null;

            try
            {
                // Trimming the trailing separator makes 'C:\A\B\' climb to C:\A rather than to
                // C:\A\B. Any exception ends the climb with null.
                var parent = Directory.GetParent(folder.TrimEnd(Path.DirectorySeparatorChar));

                var rc = DownwardsFolderSearch(parent.FullName, file, table);
                if (rc != null)
                    return rc;
                return UpwardsFolderSearch(parent.FullName, file, depth - 1, table);
            }
            catch
            {
                //Suppress
            }

            return null;
        }
    }
}
