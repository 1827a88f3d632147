/*
 * Base for the editor's commands. It extends the UI Command with an icon id, title, description,
 * group, highlight and lock state, and raises PropertyChanged when any of these changes. The
 * parameterless constructor reads CommandIdAttribute and DeactivatedCommandAttribute from the
 * concrete class to set id, shortcut, visibility and lock. Title and Description are stored in
 * MenuText and ToolTip. The Create methods wrap the command in its menu, toolbar, button and
 * prompt controls.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Menus;

namespace RhinoCodeEditor.Commands;

abstract class BaseCommand : Command, ICommand, INotifyPropertyChanged
{
  private bool _highlighted;
  private bool _isLocked;
  private string _iconId = string.Empty;
  private string _group = string.Empty;

  public bool IsPublicCommand { get; protected set; } = true;


  public BaseCommand()
  {
    // Runs before the attribute is read, so IconId starts as the base id and is replaced by the
    // attribute id when an attribute is present.
    IconId = this.ID;

    var attribute = this.GetType().GetCustomAttributes(typeof(CommandIdAttribute), false).FirstOrDefault() as CommandIdAttribute;
    if (attribute is not null)
    {
      this.ID = attribute.ID;
      this.IconId = this.ID;
      this.Shortcut = attribute.Shortcut;
      this.IsPublicCommand = attribute.IsPublicCommand;
    }

    // A deactivated command is locked, and locking also turns Enabled off.
    if (this.GetType().GetCustomAttributes(typeof(DeactivatedCommandAttribute), false).FirstOrDefault() is DeactivatedCommandAttribute)
    {
      IsLocked = true;
    }
  }

  /// <summary>
  /// A command with its id, toolbar and menu texts, description and image (the larger one when given).
  /// </summary>
  public BaseCommand(string id, string title, string menuText, string description, Image largeImage, Image smallImage) : this()
  {
    // IconId follows this id only if it is still null or empty after the parameterless
    // constructor.
    ID = id;
    ToolBarText = title;
    Title = menuText;
    Description = description;
    // The large image wins; the small one is used only when largeImage is null.
    Image = largeImage ?? smallImage;
  }

  public new string ID
  {
    get => base.ID;
    set
    {
      base.ID = value;

      // Keeps an IconId that was set explicitly and fills it only while it is empty.
      if (string.IsNullOrEmpty(this.IconId))
      {
        IconId = value;
      }
    }
  }

  public string IconId
  {
    get => _iconId;
    set
    {
      _iconId = value;
      OnPropertyChanged();
    }
  }

  public string Title
  {
    get => this.MenuText;
    set
    {
      this.MenuText = value;
      OnPropertyChanged();
    }
  }

  public string Description
  {
    get => this.ToolTip;
    set
    {
      this.ToolTip = value;
      OnPropertyChanged();
    }
  }

  public string Group
  {
    get => _group;
    set
    {
      _group = value;
      OnPropertyChanged();
    }
  }

  public bool Highlighted
  {
    get => _highlighted;
    set
    {
      _highlighted = value;
      OnPropertyChanged();
    }
  }

  public override MenuItem CreateMenuItem()
  {
    return new CommandMenuItem(this);
  }

  public override ToolItem CreateToolItem()
  {
    return new CommandToolItem(this);
  }

  public virtual CommandButton CreateButton(bool compact = false)
  {
    return new CommandButton(this, compact);
  }

  public virtual CommandPromptItem CreatePromptItem()
  {
    return new CommandPromptItem(this);
  }

  public bool IsLocked
  {
    get => _isLocked;
    set
    {
      _isLocked = value;
      // Lock state drives Enabled, so locking also raises PropertyChanged for Enabled.
      this.Enabled = !_isLocked;
    }
  }

  public override bool Enabled
  {
    get => base.Enabled;
    set
    {
      base.Enabled = value;
      OnPropertyChanged();
    }
  }

  public event PropertyChangedEventHandler PropertyChanged;

  protected void OnPropertyChanged([CallerMemberName] string memberName = null)
  {
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
  }
}
