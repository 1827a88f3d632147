// Stands in for the scripting runtime's non-generic language base that every language derives from.
namespace Rhino.Runtime.Code.Languages
{
  public abstract class Language
  {
    /// <summary>The capabilities the language was registered under, which it reports unless it states its own.</summary>
    internal LanguageCapabilities RegisteredCapabilities { get; set; }
  }
}
