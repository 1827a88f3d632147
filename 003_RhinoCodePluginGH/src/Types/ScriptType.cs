/*
 * Wraps one Grasshopper script as goo. A script is valid only when it has a language other than
 * Any. It is built from a URI or raw text through BaseType's delayed cast, shown in the property
 * grid by language, text and source, and can be cast into a single-script library. ToString
 * summarizes scripts whose text is a binary Grasshopper archive and returns the plain text for all
 * others. Write and Read store the script under "Value".
 */
using Grasshopper.Kernel.Types;

using System;
using System.Text;
using System.ComponentModel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePlatform.GH1.IO;

namespace RhinoCodePluginGH.Types
{
  public sealed class ScriptType : BaseType<Grasshopper1Script>
  {
    public override string TypeName
      => "Script";

    public override string TypeDescription
      => "Grasshopper script";

    /// <summary>
    /// A script whose language spec is still Any counts as invalid, even when Value is set.
    /// </summary>
    public override bool IsValid
      => Value is not null
      && Value.LanguageSpec != Rhino.Runtime.Code.Languages.LanguageSpec.Any;

    public ScriptType()
    {
      Value = new Grasshopper1Script();
    }

    public ScriptType(Grasshopper1Script script)
    {
      Value = script;
    }

    public override IGH_Goo Duplicate()
    {
      // Duplicate copies the script through its copy constructor.
      return new ScriptType(new Grasshopper1Script(Value));
    }

    protected override Grasshopper1Script CreateFromUri(Uri storageUri)
    {
      return new Grasshopper1Script(storageUri);
    }

    protected override Grasshopper1Script CreateFromText(string text)
    {
      return new Grasshopper1Script(text);
    }

    public override IGH_GooProxy EmitProxy()
    {
      return new ScriptTypeProxy(this);
    }

    private sealed class ScriptTypeProxy : GH_GooProxy<ScriptType>
    {
      public ScriptTypeProxy(ScriptType owner)
        : base(owner)
      { }

      [DisplayName("Language Spec")]
      [Description("Language spec of script")]
      [Category("Script")]
      public string LanguageSpec
      {
        get
        {
          // An invalid owner reports the Any spec instead of an empty string.
          if (Owner.IsValid)
            return Owner.Value.LanguageSpec.ToString();
          else
            return Rhino.Runtime.Code.Languages.LanguageSpec.Any.ToString();
        }
      }

      [Description("Contents of script")]
      [Category("Script")]
      [RefreshProperties(RefreshProperties.All)]
      public string Text
      {
        get
        {
          if (Owner.IsValid)
          {
            if (Owner.Value.Text is not null)
              return Owner.Value.Text;
            else
              return string.Empty;
          }
          else
            return string.Empty;
        }
      }

      [Description("Source uri/path of script")]
      [Category("Script")]
      [RefreshProperties(RefreshProperties.All)]
      public string Source
      {
        get
        {
          // Shows the absolute URI, or empty for scripts with no URI.
          if (Owner.IsValid)
            return Owner.Value.Uri?.AbsoluteUri ?? string.Empty;
          else
            return string.Empty;
        }
        set
        {
          if (Owner.IsValid)
          {
            // A path that converts to a Uri reloads the script from it. Anything else nulls Value
            // and leaves the owner invalid, after which the setter does nothing.
            if (value.ToUri() is Uri uri)
            {
              var script = new Grasshopper1Script(uri);
              Owner.Value = script;
            }
            else Owner.Value = null;
          }
        }
      }

      public override string FormatInstance()
      {
        return Owner.IsValid ? Owner.Value.Title : string.Empty;
      }
    }


    public override bool CastTo<Q>(ref Q target)
    {
      // This succeeds for any target that a ScriptLibraryType can be assigned to, such as
      // ScriptLibraryType itself or IGH_Goo. The script is wrapped in a new library that uses its
      // own language.
      if (IsValid && typeof(Q).IsAssignableFrom(typeof(ScriptLibraryType)))
      {
        // Value is known to be valid here.
        var lib = new Grasshopper1ScriptLibrary(Value.LanguageSpec);
        lib.Add(Value);

        target = (Q)(object)new ScriptLibraryType(lib);

        return true;
      }

      return base.CastTo(ref target);
    }

    public override string ToString()
    {
      if (IsValid)
      {
        // Grasshopper-language scripts whose text bytes form a binary archive get a "Script (path)
        // - spec" summary, with the path part only when a URI exists. Their raw text is never
        // shown.
        if(ScriptSpecs.Grasshopper.Matches(Value.LanguageSpec)
          && GH_ArchiveIO.IsBinaryArchive(StorageCharData.GetBytes(Value.Text)))
        {
          var sb = new StringBuilder("Script");

          if(Value.Uri is Uri uri)
          {
            sb.Append(" (");
            sb.Append(uri.ToPath());
            sb.Append(")");
          }

          sb.Append(" - ");
          sb.Append(Value.LanguageSpec);

          return sb.ToString();
        }
        return Value.Text;
      }
      return $"Invalid {TypeName}";
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      bool flag = base.Write(writer);
      // The script is written only when valid. Read replaces Value only when the "Value" key is
      // present.
      if (IsValid)
        writer.SetScript("Value", Value);
      return flag;
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      bool flag = base.Read(reader);
      Grasshopper1Script value = new Grasshopper1Script();
      if (reader.TryGetScript("Value", ref value))
        Value = value;
      return flag;
    }
  }
}
