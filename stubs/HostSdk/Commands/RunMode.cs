// Stands in for the host SDK's command run modes: interactive, or scripted (a leading '-', no dialogs).
namespace Rhino.Commands
{
  public enum RunMode
  {
    Interactive,
    Scripted
  }
}
