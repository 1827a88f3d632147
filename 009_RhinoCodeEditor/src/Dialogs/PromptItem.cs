/*
 * Lays out an image and a title, with the title taking the spare width, and exposes them as Image
 * and Title. Releasing a mouse button on the item calls OnSelected, which does nothing here, so
 * subclasses decide what selecting means. UpdateTheme colours the title from the active theme when
 * one is set.
 */
using Eto.Drawing;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Dialogs;

/// <summary>
/// An item a prompt offers to pick: an icon and a title in a row. Clicking it selects it.
/// </summary>
class PromptItem : Panel, IThemedControl
{
  protected readonly ImageView m_imageContainer = new();
  protected readonly Label m_titleLabel = new() { VerticalAlignment = VerticalAlignment.Center };
  protected TableLayout m_layout;

  public PromptItem()
  {
    m_layout = new TableLayout
    {
      Rows = { new TableRow(m_imageContainer, new TableCell(m_titleLabel, true)) },
      Spacing = new Size(Theme.LayoutSpacing, 0),
      Padding = new Padding(Theme.LayoutPadding, 5),
    };
    Content = m_layout;
  }

  public string Title
  {
    get => m_titleLabel.Text;
    set => m_titleLabel.Text = value;
  }

  public Image Image
  {
    get => m_imageContainer.Image;
    set => m_imageContainer.Image = value;
  }

  public virtual void UpdateTheme()
  {
    if (ThemeRegistry.ActiveTheme is Theme theme)
      m_titleLabel.TextColor = theme.ActiveTextColor;
  }

  protected virtual void OnSelected()
  {
  }

  protected override void OnMouseUp(MouseEventArgs e)
  {
    base.OnMouseUp(e);
    OnSelected();
  }
}
