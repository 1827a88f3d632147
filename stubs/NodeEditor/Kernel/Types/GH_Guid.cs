// Stands in for the node editor's Grasshopper.Kernel.Types.GH_Guid: an id (of an object of the host's document) as goo.
using System;

namespace Grasshopper.Kernel.Types
{
  public class GH_Guid : GH_Goo<Guid>
  {
    public GH_Guid() { }
    public GH_Guid(Guid value) : base(value) { }
    public override bool IsValid => m_value != Guid.Empty;
    public override string TypeName => "Guid";
    public override string TypeDescription => "A globally unique identifier";
    public override IGH_Goo Duplicate() => new GH_Guid(m_value);
    public override string ToString() => m_value.ToString();

    public override bool CastFrom(object source)
    {
      switch (source)
      {
        case Guid id: m_value = id; return true;
        case GH_Guid goo: m_value = goo.m_value; return true;
        case string text when Guid.TryParse(text, out var parsed): m_value = parsed; return true;
      }
      return false;
    }
  }
}
