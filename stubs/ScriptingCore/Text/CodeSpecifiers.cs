// Stands in for the scripting runtime's specifiers of a code text: readers a language adds to a code that derive a specification (such as its params) from the text.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Text
{
  public sealed class CodeSpecifiers
  {
    readonly List<object> m_specifiers = new List<object>();
    readonly Func<ICode> m_owner;

    internal CodeSpecifiers(Func<ICode> owner) { m_owner = owner; }

    public void Add<T>(CodeSpecifier<T> specifier) where T : CodeSpecifierResult => m_specifiers.Add(specifier);

    /// <summary>The first specification of kind T the text gives, by the specifiers in the order they were added.</summary>
    public bool TrySpecify<T>(out T result) where T : CodeSpecifierResult
    {
      foreach (var specifier in m_specifiers.OfType<CodeSpecifier<T>>())
      {
        var specified = specifier.Specify(m_owner());
        if (specified.IsSpecified)
        {
          result = specified;
          return true;
        }
      }
      result = null;
      return false;
    }
  }
}

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>Reads a specification of kind T from a code.</summary>
  public abstract class CodeSpecifier<T> where T : CodeSpecifierResult
  {
    readonly T m_notSpecified;

    protected CodeSpecifier(T notSpecified) { m_notSpecified = notSpecified; }

    public T Specify(ICode code) => code is null ? m_notSpecified : Parse(code);

    protected abstract T Parse(ICode code);
  }

  /// <summary>The params a code's text declares: its inputs, its outputs, or both.</summary>
  public sealed class ParamSpecResult : CodeSpecifierResult
  {
    public static ParamSpecResult NotSpecified { get; } = new ParamSpecResult();

    public bool IsSpecifyingInputs { get; }
    public bool IsSpecifyingOutputs { get; }
    public IEnumerable<ParamSpec> InputSpecs { get; }
    public IEnumerable<ParamSpec> OutputSpecs { get; }

    ParamSpecResult() : base(false)
    {
      InputSpecs = Enumerable.Empty<ParamSpec>();
      OutputSpecs = Enumerable.Empty<ParamSpec>();
    }

    public ParamSpecResult(bool specifyingInputs, bool specifyingOutputs, IEnumerable<ParamSpec> inputs, IEnumerable<ParamSpec> outputs) : base(true)
    {
      IsSpecifyingInputs = specifyingInputs;
      IsSpecifyingOutputs = specifyingOutputs;
      InputSpecs = inputs.ToArray();
      OutputSpecs = outputs.ToArray();
    }
  }
}
