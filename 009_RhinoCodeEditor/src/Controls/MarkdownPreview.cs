/*
 * Renders Markdown with Markdig into a small HTML page, styled for dark or light appearance, and
 * loads it into a web view. Navigation events are intercepted and turned into OpenCode requests. A
 * right click raises this panel's own ContextMenu event in place of the browser's menu.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Text;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Shows Markdown rendered to HTML in a web view. A link clicked in the page is not followed:
/// it is handed on as a request to open that code.
/// </summary>
sealed class MarkdownPreview : Panel
{
  private readonly WebView _view = new();
  private string _style = string.Empty;

  public new event EventHandler<EditorContextMenuEventArgs> ContextMenu;

  public event EventHandler<EditorContextOpenCodeArgs> OpenCode;

  public string Html { get; private set; } = string.Empty;

  public MarkdownPreview()
  {
    _view.BrowserContextMenuEnabled = false;
    _view.DocumentLoading += OnDocumentLoading;
    _view.MouseDown += OnMouseDown;
    Content = _view;
  }

  public void UpdateStyle(Appearance appearance)
  {
    // Only the style string changes here; the page keeps its old look until the next Render.
    _style = appearance == Appearance.Dark
      ? "body{background:#1e1e1e;color:#d4d4d4}"
      : "body{background:#ffffff;color:#1e1e1e}";
  }

  public void Render(string markdown)
  {
    // Null Markdown renders as an empty body. The full page is kept in Html.
    Html = $"<html><head><style>{_style}</style></head><body>{Markdig.Markdown.ToHtml(markdown ?? string.Empty)}</body></html>";
    _view.LoadHtml(Html);
  }

  private void OnDocumentLoading(object sender, WebViewLoadingEventArgs e)
  {
    // Loads with the about or data scheme continue in the view. Every other absolute URI is
    // cancelled and passed on through OpenCode.
    if (e.Uri is { } uri && uri.IsAbsoluteUri && uri.Scheme != "about" && uri.Scheme != "data")
    {
      e.Cancel = true;
      OpenCode?.Invoke(this, new EditorContextOpenCodeArgs(uri));
    }
  }

  private void OnMouseDown(object sender, MouseEventArgs e)
  {
    if (e.Buttons.HasFlag(MouseButtons.Alternate))
    {
      e.Handled = true;
      // An empty range and position at zero are passed, since the preview has no text selection to
      // report.
      ContextMenu?.Invoke(this, new EditorContextMenuEventArgs(new TextRange(0, 0, 0, 0), 0, 0));
    }
  }
}
