/*
 * Produces a linear ramp over m_duration: delta is clamped to the duration and scaled by
 * 1/duration, so it runs from 0 to 1 when m_min is positive and from m_max down to m_max - 1
 * otherwise.
 */
using System;
using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels
{
    internal sealed class CL : TweenFunction<float>
    {
        private readonly float _slope;

        public CL(ulong duration, int direction)
          : base(duration, direction, 1.0f)
        {
            this._slope = 1f / Convert.ToSingle(this.m_duration);
        }

        public override float Compute(ulong delta)
        {
            delta = (double)delta > (double)this.m_duration ? this.m_duration : delta;
            float progress = this._slope * (float)delta;
            // With m_duration 10000 and delta 2500, progress is 0.25; a positive m_min returns
            // 0.25, otherwise 1.0 - 0.25 = 0.75.
            return (double)this.m_min > 0.0 ? progress : this.m_max - progress;
        }
    }
}
