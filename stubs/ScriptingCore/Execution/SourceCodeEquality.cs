// Stands in for the scripting runtime's source code as a code: read like any code (with its text's signature), and compared with a code by place (uri) by default.
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public partial class Template : ICode
  {
    TextContainer ICode.Text => new TextContainer(Text);

    /// <summary>A hash of the text: equal texts give equal signatures.</summary>
    public string Signature => this.ComputeTextSignature();

    public virtual bool Equals(ICode other) => other is not null && Equals(Uri, other.Uri);
  }
}
