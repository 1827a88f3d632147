/*
 * Stores a legacy script's user code, extra code and assembly reference paths in a Grasshopper
 * archive. It also opens the source editor when a legacy script component is double-clicked.
 */
using System;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using System.Collections.Generic;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace ScriptComponents.Legacy
{
#pragma warning disable CS0618 // Type or member is obsolete
    public class ScriptUserData : GH_ISerializable
    {
        public string _source;
        public string _extra;
        public List<string> _references = new List<string>();
        /// <summary>
        /// Empty code strings are left out of the archive and read back as empty. References are
        /// written as a count followed by indexed 'Reference' items, which Read walks from 0 to
        /// count-1.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            if (!string.IsNullOrEmpty(_source))
                writer.SetString("ScriptSource", _source);
            if (!string.IsNullOrEmpty(_extra))
                writer.SetString("AdditionalSource", _extra);

            writer.SetInt32("ReferenceCount", _references.Count);
            for (int i = 0; i <= _references.Count - 1; i++)
                writer.SetString("Reference", i, _references[i]);

            return true;
        }
        public bool Read(GH_IReader reader)
        {
            // Older archives keep the code in the 'Source' item of a 'UserCode' chunk, which is
            // used only when no 'ScriptSource' item exists.
            if (reader.ItemExists("ScriptSource"))
                _source = reader.GetString("ScriptSource");
            else if (reader.ChunkExists("UserCode"))
                _source = reader.FindChunk("UserCode").GetString("Source");
            else
                _source = string.Empty;

            //This is additional code added to script comp via the "Edit" dialog.
            if (reader.ItemExists("AdditionalSource"))
                _extra = reader.GetString("AdditionalSource");
            else
                _extra = string.Empty;

            // Clearing first makes Read replace the references already held instead of appending
            // to them.
            _references.Clear();
            if (reader.ItemExists("ReferenceCount"))
            {
				int count = reader.GetInt32("ReferenceCount");

				for (int i = 0; i <= count - 1; i++)
					_references.Add(reader.GetString("Reference", i));
			}

			return true;
        }
    }

    public class DotNetGenericScriptComponentAttributes : GH_ComponentAttributes
    {
        public DotNetGenericScriptComponentAttributes(ComponentLegacySdkGenericScript comp) : base(comp)
        {
        }

        /// <summary>
        /// Returning Handled marks the double-click as consumed by this component.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            ((ComponentLegacySdkGenericScript)Owner).DisplaySourceEditor();
            return GH_ObjectResponse.Handled;
        }
    }
    #pragma warning restore CS0618 // Type or member is obsolete
}
