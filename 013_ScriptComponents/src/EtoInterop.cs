using System.Drawing;
using System.Windows.Forms;

namespace ScriptComponents
{
    /// <summary>
    /// Hands Windows Forms objects to Eto: a control is hosted as a native control, a form is
    /// stood for by an Eto window with its title and bounds, a font becomes the same family and size.
    /// </summary>
    internal static class EtoInterop
    {
        internal static Eto.Forms.Control ToEto(this Control control)
        {
            return new Eto.Forms.NativeControlHost(control) { Size = new Eto.Drawing.Size(control.Width, control.Height) };
        }

        internal static Eto.Forms.Window ToEtoWindow(this Form form)
        {
            return new Eto.Forms.Form
            {
                Title = form.Text,
                Location = new Eto.Drawing.Point(form.Left, form.Top),
                Size = new Eto.Drawing.Size(form.Width, form.Height),
            };
        }

        internal static Eto.Drawing.Font ToEto(this Font font)
        {
            return new Eto.Drawing.Font(font.FontFamily.Name, font.SizeInPoints);
        }
    }
}
