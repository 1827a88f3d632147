using System;
using System.Collections;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Constraints;

/// <summary>
/// A rule on the values of a contextual parameter: it makes the parameter that holds them and
/// turns each incoming value into that parameter's goo, rejecting what breaks the rule.
/// </summary>
public abstract class ParamConstraint : IParamConstraint, ISerializable
{
  public abstract bool TryCreateParameter(out IGH_Param param);

  protected abstract bool TryCreateGoo(object value, out IGH_Goo goo);

  public bool Satisfies(object goo) => TryCreateGoo(goo, out _);

  /// <summary>
  /// A tree keeps its paths; a single value or a list of values becomes one branch; false as soon
  /// as one value is rejected.
  /// </summary>
  public bool TryCreateData(object data, out IGH_Structure tree)
  {
    tree = null;
    var structure = new GH_Structure<IGH_Goo>();
    if (data is IGH_Structure incoming)
    {
      foreach (var path in incoming.Paths)
        if (!TryAddGoos(structure.EnsurePath(path), incoming.get_Branch(path)))
          return false;
    }
    else if (!TryAddGoos(structure.EnsurePath(new GH_Path(0)), data is IEnumerable items && data is not string ? items : new[] { data }))
      return false;

    tree = structure;
    return true;
  }

  bool TryAddGoos(System.Collections.Generic.List<IGH_Goo> branch, IEnumerable values)
  {
    foreach (var value in values)
    {
      if (!TryCreateGoo(value, out IGH_Goo goo))
        return false;
      branch.Add(goo);
    }
    return true;
  }

  public abstract void Read(IReader reader);

  public abstract void Write(IWriter writer);
}

/// <summary>
/// Values between a start and an end (both inclusive) of a parameter of one kind; min and max are
/// the widest range the kind allows.
/// </summary>
public abstract class RangeConstraint<TParam, TGoo, TValue> : ParamConstraint
  where TParam : IGH_Param, new()
  where TGoo : IGH_Goo, new()
  where TValue : IComparable<TValue>
{
  protected TValue m_start;
  protected TValue m_end;
  protected readonly TValue m_min;
  protected readonly TValue m_max;

  protected RangeConstraint(TValue min, TValue max) : this(min, max, min, max) { }

  protected RangeConstraint(TValue start, TValue end, TValue min, TValue max)
  {
    m_start = start;
    m_end = end;
    m_min = min;
    m_max = max;
  }

  public override bool TryCreateParameter(out IGH_Param param)
  {
    param = new TParam();
    return true;
  }

  protected override bool TryCreateGoo(object value, out IGH_Goo goo)
  {
    goo = null;
    var created = new TGoo();
    TValue v = default;
    if (value is null || !created.CastFrom(value) || !created.CastTo(ref v))
      return false;
    if (v.CompareTo(m_start) < 0 || v.CompareTo(m_end) > 0)
      return false;

    goo = created;
    return true;
  }

  public override string ToString() => $"Range: {m_start} to {m_end}";
}
