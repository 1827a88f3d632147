/*
 * Per-code change details. Flags cover read-only, lock, text, diagnostics, search, storage,
 * parameters, environment and dependents, alongside the kind of debugger change with its frame,
 * breakpoint, expression and locked-context flags, and the profiler change. AnyChanges summarises
 * them.
 */
using Rhino.Runtime.Code.Execution;

namespace RhinoCodeEditor.Editor;

interface IStateCodeChange
{
  Guid Id { get; }

  bool ReadonlyChanged { get; }

  bool LockChanged { get; }

  bool TextChanged { get; }

  bool DiagnosticsChanged { get; }

  bool DiagnosticsReset { get; }

  bool SearchReset { get; }

  bool StorageChanged { get; }

  bool ParamsChanged { get; }

  bool EnvironChanged { get; }

  bool DependentsChanged { get; }

  DebuggerStateChange DebuggerChange { get; }

  ExecFrame DebuggerFrame { get; }

  bool DebuggerBreakpointsChanged { get; }

  bool DebuggerExpressionsChanged { get; }

  bool DebuggerLockedContextsChange { get; }

  ProfilerStateChange ProfilerChange { get; }

  bool AnyChanges();
}
