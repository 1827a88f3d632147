using System.Collections.Generic;
using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Advances the frames of the pictures handed to Draw on a UI timer, dropping each one once it has
/// no frames left; the timer stops when none remain.
/// </summary>
internal sealed class PictureProcessor
{
    private const double FRAME_SECONDS = 1.0 / 60.0;

    private readonly List<IPicture> _pictures = new List<IPicture>();
    private UITimer _timer;

    public static PictureProcessor Instance { get; } = new PictureProcessor();

    public void Draw(IPicture picture)
    {
        if (!_pictures.Contains(picture))
            _pictures.Add(picture);

        if (_timer is null)
        {
            _timer = new UITimer { Interval = FRAME_SECONDS };
            _timer.Elapsed += (s, e) => Step();
        }
        _timer.Start();
    }

    private void Step()
    {
        foreach (var picture in _pictures.ToArray())
        {
            if (picture.HasFrames)
                picture.NextFrame();
            else
                _pictures.Remove(picture);
        }

        if (_pictures.Count == 0)
            _timer.Stop();
    }
}
