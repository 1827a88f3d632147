using System.Reflection;
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Extensions;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;

namespace RhinoCodePlatform.Rhino3D.Storages
{
  /// <summary>
  /// Defines a local file site implementation using Eto components.
  /// </summary>
  public sealed class EtoFileStorageSite : FileStorageSite
  {
    /// <summary>
    /// Gets the etos files identity.
    /// </summary>
    public override StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Local Drive", "teltera.eto.file");

    /// <summary>
    /// Gets if this storage site can open the specified storage provider class type.
    /// </summary>
    /// <typeparam name="TParent">The storage site Ui parent.</typeparam>
    public override bool CanOpen<TParent>()
    {
      // Only Eto Control parents and their subclasses can host this site.
      return typeof(Control).IsAssignableFrom(typeof(TParent));
    }
    /// <summary>
    /// Opens the storage site control context.
    /// </summary>
    /// <typeparam name="TControl">The opening control container type.</typeparam>
    /// <param name="parent">The storage site control container.</param>
    /// <returns>The storage site context.</returns>
    public override IStorageSiteContext Open<TControl> (TControl parent, StorageSiteTheme state = StorageSiteTheme.Default)
    {
      // Any other parent type gets null instead of an exception, so callers should check CanOpen
      // first or handle null.
      if (typeof(Control).IsAssignableFrom(typeof(TControl)))
        return new EtoFileStorageSiteContext(this, parent as Control);

      return null;
    }
  }
}
