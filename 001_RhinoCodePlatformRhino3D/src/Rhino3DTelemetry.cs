/*
 * Sends editor telemetry to Analytics with a fixed value of 1. The generic overload forwards only
 * int payloads and drops the payload value itself.
 */
using Rhino.Runtime.Code.Platform;

namespace RhinoCodePlatform.Rhino3D
{
  class Rhino3DTelemetry : Telemetry
  {
    public override void Send(string action, string source)
    {
      Analytics.Send(
        "editor",
        action, source,
        1);
    }

    public override void Send<TValue>(string action, string source, TValue payload)
    {
      if(typeof(int).IsAssignableFrom(payload.GetType()))
        Send(action, source);
    }
  }
}
