using System;

namespace RhinoSplash
{
  static class Constants
  {
    /// <summary>
    /// True in builds for plug-in developers, which show the plain logo instead of the WIP one.
    /// </summary>
    public const bool RUNNING_RHINO_SDK = false;

    /// <summary>
    /// Splash events are reported until this date.
    /// </summary>
    public static readonly DateTime analyticEndDate = new DateTime(2026, 1, 1);
  }
}
