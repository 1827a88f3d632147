// Stands in for the host SDK's command style attribute: how a command runs (hidden, transparent, running scripts).
using System;

namespace Rhino.Commands
{
  [Flags]
  public enum Style
  {
    Hidden = 1,
    ScriptRunner = 2,
    Transparent = 4
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles)
    {
      Styles = styles;
    }

    public Style Styles { get; }
  }
}
