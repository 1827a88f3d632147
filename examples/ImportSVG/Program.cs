/*
 * Builds a two-level SVG snippet in memory, reads the attributes of a group and of the rect inside
 * it, and folds them into one SvgAttributes from the outside in. Values the rect sets win, and the
 * ones it leaves out come from the group. Read turns each element's attributes into an
 * SvgAttributes, using Number for lengths, ColorTranslator for colours and ParseTransform for the
 * transform. Main prints each element's own values, then the stacked values and the stacked
 * matrix, and finally pushes the rect's corner through that matrix by hand.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Import_SVG;
using Rhino.Geometry;

namespace ImportSVG
{
  /// <summary>
  /// Reads each element of a small SVG document into SvgAttributes and stacks them from the outer
  /// group inwards, the way an element inherits its parents' attributes.
  /// </summary>
  static class Program
  {
    const string Svg =
      "<svg>" +
      "<g id='layer' stroke='#0000ff' stroke-width='2' fill='#ff0000' transform='translate(10,20)'>" +
      "<rect id='box' x='1' y='2' width='3' height='4' stroke-width='0.5' transform='scale(2)'/>" +
      "</g>" +
      "</svg>";

    static void Main()
    {
      // The root's first child is the group and the group's first child is the rect; First throws
      // if either is missing.
      XElement group = XElement.Parse(Svg).Elements().First();
      XElement rect = group.Elements().First();

      // Starts with no attributes, and the group must be stacked before the rect, because a later
      // stack overrides what an earlier one set.
      SvgAttributes stacked = new SvgAttributes();
      foreach (XElement element in new[] { group, rect })
      {
        SvgAttributes own = Read(element);
        Console.WriteLine("<" + element.Name + "> own: id=" + own.Id + " x=" + own.X + " width=" + own.Width +
          " stroke-width=" + own.StrokeWidth + (own.StrokeWidthIsSet ? "" : " (unset)") +
          " fill-state=" + own.FillColorIsSet);
        stacked.StackSvgAttributes(own);
      }

      Console.WriteLine();
      Console.WriteLine("stacked: id=" + stacked.Id + " x=" + stacked.X + " y=" + stacked.Y +
        " width=" + stacked.Width + " height=" + stacked.Height);
      Console.WriteLine("stacked: stroke=" + Hex(stacked.StrokeColor) + " (set: " + stacked.StrokeColorIsSet + ")" +
        " stroke-width=" + stacked.StrokeWidth);
      // The rect gives no fill: its default fill state (1) keeps the group's state 2, so the group's
      // red reaches it.
      Console.WriteLine("stacked: fill-state=" + stacked.FillColorIsSet + " fill=" + Hex(stacked.FillColor));
      Console.WriteLine("stacked transform (parent translate * child scale):");
      Print(stacked.Xform);

      Transform xf = stacked.Xform;
      // Applies the 2D part of the stacked matrix to the corner and ignores z: with
      // translate(10,20) times scale(2) and the corner (1,2), px = 2*1 + 0*2 + 10 = 12 and py =
      // 0*1 + 2*2 + 20 = 24.
      double px = xf.M00 * stacked.X + xf.M01 * stacked.Y + xf.M03;
      double py = xf.M10 * stacked.X + xf.M11 * stacked.Y + xf.M13;
      Console.WriteLine("corner (" + stacked.X + "," + stacked.Y + ") lands at (" + px + "," + py + ")");
    }

    /// <summary>Reads the attributes this example uses; transform accepts translate(tx,ty) and scale(s).</summary>
    static SvgAttributes Read(XElement element)
    {
      SvgAttributes attributes = new SvgAttributes();
      foreach (XAttribute a in element.Attributes())
      {
        // Attribute names not listed here fall through the switch and leave their defaults
        // untouched.
        switch (a.Name.LocalName)
        {
          case "id": attributes.Id = a.Value; break;
          case "x": attributes.X = Number(a.Value); break;
          case "y": attributes.Y = Number(a.Value); break;
          case "width": attributes.Width = Number(a.Value); break;
          case "height": attributes.Height = Number(a.Value); break;
          case "stroke-width": attributes.StrokeWidth = Number(a.Value); break;
          case "stroke": attributes.StrokeColor = ColorTranslator.FromHtml(a.Value); break;
          case "fill": attributes.FillColor = ColorTranslator.FromHtml(a.Value); break;
          case "transform": attributes.Xform = ParseTransform(a.Value); break;
        }
      }
      return attributes;
    }

    static Transform ParseTransform(string text)
    {
      // IndexOf returns -1 when there is no '(', and Substring then throws, so the text must have
      // the name(args) shape.
      string name = text.Substring(0, text.IndexOf('('));
      // Arguments must be comma-separated, and each is parsed by Number; for example,
      // "translate(10,20)" gives the name "translate" and the args {10, 20}.
      double[] args = text.Substring(name.Length + 1).TrimEnd(')').Split(',').Select(Number).ToArray();
      Transform xf = Transform.Identity;
      // Any other transform name leaves the identity matrix.
      if (name == "translate")
      {
        xf.M03 = args[0];
        // A translate with one argument moves only along x.
        xf.M13 = args.Length > 1 ? args[1] : 0;
      }
      else if (name == "scale")
      {
        xf.M00 = args[0];
        // A scale with one argument scales both x and y by it; M22 stays 1, so z is not scaled.
        xf.M11 = args.Length > 1 ? args[1] : args[0];
      }
      return xf;
    }

    static double Number(string text)
    {
      // The invariant culture makes "0.5" parse with a dot whatever the machine's locale;
      // malformed text throws FormatException.
      return double.Parse(text, CultureInfo.InvariantCulture);
    }

    static string Hex(Color c)
    {
      // Alpha is dropped, and each channel becomes two lowercase hex digits, so blue prints as
      // #0000ff.
      return "#" + c.R.ToString("x2") + c.G.ToString("x2") + c.B.ToString("x2");
    }

    static void Print(Transform x)
    {
      // Prints the 4x4 matrix row by row; the translation sits in the last column (M03, M13).
      Console.WriteLine("  " + x.M00 + " " + x.M01 + " " + x.M02 + " " + x.M03);
      Console.WriteLine("  " + x.M10 + " " + x.M11 + " " + x.M12 + " " + x.M13);
      Console.WriteLine("  " + x.M20 + " " + x.M21 + " " + x.M22 + " " + x.M23);
      Console.WriteLine("  " + x.M30 + " " + x.M31 + " " + x.M32 + " " + x.M33);
    }
  }
}
