// Stands in for the host SDK's help text attribute of mesh command options.
using System;

namespace Rhino.PrivateMeshCommands
{
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HelpInfoAttribute : Attribute
  {
    public HelpInfoAttribute(string text)
    {
      Text = text;
    }

    public string Text { get; }
  }
}
