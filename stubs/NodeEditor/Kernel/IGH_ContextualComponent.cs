// Stands in for the node editor's Grasshopper.Kernel.IGH_ContextualComponent (a component holding a whole document as its body) and IGH_ContextualParameter (a prompt parameter of such a document).
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
  public interface IGH_ContextualComponent
  {
    GH_Archive Archive { get; }
  }

  public interface IGH_ContextualParameter
  {
    string Prompt { get; }
  }
}
