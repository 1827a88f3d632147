// Stands in for the node editor's Grasshopper.Kernel.Types goo: IGH_Goo, GH_Goo<T> and the plain value goo (text, numbers, booleans, wrapped objects).
using System;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_Goo
  {
    bool IsValid { get; }
    string TypeName { get; }
    string TypeDescription { get; }
    IGH_Goo Duplicate();
    object ScriptVariable();
    bool CastFrom(object source);
    bool CastTo<Q>(ref Q target);
  }

  public abstract class GH_Goo<T> : IGH_Goo
  {
    protected T m_value;

    protected GH_Goo() { }

    protected GH_Goo(T value)
    {
      m_value = value;
    }

    public virtual T Value
    {
      get { return m_value; }
      set { m_value = value; }
    }

    public abstract bool IsValid { get; }
    public abstract string TypeName { get; }
    public abstract string TypeDescription { get; }
    public abstract IGH_Goo Duplicate();
    public abstract override string ToString();

    public virtual object ScriptVariable() => Value;

    /// <summary>The editable form of the item; null when it has none.</summary>
    public virtual IGH_GooProxy EmitProxy() => null;

    /// <summary>Writes the item into an archive chunk; items with no archive form write nothing.</summary>
    public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;

    public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;

    public virtual bool CastFrom(object source)
    {
      if (source is T value)
      {
        Value = value;
        return true;
      }
      return false;
    }

    public virtual bool CastTo<Q>(ref Q target)
    {
      if (Value is Q q)
      {
        target = q;
        return true;
      }
      return false;
    }
  }

  public class GH_String : GH_Goo<string>
  {
    public GH_String() { }
    public GH_String(string value) : base(value) { }
    public override bool IsValid => m_value != null;
    public override string TypeName => "Text";
    public override string TypeDescription => "A text string";
    public override IGH_Goo Duplicate() => new GH_String(m_value);
    public override string ToString() => m_value;

    public override bool CastFrom(object source)
    {
      if (source is IGH_Goo goo)
        source = goo.ScriptVariable();
      if (source == null)
        return false;
      Value = Convert.ToString(source, CultureInfo.InvariantCulture);
      return true;
    }
  }

  /// <summary>
  /// With no CastFrom of its own, only a boxed double casts in, so an int 3 fails here. The real
  /// GH_Number also converts integers and numeric text.
  /// </summary>
  public class GH_Number : GH_Goo<double>
  {
    public GH_Number() { }
    public GH_Number(double value) : base(value) { }
    public override bool IsValid => !double.IsNaN(m_value);
    public override string TypeName => "Number";
    public override string TypeDescription => "A double precision floating point number";
    public override IGH_Goo Duplicate() => new GH_Number(m_value);
    public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Only a boxed int casts in. The real GH_Integer also converts doubles and numeric text.
  /// </summary>
  public class GH_Integer : GH_Goo<int>
  {
    public GH_Integer() { }
    public GH_Integer(int value) : base(value) { }
    public override bool IsValid => true;
    public override string TypeName => "Integer";
    public override string TypeDescription => "A 32-bit signed integer";
    public override IGH_Goo Duplicate() => new GH_Integer(m_value);
    public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
  }

  public class GH_Boolean : GH_Goo<bool>
  {
    public GH_Boolean() { }
    public GH_Boolean(bool value) : base(value) { }
    public override bool IsValid => true;
    public override string TypeName => "Boolean";
    public override string TypeDescription => "A boolean value (True or False)";
    public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
    public override string ToString() => m_value ? "True" : "False";
  }

  /// <summary>Any value that has no goo of its own.</summary>
  public class GH_ObjectWrapper : GH_Goo<object>
  {
    public GH_ObjectWrapper() { }
    public GH_ObjectWrapper(object value) : base(value) { }
    public override bool IsValid => m_value != null;
    public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
    public override string TypeDescription => "A wrapped object";
    public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
    public override string ToString() => m_value == null ? "Null" : m_value.ToString();

    public override bool CastFrom(object source)
    {
      Value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
      return true;
    }
  }
}
