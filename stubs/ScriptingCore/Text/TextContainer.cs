// Stands in for the scripting runtime's code text: the text, its transformer stack, its run specifiers and package specs, the text a completion is asked on, and the sources it references.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Text
{
  public sealed class TextContainer
  {
    string m_text = string.Empty;
    bool m_readOnly;

    public bool IsReadOnly
    {
      get => m_readOnly;
      set
      {
        m_readOnly = value;
        ReadOnlySet?.Invoke(Owner, new Code.TextReadOnlySetEventArgs());
      }
    }
    public TransformerStack Transformers { get; } = new TransformerStack();
    public CodeTransformOptions TransformOptions { get; } = new CodeTransformOptions();
    /// <summary>Which transforms the text gets by itself (none are applied here; callers set it).</summary>
    public TextTransformPolicy AutoTextTransformPolicy { get; set; } = TextTransformPolicy.Default;

    /// <summary>The namespaces the text imports.</summary>
    public IEnumerable<string> GetImportedNamespaces() => m_text.GetImportedNamespaces();

    /// <summary>The sources other codes add to this one (load lines).</summary>
    public SourceCodeReferences References { get; }

    /// <summary>The readers that derive specifications (such as the params a script declares) from the text.</summary>
    public CodeSpecifiers Specifiers { get; }

    public TextContainer(string text) : this(text, Enumerable.Empty<SourceCode>) { }

    internal TextContainer(string text, Func<IEnumerable<SourceCode>> references)
    {
      m_text = text ?? string.Empty;
      References = new SourceCodeReferences(references);
      Specifiers = new CodeSpecifiers(() => Owner);
    }

    /// <summary>The code this text belongs to, handed to Changed.</summary>
    internal Code Owner { get; set; }

    public event Action<Code, Code.TextChangedArgs> Changed;
    public event Action<Code, Code.TextReadOnlySetEventArgs> ReadOnlySet;

    /// <summary>Sets the text; no transform rewrites it here.</summary>
    public SetResult Set(string text)
    {
      Set(text, true);
      return new SetResult(false);
    }

    public readonly struct SetResult
    {
      /// <summary>Whether the text was rewritten as it was set.</summary>
      public bool Transformed { get; }

      public SetResult(bool transformed) { Transformed = transformed; }
    }

    /// <summary>The text and caret a completion is asked on, as the support transformer on top makes them; false without one.</summary>
    public bool TryGetTransformed(int position, Languages.CompleteOptions options, out string text, out int offset)
    {
      text = m_text;
      offset = position;
      return Transformers.Support.Count > 0 && Transformers.Support.Peek().Transform(Owner, m_text, position, options, out text, out offset);
    }

    /// <summary>The packages the text names (package lines are not read here, so none).</summary>
    public Environments.PackageSpecs GetPackageSpecs() => new Environments.PackageSpecs();

    /// <summary>Replaces the text by what the transformer makes of it; false (text kept) when it does not transform.</summary>
    public bool Transform(ICodeTextTransformer transformer, CodeTransformOptions options)
    {
      if (!transformer.Transform(new Execution.BuildContext(), Owner, m_text, out var transformed, options))
        return false;
      Set(transformed);
      return true;
    }

    /// <summary>Sets the text, telling Changed when notify is on.</summary>
    public void Set(string text, bool notify)
    {
      m_text = text ?? string.Empty;
      if (notify)
        Changed?.Invoke(Owner, new Code.TextChangedArgs());
    }

    public ExecSpecs GetExecSpecs() => new ExecSpecs(m_text);

    public static implicit operator string(TextContainer text) => text?.m_text;

    public override string ToString() => m_text;
  }

  /// <summary>The run specifiers of a text: "key:value" pairs on lines that start with "// #!" or "#!".</summary>
  public sealed class ExecSpecs
  {
    const string ASYNC = "async";
    static readonly Regex s_specLine = new Regex(@"^\s*(//\s*)?#!\s*(?<specs>.+)$");

    readonly Dictionary<string, string> m_specs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public ExecSpecs(string text)
    {
      foreach (var line in text.ToLinesLazy(false))
      {
        var match = s_specLine.Match(line);
        if (!match.Success)
          continue;
        foreach (var spec in match.Groups["specs"].Value.Split(','))
        {
          var pair = spec.Split(new[] { ':' }, 2);
          if (pair.Length == 2)
            m_specs[pair[0].Trim()] = pair[1].Trim();
        }
      }
    }

    /// <summary>The platform the code asks for ("#! platform: taxon"), else the default.</summary>
    public Platform.PlatformSpec GetPlatformSpecOrDefault(Platform.PlatformSpec def) =>
      m_specs.TryGetValue("platform", out var value) && !string.IsNullOrWhiteSpace(value) ? new Platform.PlatformSpec(value) : def;

    public bool GetAsyncOrDefault(bool def) =>
      m_specs.TryGetValue(ASYNC, out var value) && bool.TryParse(value, out var isAsync) ? isAsync : def;

    /// <summary>The specifiers other than async, as context options.</summary>
    public bool TryGetContextOptions(out ReadOnlyContextOptions options)
    {
      var values = m_specs.Where(p => !string.Equals(p.Key, ASYNC, StringComparison.OrdinalIgnoreCase))
        .ToDictionary(p => p.Key, p => (object)(bool.TryParse(p.Value, out var b) ? b : p.Value));
      options = values.Count > 0 ? new ReadOnlyContextOptions(values) : null;
      return options is not null;
    }
  }
}
