using System.Diagnostics;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Steps a tween function by the time passed since the tween was made.
/// </summary>
internal abstract class Tween1F<T, TFunction> where TFunction : TweenFunction<T>
{
    protected readonly TFunction m_func;
    private readonly Stopwatch _clock = Stopwatch.StartNew();

    protected Tween1F(TFunction func)
    {
        m_func = func;
    }

    protected ulong Elapsed => (ulong)_clock.ElapsedMilliseconds;

    public abstract bool HasSteps { get; }

    public abstract T NextStep();
}

/// <summary>
/// Runs its function once: it has steps until the duration has passed.
/// </summary>
internal abstract class Tween1F_Once<T, TFunction> : Tween1F<T, TFunction> where TFunction : TweenFunction<T>
{
    protected Tween1F_Once(TFunction func)
      : base(func)
    {
    }

    public override bool HasSteps => Elapsed < m_func.Duration;

    public override T NextStep() => m_func.Compute(Elapsed);
}

/// <summary>
/// Repeats its function: the time starts over at each duration, so it never runs out of steps.
/// </summary>
internal abstract class Tween1F_Loop<T, TFunction> : Tween1F<T, TFunction> where TFunction : TweenFunction<T>
{
    protected Tween1F_Loop(TFunction func)
      : base(func)
    {
    }

    public override bool HasSteps => true;

    public override T NextStep() => m_func.Compute(m_func.Duration == 0 ? 0 : Elapsed % m_func.Duration);
}
