using System;

using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A text box whose text is checked by Validate, which throws with the reason when the text will
/// not do; Result tells the outcome for the text as it stands.
/// </summary>
public abstract class ValidatedTextBox : TextBox
{
    public Rhino.Runtime.Code.Result Result
    {
        get
        {
            try
            {
                Validate();
                return Rhino.Runtime.Code.Result.Ok;
            }
            catch (Exception ex)
            {
                return Rhino.Runtime.Code.Result.Fail(ex.Message, ex);
            }
        }
    }

    public abstract void Validate();
}
