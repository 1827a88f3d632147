using System;

using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A text box whose text is checked by Validate, which throws with the reason when the text will
/// not do; Result tells the outcome for the text as it stands.
/// </summary>
public abstract class ValidatedTextBox : TextBox
{
    public Rhino.Runtime.Code.Result Result => ResultOf(Validate);

    public abstract void Validate();

    /// <summary>
    /// Ok when the check passes, else a failure with the reason the check threw.
    /// </summary>
    internal static Rhino.Runtime.Code.Result ResultOf(Action validate)
    {
        try
        {
            validate();
            return Rhino.Runtime.Code.Result.Ok;
        }
        catch (Exception ex)
        {
            return Rhino.Runtime.Code.Result.Fail(ex.Message, ex);
        }
    }
}
