using System.Drawing;
using System.Windows.Forms;
using Rhino;

namespace RhinoSplash
{
  /// <summary>
  /// The License tab: a coloured title over a subtitle telling the licence state.
  /// </summary>
  class LicensePanel : Panel
  {
    readonly Label m_title = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 32 };
    readonly Label m_subtitle = new Label { AutoSize = false, Dock = DockStyle.Fill };

    public LicensePanel()
    {
      m_title.Font = Rhino.UI.Fonts.BoldHeadingFont;
      m_subtitle.Font = Rhino.UI.Fonts.NormalFont;
      Controls.Add(m_subtitle);
      Controls.Add(m_title);
    }

    public string Title { get => m_title.Text; set => m_title.Text = value; }

    public string Subtitle { get => m_subtitle.Text; set => m_subtitle.Text = value; }

    public Color TitleColor { get => m_title.ForeColor; set => m_title.ForeColor = value; }

    /// <summary>
    /// Shows the licence the host holds, once it has a serial number.
    /// </summary>
    public void Init()
    {
      Title = RhinoApp.InstallationTypeString;
      Subtitle = string.IsNullOrEmpty(RhinoApp.LicenseUserName) ? RhinoApp.SerialNumber : RhinoApp.LicenseUserName + "\r\n" + RhinoApp.SerialNumber;
      TitleColor = Color.Black;
    }
  }
}
