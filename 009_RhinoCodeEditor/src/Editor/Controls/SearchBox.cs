/*
 * Text box that debounces typing. Every change raises TextChangedNoDelay at once and restarts a
 * timer, and the regular TextChanged is raised once, on the UI thread, when the timer elapses
 * without another change.
 */
using System.Timers;

using Eto.Forms;

using Timer = System.Timers.Timer;

namespace RhinoCodeEditor.Editor.Controls;

class SearchBox : RhinoCodeEditor.Controls.FlatTextBox_Padded
{
    readonly Timer _triggerTimer;
    
    public SearchBox(double interval = 500)
    {
        _triggerTimer = new Timer(interval);
        _triggerTimer.Elapsed += OnDelayedSearchElapsed;
        
        PlaceholderText = Rhino.UI.Localization.LocalizeString("Search", 0x286 /*646*/);
    }

    public void Clear()
    {
        Text = string.Empty;
    }

    /// <summary>Off while text is set from code: no change is raised.</summary>
    public bool AllowTextChanged { get; set; } = true;

    /// <summary>Raised on every keystroke, before the delayed TextChanged.</summary>
    public event EventHandler TextChangedNoDelay;

    public void ShowError(bool error) => TextColor = error
        ? RhinoCodeEditor.Themes.ThemeRegistry.ActiveTheme?.MessageErrorColor ?? Colors.Red
        : RhinoCodeEditor.Themes.ThemeRegistry.ActiveTheme?.TextColor ?? SystemColors.ControlText;
    
    protected override void OnTextChanged(EventArgs e)
    {
        if (!AllowTextChanged)
            return;
        TextChangedNoDelay?.Invoke(this, e);
        // Stop then Start restarts the countdown: with the default 500 ms, keys typed 200 ms apart
        // give a single TextChanged 500 ms after the last key.
        _triggerTimer.Stop();
        _triggerTimer.Start();
    }

    void OnDelayedSearchElapsed(object sender, ElapsedEventArgs e)
    {
        _triggerTimer.Stop();
        // Elapsed runs on a thread-pool thread, so the base event is marshalled to the UI thread.
        Application.Instance.Invoke(() => base.OnTextChanged(new EventArgs()));
    }
}
