/*
 * Builds the menu items used to pick a parameter value converter or a language. The selector item
 * fills its dropdown with a search box and one checkable entry per converter, grouped by category,
 * and raises ConverterSelected when a different entry is picked. Typing recursively enables only
 * entries whose text contains the lowered term, and disables groups left with no enabled entries.
 * The other classes are plain menu items that carry a language or storage site, or a gray label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodeEditor.Extensions;

using RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;

namespace RhinoCodePluginGH.Controls
{
internal sealed class ConverterMenuItem : ToolStripMenuItem
{
  public IParamValueConverter Converter { get; private set; }

  public ConverterMenuItem(IParamValueConverter converter, Bitmap icon,
    bool checkd, EventHandler onClick) : base(converter.Id.Name, icon, onClick)
  {
    Converter = converter;
    ToolTipText = converter.Description;
    DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
    Checked = checkd;
    Enabled = true;
  }

  /// <summary>
  /// Case-insensitive only because the caller passes an already lowered term; an empty term matches
  /// every entry. Non-matching entries stay visible but lose their icon.
  /// </summary>
  public bool Filter(string searchTerm)
  {
    Enabled = Text.ToLower().Contains(searchTerm);

    DisplayStyle = Enabled
      ? ToolStripItemDisplayStyle.ImageAndText
      : ToolStripItemDisplayStyle.Text;

    return Enabled;
  }
}

internal sealed class ConverterSelectorMenuItem : ToolStripMenuItem
{
  const string TYPE_HINTS_MENU_NAME = "Type Hints";

  public event EventHandler ConverterSelected;

  public IParamValueConverter Converter { get; private set; }

  public ConverterSelectorMenuItem(
    IParamValueConverter currentConverter,
    IEnumerable<IParamValueConverter> converters) 
    : base(TYPE_HINTS_MENU_NAME)
  {
    Converter = currentConverter;
    
    var textBox = new ToolStripTextBox
    {
      BorderStyle = BorderStyle.FixedSingle
    };
    textBox.TextBox.Width = 200;

    textBox.TextChanged += OnSearchTermChanged;
    textBox.MouseEnter += OnSearchBoxMouseEnter;
    textBox.MouseLeave += OnSearchBoxMouseLeave;
    DropDown.Items.Add(textBox);

    // Categories mapped to this item have their converters placed straight into the top-level
    // dropdown; any other category gets a submenu on first sight, using that first converter's
    // icon.
    var rootMenus = new Dictionary<string, ToolStripMenuItem>
    {
      { "System", this },
      { "Python", this },
      { "Grasshopper", this }, 
      { "Rhino.A", this },
      { "Rhino.B", this },
      { "Rhino.C", this },
      { "Rhino.D", this }
    };

    // A cast or missing converter is shown at the top as a disabled, checked entry, followed by a
    // separator.
    if (Converter is CastConverter || Converter is MissingConverter)
    {
      var items = DropDown.Items;

      items.Add(new ToolStripMenuItem(Converter.ToString())
      {
        Enabled = false,
        Checked = true
      });

      DropDown.Items.Add(new ToolStripSeparator());
    }

    var i = 0;
    var category = string.Empty;

    foreach(var converter in converters)
    {
      TryGetConverterIcon(converter, out var icon);
      var isCurrent = false;

      var c = Converter;
      if (c != null)
        isCurrent = converter.Id == c.Id;

      var cat = converter.Category;

      // A separator marks each category change after the first converter, except a change into
      // Python. Converters must arrive grouped by category, or separators repeat and entries land
      // in submenus created earlier.
      if (category != cat && i != 0 && cat != "Python")
        DropDown.Items.Add(new ToolStripSeparator());
      category = cat;

      if (!rootMenus.TryGetValue(cat, out var root))
      {
        root = new ToolStripMenuItem(cat, icon);
        rootMenus[cat] = root;
        DropDown.Items.Add(root);
      }

      root.DropDown.Items.Add(new ConverterMenuItem(converter, icon, isCurrent, Menu_HintClicked));

      i++;
    }
  }

  public static bool TryGetConverterIcon(IParamValueConverter converter, out Bitmap image)
  {
    image = null;

    // Only the light variant of the image is used. An empty bitmap or SVG yields no icon, and an
    // SVG is rasterized at 16 by 16.
    if (converter.Image?.Light is Rhino.Runtime.Code.Display.ImageInstance<Bitmap> iimage)
      image = iimage.Instance;

    else if (converter.Image?.Light is Rhino.Runtime.Code.Display.Bitmap bimage && 
      bimage != Rhino.Runtime.Code.Display.Bitmap.Empty)
      image = bimage.ToSDBitmap();

    else if (converter.Image?.Light is Rhino.Runtime.Code.Display.Svg svg && 
      svg != Rhino.Runtime.Code.Display.Svg.Empty)
      image = svg.ToEtoBitmap(new Eto.Drawing.Size(16, 16)).ToSD();

    return !(image == null);
  }

  static void FilterConverters(IEnumerable<ToolStripMenuItem> items, string searchTerm)
  {
    foreach(var item in items)
    {
      // A group stays enabled only while at least one child still matches after filtering.
      if (item.DropDown.Items.Count > 0)
      {
        var children = item.DropDown.Items.OfType<ToolStripMenuItem>().ToArray();
        FilterConverters(children, searchTerm);

        item.Enabled = children.Any((i) => i.Enabled);
      }
      else if (item is ConverterMenuItem converterItem)
        converterItem.Filter(searchTerm);
    }
  }

  #region EVENTS

  void OnSearchTermChanged(object sender, EventArgs e)
  {
    var textBox = (ToolStripTextBox)sender;
    var searchTerm = textBox.Text.ToLower();

    // The search box is not a ToolStripMenuItem, so OfType skips it; converters placed directly
    // under this item are filtered here, and submenus recurse.
    var items = DropDown.Items.OfType<ToolStripMenuItem>();

    FilterConverters(items, searchTerm);
  }

  /// <summary>
  /// Focusing the box on hover lets the user type without clicking; leaving hands focus back to the
  /// dropdown.
  /// </summary>
  void OnSearchBoxMouseEnter(object sender, EventArgs e)
  {
    var searchbox = (ToolStripTextBox)sender;
    searchbox.Focus();
  }

  void OnSearchBoxMouseLeave(object sender, EventArgs e)
  {
    DropDown.Focus();
  }

  void Menu_HintClicked(object sender, EventArgs e)
  {
    // Picking the converter that is already current raises no event.
    if (sender is ConverterMenuItem item)
    {
      // Do Nothing
      if (Converter == item.Converter)
        return;

      Converter = item.Converter;
    }

    ConverterSelected?.Invoke(this, e);
  }

  #endregion

  public static ConverterSelectorMenuItem CreateEmpty()
  {
    // A disabled placeholder with no current converter, so its dropdown holds only the search box.
    return new ConverterSelectorMenuItem(null, Enumerable.Empty<IParamValueConverter>())
    {
      Enabled = false
    };
  }
}

internal sealed class MenuLabel : ToolStripLabel
{
  public MenuLabel()
  {
    BackColor = Color.Transparent;
    ForeColor = Color.Gray;
  }
}

internal sealed class MenuLanguageItem : ToolStripMenuItem
{
  public ILanguage Language { get; }

  public MenuLanguageItem(ILanguage lang, string text,
    Image icon, EventHandler click, bool enabled = true, bool @checked = false)
    : base(text, icon, click)
  {
    Language = lang;
    Enabled = enabled;
    Checked = @checked;
  }
}

internal sealed class MenuLanguageStorageItem : ToolStripMenuItem
{
  public ILanguage Language { get; }
  public IStorageSite StorageSite { get; }

  public MenuLanguageStorageItem(ILanguage lang, IStorageSite storageSite, string text,
    Image icon, EventHandler click, bool enabled = true, bool @checked = false)
    : base(text, icon, click)
  {
    Language = lang;
    StorageSite = storageSite;
    Enabled = enabled;
    Checked = @checked;
  }
}
}
