namespace XformComponents.Properties
{
  /// <summary>
  /// The library's images. The icon is a blank placeholder until a drawn one is added.
  /// </summary>
  internal class Resources
  {
    internal static System.Drawing.Bitmap TransformComponentsLibrary
    {
      get { return new System.Drawing.Bitmap(24, 24); }
    }
  }
}
