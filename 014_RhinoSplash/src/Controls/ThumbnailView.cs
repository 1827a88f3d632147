using System.Collections.Generic;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The Recent tab: a scrolling list of thumbnails of the recent files, built on first use.
  /// </summary>
  public class ThumbnailView : Panel
  {
    FlowLayoutPanel m_list;

    public bool Constructed => m_list != null;

    public void Construct()
    {
      m_list = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
      Controls.Add(m_list);
    }

    /// <summary>
    /// One thumbnail for each file, in list order.
    /// </summary>
    public void SetFiles(IEnumerable<string> files)
    {
      m_list.Controls.Clear();
      int index = 0;
      foreach (var file in files)
      {
        var thumbnail = new Thumbnail { Index = index++, Width = Width - 24, Height = 40 };
        thumbnail.SetFile(file);
        thumbnail.Click += (sender, e) => SplashController.Commands.OpenRecentFile(((Thumbnail)sender).Filename);
        m_list.Controls.Add(thumbnail);
      }
    }

    internal int ThumbnailCount => m_list?.Controls.Count ?? 0;
  }
}
