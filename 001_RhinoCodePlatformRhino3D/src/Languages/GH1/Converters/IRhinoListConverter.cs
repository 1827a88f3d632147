using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  /// <summary>
  /// A converter that turns a whole list of values into one value (a polyline from points).
  /// </summary>
  public interface IRhinoListConverter : IParamValueConverter
  {
    bool CanCast(object data);
  }

  /// <summary>
  /// Marks a converter whose values pass as node-editor goo.
  /// </summary>
  public interface IGooConverter
  {
  }
}
