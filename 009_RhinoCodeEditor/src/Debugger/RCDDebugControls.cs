/*
 * DebugControls implementation that pauses a running script by showing a Rhino command-line option
 * prompt and returning the chosen DebugAction. Pause runs the prompt on the UI thread and waits
 * for it; Proceed lets another caller supply the action and, for actions other than None and
 * Pause, types the word Proceed into the command line so the prompt's Proceed option returns that
 * stored action. The _action field links these two paths.
 */
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;
using System;
using System.Runtime.CompilerServices;

namespace RhinoCodeEditor.Debugger
{
  class RCDDebugControls : DebugControls
  {
    readonly object _actionLock = new object();
    DebugAction? _action;

    /// <summary>
    /// NoInlining and NoOptimization keep Pause as its own unoptimized frame instead of letting the
    /// JIT fold it into callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
    public override DebugAction Pause()
    {
      // Clearing first means the Proceed option cannot return an action left from an earlier
      // pause; it ends the prompt only once Proceed has stored a new one.
      lock (_actionLock)
        _action = null; //reset to prompt always
      // Invoke runs the prompt synchronously on the Eto UI thread, so this call waits until an
      // option is picked or the prompt is cancelled.
      var action = Eto.Forms.Application.Instance.Invoke(() => AskForOptionsOnRhinoPrompt());
      lock (_actionLock)
        _action = action;
      return _action.Value;
    }
    public override void Proceed(DebugAction action)
    {
      //launch script to trigger getline to end for rhino prompt
      _action = action;
      // None and Pause only record the action without ending the prompt.
      if (action == DebugAction.None || action == DebugAction.Pause)
        return;
      // nameof(Proceed) is the text "Proceed", matching the first option's English name, so the
      // waiting GetOption receives it as that option.
      RhinoApp.RunScript(nameof(Proceed), false);
    }
    DebugAction AskForOptionsOnRhinoPrompt()
    {
      var go = new GetOption();
      go.EnableTransparentCommands(false);
      go.SetCommandPrompt(Localization.LocalizeString("Select Action", 543));
      var opt1 = go.AddOption("Proceed", "P", true);
      var opt2 = go.AddOption(Localization.LocalizeString("Continue", 544));
      var opt3 = go.AddOption(Localization.LocalizeString("StepOver", 545));
      var opt4 = go.AddOption(Localization.LocalizeString("StepIn", 546));
      var opt5 = go.AddOption(Localization.LocalizeString("StepOut", 547));
      var opt6 = go.AddOption(Localization.LocalizeString("Stop", 548));
      while (true)
      {
        //properly end prompt input
        RhinoApp.RunScript("!", false);
        var status = go.Get();
        if (status == GetResult.Option)
        {
          var opt = go.Option().Index;
          // With _action still null this branch returns nothing and the loop prompts again.
          if (opt == opt1)
          {
            //proceed with latest option
            if (_action != null)
              return _action.Value;
          }
          else if (opt == opt2)
            return DebugAction.Proceed;
          else if (opt == opt3)
            return DebugAction.StepOver;
          else if (opt == opt4)
            return DebugAction.StepIn;
          else if (opt == opt5)
            return DebugAction.StepOut;
          else if (opt == opt6)
            return DebugAction.Stopped;
        }
        else if (status == GetResult.Cancel)
          break;
      }
      // Reached only when the prompt is cancelled, e.g. with Escape, so a cancelled pause resumes
      // as Proceed; other Get results just loop back.
      return DebugAction.Proceed;
    }
  }
}
