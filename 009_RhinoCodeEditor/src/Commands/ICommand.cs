/*
 * Minimal command contract of id, title, description and icon id; BaseCommand implements it.
 */
namespace RhinoCodeEditor.Commands;

interface ICommand
{
  string ID { get; }
  string Title { get; }
  string Description { get; }
  string IconId { get; }
}
