/*
 * Eto handler that lays out a thumbnail list as a stretching StackLayout holding one padded panel.
 * Content and Padding go to the inner panel, while MinimumSize and ContextMenu go to the outer
 * layout.
 */
using Rhino.UI.Controls.Thumbnaillist;

namespace RhinoWindows.Controls
{
  class ThumbnailListHandler : Eto.Forms.ThemedContainerHandler<Eto.Forms.StackLayout, ThumbnailList, Eto.Forms.Control.ICallback>, ThumbnailList.IHandler
  {
    Eto.Forms.Panel m_content;

    public ThumbnailListHandler()
    {
      // The panel starts hidden. Its 1-pixel padding on the left, right and bottom lets the light
      // grey background show around the content.
      m_content = new Eto.Forms.Panel
      {
        Visible = false,
        Padding = new Eto.Drawing.Padding(1, 0, 1, 1),
        BackgroundColor = Eto.Drawing.Colors.LightGrey
      };
      // Stretch makes the single panel fill the layout's full width.
      Control = new Eto.Forms.StackLayout
      {
        HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch,
        Items = { new Eto.Forms.StackLayoutItem(m_content) }
      };
    }

    public Eto.Forms.Control Content
    {
      get { return m_content.Content; }
      set { m_content.Content = value; }
    }

    public Eto.Drawing.Padding Padding
    {
      get { return m_content.Padding; }
      set { m_content.Padding = value; }
    }

    public Eto.Drawing.Size MinimumSize
    {
      get { return Control.MinimumSize; }
      set { Control.MinimumSize = value; }
    }

    public Eto.Forms.ContextMenu ContextMenu
    {
      get { return Control.ContextMenu; }
      set { Control.ContextMenu = value; }
    }

    public override void AttachEvent(string id)
    {
      base.AttachEvent(id);
    }
  }
}
