/*
 * Shows feed items as a top-down, scrolling column of links. SetRssData waits on the feed task in
 * a continuation, then hands the list to Fill on the control's UI thread through BeginInvoke. Fill
 * rebuilds all child controls each time it runs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RhinoSplash
{
  public class RssItem
  {
    public string Title { get; set; }
    public string Link { get; set; }
  }

  /// <summary>
  /// A list of feed items as links, filled when the feed has been read; an empty feed (offline)
  /// shows a note instead.
  /// </summary>
  class RssView : FlowLayoutPanel
  {
    public RssView()
    {
      FlowDirection = FlowDirection.TopDown;
      WrapContents = false;
      AutoScroll = true;
    }

    public void SetRssData(Task<IList<RssItem>> items)
    {
      items.ContinueWith(task =>
      {
        // A faulted or cancelled task counts as an empty feed, which Fill shows as the offline
        // note.
        var list = task.Status == TaskStatus.RanToCompletion ? task.Result : new List<RssItem>();
        // BeginInvoke needs a window handle, so a result that arrives before the handle exists or
        // after disposal is dropped.
        if (IsHandleCreated && !IsDisposed)
          BeginInvoke(new MethodInvoker(() => Fill(list)));
      });
    }

    internal void Fill(IList<RssItem> items)
    {
      Controls.Clear();
      if (items.Count == 0)
      {
        Controls.Add(new Label { Text = "Not available offline.", AutoSize = true, ForeColor = Color.DarkGray });
        return;
      }
      foreach (var item in items)
      {
        var link = new LinkLabel { Text = item.Title, AutoSize = true, Tag = item.Link };
        link.LinkClicked += (sender, e) => Process.Start(new ProcessStartInfo((string)((LinkLabel)sender).Tag) { UseShellExecute = true });
        Controls.Add(link);
      }
    }
  }
}
