// Stands in for the node editor's Grasshopper.Kernel.GH_DocumentObject: identity, document link, expiry and the menu helpers of every object.
using System;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;

namespace Grasshopper.Kernel
{
  public abstract class GH_DocumentObject : IGH_DocumentObject
  {
    protected IGH_Attributes m_attributes;
    GH_Document m_document;

    protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
    {
      Name = name;
      NickName = nickname;
      Description = description;
      Category = category;
      SubCategory = subCategory;
    }

    public string Name { get; set; }
    public string NickName { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public string SubCategory { get; set; }
    public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
    public abstract Guid ComponentGuid { get; }
    protected virtual Bitmap Icon => null;
    public Bitmap Icon_24x24 => Icon;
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

    public void OnObjectChanged(GH_ObjectEventType type) => ObjectChanged?.Invoke(this, new GH_ObjectChangedEventArgs(type));

    public void OnObjectChanged(string customType) => ObjectChanged?.Invoke(this, new GH_ObjectChangedEventArgs(GH_ObjectEventType.Custom, customType));

    /// <summary>The document this object belongs to, or null.</summary>
    public virtual GH_Document OnPingDocument() => m_document;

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

    public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
    {
      var separator = new ToolStripSeparator();
      menu.Items.Add(separator);
      return separator;
    }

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
