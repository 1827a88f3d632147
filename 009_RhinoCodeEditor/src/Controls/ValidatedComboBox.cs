using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A combo box whose text, picked or typed, is checked by Validate, which throws with the reason
/// when it will not do; Result tells the outcome for the text as it stands.
/// </summary>
public abstract class ValidatedComboBox : ComboBox
{
    public Rhino.Runtime.Code.Result Result => ValidatedTextBox.ResultOf(Validate);

    protected abstract void Validate();
}
