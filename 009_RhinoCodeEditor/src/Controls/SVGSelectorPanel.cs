using System.IO;

using Eto.Forms;

using Rhino.Runtime.Code.Display;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Picks the light and dark SVG icons of a script from files; Svgs holds the pair as picked so far.
/// </summary>
public sealed class SVGSelector : Panel
{
    Rhino.Runtime.Code.Display.Image _light;
    Rhino.Runtime.Code.Display.Image _dark;

    public ImageSet Svgs => new ImageSet(_light, _dark);

    public SVGSelector(ImageSet image)
    {
        _light = image?.Light;
        _dark = image?.Dark;

        var light = new Button { Text = Rhino.UI.Localization.LocalizeString("Light icon...", 2) };
        var dark = new Button { Text = Rhino.UI.Localization.LocalizeString("Dark icon...", 3) };
        light.Click += (_, _) => _light = PickSvg() ?? _light;
        dark.Click += (_, _) => _dark = PickSvg() ?? _dark;
        Content = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 4, Items = { light, dark } };
    }

    Svg PickSvg()
    {
        using var dialog = new OpenFileDialog { Filters = { new FileFilter("SVG", ".svg") } };
        return dialog.ShowDialog(this) == DialogResult.Ok ? new Svg(File.ReadAllText(dialog.FileName)) : null;
    }
}
