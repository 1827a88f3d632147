// Stands in for the scripting runtime's auto token source: each new token cancels the one handed out before it.
using System.Threading;

namespace Rhino.Runtime.Code.Values
{
  public sealed class AutoTokenSource
  {
    CancellationTokenSource m_source = new CancellationTokenSource();

    public CancellationToken NextToken()
    {
      var previous = Interlocked.Exchange(ref m_source, new CancellationTokenSource());
      previous.Cancel();
      return m_source.Token;
    }
  }
}
