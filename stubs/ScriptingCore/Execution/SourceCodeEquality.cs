// Stands in for the scripting runtime's source code as a code: read like any code, and compared with a code by place (uri) by default.
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Execution
{
  public partial class SourceCode : ICode
  {
    TextContainer ICode.Text => new TextContainer(Text);

    public virtual bool Equals(ICode other) => other is not null && Equals(Uri, other.Uri);
  }
}
