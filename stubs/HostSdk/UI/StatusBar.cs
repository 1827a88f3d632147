// Stands in for the host SDK's status bar progress meter: the one meter the host shows, its range, position and label (nothing is drawn).
namespace Rhino.UI
{
  public static class StatusBar
  {
    static int s_lower, s_upper, s_position;
    static string s_label;
    static bool s_shown;

    /// <summary>Shows the meter over the range; 1 when shown.</summary>
    public static int ShowProgressMeter(int lowerLimit, int upperLimit, string label, bool embedLabel, bool showPercentComplete)
    {
      s_lower = lowerLimit;
      s_upper = upperLimit;
      s_position = lowerLimit;
      s_label = label;
      s_shown = true;
      return 1;
    }

    /// <summary>Moves the meter to the position (or by it when not absolute); the previous position, or 0 when no meter is shown.</summary>
    public static int UpdateProgressMeter(string label, int position, bool absolute)
    {
      if (!s_shown)
        return 0;
      var previous = s_position;
      s_position = System.Math.Max(s_lower, System.Math.Min(s_upper, absolute ? position : s_position + position));
      if (label is not null)
        s_label = label;
      return previous;
    }

    public static void HideProgressMeter()
    {
      s_shown = false;
      s_label = null;
    }
  }
}
