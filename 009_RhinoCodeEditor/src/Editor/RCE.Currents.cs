/*
 * Passes change notifications from the four editor models (commands, options, state, style) to the
 * form and its bound controls. Each RCE-level handler runs when a model's trigger property
 * changes. It skips a change whose id matches the last one handled, raises PropertyChanged for the
 * matching Active property, records the id and resets the change. Controls bound to that Active
 * property then get the control-level overload. That overload forwards to the control only when
 * bindings are enabled and the change carries the control's scope. Options and state changes also
 * update the matching commands directly before notifying.
 */
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Forms;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;

using App = Eto.Forms.Application;

namespace RhinoCodeEditor.Editor
{
  sealed partial class RCE
  {
    /// <summary>
    /// Runs from the one-way binding on ActiveCommands.TriggerProperty made in InitCommands; the t
    /// argument is not read.
    /// </summary>
    private void UpdateCommands(RCE rce, object t)
    {
      var change = (PropertyChange<CommandsScope>)ActiveCommands.CurrentChange;
      var activeId = change.Id;

      // An id equal to the last handled one means this change was already propagated, so nothing
      // is raised twice.
      if (activeId == _lastCommandChangeId)
        return;

      rce.OnPropertyChanged(nameof(ActiveCommands));

      _lastCommandChangeId = activeId;
      // Reset comes last because the control-level overloads check scopes on this same
      // CurrentChange while the notification is handled.
      change.Reset();
    }

    /// <summary>
    /// Target of the per-control binding made in InitControlBindings; EnableBindings gates every
    /// control update, and HasScope limits it to controls whose CommandScope is in the change.
    /// </summary>
    private void UpdateCommands(ICommandsControl m, ICommands p)
    {
      if (EnableBindings && p.CurrentChange.HasScope(m.CommandScope))
        m.UpdateCommands(this);
    }

    /// <summary>
    /// Before notifying, each command whose OptionsScope is in the change is updated; a command
    /// that does not handle its bound command passes the update to the bound one instead.
    /// </summary>
    private void UpdateOptions(RCE rce, object t)
    {
      var change = (PropertyChange<OptionsScope>)ActiveOptions.CurrentChange;
      var activeId = change.Id;

      if (activeId == _lastOptionsChangeId)
        return;

      // Only an RCECommands instance can be queried, so with any other ICommands the options still
      // notify controls but no command is updated here.
      if (ActiveCommands is RCECommands rceCommands)
      {
        var changesOptionCommands = rceCommands.Query<BaseCommand>()
          .Where(c => change.HasScope(c.OptionsScope));

        foreach (var command in changesOptionCommands)
        {
          // does it require to be pressed again (push pin was clicked)
          if (!command.HandlesBoundCommand && command.HasBoundCommand)
            command.BoundCommand.UpdateOptions(rce);
          else
            command.UpdateOptions(rce);
        }
      }

      rce.OnPropertyChanged(nameof(ActiveOptions));

      _lastOptionsChangeId = activeId;
      change.Reset();
    }

    private void UpdateOptions(IOptionsControl m, IOptions p)
    {
      if (EnableBindings && p.CurrentChange.HasScope(m.OptionsScope))
        m.UpdateOptions(this);
    }

    private void UpdateState(RCE rce, object t)
    {
      var change = (PropertyChange<StateScope>)ActiveState.CurrentChange;
      var id = change.Id;

      if (id == _lastStateChangeId)
        return;

      var updatingCommands =
        ((IEnumerable<BaseCommand>)ActiveCommands)
        // locked commands will not be updated...
        .Where(c => !c.IsLocked)

        // with active state change ...
        .Where(c => change.HasScope(c.StateScope));

      foreach (var command in updatingCommands)
      {
        // does it require to be pressed again (push pin was clicked)
        // the editor's command runs its bound one, so it takes the bound one's enabled state
        if (!command.HandlesBoundCommand && command.HasBoundCommand)
        {
          command.BoundCommand.UpdateState(rce);
          command.Enabled = command.BoundCommand.Enabled;
        }
        else
          command.UpdateState(rce);
      }

      rce.OnPropertyChanged(nameof(ActiveState));

      _lastStateChangeId = id;
      change.Reset();
    }

    private void UpdateState(IStatedControl m, IState p)
    {
      if (EnableBindings && p.CurrentChange.HasScope(m.StateScope))
        m.UpdateState(this);
    }

    /// <summary>
    /// Style changes update no commands; they only notify controls bound to ActiveStyle, with the
    /// same id check and reset order as the other handlers.
    /// </summary>
    private void UpdateStyle(RCE rce, object t)
    {
      var change = (PropertyChange<StyleScope>)ActiveStyle.CurrentChange;
      var styleId = change.Id;

      if (styleId == _lastStyleChangeId)
        return;

      rce.OnPropertyChanged(nameof(ActiveStyle));

      _lastStyleChangeId = styleId;
      change.Reset();
    }

    private void UpdateStyle(IStyledControl m, IStyle p)
    {
      if (EnableBindings && p.CurrentChange.HasScope(m.StyleScope))
        m.UpdateStyle(this);
    }
  }
}
