// Stands in for the host SDK's window contracts of native UI controls (Rhino.UI.Controls).
using System;
using System.Drawing;

namespace Rhino.UI.Controls
{
  interface IWindow
  {
    void Move(Rectangle rect, bool bRepaint, bool bRepaintNC);
    bool Created { get; }
    bool Shown { get; set; }
    bool Enabled { get; set; }
    LocalizeStringPair Caption { get; }
    IntPtr Parent { get; set; }
  }

  interface IHasCppImplementation
  {
    IntPtr CppPointer { get; }
  }

  /// <summary>The edges of a control's holder.</summary>
  enum WINDOW_EDGE
  {
    TOP = 1
  }
}
