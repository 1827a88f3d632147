namespace RhinoWindows.Controls
{
  /// <summary>
  /// The render controls that native code hosts in collapsible sections.
  /// </summary>
  static class HostedEtoCollapsibleSection
  {
    /// <summary>
    /// Hands native code the Windows factories of the hosted breadcrumb, new-content control and
    /// thumbnail list.
    /// </summary>
    internal static void SetCppHooks()
    {
      HostedEtoBreadCrumb.SetCppHooks();
      HostedEtoNewContentCtrl.SetCppHooks();
      HostedEtoThumbnailList.SetCppHooks();
    }
  }
}
