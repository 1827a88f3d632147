using System;
using EtoHeadless;
using Rhino;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;
using RhinoCodePlatform.Rhino3D.Models;
using Xunit;

namespace Platform.Tests
{
  public class DocumentTests
  {
    public DocumentTests()
    {
      HeadlessPlatform.Initialize();
    }

    // A run is one undo record of the host document: opened at the start, closed by its number at the end.
    [Fact]
    public void RunIsOneUndoRecord()
    {
      var document = new Rhino3DDocument(RhinoDoc.ActiveDoc);
      var id = new ContextIdentity("Script");

      Assert.True(document.TryBeginContext(id, out var state));
      Assert.IsType<uint>(state.Handle);
      Assert.True(document.TryEndContext(id, state));
      Assert.Equal(string.Empty, RhinoApp.CommandPrompt);
    }

    // A state this document did not open (no undo number) ends nothing; no state at all is an error.
    [Fact]
    public void EndingAStateItDidNotOpen()
    {
      var document = new Rhino3DDocument(RhinoDoc.ActiveDoc);
      var id = new ContextIdentity("Script");

      Assert.False(document.TryEndContext(id, new PlatformDocumentState(document, "other")));
      Assert.Throws<ArgumentNullException>(() => document.TryEndContext(id, null));
    }
  }
}
