// Stands in for the host SDK's Rhino.ApplicationSettings.PaintColor: the named colours of the host's paint settings.
namespace Rhino.ApplicationSettings
{
  public enum PaintColor
  {
    NormalBorder,
    PanelBackground,
    TextEnabled,
    TextDisabled,
    EditBoxBackground,
    EditLightFill,
    BarTextFieldBackground,
    MouseOverControlBorder,
  }
}
