// Stands in for the host SDK's platform service contracts (Rhino.Runtime): the service locator, the licence client utilities and the settings write-error service.
using System;

namespace Rhino.Runtime
{
  public interface IPlatformServiceLocator
  {
    T GetService<T>() where T : class;
  }

  /// <summary>The licence client's utilities.</summary>
  public interface IZooClientUtilities
  {
  }

  public interface ISettingsWriteErrorService
  {
    void GeErrorInfo(string fileName, out int successCount, out int failureCount);
    void LogSuccess(string fileName);
    void LogFailure(string fileName, Exception exception);
  }
}
