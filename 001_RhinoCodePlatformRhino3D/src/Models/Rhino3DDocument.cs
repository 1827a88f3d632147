/*
 * Wraps a RhinoDoc for the code platform and maps each execution context to one undo record.
 * TryBeginContext opens the record and stores its serial number in the returned state.
 * TryEndContext closes the record and refreshes the display.
 */
using Rhino;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;

using System;

using Application = Eto.Forms.Application;
using RhinoApp = Rhino.RhinoApp;

namespace RhinoCodePlatform.Rhino3D.Models;

internal class Rhino3DDocument : PlatformDocument
{
  public RhinoDoc Document { get; }

  public Rhino3DDocument(RhinoDoc doc)
  {
    Document = doc;
  }

  public override string Title => Document.Name;
  public override string Location => Document.Path;
  public override IDocumentViewport ActiveViewport
  {
    get
    {
      // The viewport comes from Rhino's active document and view, not from the wrapped document;
      // it is null when there is no active view.
      var vp = RhinoDoc.ActiveDoc?.Views.ActiveView?.MainViewport;
      if (vp is not null)
      {
        return new Rhino3DViewport(vp);
      }
      return null;
    }
  }

  public override bool TryBeginContext(
    ContextIdentity id,
    out PlatformDocumentState docState)
  {
    // Always succeeds; the undo record is named after the context.
    docState = new PlatformDocumentState(
      this,
      Document.BeginUndoRecord(id.Name));
    return true;
  }

  public override bool TryEndContext(
    ContextIdentity id,
    PlatformDocumentState docState)
  {
    if (docState is null)
    {
      throw new ArgumentNullException(nameof(docState));
    }
    // Only a uint handle ends an undo record; any other handle returns false and leaves the
    // document untouched.
    if (docState.Handle is uint undo_sn)
    {
      Document.EndUndoRecord(undo_sn);
      RhinoApp.CommandPrompt = string.Empty;
      Application.Instance.Invoke(() => RefreshGumball());
      RhinoApp.Wait();
      // Redraw is re-enabled and a redraw forced only when views were left with redraw disabled.
      if (!Document.Views.RedrawEnabled)
      {
        Document.Views.RedrawEnabled = true;
        Document.Views.Redraw();
      }
      return true;
    }
    return false;
  }

  static void RefreshGumball()
  {
    Rhino.Runtime.HostUtils.ExecuteNamedCallback("RhAutoGumballUpdateVisibilityAllDocuments", new Rhino.Runtime.NamedParametersEventArgs());
  }
}
