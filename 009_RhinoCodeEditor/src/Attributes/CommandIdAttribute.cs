using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Attributes;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
sealed class CommandIdAttribute : Attribute
{
  public CommandIdAttribute(string id, Keys shortcut = Keys.None, bool addAppKey = true, bool isPublic = true)
  {
    this.ID = id;
    // The app modifier is added only when addAppKey is set and a key is given. For example, Keys.S
    // becomes Keys.S | FormExtensions.Modifier, and Keys.None stays Keys.None.
    this.Shortcut = addAppKey && shortcut != Keys.None ? shortcut | FormExtensions.Modifier : shortcut;
    this.IsPublicCommand = isPublic;
  }

  public string ID { get; }

  public string IconId { get; }

  public Keys Shortcut { get; }

  public bool IsPublicCommand { get; }

}
