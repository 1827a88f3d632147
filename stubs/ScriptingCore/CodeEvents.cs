// Stands in for the scripting runtime code's change notices: its storage, debug controls, profiler and environ being set, and its text changing.
using System;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    public sealed class CodeStorageSetEventArgs : EventArgs
    {
      public IStorage Previous { get; }

      public CodeStorageSetEventArgs(IStorage previous) { Previous = previous; }
    }

    public sealed class DebugControlsSetEventArgs : EventArgs
    {
      public IDebugControls Previous { get; }

      public DebugControlsSetEventArgs(IDebugControls previous) { Previous = previous; }
    }

    public sealed class ProfilerSetEventArgs : EventArgs
    {
      public IProfiler Previous { get; }

      public ProfilerSetEventArgs(IProfiler previous) { Previous = previous; }
    }

    public sealed class EnvironSetEventArgs : EventArgs { }

    public sealed class TextChangedArgs : EventArgs { }

    public sealed class TextReadOnlySetEventArgs : EventArgs { }

    IProfiler m_profiler;

    public event Action<Code, CodeStorageSetEventArgs> StorageSet;
    public event Action<Code, DebugControlsSetEventArgs> DebugControlsSet;
    public event Action<Code, ProfilerSetEventArgs> ProfilerSet;
    public event Action<Code, EnvironSetEventArgs> EnvironSet;

    public IProfiler Profiler
    {
      get => m_profiler;
      set
      {
        var previous = m_profiler;
        m_profiler = value;
        ProfilerSet?.Invoke(this, new ProfilerSetEventArgs(previous));
      }
    }

    public bool HasProfiler => m_profiler is not null;

    protected virtual void OnStorageSet(CodeStorageSetEventArgs args) => StorageSet?.Invoke(this, args);

    void OnDebugControlsSet(IDebugControls previous) => DebugControlsSet?.Invoke(this, new DebugControlsSetEventArgs(previous));
  }
}
