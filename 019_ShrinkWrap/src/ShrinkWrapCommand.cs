/*
 * Runs the ShrinkWrap command. It first collects objects from the user, then gathers settings
 * either through a semi-modal Eto dialog (interactive) or through command-line options (scripted);
 * both paths fill a ShrinkWrapViewModel. FinishCommand then stops the view model's worker, clears
 * the preview, saves settings and adds the mesh the view model produces to the document, with
 * optional deletion of the inputs. Every path clears the prompt message and redraws the views
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;
using ShrinkWrap.UI;

namespace ShrinkWrap
{
  /// <summary>
  /// Transparent style lets the command run while another command is active.
  /// </summary>
  [CommandStyle(Style.Transparent)]
  public class ShrinkWrapCommand : Command
  {
#region command overrides
    /// <summary>
    /// The command name as it appears on the Rhino command line.
    /// </summary>
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("ShrinkWrap"); }
    }

    /// <summary>
    /// RunCommand is the only method that must be overridden by
    /// every command.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Any exception escaping either run path still clears the prompt message, redraws and
      // reports Cancel instead of propagating.
      try
      {
        if (doc == null)
          return Result.Cancel;
        
        var rc = mode == RunMode.Interactive
             ? RunInteractive(doc)
             : RunScripted(doc);
        
        RhinoApp.SetCommandPromptMessage(String.Empty);
        doc.Views.Redraw();
        return rc;
      }
      catch
      {
        RhinoApp.SetCommandPromptMessage(String.Empty);
        doc?.Views.Redraw();
        return Result.Cancel;
      }
    }
#endregion

#region functions

    /// <summary>
    /// Prompts the user for the option using a dialog.
    /// This will also get the objects from the user.
    /// </summary>
    private Result RunInteractive(RhinoDoc doc)
    {
      var objs = RunGetObject(doc);
      // An empty list means selection was cancelled or failed.
      if (objs.Count == 0)
        return Result.Cancel;

      Result res;
      bool restart;
      // A fresh dialog is built on each pass while the view model asks for a restart;
      // FinishCommand runs on every pass, and only the last pass's result is returned.
      do
      {
        using (var dialog = new ShrinkWrapDialog(doc.RuntimeSerialNumber, objs))
        {
          dialog.ViewModel.RunMode = RunMode.Interactive;
          var rc = dialog.ShowSemiModal(doc, RhinoEtoApp.MainWindow);
          // The restart request is read before FinishCommand resets RestartDialog.
          restart = dialog.ViewModel.RestartDialog;
          res = FinishCommand(dialog.ViewModel, objs, doc, rc);
        }
      }
      while (restart);
      return res;
    }

    /// <summary>
    /// Prompts the user for the option from the command line.
    /// This will also get the objects from the user.
    /// </summary>
    private Result RunScripted(RhinoDoc doc)
    {
      var objs = RunGetObject(doc);
      if (!objs.Any())
        return Result.Cancel;

      // Scripted runs build the view model directly, with no dialog.
      var vm = new ShrinkWrapViewModel()
      {
        DocumentSerialNumber = doc.RuntimeSerialNumber,
        SelectedObjects = objs,
        SelectedObjectGuids = objs.Select(c => c.Id).ToList(),
        RunMode = RunMode.Scripted
      };
      // Fills vm.VoxelSize before it becomes the starting value of the Resolution option.
      vm.GetIdealVoxelSize();

      // The numeric arguments to the Localization calls are ids paired with the English text.
      var offOption = Localization.LocalizeCommandOptionValue("Off", 12);
      var onOption = Localization.LocalizeCommandOptionValue("On", 41);

      // Bounds: resolution is at least 0.001, offset is unbounded, smoothing is non-negative and
      // PolygonOptimize is 0 to 100.
      var resolution = new OptionDouble(vm.VoxelSize, 0.001, Double.MaxValue);
      var offsetOption = new OptionDouble(vm.Offset, Double.MinValue, Double.MaxValue);
      var smoothingOption = new OptionInteger(vm.SmoothingIterations, 0, Int32.MaxValue);
      var polyOption = new OptionInteger(vm.AdaptiveInt, 0, 100);
      var verticesOption = new OptionToggle(vm.UseVertices, offOption, onOption);
      var previewOption = new OptionToggle(vm.Preview, offOption, onOption);
      var closeOption = new OptionToggle(vm.CloseMeshes, offOption, onOption);
      var colorsOption = new OptionToggle(vm.ComputeVertexColors, offOption, onOption);
      var deleteOption = new OptionToggle(vm.DeleteInput, offOption, onOption);
      var hideOption = new OptionToggle(vm.HideInput, offOption, onOption);
      var wireOption = new OptionToggle(vm.DrawMeshWires, offOption, onOption);
      var settingsOption = new OptionToggle(vm.UsePreviousSettings, offOption, onOption);

      var gp = new GetOption();
      // Lets Enter accept the current option values and end the prompt.
      gp.AcceptNothing(true);
      gp.AddOptionDouble(Localization.LocalizeCommandOptionName("Resolution", 1), ref resolution);
      gp.AddOptionDouble(Localization.LocalizeCommandOptionName("Offset", 2), ref offsetOption);
      gp.AddOptionInteger(Localization.LocalizeCommandOptionName("Smooth", 3), ref smoothingOption);
      gp.AddOptionInteger(Localization.LocalizeCommandOptionName("PolygonOptimize", 4), ref polyOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("UseVerticesAndPoints", 5), ref verticesOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("FillHoles", 6), ref closeOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("VertexColors", 7), ref colorsOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("DeleteInput", 8), ref deleteOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("Preview", 9), ref previewOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawWires", 10), ref wireOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("HideInput", 11), ref hideOption);
      gp.AddOptionToggle(Localization.LocalizeCommandOptionName("SaveSettings", 42), ref settingsOption);

      GetResult getResult;
      // Each pass copies the option values into the view model before prompting. Changing an
      // option returns GetResult.Option and loops again; Enter or Escape ends the loop, and
      // gp.CommandResult() then tells FinishCommand whether to build the mesh.
      do
      {
        vm.VoxelSize = resolution.CurrentValue;
        vm.Offset = offsetOption.CurrentValue;
        vm.SmoothingIterations = smoothingOption.CurrentValue;
        vm.AdaptiveInt = polyOption.CurrentValue;
        vm.UseVertices = verticesOption.CurrentValue;
        vm.CloseMeshes = closeOption.CurrentValue;
        vm.ComputeVertexColors = colorsOption.CurrentValue;
        vm.DeleteInput = deleteOption.CurrentValue;
        vm.Preview = previewOption.CurrentValue;
        vm.DrawMeshWires = wireOption.CurrentValue;
        vm.HideInput = hideOption.CurrentValue;
        vm.UsePreviousSettings = settingsOption.CurrentValue;

        gp.SetCommandPrompt(Localization.LocalizeString("Select ShrinkWrap options", 13));
        getResult = gp.Get();
      } while (getResult == GetResult.Option);

      var rc = FinishCommand(vm, objs, doc, gp.CommandResult());
      gp.Dispose();
      return rc;
    }

    private List<RhinoObject> RunGetObject(RhinoDoc doc)
    {
      var gs = new GetObject();
      {
        gs.SetCommandPrompt(Localization.LocalizeString("Select objects to ShrinkWrap", 14));
        // Both platform branches set the same filter of points, point clouds, breps, meshes, block
        // instances, SubDs and extrusions.
        if (HostUtils.RunningOnOSX) gs.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Brep | ObjectType.Mesh | ObjectType.InstanceReference | ObjectType.SubD | ObjectType.Extrusion;
        else if (HostUtils.RunningOnWindows) gs.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Brep | ObjectType.Mesh | ObjectType.InstanceReference | ObjectType.SubD | ObjectType.Extrusion;
        gs.EnablePressEnterWhenDonePrompt(true);
        gs.SubObjectSelect = false;
        // Picking one member of a group selects the whole group, while picking sub-objects such as
        // single faces is turned off.
        gs.GroupSelect = true;
        // Requires at least one object, with no upper limit (0).
        gs.GetMultiple(1, 0);
      }

      if (gs.CommandResult() != Result.Success)
        return new List<RhinoObject>();
      return gs.Objects().Select(c => c.Object()).ToList();
    }

    /// <summary>
    /// Called once everything is ready to run. We have to clean up or transfer the mesh, 
    /// cancel the worker and save our settings.
    /// </summary>
    private Result FinishCommand(ShrinkWrapViewModel vm, List<RhinoObject> selectedObjects, RhinoDoc doc, Result res)
    {
      try
      {
        // Cleanup happens before the result is checked, so a cancelled run also stops the worker,
        // turns off the preview and saves settings.
        vm.RestartDialog = false;
        RhinoApp.SetCommandPrompt(String.Empty);
        vm.CancelWorker(true);
        vm.Preview = false;
        vm.RefreshPreviews();
        vm.SaveSettings();
        vm.InputObjectVisibility(false);

        if (res != Result.Success)
        {
          doc.Views.Redraw();
          return Result.Cancel;
        }

        var mesh = vm.GetShrinkWrapMesh();
        if (mesh == null)
        {
          RhinoApp.SetCommandPrompt(String.Empty);
          RhinoApp.SetCommandPromptMessage(String.Empty);
          doc.Views.Redraw();
          return Result.Cancel;
        }

        var objectAttrs = new ObjectAttributes();
        objectAttrs.LayerIndex = doc.Layers.CurrentLayerIndex;

        if (selectedObjects.Count == 1)
        {
          // With exactly one input, the new mesh takes that object's attributes; otherwise it gets
          // default attributes on the current layer.
          var att = selectedObjects.FirstOrDefault()?.Attributes;
          if (att != null) objectAttrs = att;
        }
        // Keeps the new mesh out of any group the source object belonged to.
        objectAttrs.RemoveFromAllGroups();

        var guid = doc.Objects.AddMesh(mesh, objectAttrs);
        vm.PreviewConduit.DisplayMesh = null;
        doc.Objects.UnselectAll(false);
        // Inputs are deleted only when the option is on and the mesh was actually added, so a
        // failed add never removes the inputs.
        if (vm.DeleteInput && guid != Guid.Empty)
        {
          doc.Objects.Delete(vm.SelectedObjectGuids, false);
        }

        if (guid != Guid.Empty)
        {
          doc.Objects.Select(guid);
          RhinoApp.WriteLine(EnglishName + " " + vm.MeshInfo);
        }
        doc.Views.Redraw();
        objectAttrs.Dispose();
        return Result.Success;
      }
      catch (Exception ex)
      {
        // Errors are reported through the host and turned into Cancel, so RunInteractive's loop
        // and RunScripted get a plain result.
        HostUtils.ExceptionReport(ex);
        return Result.Cancel;
      }
    }
#endregion
  }
}
