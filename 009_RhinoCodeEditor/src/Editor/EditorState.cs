namespace RhinoCodeEditor.Editor;

/// <summary>
/// Not a flags enum, so exactly one value holds at a time. Initializing is 0, so a default value
/// reads as Initializing.
/// </summary>
enum EditorState
{
  /// <summary>
  /// The editor is initializing, this is the first state of the editor on startup.
  /// The editor will move to <see cref="Idling"/> after this state.
  /// </summary>
  Initializing,
  /// <summary>
  /// The editor is idling, waiting for the next change or action.
  /// </summary>
  Idling,
  /// <summary>
  /// The editor is actively editing source code text.
  /// </summary>
  EditingCode,
  /// <summary>
  /// The editor is restoring the code to its initial state.
  /// </summary>
  RestoringCode,
  /// <summary>
  /// The editor is playing the code.
  /// </summary>
  PlayingCode,
  /// <summary>
  /// The editor is playing the code forever.
  /// </summary>
  PlayingForeverCode,
  /// <summary>
  /// The editor is debugging the code.
  /// </summary>
  DebuggingCode,
  /// <summary>
  /// The editor is profiling the code.
  /// </summary>
  ProfilingCode,
  /// <summary>
  /// The editor is busy processing other task, for example building a new
  /// version of the code.
  /// </summary>
  Busy,
}
