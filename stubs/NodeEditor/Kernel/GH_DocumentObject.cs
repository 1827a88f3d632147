// Stands in for the node editor's Grasshopper.Kernel.GH_DocumentObject: identity, document link, expiry and the menu helpers of every object.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;

namespace Grasshopper.Kernel
{
  /// <summary>
  /// Stub of Grasshopper's base document object: it keeps the object's name, id and link to its
  /// document, and expiring it only clears its data and has the document solve again.
  /// </summary>
  public abstract class GH_DocumentObject : IGH_DocumentObject
  {
    protected IGH_Attributes m_attributes;
    GH_Document m_document;

    protected GH_DocumentObject() { }

    protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
    {
      // The fields, not the (overridable) properties: a subclass's setter may read state it sets up after this.
      m_name = name;
      m_nickname = nickname;
      Description = description;
      Category = category;
      SubCategory = subCategory;
    }

    string m_name;
    string m_nickname;
    public virtual string Name { get => m_name; set => m_name = value; }
    public virtual string NickName { get => m_nickname; set => m_nickname = value; }
    public string Description { get; set; }
    public string Category { get; set; }
    public string SubCategory { get; set; }
    public Guid InstanceGuid { get; private set; } = Guid.NewGuid();

    public void NewInstanceGuid() => NewInstanceGuid(Guid.NewGuid());

    public void NewInstanceGuid(Guid id) => InstanceGuid = id;
    public abstract Guid ComponentGuid { get; }
    protected virtual Bitmap Icon => null;
    Bitmap m_iconOverride;
    /// <summary>The icon set over the object's own one, or else its own.</summary>
    public Bitmap Icon_24x24 => m_iconOverride ?? Icon;

    public void SetIconOverride(Bitmap icon) => m_iconOverride = icon;

    /// <summary>Drops the drawn copies of the icon (none are kept here).</summary>
    public void DestroyIconCache() { }
    public virtual GH_Exposure Exposure => GH_Exposure.primary;
    public virtual bool Obsolete => false;
    public virtual string InstanceDescription => Description;

    public IGH_Attributes Attributes
    {
      get
      {
        if (m_attributes == null)
          CreateAttributes();
        return m_attributes;
      }
      set { m_attributes = value; }
    }

    public abstract void CreateAttributes();

    public event ObjectChangedEventHandler ObjectChanged;

    public void OnObjectChanged(GH_ObjectEventType type) => OnObjectChanged(type, null);

    public void OnObjectChanged(GH_ObjectEventType type, object tag) => ObjectChanged?.Invoke(this, new GH_ObjectChangedEventArgs(type, null, tag));

    public void OnObjectChanged(string customType) => OnObjectChanged(customType, null);

    public void OnObjectChanged(string customType, object tag) => ObjectChanged?.Invoke(this, new GH_ObjectChangedEventArgs(GH_ObjectEventType.Custom, customType, tag));

    /// <summary>The document this object belongs to (a component's parameter: its component's), or null.</summary>
    public virtual GH_Document OnPingDocument() => m_document ?? ((this as IGH_Param)?.OwnerComponent() as GH_DocumentObject)?.OnPingDocument();

    internal void SetDocument(GH_Document document) => m_document = document;

    public virtual void AddedToDocument(GH_Document document) { }

    public virtual void RemovedFromDocument(GH_Document document) { }

    /// <summary>Expires the object and, when asked, has its document solve again.</summary>
    public virtual void ExpireSolution(bool recompute)
    {
      ClearData();
      if (recompute)
        OnPingDocument()?.NewSolution(false);
    }

    public virtual void ClearData() { }

    public virtual void ExpirePreview(bool redraw) { }

    /// <summary>Tells the canvas the object's look changed (no canvas is drawn here).</summary>
    public void OnDisplayExpired(bool redraw) { }

    public void RecordUndoEvent(string name) => OnPingDocument()?.RecordUndoEvent(name);

    public void TriggerAutoSave() => TriggerAutoSave(GH_AutoSaveTrigger.object_generic);

    /// <summary>
    /// Empty in this stub, so no change ever triggers an automatic save, unlike Grasshopper, which
    /// saves a backup of the document here when auto-save is on.
    /// </summary>
    public void TriggerAutoSave(GH_AutoSaveTrigger trigger) { }

    protected internal virtual string HtmlHelp_Source() => null;

    public virtual bool Write(GH_IWriter writer)
    {
      writer.SetString("Name", Name);
      writer.SetString("NickName", NickName);
      writer.SetString("InstanceGuid", InstanceGuid.ToString());
      return true;
    }

    public virtual bool Read(GH_IReader reader)
    {
      string nickname = null;
      if (reader.TryGetString("NickName", ref nickname))
        NickName = nickname;
      string guid = null;
      if (reader.TryGetString("InstanceGuid", ref guid))
        InstanceGuid = new Guid(guid);
      return true;
    }

    /// <summary>Fills the object's context menu: its name, then the items the object adds.</summary>
    public virtual bool AppendMenuItems(ToolStripDropDown menu)
    {
      Menu_AppendObjectName(menu);
      AppendAdditionalMenuItems(menu);
      return true;
    }

    public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

    /// <summary>
    /// Here the name is a plain item showing the nickname, with no handler; in Grasshopper it is a
    /// text box in which the nickname can be edited.
    /// </summary>
    protected void Menu_AppendObjectName(ToolStripDropDown menu) => Menu_AppendItem(menu, NickName);

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
    {
      var item = Menu_AppendItem(menu, text, click, enabled);
      item.Checked = @checked;
      return item;
    }

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
    {
      var item = Menu_AppendItem(menu, text, click, enabled, @checked);
      item.Image = icon;
      return item;
    }

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, true);

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true);

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled)
    {
      var item = new ToolStripMenuItem(text);
      if (click != null)
        item.Click += click;
      item.Enabled = enabled;
      menu.Items.Add(item);
      return item;
    }

    /// <summary>Moves a menu item to just after the first item of its menu with one of the texts; false when there is none.</summary>
    public static bool Menu_MoveItem(ToolStripItem item, params string[] insertAfter)
    {
      var items = item?.Owner?.Items;
      if (items == null)
        return false;
      var after = items.Cast<ToolStripItem>().FirstOrDefault(i => i != item && insertAfter.Contains(i.Text));
      if (after == null)
        return false;
      items.Remove(item);
      items.Insert(items.IndexOf(after) + 1, item);
      return true;
    }

    public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
    {
      var separator = new ToolStripSeparator();
      menu.Items.Add(separator);
      return separator;
    }

    public static GH_MenuTextBox Menu_AppendTextItem(ToolStrip menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown, GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled, int width, bool lockOnFocus) =>
      Menu_AppendTextItem(menu, text, keydown, textchanged, enabled, width);

    public static GH_MenuTextBox Menu_AppendTextItem(ToolStrip menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown, GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled, int width)
    {
      var box = new GH_MenuTextBox(menu, text, enabled, width);
      if (keydown != null)
        box.KeyDown += keydown;
      if (textchanged != null)
        box.TextChanged += textchanged;
      return box;
    }
  }
}
