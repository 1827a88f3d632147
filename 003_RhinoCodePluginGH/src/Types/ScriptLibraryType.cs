/*
 * Wraps a Grasshopper script library as Grasshopper goo. Libraries are created empty, from a
 * storage URI through the delayed path cast, or from a single script. A text cast keeps the
 * current library. The property proxy exposes the library's source location and can replace the
 * whole library from a typed path. Write and Read store the library under the "Value" key.
 */
using System;
using System.ComponentModel;

using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePlatform.GH1.IO;

namespace RhinoCodePluginGH.Types
{
  public sealed class ScriptLibraryType : BaseType<Grasshopper1ScriptLibrary>
  {
    public override string TypeName
      => "Script Library";

    public override string TypeDescription
      => "Collection of Grasshopper scripts in a specific language";

    public override bool IsValid
      => Value != null;

    public ScriptLibraryType()
    {
      Value = new Grasshopper1ScriptLibrary();
    }

    public ScriptLibraryType(Grasshopper1ScriptLibrary scriptLib)
    {
      Value = scriptLib;
    }

    public override IGH_Goo Duplicate()
    {
      // Duplicate builds a new library through the copy constructor instead of passing Value
      // directly.
      return new ScriptLibraryType(new Grasshopper1ScriptLibrary(Value));
    }

    protected override Grasshopper1ScriptLibrary CreateFromUri(Uri storageUri)
    {
      return new Grasshopper1ScriptLibrary(storageUri);
    }

    /// <summary>
    /// Text cannot describe a library, so a text cast keeps the existing Value. The base class
    /// still clears the pending cast afterwards.
    /// </summary>
    protected override Grasshopper1ScriptLibrary CreateFromText(string text)
    {
      return Value;
    }

    public override IGH_GooProxy EmitProxy()
    {
      return new ScriptTypeProxy(this);
    }

    private sealed class ScriptTypeProxy : GH_GooProxy<ScriptLibraryType>
    {
      public ScriptTypeProxy(ScriptLibraryType owner)
        : base(owner)
      { }

      [Description("Source uri/path of library")]
      [Category("Library")]
      public string Source
      {
        get
        {
          // A library whose Base equals RhinoCode.Base shows an empty source.
          if (Owner.IsValid)
            return Owner.Value.Base.Equals(RhinoCode.Base) ? string.Empty : Owner.Value.Base.ToString();
          else
            return string.Empty;
        }
        set
        {
          if (Owner.IsValid)
          {
            // A path that converts to a Uri loads a new library. Anything else sets Value to null,
            // which makes the owner invalid and blocks further edits through this setter.
            if (value.ToUri() is Uri uri)
            {
              var script = new Grasshopper1ScriptLibrary(uri);
              Owner.Value = script;
            }
            else Owner.Value = null;
          }
        }
      }

      public override string FormatInstance()
      {
        return Owner.IsValid ? Owner.Value.ToString() : string.Empty;
      }
    }

    public override string ToString()
    {
      if (IsValid)
        return $"{TypeName} ({Value.Name}) - {Value.LanguageSpec.ToString()}";
      return $"Invalid {TypeName}";
    }

    public override bool Write(GH_IWriter writer)
    {
      bool flag = base.Write(writer);
      // The library is written only when valid, so an invalid instance saves just the base data.
      if (IsValid)
        writer.SetLibrary("Value", Value);
      return flag;
    }

    public override bool Read(GH_IReader reader)
    {
      bool flag = base.Read(reader);
      // Value is replaced only when the "Value" key is read successfully. Otherwise the existing
      // Value stays.
      Grasshopper1ScriptLibrary value = new Grasshopper1ScriptLibrary();
      if (reader.TryGetLibrary("Value", ref value))
        Value = value;
      return flag;
    }
  }
}
