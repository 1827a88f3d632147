using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Editor;
using Xunit;

namespace CodeEditor.Tests
{
  public class SearchReplaceTests
  {
    // The search tray's criteria turned into a replace: the options the tray holds decide what
    // is replaced.
    [Theory]
    [InlineData("cat", "dog", false, false, false, "Cat cat concat", "dog dog condog")]
    [InlineData("cat", "dog", true, false, false, "Cat cat concat", "Cat dog condog")]
    [InlineData("cat", "dog", false, false, true, "Cat cat concat", "dog dog concat")]
    [InlineData(@"c(\w)t", "d$1g", false, true, false, "cat cut", "dag dug")]
    public void ReplaceAllFollowsTheTrayOptions(string search, string replace, bool matchCase, bool regex, bool wholeWord, string text, string expected)
    {
      var criteria = new SearchTrayCriteria(search, replace, matchCase, regex, wholeWord);
      var container = new TextContainer(text);

      Assert.True(container.ReplaceAny(criteria.ToSearchReplaceCriteria(), out var matches));
      Assert.Equal(expected, container.ToString());
      Assert.NotEmpty(matches);
    }

    // Turning regular expressions on for a term that is no valid expression is refused; an empty
    // term is always valid.
    [Theory]
    [InlineData("a(b", false)]
    [InlineData("a(b)", true)]
    [InlineData("", true)]
    public void RegexToggleRefusesAnInvalidTerm(string search, bool accepted)
    {
      var criteria = new SearchTrayCriteria(search, string.Empty);

      Assert.Equal(accepted, criteria.TryWithRegex(true, out _));
    }

    // Replacing the next match from a position skips the earlier ones and reports where it
    // replaced, as an undo needs it.
    [Fact]
    public void ReplaceNextStartsAtThePosition()
    {
      var container = new TextContainer("x = 1\nx = 2");
      var criteria = new SearchTrayCriteria("x", "y").ToSearchReplaceCriteria();

      Assert.True(container.ReplaceFirst(new TextPosition(2, 1), criteria, out var match));
      Assert.Equal("x = 1\ny = 2", container.ToString());
      Assert.Equal(new TextPosition(2, 1), match.Position);
    }
  }
}
