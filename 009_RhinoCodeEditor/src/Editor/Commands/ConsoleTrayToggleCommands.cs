/*
 * Defines three commands, each of which toggles one console diagnostics tray. Each passes its tray
 * and the matching DiagnosticSeverity to the shared base constructor and sets a localized title
 * and description. Every command has its own CommandId attribute with an id and a key value.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Editor.Panels;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands
{
    [CommandId("rhinocode.editor.toggleErrorsTray", null, (Keys)40)]
    internal class ToggleErrorsTrayCommand : ConsoleDiagsTrayToggleCommand
    {
        /// <summary>
        /// The base receives both the tray and the severity; the subclass adds only its text.
        /// </summary>
        public ToggleErrorsTrayCommand()
            : base(ConsoleTray.Errors, DiagnosticSeverity.Error)
        {
            Title = Localization.LocalizeString("Toggle Errors Tray", 148);
            Description = Localization.LocalizeString("Toggle errors tray", 149);
        }
    }

    [CommandId("rhinocode.editor.toggleInfoTray", null, (Keys)42)]
    internal class ToggleInfoTrayCommand : ConsoleDiagsTrayToggleCommand
    {
        public ToggleInfoTrayCommand()
            : base(ConsoleTray.Info, DiagnosticSeverity.Info)
        {
            Title = Localization.LocalizeString("Toggle Info Tray", 150);
            Description = Localization.LocalizeString("Toggle info tray", 151);
        }
    }

    [CommandId("rhinocode.editor.toggleWarningsTray", null, (Keys)41)]
    internal class ToggleWarningsTrayCommand : ConsoleDiagsTrayToggleCommand
    {
        public ToggleWarningsTrayCommand()
            : base(ConsoleTray.Warnings, DiagnosticSeverity.Warning)
        {
            Title = Localization.LocalizeString("Toggle Warnings Tray", 154);
            Description = Localization.LocalizeString("Toggle warning tray", 155);
        }
    }
}
