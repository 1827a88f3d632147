// Stands in for the scripting runtime's execution context identity: the name (and order) a run is known by.
using System;

namespace Rhino.Runtime.Code.Execution
{
  public class ContextIdentity : IEquatable<ContextIdentity>
  {
    public static ContextIdentity Empty { get; } = new ContextIdentity(string.Empty);

    public static ContextIdentity Unknown { get; } = new ContextIdentity("<unknown>");

    public string Name { get; }

    /// <summary>Orders the contexts of one run group (an iteration, for example).</summary>
    public int Order { get; }

    public static implicit operator ContextIdentity(string name) => new ContextIdentity(name);

    public ContextIdentity(string name, int order = 0)
    {
      Name = name ?? string.Empty;
      Order = order;
    }

    public bool Equals(ContextIdentity other) => other is not null && Name == other.Name && Order == other.Order;

    public override bool Equals(object obj) => Equals(obj as ContextIdentity);

    public override int GetHashCode() => Name.GetHashCode() * 397 ^ Order;

    public static bool operator ==(ContextIdentity a, ContextIdentity b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(ContextIdentity a, ContextIdentity b) => !(a == b);

    public override string ToString() => Name;
  }
}
