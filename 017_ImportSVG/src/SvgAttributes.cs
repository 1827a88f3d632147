/*
 * Holds the geometry, text and paint attributes read for one SVG element and merges them down a
 * tree of nested elements. Each numeric attribute is stored as NaN until set, and its property
 * turns NaN into a default on read (0 for geometry and viewBox values, 1.0 for opacity, stroke
 * width and font size), so the IsSet properties are the only way to tell an unset value from one
 * set to that default. StackSvgAttributes copies onto this instance every value the given instance
 * has actually set, appends its number and group lists, multiplies its transforms in and joins its
 * id. Calling it once for each child in turn builds up the state an inner element inherits.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Import_SVG
{
  class SvgAttributes
  {
    #region Attributes store

    /// <summary>
    /// No initializer is given, so Units reads as the enum's zero value until assigned, and
    /// StackSvgAttributes never copies it.
    /// </summary>
    Rhino.UnitSystem m_units;
    string m_path;
    /// <summary>
    /// May be null or empty; StackSvgAttributes appends a child's numbers after these instead of
    /// replacing them.
    /// </summary>
    internal double[] Numbers;
    bool m_b_stroke_color_is_set;
    System.Drawing.Color m_stroke_color;
    System.Drawing.Color m_fill_color;
    string m_fill_url;
    internal double[] Rotate;
    string m_text_anchor;
    string m_font_family;
    string m_font_style;
    string m_font_weight;
    string m_text_decoration;
    string m_xlink;
    string m_id;
    /// <summary>
    /// StackSvgAttributes does not merge DisplayOrder, ClassName or Style, so each instance keeps
    /// its own.
    /// </summary>
    internal int DisplayOrder = 0;
    /// <summary>
    /// Appended during stacking, so the outermost group's indexes come first.
    /// </summary>
    internal int[] GroupIndexes;

#pragma warning disable IDE1006 // ScriptStyle
    /// <summary>
    /// Start empty rather than null, so readers need no null check.
    /// </summary>
    internal string ClassName = "";
    internal string Style = "";
#pragma warning restore IDE1006

    /// <summary>
    /// NaN marks each of these as unset; the matching property maps NaN to its default, and
    /// StackSvgAttributes skips a NaN in the child so it never overwrites an inherited value.
    /// </summary>
    double m_opacity = double.NaN;
    double m_x = double.NaN;
    double m_x1 = double.NaN;
    double m_x2 = double.NaN;
    double m_y = double.NaN;
    double m_y1 = double.NaN;
    double m_y2 = double.NaN;
    double m_dx = double.NaN;
    double m_dy = double.NaN;
    double m_width = double.NaN;
    double m_height = double.NaN;
    double m_cx = double.NaN;
    double m_cy = double.NaN;
    double m_fx = double.NaN;
    double m_fy = double.NaN;
    double m_r = double.NaN;
    double m_rx = double.NaN;
    double m_ry = double.NaN;

    /// <summary>
    /// Fill color value:
    /// 0 == not set;
    /// 1==set to system color;
    /// 2==set to color instance; 
    /// </summary>
    int m_b_fill_color_is_set = 1;
    /// <summary>
    /// NaN here makes StrokeWidthIsSet false and StrokeWidth read 1.0.
    /// </summary>
    double m_stroke_width = double.NaN;

    /// <summary>
    /// Starts as identity so that the multiply in StackSvgAttributes leaves the result unchanged
    /// until a real transform is stacked.
    /// </summary>
    Rhino.Geometry.Transform m_xform = Rhino.Geometry.Transform.Identity;
    double m_font_size = double.NaN;
    double m_viewbox_min_x = double.NaN;
    double m_viewbox_min_y = double.NaN;
    double m_viewbox_width = double.NaN;
    double m_viewbox_height = double.NaN;
    Rhino.Geometry.Transform m_gradient_transform = Rhino.Geometry.Transform.Identity;
    /// <summary>
    /// Default used until a value is assigned; StackSvgAttributes overwrites it with the child's
    /// value on every call.
    /// </summary>
    gradientUnits m_gradient_units = gradientUnits.objectBoundingBox;
    internal double Opacity
    {
      get
      {
        // double.Equals, unlike ==, returns true when both operands are NaN, so this test does
        // detect an unset value: a stored 0.5 reads as 0.5, a stored NaN reads as 1.0.
        if (!m_opacity.Equals(double.NaN))
          return m_opacity;
        else return 1.0;
      }

      set { m_opacity = value; }
    }
    internal double X
    {
      get
      {
        // Every coordinate and size getter below uses the same NaN test and falls back to 0.
        if (!m_x.Equals(double.NaN))
          return m_x;
        else
          return 0;
      }
      set { m_x = value; }
    }
    internal double X1
    {
      get
      {
        if (!m_x1.Equals(double.NaN))
          return m_x1;
        else return 0;
      }

      set { m_x1 = value; }
    }
    internal double X2
    {
      get
      {
        if (!m_x2.Equals(double.NaN))
          return m_x2;
        else
          return 0;
      }

      set { m_x2 = value; }
    }
    internal double Y
    {
      get
      {
        if (!m_y.Equals(double.NaN))
          return m_y;
        else
          return 0;
      }

      set { m_y = value; }
    }
    internal double Y1
    {
      get
      {
        if (!m_y1.Equals(double.NaN))
          return m_y1;
        else
          return 0;
      }

      set { m_y1 = value; }
    }
    internal double Y2
    {
      get
      {
        if (!m_y2.Equals(double.NaN))
          return m_y2;
        else return 0;
      }

      set { m_y2 = value; }
    }
    internal double Dx
    {
      get
      {
        if (!m_dx.Equals(double.NaN))
          return m_dx;
        else return 0;
      }
      set { m_dx = value; }
    }
    internal double Dy
    {
      get
      {
        if (!m_dy.Equals(double.NaN))
          return m_dy;
        else return 0;
      }

      set { m_dy = value; }
    }
    internal Rhino.UnitSystem Units
    {
      get { return m_units; }
      set { m_units = value; }
    }
    internal double Width
    {
      get
      {
        if (!m_width.Equals(double.NaN))
          return m_width;
        else return 0;
      }

      set { m_width = value; }
    }
    internal double Height
    {
      get
      {
        if (!m_height.Equals(double.NaN))
          return m_height;
        else
          return 0;
      }

      set { m_height = value; }
    }
    internal double Cx
    {
      get
      {
        if (!m_cx.Equals(double.NaN))
          return m_cx;
        else
          return 0;
      }

      set { m_cx = value; }
    }
    internal double Cy
    {
      get
      {
        if (!m_cy.Equals(double.NaN))
          return m_cy;
        else return 0;
      }

      set { m_cy = value; }
    }
    internal double Fx
    {
      get
      {
        if (!m_fx.Equals(double.NaN))
          return m_fx;
        else return 0;
      }

      set { m_fx = value; }
    }
    internal double Fy
    {
      get
      {
        if (!m_fy.Equals(double.NaN))
          return m_fy;
        else return 0;
      }

      set { m_fy = value; }
    }
    internal double R
    {
      get
      {
        if (!m_r.Equals(double.NaN))
          return m_r;
        else return 0;
      }

      set { m_r = value; }
    }
    internal double Rx
    {
      get
      {
        if (!m_rx.Equals(double.NaN))
          return m_rx;
        else return 0;
      }

      set { m_rx = value; }
    }
    internal double Ry
    {
      get
      {
        if (!m_ry.Equals(double.NaN))
          return m_ry;
        else
          return 0;
      }

      set
      {
        m_ry = value;
      }
    }
    internal string Path
    {
      get
      {
        // Null and empty both read as "", so callers never receive null.
        if (!string.IsNullOrEmpty(m_path))
          return m_path;
        else return "";
      }

      set { m_path = value; }
    }
    /// <summary>
    /// Only the StrokeColor setter turns this on, and nothing in this class turns it off again.
    /// </summary>
    internal bool StrokeColorIsSet { get { return m_b_stroke_color_is_set; } }
    internal Color StrokeColor
    {
      get
      {
        // An unset stroke reads as black, so check StrokeColorIsSet to tell it from an explicit
        // black.
        if (m_b_stroke_color_is_set)
          return m_stroke_color;
        else
          return Color.Black;
      }

      set
      {
        m_stroke_color = value;
        m_b_stroke_color_is_set = true;
      }
    }

    /// <summary>
    /// Setting 0 or 1 here leaves m_fill_color as it was; FillColor just stops returning it.
    /// </summary>
    internal int FillColorIsSet { get { return m_b_fill_color_is_set; } set { m_b_fill_color_is_set = value; } }
    internal Color FillColor
    {
      get
      {
        // States 0 and 1 both read as black, so only FillColorIsSet tells "no fill" from "default
        // fill".
        if (m_b_fill_color_is_set == 2)
          return m_fill_color;
        else
          return Color.Black;
      }

      set
      {
        m_fill_color = value;
        m_b_fill_color_is_set = 2;
      }
    }
    internal string FillUrl
    {
      get
      {
        // Unlike the string properties here, this returns null when never assigned.
        return m_fill_url;
      }
      set
      {
        m_fill_url = value;
        // Assigning a URL also moves the fill to state 2, so FillColor then returns whatever
        // colour was last stored in m_fill_color.
        m_b_fill_color_is_set = 2;
      }
    }
    internal bool StrokeWidthIsSet { get { return (!m_stroke_width.Equals(double.NaN)); } }
    internal double StrokeWidth
    {
      get
      {
        if (!m_stroke_width.Equals(double.NaN))
          return m_stroke_width;
        else
          return (1.0);
      }
      set { m_stroke_width = value; }
    }

    internal Rhino.Geometry.Transform Xform
    {
      get { return m_xform; }
      set { m_xform = value; }
    }
    internal string TextAnchor
    {
      get
      {
        if (!string.IsNullOrEmpty(m_text_anchor))
          return m_text_anchor;
        else
          return "";
      }

      set { m_text_anchor = value; }
    }
    internal string FontFamily
    {
      get
      {
        if (!string.IsNullOrEmpty(m_font_family))
          return m_font_family;
        else
          return "";
      }

      set { m_font_family = value; }
    }
    internal string FontStyle
    {
      get
      {
        if (!string.IsNullOrEmpty(m_font_style))
          return m_font_style;
        else
          return "";
      }

      set { m_font_style = value; }
    }
    internal string FontWeight
    {
      get
      {
        if (!string.IsNullOrEmpty(m_font_weight))
          return m_font_weight;
        else
          return "";
      }

      set { m_font_weight = value; }
    }
    internal string TextDecoration
    {
      get
      {
        if (!string.IsNullOrEmpty(m_text_decoration))
          return m_text_decoration;
        else
          return "";
      }

      set { m_text_decoration = value; }
    }
    internal double FontSize
    {
      get
      {
        // Same NaN rule as the other numbers, but an unset font size reads as 1.0, not 0.
        if (!double.IsNaN(m_font_size))
          return m_font_size;
        else
          return (1.0);
      }

      set { m_font_size = value; }
    }
    internal string Xlink
    {
      get
      {
        if (!string.IsNullOrEmpty(m_xlink))
          return m_xlink;
        else
          return "";
      }

      set { m_xlink = value; }
    }
    internal string Id
    {
      get
      {
        if (!string.IsNullOrEmpty(m_id))
          return m_id;
        else
          return "";
      }
      set { m_id = value; }
    }
    internal double ViewBoxMinX
    {
      get
      {
        // An unset viewBox reads as 0 for all four values, the same as one explicitly given as
        // zero.
        if (!double.IsNaN(m_viewbox_min_x))
          return m_viewbox_min_x;
        else
          return 0;
      }

      set { m_viewbox_min_x = value; }
    }
    internal double ViewBoxMinY
    {
      get
      {
        if (!double.IsNaN(m_viewbox_min_y))
          return m_viewbox_min_y;
        else
          return 0;
      }
      set { m_viewbox_min_y = value; }
    }
    internal double ViewBoxWidth
    {
      get
      {
        if (!double.IsNaN(m_viewbox_width))
          return m_viewbox_width;
        else
          return 0;
      }

      set
      {
        m_viewbox_width = value;
      }
    }
    internal double ViewBoxHeight
    {
      get
      {
        if (!double.IsNaN(m_viewbox_height))
          return m_viewbox_height;
        else
          return 0;
      }

      set
      {
        m_viewbox_height = value;
      }
    }

    internal Rhino.Geometry.Transform GradientTransform
    {
      get { return m_gradient_transform; }
      set { m_gradient_transform = value; }
    }

    internal gradientUnits GradientUnits
    {
      get { return m_gradient_units; }
      set { m_gradient_units = value; }
    }
    /// <summary>
    /// The field above defaults to objectBoundingBox.
    /// </summary>
    internal enum gradientUnits { userSpaceOnUse, objectBoundingBox }
    #endregion Attributes store.

    #region Update Attributes
    // Stack this attribute on all other SvgAttributes, overriding everywhere
    // it actually exists (but leaving othermatched entries alone),
    // and cumulatively stacking Transforms.
    internal void StackSvgAttributes(SvgAttributes updateTo)
    {
      // Each scalar is copied only when the child has set it, so a NaN in the child keeps this
      // instance's value, set or not. Fx, Fy and the viewBox values are not merged here.
      if (!updateTo.m_x.Equals(double.NaN))
        m_x = updateTo.m_x;
      if (!updateTo.m_x1.Equals(double.NaN))
        m_x1 = updateTo.m_x1;
      if (!updateTo.m_x2.Equals(double.NaN))
        m_x2 = updateTo.m_x2;
      if (!updateTo.m_y.Equals(double.NaN))
        m_y = updateTo.m_y;
      if (!updateTo.m_y1.Equals(double.NaN))
        m_y1 = updateTo.m_y1;
      if (!updateTo.m_y2.Equals(double.NaN))
        m_y2 = updateTo.m_y2;
      if (!updateTo.m_width.Equals(double.NaN))
        m_width = updateTo.m_width;
      if (!updateTo.m_height.Equals(double.NaN))
        m_height = updateTo.m_height;
      if (!updateTo.m_r.Equals(double.NaN))
        m_r = updateTo.m_r;
      if (!updateTo.m_rx.Equals(double.NaN))
        m_rx = updateTo.m_rx;
      if (!updateTo.m_ry.Equals(double.NaN))
        m_ry = updateTo.m_ry;
      if (!updateTo.m_cx.Equals(double.NaN))
        m_cx = updateTo.m_cx;
      if (!updateTo.m_cy.Equals(double.NaN))
        m_cy = updateTo.m_cy;
      if (!updateTo.m_dx.Equals(double.NaN))
        m_dx = updateTo.m_dx;
      if (!updateTo.m_dy.Equals(double.NaN))
        m_dy = updateTo.m_dy;

      // Numbers accumulate: this {1, 2} stacked with a child's {3} becomes {1, 2, 3}; a null or
      // empty child list changes nothing.
      if (updateTo.Numbers != null && updateTo.Numbers.Length != 0)
      {
        List<double> nums = new List<double>();
        if (Numbers != null && Numbers.Length != 0)
          nums.AddRange(Numbers);
        nums.AddRange(updateTo.Numbers);
        Numbers = nums.ToArray();
      }

      // A non-empty child path replaces this one; an empty one leaves it.
      if (!string.IsNullOrEmpty(updateTo.m_path))
        m_path = updateTo.m_path;

      // Same append rule as Numbers: parent {0} then child {4} gives {0, 4}.
      if (updateTo.GroupIndexes != null && updateTo.GroupIndexes.Length != 0)
      {
        List<int> nums = new List<int>();
        if (GroupIndexes != null && GroupIndexes.Length != 0)
          nums.AddRange(GroupIndexes);
        nums.AddRange(updateTo.GroupIndexes);
        GroupIndexes = nums.ToArray();
      }

      // An invalid or identity child transform is skipped. Otherwise the child's matrix is
      // multiplied on the right, so stacking A and then B yields this * A * B.
      if (updateTo.Xform.IsValid)
      {
        if (!updateTo.Xform.IsIdentity)
          this.Xform = this.Xform * updateTo.Xform;
      }
      // Follows the same rule as Xform, kept separately for gradient coordinates.
      if (updateTo.GradientTransform.IsValid)
      {
        if (!updateTo.GradientTransform.IsIdentity)
          this.GradientTransform = this.GradientTransform * updateTo.GradientTransform;
      }

      // Copied with no set check, so the child's value, even its default objectBoundingBox, always
      // replaces this one.
      this.GradientUnits = updateTo.GradientUnits;

      // Goes through the property, so a copied URL also puts this fill into state 2.
      if (!string.IsNullOrEmpty(updateTo.FillUrl))
        this.FillUrl = updateTo.FillUrl;

      if (!string.IsNullOrEmpty(updateTo.m_xlink))
        m_xlink = updateTo.m_xlink;

      // Ids are joined, not replaced: "layer" then "rect1" gives "layer_rect1", and a third stack
      // adds another "_" and id.
      if (!string.IsNullOrEmpty(updateTo.m_id))
      {
        if (!string.IsNullOrEmpty(m_id))
          m_id = m_id + "_" + updateTo.m_id;
        else
          m_id = updateTo.m_id;
      }

      // Each font and text value overrides only when the child set it (font size not NaN, strings
      // not null or empty).
      if (!double.IsNaN(updateTo.m_font_size))
        m_font_size = updateTo.m_font_size;
      if (!string.IsNullOrEmpty(updateTo.m_font_family))
        m_font_family = updateTo.m_font_family;
      if (!string.IsNullOrEmpty(updateTo.m_font_style))
        m_font_style = updateTo.m_font_style;
      if (!string.IsNullOrEmpty(updateTo.m_font_weight))
        m_font_weight = updateTo.m_font_weight;
      if (!string.IsNullOrEmpty(updateTo.m_text_decoration))
        m_text_decoration = updateTo.m_text_decoration;
      if (!string.IsNullOrEmpty(updateTo.m_text_anchor))
        m_text_anchor = updateTo.m_text_anchor;

      // Uses the setter, which marks the stroke as set; a child with no stroke colour cannot clear
      // an inherited one.
      if (updateTo.StrokeColorIsSet)
        StrokeColor = updateTo.StrokeColor;
      // The colour is copied only when the child stored an instance. The next lines may also
      // replace the fill state with the child's.
      if (updateTo.FillColorIsSet == 2)
        FillColor = updateTo.FillColor;
      // A child left at the default 1 keeps the inherited state, so an inherited colour survives.
      // Any other child state replaces this one's.
      if (updateTo.FillColorIsSet != 1)
        FillColorIsSet = updateTo.FillColorIsSet;
      // Opacity is replaced, not multiplied: parent 0.5 with child 0.8 gives 0.8.
      if (!updateTo.m_opacity.Equals(double.NaN))
        m_opacity = updateTo.m_opacity;
      // A child stroke width, once set, replaces this one; otherwise StrokeWidthIsSet keeps
      // reporting this instance's own state.
      if (!updateTo.m_stroke_width.Equals(double.NaN))
        m_stroke_width = updateTo.m_stroke_width;
    }
    #endregion Update Attributes.

  }
}
