namespace RhinoCodeEditor.Menus;

/// <summary>
/// Main menu for RhinoCode.
/// </summary>
class MainMenu : BaseMenu { }
