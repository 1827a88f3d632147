/*
 * Contract for a picture that reports whether it has frames and steps to the next frame.
 */
namespace RhinoCodeEditor.Controls;

interface IPicture
{
  bool HasFrames { get; }

  void NextFrame();
}
