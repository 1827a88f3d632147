using Eto.Forms;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;

namespace RhinoCodePlatform.Rhino3D.Storage;

/// <summary>
/// Provides a storage site that represents the local file system.
/// </summary>
sealed class FileStorageSite : Rhino.Runtime.Code.Storage.Local.FileStorageSite
{
  #region Public Constructors

  public FileStorageSite()
  : base() { }

  #endregion

  #region Public Properties

  /// <summary>
  /// Gets the identity of the storage site.
  /// </summary>
  public override StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Local Drive", "teltera.eto.file");

  #endregion

  #region Public Methods

  /// <summary>
  /// Determines whether the library provider can open a browser of the
  /// specified type.
  /// </summary>
  /// <typeparam name="TParent">
  /// The type of the library provider parent control.
  /// </typeparam>
  /// <returns><see langword="true"/> if opening the specified type is
  /// supported; otherwise, <see langword="false"/>.</returns>
  public override bool CanOpen<TParent>()
  {
    // Browsing is offered only when the parent is an Eto control, because the context it creates
    // is built on one.
    return typeof(Control).IsAssignableFrom(typeof(TParent));
  }

  /// <summary>
  /// Attempts to open the browser for the library provider.
  /// </summary>
  /// <param name="parent">
  /// The parent control that will contain the browser control.
  /// </param>
  /// <returns>
  /// The browser context or <see langword="null"/> if the browser could not
  /// be opened.
  /// </returns>
  public override IStorageSiteContext Open<TControl>(TControl parent, StorageSiteTheme theme)
  {
    // Any other parent type returns null, in line with CanOpen returning false for it.
    if (typeof(Control).IsAssignableFrom(typeof(TControl)))
      return new FileStorageSiteContext(
        this, parent as Control);
    return null;
  }

  #endregion
}
