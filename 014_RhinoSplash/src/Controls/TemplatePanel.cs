/*
 * Lists template files as links in a scrolling column and reports a click as a
 * LinkClickedEventArgs carrying the file's full path. TemplatePanel fills its docked list from
 * SplashController.Data each time it becomes visible, so the folder is read again on every
 * showing.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace RhinoSplash
{
  public class LinkClickedEventArgs : EventArgs
  {
    public LinkClickedEventArgs(string url)
    {
      Url = url;
    }

    public string Url { get; }
  }

  /// <summary>
  /// The template files as links; a click passes the file on.
  /// </summary>
  class TemplateList : FlowLayoutPanel
  {
    public event EventHandler<LinkClickedEventArgs> LinkClicked;

    public TemplateList()
    {
      FlowDirection = FlowDirection.TopDown;
      WrapContents = false;
      AutoScroll = true;
    }

    public void SetTemplates(string[] files)
    {
      Controls.Clear();
      foreach (var file in files)
      {
        // The link text drops the folder and extension, so the full path is kept in Tag for the
        // click handler.
        var link = new LinkLabel { Text = Path.GetFileNameWithoutExtension(file), AutoSize = true, Tag = file };
        link.LinkClicked += (sender, e) => LinkClicked?.Invoke(this, new LinkClickedEventArgs((string)((LinkLabel)sender).Tag));
        Controls.Add(link);
      }
    }
  }

  /// <summary>
  /// The New tab: the templates a new model can start from.
  /// </summary>
  class TemplatePanel : Panel
  {
    public TemplatePanel()
    {
      TemplateList = new TemplateList { Dock = DockStyle.Fill };
      Controls.Add(TemplateList);
    }

    public TemplateList TemplateList { get; }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      // While Data is unset this is skipped, and the previous list stays in place.
      if (Visible && SplashController.Data != null)
        TemplateList.SetTemplates(SplashController.Data.TemplateFiles);
    }
  }
}
