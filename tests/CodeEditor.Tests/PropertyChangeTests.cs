/*
 * Tests PropertyChange through a minimal subclass: HasScope is true when the change's scope and a
 * control's scope share at least one flag, and Reset gives the change a new Id.
 */
using RhinoCodeEditor.Editor;
using Xunit;

namespace CodeEditor.Tests
{
  public class PropertyChangeTests
  {
    sealed class Change : PropertyChange<StateScope>
    {
      public override StateScope Scope { get; protected set; }

      /// <summary>
      /// SetScope ORs the given flags into the current scope, so repeated calls add flags and never
      /// clear them.
      /// </summary>
      public override void SetScope(StateScope scope) => Scope |= scope;
    }

    // A control updates when the change shares a flag with its scope; a control of no scope (an
    // always-enabled command) never does.
    [Theory]
    [InlineData((ulong)StateScope.CurrentStateChange, (ulong)(StateScope.CurrentStateChange | StateScope.ActiveCodeChange), true)]
    [InlineData((ulong)StateScope.ActiveCodeChange, (ulong)StateScope.AnyCodeChange, true)]
    [InlineData((ulong)StateScope.CurrentStateChange, (ulong)StateScope.ActiveCodeChange, false)]
    [InlineData((ulong)StateScope.CurrentStateChange, (ulong)StateScope.None, false)]
    public void ScopesMatchOnASharedFlag(ulong changed, ulong controlScope, bool expected)
    {
      var change = new Change();
      change.SetScope((StateScope)changed);

      // In the last case the control's scope is None, and no flag can be shared with it.
      Assert.Equal(expected, change.HasScope((StateScope)controlScope));
    }

    [Fact]
    public void AResetStartsANewChange()
    {
      var change = new Change();
      var id = change.Id;

      change.Reset();

      Assert.NotEqual(id, change.Id);
    }
  }
}
