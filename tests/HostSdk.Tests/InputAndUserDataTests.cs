/*
 * Checks that GetContextCallback keeps a registration for each context name, and that moving user
 * data off a managed mesh gives no holder.
 */
using System;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Xunit;

namespace HostSdk.Tests
{
  public class InputAndUserDataTests
  {
    class Callback : GetContextCallback
    {
    }

    [Fact]
    public void ContextCallbacksRegisterPerContext()
    {
      var first = new Callback();
      var second = new Callback();
      first.EnableForContext("Move");
      first.EnableForContext("Copy");
      second.EnableForContext("Scale");

      Assert.Same(first, GetContextCallback.FromCallback("Copy"));
      // A context that nothing has enabled returns null.
      Assert.Null(GetContextCallback.FromCallback(" "));

      // This removes only first's contexts; second's "Scale" registration stays.
      first.DisableForAllContexts();
      Assert.Null(GetContextCallback.FromCallback("Move"));
      Assert.Same(second, GetContextCallback.FromCallback("Scale"));

      second.DisableForContext("Scale");
      Assert.Null(GetContextCallback.FromCallback("Scale"));
    }

    [Fact]
    public void UserDataMoveWithoutNativeCoreGivesNoHolder()
    {
      var mesh = new Mesh();
      UserData.Copy(new Mesh(), mesh);
      // With no native core the move yields Guid.Empty. Passing that id back to MoveUserDataTo
      // must not throw.
      var id = UserData.MoveUserDataFrom(mesh);
      Assert.Equal(Guid.Empty, id);
      UserData.MoveUserDataTo(mesh, id, true);
    }
  }
}
