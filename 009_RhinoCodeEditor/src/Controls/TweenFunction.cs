namespace RhinoCodeEditor.Controls;

/// <summary>
/// A value over time: Compute gives the value at a delta (milliseconds since the start) within
/// the duration, between min and max.
/// </summary>
internal abstract class TweenFunction<T>
{
    protected ulong m_duration;
    protected T m_min;
    protected T m_max;

    protected TweenFunction(ulong duration, T min, T max)
    {
        m_duration = duration;
        m_min = min;
        m_max = max;
    }

    public ulong Duration => m_duration;

    public abstract T Compute(ulong delta);
}
