// Stands in for the scripting runtime's source code: a code template (text, title, language, parameters, where it sits) made from a text, a storage or another code.
using System;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
  public class SourceCode : Template
  {
    public SourceCode() { }

    public SourceCode(string text) : base(text) { }

    public SourceCode(Uri uri) : base(uri) { }

    public SourceCode(IStorage storage) : base(storage) { }

    public SourceCode(SourceCode source) : base(source) { }

    public SourceCode(ICode code) : base(code) { }

    public SourceCode(string title, string text) : base(title, text) { }

    public SourceCode(string title, string text, Uri uri) : base(title, text, uri) { }

    public SourceCode(LanguageSpec languageSpec, string text) : base(languageSpec, text) { }

    public SourceCode(LanguageSpec languageSpec, string text, Uri uri) : base(languageSpec, text, uri) { }

    public SourceCode(LanguageSpec languageSpec, string title, string text) : base(languageSpec, title, text) { }

    /// <summary>The code has the source's storage, and none when the source has none (a node-editor script then gives it its own).</summary>
    public override Code CreateCode()
    {
      var code = base.CreateCode();
      if (code.Storage is UnsavedStorage)
        code.Storage = null;
      return code;
    }
  }
}
