/*
 * Integer status codes for a load attempt: zero is success, small values name specific failures,
 * and 1000 covers any other error.
 */
namespace Rhino.Runtime
{
  internal enum MonoLoadResult : int
  {
    Success = 0,
    ErrorNoRuntime = 1,
    ErrorInitAppdomain = 2,
    ErrorMainassemblyLoad = 3,
    ErrorInvalidPath = 4,
    ErrorNotDotnet = 5,
    ErrorAlreadyLoaded = 6,
    ErrorUnableToLoad = 7,
    ErrorCreatePlugin = 8,
    ErrorIncompatibleVersion = 9,
    ErrorOther = 1000,
  }
}
