/*
 * Project entry wrapping a Grasshopper definition whose scripts are pulled out of its archive on
 * demand. GetScripts reads the archive from storage and returns either one contextual template or
 * the scripts matching the given specs. It then applies any stored per-script metadata by Id.
 * SetScriptData records that metadata, and Read and Write persist it under "scripts".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;

namespace RhinoCodePlatform.Projects
{
    public class Rhino3DComponentSource : Rhino3DProjectCode
    {
        /// <summary>
        /// Reads and parses the archive again on every access.
        /// </summary>
        public bool HasLegacyGroupParams => GH_ArchiveIO.HasLegacyGroupParams(GH_ArchiveIO.ReadArchive(GetStorageState()));

        public override ProjectCode Clone() => new Rhino3DComponentSource(this);

        /// <summary>
        /// SetScriptData keeps one entry per script Id; lookups scan the set linearly by Id.
        /// </summary>
        protected HashSet<ScriptMetadata> m_metadata = new HashSet<ScriptMetadata>();

        [DataConstructor]
        public Rhino3DComponentSource() { }
        public Rhino3DComponentSource(ICode code) : base(code)
        {
            LanguageSpec = ScriptSpecs.Grasshopper1;
            Uri = code.Uri;
        }
        public Rhino3DComponentSource(Rhino3DComponentSource source) : base(source)
        {
            LanguageSpec = ScriptSpecs.Grasshopper1;
            Uri = source.Uri;
            // Copies into a new set, so later edits to either set do not affect the other; the
            // entries themselves are shared.
            m_metadata = source.m_metadata != null ? new HashSet<ScriptMetadata>(source.m_metadata) : new HashSet<ScriptMetadata>();
        }

        /// <summary>
        /// Returns this instance, not a copy.
        /// </summary>
        public virtual Rhino3DComponentSource CreateBuildComponentSource() => this;

        public virtual IEnumerable<IScriptArchive> GetScripts(LanguageSpec supportedSpecs)
        {
            var archive = GH_ArchiveIO.ReadArchive(GetStorageState());
            // Materialized with ToArray so the metadata updates below land on the same objects
            // that are returned; the contextual iterator, for one, would create a new template on
            // each enumeration.
            var scripts = (IsContextual(archive) ? ExtractContextualScripts(archive) : ExtractScripts(archive, supportedSpecs)).ToArray();
            foreach (var script in scripts)
            {
                var scriptMeta = m_metadata?.FirstOrDefault(sd => sd.Id == script.Id);
                scriptMeta?.UpdateScriptComponent(script);
            }
            return scripts;
        }

        public void SetScriptData(IScriptArchive script)
        {
            var meta = m_metadata?.FirstOrDefault(sd => sd.Id == script.Id);
            if (meta != null)
                m_metadata.Remove(meta);
            m_metadata?.Add(new ScriptMetadata(script));
        }

        protected virtual bool IsContextual(GH_Archive archive) => GH_ArchiveIO.HasContextualComponent(archive);

        protected virtual IEnumerable<IScriptArchive> ExtractContextualScripts(GH_Archive archive)
        {
            yield return new ScriptTemplateCTX(Id, Title, archive);
        }

        protected virtual IEnumerable<IScriptArchive> ExtractScripts(GH_Archive archive, LanguageSpec supportedSpecs)
        {
            foreach (var script in GH_ArchiveIO.GetScripts(archive).Where(s => s.HasScript && supportedSpecs.Matches(s.LanguageSpec)))
                yield return script;
        }

        public override void Read(IReader reader)
        {
            base.Read(reader);
            // Replaces the whole set when the key exists; otherwise the current metadata is kept.
            if (reader.TryReadArray("scripts", out ScriptMetadata[] smd))
                m_metadata = new HashSet<ScriptMetadata>(smd);
        }

        public override void Write(IWriter writer)
        {
            base.Write(writer);
            if (m_metadata.Any())
                writer.WriteArray("scripts", m_metadata);
        }
    }
}
