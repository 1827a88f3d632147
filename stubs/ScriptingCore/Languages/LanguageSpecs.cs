// Stands in for the scripting runtime's spec of any Python and the order of specs by how much they name.
namespace Rhino.Runtime.Code.Languages
{
  public partial class LanguageSpec
  {
    public static LanguageSpec Python { get; } = new LanguageSpec("*.*.python");

    public static bool operator >(LanguageSpec a, LanguageSpec b) => a.CompareTo(b) > 0;
    public static bool operator <(LanguageSpec a, LanguageSpec b) => a.CompareTo(b) < 0;
  }

  /// <summary>A spec matching any of several specs.</summary>
  public sealed class MultiLanguageSpec : LanguageSpec
  {
    readonly LanguageSpec[] m_specs;

    public MultiLanguageSpec(LanguageSpec[] specs) : base("*.*.*") { m_specs = specs; }

    public override bool Matches(LanguageSpec other) => System.Array.Exists(m_specs, s => s.Matches(other));
  }
}
