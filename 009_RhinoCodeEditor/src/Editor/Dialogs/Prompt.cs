using System.ComponentModel;
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// A prompt over the editor: a title, a text field and a list of items. Enter accepts the text,
/// Escape closes. Closing completes <see cref="Yield" />; with HideOnClose the prompt is only
/// hidden and can be shown again.
/// </summary>
class Prompt : Form
{
    protected readonly Label m_title = new Label();
    protected readonly TextBox m_input = new TextBox();
    protected readonly StackLayout m_items = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch };

    public bool HideOnClose { get; set; }

    public Prompt(RCE rce)
    {
        Owner = rce;
        WindowStyle = WindowStyle.None;
        Resizable = false;
        ShowInTaskbar = false;
        Content = new TableLayout(m_title, m_input, new TableRow(m_items) { ScaleHeight = true })
        {
            Padding = new Padding(Theme.LayoutPadding),
            Spacing = new Size(0, Theme.LayoutSpacing),
        };

        m_input.TextChanged += (s, e) => OnInputChanged(m_input.Text);
        m_input.KeyDown += OnInputKeyDown;
    }

    /// <summary>
    /// A prompt for one value the item accepts.
    /// </summary>
    public Prompt(RCE rce, IPromptValueItem item) : this(rce)
    {
        AcceptValue(item.Prompt, item.CanSelect, item.Select);
    }

    public Task Yield() => _closed.Task;

    public virtual void UpdateTheme()
    {
        if (ThemeRegistry.ActiveTheme is Theme theme)
        {
            BackgroundColor = theme.FieldColor;
            m_title.TextColor = theme.TextColor;
        }

        foreach (var item in m_items.Items.Select(i => i.Control).OfType<PromptItem>())
            item.UpdateTheme();
    }

    /// <summary>
    /// Items close the prompt once picked; the item's own pick runs first.
    /// </summary>
    protected void SetItems(IEnumerable<PromptItem> items)
    {
        m_items.Items.Clear();

        foreach (var item in items)
        {
            item.MouseUp += (s, e) => Close();
            m_items.Items.Add(item);
        }

        UpdateTheme();
    }

    protected virtual void OnInputChanged(string text)
    {
    }

    /// <summary>
    /// Enter selects the typed value only when canSelect succeeds for it.
    /// </summary>
    protected void AcceptValue(string prompt, Func<string, Result> canSelect, Action<string> select)
    {
        m_title.Text = prompt;
        _canSelect = canSelect;
        _select = select;
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        m_input.Focus();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        if (HideOnClose)
        {
            e.Cancel = true;
            Visible = false;
        }

        var closed = _closed;
        if (HideOnClose)
            _closed = NewClosed();

        closed.TrySetResult(true);
    }

    private void OnInputKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Keys.Escape)
        {
            e.Handled = true;
            Close();
        }
        else if (e.Key == Keys.Enter && _canSelect?.Invoke(m_input.Text).Success == true)
        {
            e.Handled = true;
            _select(m_input.Text);
            Close();
        }
    }

    // Continuations run after the closing item has finished its own pick.
    private static TaskCompletionSource<bool> NewClosed() => new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

    private Func<string, Result> _canSelect;
    private Action<string> _select;
    private TaskCompletionSource<bool> _closed = NewClosed();
}
