/*
 * Contract for an object that reports whether it has moves and steps one move at a time.
 */
namespace RhinoCodeEditor.Controls;

interface IBody
{
  bool HasMoves { get; }

  void NextMove();
}
