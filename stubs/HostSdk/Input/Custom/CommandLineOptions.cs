// Stands in for the host SDK's command-line option values: a number within limits, an integer within limits, an off/on toggle.
using System.Globalization;

namespace Rhino.Input.Custom
{
  // What a get does with an option the user names: show its value, set it from text, or (a toggle) flip it.
  internal interface ICommandLineOptionValue
  {
    string Text { get; }
    bool TrySet(string text, out string error);
    bool Flip();
  }

  static class OptionRange
  {
    /// <summary>Why a typed value is refused (not parsed, or outside the limits), or null when it is taken.</summary>
    internal static string Error(bool parsed, string expected, double value, double lower, double upper)
    {
      if (!parsed)
        return expected + " expected.";
      if (value < lower || value > upper)
        return $"Value must be from {lower.ToString(CultureInfo.InvariantCulture)} to {upper.ToString(CultureInfo.InvariantCulture)}.";
      return null;
    }
  }

  public class OptionDouble : ICommandLineOptionValue
  {
    readonly double m_lower;
    readonly double m_upper;

    public OptionDouble(double initialValue, double lowerLimit, double upperLimit)
    {
      CurrentValue = initialValue;
      m_lower = lowerLimit;
      m_upper = upperLimit;
    }

    public double CurrentValue { get; set; }

    string ICommandLineOptionValue.Text { get { return CurrentValue.ToString(CultureInfo.InvariantCulture); } }

    bool ICommandLineOptionValue.TrySet(string text, out string error)
    {
      bool parsed = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
      error = OptionRange.Error(parsed, "Number", value, m_lower, m_upper);
      if (error == null)
        CurrentValue = value;
      return error == null;
    }

    bool ICommandLineOptionValue.Flip() { return false; }
  }

  public class OptionInteger : ICommandLineOptionValue
  {
    readonly int m_lower;
    readonly int m_upper;

    public OptionInteger(int initialValue, int lowerLimit, int upperLimit)
    {
      CurrentValue = initialValue;
      m_lower = lowerLimit;
      m_upper = upperLimit;
    }

    public int CurrentValue { get; set; }

    string ICommandLineOptionValue.Text { get { return CurrentValue.ToString(CultureInfo.InvariantCulture); } }

    bool ICommandLineOptionValue.TrySet(string text, out string error)
    {
      bool parsed = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
      error = OptionRange.Error(parsed, "Integer", value, m_lower, m_upper);
      if (error == null)
        CurrentValue = value;
      return error == null;
    }

    bool ICommandLineOptionValue.Flip() { return false; }
  }

  public class OptionToggle : ICommandLineOptionValue
  {
    readonly string m_off;
    readonly string m_on;

    public OptionToggle(bool initialValue, string offValue, string onValue)
    {
      CurrentValue = initialValue;
      m_off = offValue;
      m_on = onValue;
    }

    public bool CurrentValue { get; set; }

    string ICommandLineOptionValue.Text { get { return CurrentValue ? m_on : m_off; } }

    bool ICommandLineOptionValue.TrySet(string text, out string error)
    {
      error = null;
      if (string.Equals(text, m_on, System.StringComparison.OrdinalIgnoreCase))
        CurrentValue = true;
      else if (string.Equals(text, m_off, System.StringComparison.OrdinalIgnoreCase))
        CurrentValue = false;
      else
        error = $"{m_off} or {m_on} expected.";
      return error == null;
    }

    bool ICommandLineOptionValue.Flip()
    {
      CurrentValue = !CurrentValue;
      return true;
    }
  }
}
