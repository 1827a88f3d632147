/*
 * Checks how StackSvgAttributes merges a child's attributes over what is already stacked: set
 * values override, unset ones keep the parent's, ids join, number lists append and transforms
 * multiply. Translation and Scale build the plain matrices that the transform test stacks.
 */
using System.Drawing;
using Import_SVG;
using Rhino.Geometry;
using Xunit;

namespace Importers.Tests
{
  public class SvgAttributesTests
  {
    static Transform Translation(double x, double y)
    {
      Transform xf = Transform.Identity;
      xf.M03 = x;
      xf.M13 = y;
      return xf;
    }

    static Transform Scale(double s)
    {
      Transform xf = Transform.Identity;
      xf.M00 = s;
      xf.M11 = s;
      // This scales z as well, but the assertions read only the x and y entries and M33.
      xf.M22 = s;
      return xf;
    }

    [Fact]
    public void ChildValuesOverrideAndUnsetOnesKeepTheParents()
    {
      var stacked = new SvgAttributes();
      stacked.StackSvgAttributes(new SvgAttributes { X = 1, Y = 2, StrokeWidth = 3, StrokeColor = Color.Red, FontFamily = "Serif", Id = "g", Numbers = new double[] { 1, 2 } });
      stacked.StackSvgAttributes(new SvgAttributes { X = 5, FontFamily = "Mono", Id = "r", Numbers = new double[] { 3 } });

      Assert.Equal(5, stacked.X);
      Assert.Equal("Mono", stacked.FontFamily);
      Assert.Equal(2, stacked.Y);
      Assert.Equal(3, stacked.StrokeWidth);
      Assert.Equal(Color.Red.ToArgb(), stacked.StrokeColor.ToArgb());
      // Ids join parent first with an underscore, so "g" then "r" gives "g_r", and Numbers appends
      // {3} after {1, 2}.
      Assert.Equal("g_r", stacked.Id);
      Assert.Equal(new double[] { 1, 2, 3 }, stacked.Numbers);
    }

    [Fact]
    public void AChildWithNoFillKeepsTheGroupsFillColour()
    {
      var stacked = new SvgAttributes();
      stacked.StackSvgAttributes(new SvgAttributes { FillColor = Color.Red });
      stacked.StackSvgAttributes(new SvgAttributes());

      Assert.Equal(Color.Red.ToArgb(), stacked.FillColor.ToArgb());
    }

    [Fact]
    public void TransformsStackByMultiplyingTheChildOnTheRight()
    {
      var stacked = new SvgAttributes();
      stacked.StackSvgAttributes(new SvgAttributes { Xform = Translation(10, 20) });
      stacked.StackSvgAttributes(new SvgAttributes { Xform = Scale(2) });
      // An empty third child must leave the product unchanged.
      stacked.StackSvgAttributes(new SvgAttributes());

      // Translate * scale: the scale acts first, so the translation is not scaled.
      Transform xf = stacked.Xform;
      Assert.Equal(2, xf.M00);
      Assert.Equal(2, xf.M11);
      // With the scale on the left instead, the translation would read 2*10 = 20 and 2*20 = 40.
      Assert.Equal(10, xf.M03);
      Assert.Equal(20, xf.M13);
      Assert.Equal(1, xf.M33);
    }
  }
}
