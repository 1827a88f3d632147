// Stands in for the scripting runtime's enum value names: the name an enum value is stored under.
using System;

namespace Rhino.Runtime.Code.Serialization
{
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class EnumValueNameAttribute : Attribute
  {
    public string Name { get; }

    public EnumValueNameAttribute(string name) { Name = name; }
  }
}
