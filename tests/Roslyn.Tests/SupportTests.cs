/*
 * Checks the shared C# language's editor support: completion right after "Math." must list Sqrt,
 * and hovering inside Sqrt must show text mentioning the square root.
 */
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Xunit;

namespace Roslyn.Tests
{
  public class SupportTests
  {
    [Fact]
    public void CompletesMembersAtAPosition()
    {
      var code = Language.CSharp.CreateCode();
      code.Text.Set("using System;\nvar r = Math.");

      // The position is the end of the text, just after the dot.
      var items = Language.CSharp.Support.Complete(SupportRequest.Empty, code, code.Text.ToString().Length, new CompleteOptions());

      Assert.Contains(items, i => i.Text == "Sqrt");
    }

    [Fact]
    public void HoverShowsRuntimeDocumentation()
    {
      var code = Language.CSharp.CreateCode();
      code.Text.Set("using System;\nvar r = Math.Sqrt(2.0);");

      // Adding 1 puts the position inside the identifier rather than on its first boundary.
      var hovers = Language.CSharp.Support.Hover(SupportRequest.Empty, code, code.Text.ToString().IndexOf("Sqrt") + 1, new HoverOptions());

      Assert.Contains(hovers, h => h.Text.Contains("square root"));
    }
  }
}
