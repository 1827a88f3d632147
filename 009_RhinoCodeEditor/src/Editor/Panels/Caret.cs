/*
 * Loops a CL ramp built with duration 10000 and direction 1.
 */
using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels
{
    internal sealed class Caret : Tween1F_Loop<float, CL>
    {
        public Caret()
          : base(new CL(10000UL, 1))
        {
        }
    }
}
