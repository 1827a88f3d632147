// Stands in for the scripting runtime's platform document: the host document a run works on, its active viewport, and the context a run opens and closes on it.
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform
{
  public interface IDocumentViewport
  {
    string Title { get; }
  }

  public abstract class DocumentViewport : IDocumentViewport
  {
    public abstract string Title { get; }
  }

  public interface IPlatformDocument
  {
    string Title { get; }
    string Location { get; }
    IDocumentViewport ActiveViewport { get; }
    bool TryBeginContext(ContextIdentity id, out PlatformDocumentState docState);
    bool TryEndContext(ContextIdentity id, PlatformDocumentState docState);
  }

  public abstract class PlatformDocument : IPlatformDocument
  {
    public abstract string Title { get; }
    public abstract string Location { get; }
    public abstract IDocumentViewport ActiveViewport { get; }
    public abstract bool TryBeginContext(ContextIdentity id, out PlatformDocumentState docState);
    public abstract bool TryEndContext(ContextIdentity id, PlatformDocumentState docState);
  }

  /// <summary>What a document keeps of a run it opened (its handle), handed back when the run ends.</summary>
  public sealed class PlatformDocumentState
  {
    public IPlatformDocument Document { get; }
    public object Handle { get; }

    public PlatformDocumentState(IPlatformDocument document, object handle)
    {
      Document = document;
      Handle = handle;
    }
  }
}
