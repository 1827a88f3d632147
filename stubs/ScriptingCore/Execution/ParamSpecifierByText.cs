// Stands in for the scripting runtime's specifier of the params a code's text declares.
namespace Rhino.Runtime.Code.Execution
{
  public abstract class ParamSpecifierByText : CodeSpecifier<ParamSpecResult>
  {
    protected ParamSpecifierByText() : base(ParamSpecResult.NotSpecified) { }
  }
}
