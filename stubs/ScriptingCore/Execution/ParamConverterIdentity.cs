// Stands in for the scripting runtime's identity of a parameter value converter: its id, name and category.
using System;

namespace Rhino.Runtime.Code.Execution
{
  public sealed class ParamConverterIdentity
  {
    public Guid Id { get; }
    public string Name { get; }
    public string Category { get; }

    public ParamConverterIdentity(Guid id, string name, string category)
    {
      Id = id;
      Name = name;
      Category = category;
    }
  }
}
