/*
 * Marks a command class with its id, an optional icon id and a shortcut key, which BaseCommand
 * reads when it is constructed.
 */
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Attributes;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
sealed class CommandIdAttribute : Attribute
{
  /// <summary>
  /// Chains to the main constructor and then sets IconId, which the other constructor leaves null.
  /// </summary>
  public CommandIdAttribute(string id, string iconId, Keys key = Keys.None, bool addAppKey = true, bool isPublic = true)
    : this(id, key, addAppKey, isPublic)
  {
    this.IconId = iconId;
  }

  public CommandIdAttribute(string id, Keys key = Keys.None, bool addAppKey = true, bool isPublic = true,
    bool native = false, bool ignoreKeys = false, bool addToMenu = true, bool setAccelerator = true)
  {
    Keys shortcut = key;
    this.ID = id;
    // With addAppKey set and a real key, FormExtensions.Modifier is OR-ed into the shortcut;
    // Keys.None stays None, so no modifier-only shortcut is made.
    this.Shortcut = addAppKey && shortcut != Keys.None ? shortcut | FormExtensions.Modifier : shortcut;
    this.IsPublicCommand = isPublic;
  }

  public string ID { get; }

  public string IconId { get; }

  public Keys Shortcut { get; }

  public bool IsPublicCommand { get; }

  public bool NonEmbedded { get; set; }

}
