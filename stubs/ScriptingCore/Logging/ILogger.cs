// Stands in for the scripting runtime's logger contract: where the runtime's parts write what they do.
namespace Rhino.Runtime.Code.Logging
{
  public interface ILogger
  {
    void Info(string message);
    void Warn(string message);
    void Error(string message);
    void Debug(string message);
  }
}
