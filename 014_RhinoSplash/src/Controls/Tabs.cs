/*
 * Names the splash tabs, with None meaning no tab is active. The event arguments carry the tab
 * that was activated or deactivated.
 */
using System;

namespace RhinoSplash
{
  public enum Tabs
  {
    None,
    New,
    Recent,
    License
  }

  public class TabActivatedEventArgs : EventArgs
  {
    public TabActivatedEventArgs(Tabs tab)
    {
      this.tab = tab;
    }

    public readonly Tabs tab;
  }

  public class TabDeactivatedEventArgs : EventArgs
  {
    public TabDeactivatedEventArgs(Tabs tab)
    {
      this.tab = tab;
    }

    public readonly Tabs tab;
  }
}
