using System;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// A hidden strip that slides in from the right edge of its parent to its designed place.
  /// </summary>
  class SlideInPanel : Panel
  {
    const int STEPS = 10;
    readonly Timer m_timer = new Timer { Interval = 20 };
    int m_target_left;

    public SlideInPanel()
    {
      Visible = false;
      m_timer.Tick += (sender, e) =>
      {
        Left = Math.Max(m_target_left, Left - Math.Max(1, Width / STEPS));
        if (Left == m_target_left)
          m_timer.Stop();
      };
    }

    public void SlideIn()
    {
      if (Visible)
        return;
      m_target_left = Left;
      Left = Parent?.Width ?? Left;
      Visible = true;
      m_timer.Start();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        m_timer.Dispose();
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Tells that an update is ready; its button asks for it to be installed.
  /// </summary>
  class UpdateAvailableControl : SlideInPanel
  {
    public UpdateAvailableControl()
    {
      var label = new Label { Text = "An update is available.", AutoSize = true, Left = 8, Top = 12 };
      var button = new Button { Text = "Install and restart", AutoSize = true, Left = 200, Top = 8 };
      button.Click += (sender, e) => UpdateAvailable?.Invoke();
      Controls.Add(label);
      Controls.Add(button);
    }

    public event Action UpdateAvailable;
  }

  /// <summary>
  /// Points new users at the getting-started guide.
  /// </summary>
  class GettingStartedControl : SlideInPanel
  {
    public GettingStartedControl()
    {
      Controls.Add(new Label { Text = "New here? Open the getting-started guide from the Help menu.", AutoSize = true, Left = 8, Top = 12 });
    }
  }
}
