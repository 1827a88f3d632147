/*
 * Holds one library-name constant; the private constructor keeps the class from being
 * instantiated.
 */
namespace ShrinkWrap
{
  class Import
  {
    public const string lib = "ShrinkWrapLib";
    private Import() { }
  }
}
