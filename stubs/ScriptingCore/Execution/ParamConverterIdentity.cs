// Stands in for the scripting runtime's identity of a parameter value converter: its id, name and category.
using System;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Execution
{
  public sealed class ParamConverterIdentity
  {
    public Guid Id { get; }
    public string Name { get; }
    public string Category { get; }
    /// <summary>The category read as a taxon (developer.implementation.family).</summary>
    public LanguageTaxon Taxon => LanguageTaxon.Parse(Category);

    public ParamConverterIdentity(Guid id, string name, string category)
    {
      Id = id;
      Name = name;
      Category = category;
    }
  }
}
