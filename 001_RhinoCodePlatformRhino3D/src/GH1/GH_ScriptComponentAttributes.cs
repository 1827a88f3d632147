/*
 * Raises the Progress event after each ShowProgress call on a Grasshopper component's attributes,
 * passing on the progress value and message, but only when the base implementation returns true.
 */
using System;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using RhinoCodePlatform.Rhino3D.GH;

namespace RhinoCodePlatform.Rhino3D.GH1;

/// <summary>
/// Custom attributes implementation for the <see cref="GH_ScriptComponent"/>.
/// </summary>
public sealed class GH_ScriptComponentAttributes : GH_ScriptComponentAttributes<GH_Component>
{
  public GH_ScriptComponentAttributes(GH_Component owner) : base(owner)
  {
  }

  public override bool ShowProgress(float progress, string message)
  {
    var result = base.ShowProgress(progress, message);
    if (result)
      Progress?.Invoke(this, progress, message);

    return result;
  }

  public event GH_ScriptComponentAttributesHandler Progress;
}
