// Stands in for the host SDK's base of the content view models: the data providers the host attaches, commits and change notices.
using System;
using System.Collections.Generic;
using Rhino.UI.Controls.DataSource;

namespace Rhino.UI.Controls
{
  public abstract class InternalRdkViewModel
  {
    readonly Dictionary<Guid, object> m_providers = new Dictionary<Guid, object>();

    /// <summary>Raised when a provider's data changed.</summary>
    public event EventHandler<EventInfoArgs> DataChanged;

    /// <summary>The host attaches the provider with the id.</summary>
    public void SetData(Guid providerId, object provider)
    {
      m_providers[providerId] = provider;
    }

    /// <summary>The provider with the id, or null when the host attached none.</summary>
    public object GetData(Guid providerId, bool bForWrite, bool bAutoChangeBracket)
    {
      object provider;
      return m_providers.TryGetValue(providerId, out provider) ? provider : null;
    }

    /// <summary>Publishes the changes made to the provider: its watchers are told.</summary>
    public void Commit(Guid providerId)
    {
      DataChanged?.Invoke(this, new EventInfoArgs(providerId, IntPtr.Zero));
    }

    /// <summary>Opens an undo step of the document, closed on dispose; the stand-in document keeps no undo.</summary>
    protected IDisposable NewUndoHelper(string description)
    {
      return new UndoStep();
    }

    sealed class UndoStep : IDisposable
    {
      public void Dispose()
      {
      }
    }
  }
}
