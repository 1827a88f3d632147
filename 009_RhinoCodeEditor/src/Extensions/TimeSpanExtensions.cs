namespace RhinoCodeEditor.Extensions;

static class TimeSpanExtensions
{
  /// <summary>
  /// A duration in its largest whole unit: "850 ms", "2.35 s", "1:05 min", "1:02:03 h".
  /// </summary>
  public static string Format(this TimeSpan span)
  {
    if (span.TotalSeconds < 1)
      return $"{span.TotalMilliseconds:0.##} ms";
    if (span.TotalMinutes < 1)
      return $"{span.TotalSeconds:0.##} s";
    if (span.TotalHours < 1)
      return $"{(int)span.TotalMinutes}:{span.Seconds:00} min";
    return $"{(int)span.TotalHours}:{span.Minutes:00}:{span.Seconds:00} h";
  }
}
