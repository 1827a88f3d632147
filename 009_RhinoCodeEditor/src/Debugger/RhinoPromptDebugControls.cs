/*
 * Pauses a script debugger by prompting on the Rhino command line until the user picks a step
 * action, and lets other code answer the same prompt. Pause runs the prompt on the Eto UI thread
 * and blocks until it returns. Proceed stores an action in the shared _action field and, for most
 * actions, runs a "Proceed" script. That script picks the hidden Proceed option, so the waiting
 * prompt returns the stored action.
 */
using System;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger
{
    internal class RhinoPromptDebugControls : DebugControls
    {
        /// <summary>
        /// Action handed in by Proceed while a prompt waits; null means none yet, so the Proceed
        /// option is ignored.
        /// </summary>
        DebugAction? _action;
        readonly object _actionLock = new object();

        public override DebugAction Pause()
        {
            // Cleared first so a value left from an earlier pause is not returned when the Proceed
            // option fires.
            lock (_actionLock) { _action = null; }

            // Invoke blocks this thread until the prompt loop returns an action.
            var action = Eto.Forms.Application.Instance.Invoke(() =>
            {
                return AskForOptionsOnRhinoPrompt();
            });

            lock (_actionLock) { _action = action; }

            return _action.Value;
        }

        public override void Proceed(DebugAction action)
        {
            _action = action;
            // None and Pause only store the value and send no script, so the prompt stays open.
            if (action == DebugAction.None || action == DebugAction.Pause)
                return;
            RhinoApp.RunScript("Proceed",false);
        }

        DebugAction AskForOptionsOnRhinoPrompt()
        {
            GetOption go = new GetOption();
            go.EnableTransparentCommands(false);

            go.SetCommandPrompt(Localization.LocalizeString("Select Action", 543));

            // The trailing true hides this option from the listed choices; it is meant to be
            // chosen by the "Proceed" script, not typed by the user.
            int proceedOptionIndex = go.AddOption("Proceed", "P", true);
            int continueOptionIndex = go.AddOption(Localization.LocalizeString("Continue", 544)); ;
            int stepOverOptionIndex = go.AddOption(Localization.LocalizeString("StepOver", 545));
            int stepIntoOptionIndex = go.AddOption(Localization.LocalizeString("StepIn", 546)); ;
            int stepOutOptionIndex = go.AddOption(Localization.LocalizeString("StepOut", 547)); ;
            int haltOptionIndex = go.AddOption(Localization.LocalizeString("Stop", 548)); ;

            while (true)
            {
                RhinoApp.RunScript("!", false);

                GetResult res = go.Get();

                if (res == GetResult.Option)
                {

                    int optionIndex = go.Option().Index;
                    if (proceedOptionIndex == optionIndex)
                    {
                        // A Proceed with no stored action shows the prompt again instead of
                        // returning.
                        if (!_action.HasValue)
                            continue;
                        return _action.Value;
                    }
                    else if (continueOptionIndex == optionIndex)
                    {
                        return DebugAction.Continue;
                    }
                    else if (stepOverOptionIndex == optionIndex)
                    {
                        return DebugAction.StepOver;
                    }
                    else if (stepIntoOptionIndex == optionIndex)
                    {
                        return DebugAction.StepInto;
                    }
                    else if (stepOutOptionIndex == optionIndex)
                    {
                        return DebugAction.StepOut;
                    }
                    else if (haltOptionIndex == optionIndex)
                    {
                        return DebugAction.Terminate;
                    }
                }
                else if(res == GetResult.Cancel)
                {
                    // Cancelling the prompt leaves the loop, and the pause resolves to Continue.
                    break;
                }
            }

            return DebugAction.Continue;
        }
    }
}
