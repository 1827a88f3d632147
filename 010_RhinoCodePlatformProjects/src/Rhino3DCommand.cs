/*
 * Script command entry of a Rhino3D project that keeps a command kind and help links, forces
 * titles into valid command names, and can embed its source file as base64 text. Titles set
 * through the Title setter or the kind constructors pass through CreateCommandName.
 * CreateBuildCommand and the flattening copy call EmbedSource, which drops the Uri once Text holds
 * the data. Read and Write persist kind and helpUri only when they differ from their defaults.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using System.Globalization;
using System.IO;
using System.Text;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Projects
{
    public class Rhino3DCommand : Rhino3DProjectCode
    {
        /// <summary>
        /// Allowed command-name characters, checked after upper-casing, so lower-case letters pass
        /// too.
        /// </summary>
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789";

        /// <summary>
        /// Spaces are accepted here even though they are not in chars; the first other disallowed
        /// character throws a localized exception.
        /// </summary>
        public static void ValidateCommandName(string name)
        {
            foreach (var c in name)
            {
                var t = c.ToString(CultureInfo.InvariantCulture);
                if (t != " " && !chars.Contains(t.ToUpperInvariant()))
                    throw new Exception(UI.Localization.LocalizeString("Invalid character", 11));
            }
        }

        public new string Title
        {
            get => base.Title;
            set => base.Title = CreateCommandName(value);
        }
        public new ImageSet Image
        {
            get => base.Image;
            set => base.Image = value;
        }
        public new LanguageSpec LanguageSpec
        {
            get => base.LanguageSpec;
            set => base.LanguageSpec = value;
        }
        public Rhino3DCommandKind Kind { get; set; }
        public UriSet HelpURL { get; set; } = UriSet.Empty;

        [DataConstructor]
        protected Rhino3DCommand() { }

        public Rhino3DCommand(Rhino3DCommandKind kind, Uri uri, string title) : base(uri, CreateCommandName(title))
        {
            Kind = kind;
            InitCode();
        }
        public Rhino3DCommand(Rhino3DCommandKind kind, Uri uri) : base(uri)
        {
            Kind = kind;
            Title = CreateCommandName(Title);
            InitCode();
        }
        public Rhino3DCommand(Rhino3DCommandKind kind, ICode icode) : base(icode)
        {
            Kind = kind;
            Title = CreateCommandName(Title);
            InitCode();
        }
        public Rhino3DCommand(Rhino3DCommand code, bool flatten = false) : base(code)
        {
            Kind = code.Kind;
            HelpURL = code.HelpURL;
            if (flatten)
                EmbedSource();
        }

        public override ProjectCode Clone() => new Rhino3DCommand(this);
        public virtual Rhino3DCommand CreateBuildCommand()
        {
            var cmd = new Rhino3DCommand(this);
            cmd.EmbedSource();
            return cmd;
        }

        /// <summary>
        /// Takes the file name without its extension, turns each space into an underscore, drops
        /// underscores while the output is still empty, and drops anything not in chars. Example: "
        /// my-cmd 2.py" becomes "  my-cmd 2"; the leading spaces are dropped and the hyphen is
        /// removed, giving "mycmd_2".
        /// </summary>
        private static string CreateCommandName(string name)
        {
            name = Path.GetFileNameWithoutExtension(name);
            // replace spaces with underscores, remove other unwanted characters
            // leading spaces and underscores are removed

            bool removeLeading = true;
            string output = string.Empty;
            foreach (var c in name)
            {
                var text = c.ToString(CultureInfo.InvariantCulture);
                if (text == " ")
                {
                    if (removeLeading)
                        text = "_";
                    else
                    {
                        output += text;
                        continue;
                    }
                }
                if (text == "_" && output.Length == 0)
                    continue;
                if (chars.Contains(text.ToUpperInvariant()))
                    output += text;
            }
            return output;
        }

        protected override void InitCode()
        {
            base.InitCode();
            // Uri can be null, as it is after EmbedSource.
            if (Uri != null)
            {
                var endpointTitle = Uri.GetEndpointTitle();
                // Only fills in a missing title from the URI endpoint, so a title passed to a
                // constructor is kept.
                if (!this.HasTitle())
                {
                    Title = CreateCommandName(endpointTitle);
                }
            }
        }

        protected void EmbedSource()
        {
            // There is nothing to embed when text is already present, so repeated calls do
            // nothing.
            if (this.HasText())
                return;
            var data = Uri.GetStorage().Load().Data;
            if (IsGrasshopper && !IsBinarySource)
            {
                // transform data into text without BOM and convert to base 64
                Text = new StorageCharData(data, (Encoding)null).WithoutBOM().ToBase64();
            }
            else
            {
                Text = data.ToBase64();
            }
            // Cleared last because the load above reads from Uri; afterwards the command carries
            // its source only in Text.
            Uri = null;
        }

        public override void Read(IReader reader)
        {
            base.Read(reader);
            if (reader.TryReadEnum<Rhino3DCommandKind>("kind", out var kind))
                Kind = kind;
            if (reader.TryRead<UriSet>("helpUri", out var helpUrl))
                HelpURL = helpUrl;
            // A generic Grasshopper spec read from data is replaced by Grasshopper1.
            if (RhinoCodePlatform.GH.ScriptSpecs.Grasshopper.Matches(LanguageSpec))
                LanguageSpec = RhinoCodePlatform.GH.ScriptSpecs.Grasshopper1;
        }

        public override void Write(IWriter writer)
        {
            base.Write(writer);
            // Kind and helpUri are omitted at their defaults; Read leaves a property unchanged
            // when its key is missing.
            if (Kind != Rhino3DCommandKind.Normal)
                writer.WriteEnum("kind", Kind);
            if (HelpURL != UriSet.Empty)
                writer.Write("helpUri", HelpURL);
        }
    }
}
