namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// An IronPython language: its runtime is deployed under a folder named by its runtime id.
  /// </summary>
  public interface IIronPython : ILanguage
  {
    string RuntimeId { get; }
  }
}
