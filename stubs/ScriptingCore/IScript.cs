// Stands in for the scripting runtime's script contract: a code description that makes a code under an owner uri.
using System;

namespace Rhino.Runtime.Code
{
  public interface IScript
  {
    Code CreateCode(Uri ownerUri);
  }
}
