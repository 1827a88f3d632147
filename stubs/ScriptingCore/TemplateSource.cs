// Stands in for the scripting runtime's code template as a source: a source code (text, title, language, parameters) that new codes are made from.
namespace Rhino.Runtime.Code
{
  public partial class Template : Execution.SourceCode
  {
    public Template() { }

    public Template(string text) : base(text) { }
  }
}
