// Stands in for the host SDK's Rhino.UI.Controls.NumericUpDownWithUnitParsing: a number box (an Eto text box) with limits, step and a value-changed event.
using System;
using System.Globalization;

namespace Rhino.UI.Controls
{
  public enum NumericUpDownWithUnitParsingUpdateMode
  {
    Both
  }

  public class NumericUpDownWithUnitParsing : Eto.Forms.TextBox
  {
    double m_value;

    public NumericUpDownWithUnitParsing(bool allowUnitParsing)
    {
    }

    public bool UseDistanceDisplayMode { get; set; }
    public int DecimalPlaces { get; set; }
    public int MaximumDecimalPlaces { get; set; }
    public double MinValue { get; set; } = double.MinValue;
    public double MaxValue { get; set; } = double.MaxValue;
    public double Increment { get; set; } = 1.0;
    public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode { get; set; }
    public bool ShowPlaceholderWhenEmpty { get; set; }
    public bool WantReturn { get; set; }
    /// <summary>The colour the number is drawn in.</summary>
    public Eto.Drawing.Color NumericTextColor { get; set; }

    public event EventHandler<EventArgs> ValueChanged;

    /// <summary>The value, kept within the limits; a change shows it in the box and raises ValueChanged.</summary>
    public double Value
    {
      get { return m_value; }
      set
      {
        double clamped = Math.Max(MinValue, Math.Min(MaxValue, value));
        if (clamped == m_value)
          return;
        m_value = clamped;
        Text = m_value.ToString(CultureInfo.InvariantCulture);
        ValueChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }
}
