/*
 * Builds the Shrink Wrap options dialog and connects its controls to a ShrinkWrapViewModel. The
 * constructor builds the Eto layout first, then fills the view model from the selected objects and
 * sets it as DataContext, so every BindDataContext binding picks up its starting value at that
 * point. Most controls are bound two-way. The voxel size input and the Preview checkbox also have
 * handlers that can ask the user to confirm a value the view model warns about while preview is
 * on. Closing the dialog cancels the worker, turns off the preview conduit and saves settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ShrinkWrap.Standard;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Control = Eto.Forms.Control;
using Label = Eto.Forms.Label;
using BindableExtension = Eto.Forms.BindableExtensions;
using Rhino.DocObjects;

namespace ShrinkWrap.UI
{
  class ShrinkWrapDialog : CommandDialog
  {
    private void CreateDefaultView(uint docSerialNumber, List<RhinoObject> objects)
    {
      ViewModel.DocumentSerialNumber = docSerialNumber;
      // If any selected object is a point or point set, vertex inflation is switched on. Otherwise
      // UseVertices keeps whatever value the view model already holds; it is not forced to false.
      if (objects.Any(c => (c.ObjectType & ObjectType.Point) != 0) || objects.Any(c => (c.ObjectType & ObjectType.PointSet) != 0)) ViewModel.UseVertices = true;
      ViewModel.SelectedObjects = objects;
      ViewModel.SelectedObjectGuids = objects.Select(c => c.Id).ToList();
      // Called only after the selection and its ids are stored on the view model.
      ViewModel.GetIdealVoxelSize();

      // Assigned last, so the bindings set up in CreateUi read a view model that is already filled
      // rather than one that is half set up.
      DataContext = ViewModel;
    }
    
    /// <summary>
    /// Initialised before the constructor body runs, so the handlers wired in CreateUi always find
    /// a view model.
    /// </summary>
    public readonly ShrinkWrapViewModel ViewModel = new ShrinkWrapViewModel();

    public ShrinkWrapDialog(uint docSerialNumber, List<RhinoObject> objects)
    {
      // CreateUi has to run before CreateDefaultView, because the bindings must exist before
      // DataContext is assigned.
      Title = Localization.LocalizeString("Shrink Wrap", 38);
      Content = CreateUi();
      CreateDefaultView(docSerialNumber, objects);
    }
    
    TableLayout CreateUi()
    {
      var layout = new TableLayout
      {
        Spacing = new Size(8, 8)
      };
      
      // Applies to every Label added to this layout, so labels line up vertically with the taller
      // numeric inputs beside them.
      layout.Styles.Add<Label>(null, l =>
      {
        l.VerticalAlignment = VerticalAlignment.Center;
      });

      var voxelSizeLabel = new Label()
      {
        Text = Localization.LocalizeString("Target Edge Length:", 16)
      };

      // MinValue keeps the target edge length strictly positive, at least 0.00001.
      var ns_voxel_size = new NumericUpDownWithUnitParsing(true)
      {
        UseDistanceDisplayMode = false,
        MaximumDecimalPlaces = 5,
        MinValue = 1.00000E-5,
        MaxValue = double.MaxValue,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both,
        ShowPlaceholderWhenEmpty = false,
        WantReturn = true
      };

      BindableExtension.BindDataContext(ns_voxel_size, (NumericUpDownWithUnitParsing c) => c.Value,
        (ShrinkWrapViewModel m) => m.VoxelSize, DualBindingMode.TwoWay);
      
      // The step size is also bound, so the view model can scale the spinner's increment to suit
      // the voxel size.
      BindableExtension.BindDataContext(ns_voxel_size, (NumericUpDownWithUnitParsing c) => c.Increment,
        (ShrinkWrapViewModel m) => m.VoxelSizeIncrementValue, DualBindingMode.TwoWay);
        
      // Every change to the voxel size runs through this handler. The two-way binding on Value
      // also writes to the view model.
      ns_voxel_size.ValueChanged += (sender, args) =>
      {
        if (ViewModel == null) return;
        // Returns when the control already matches the view model within ZeroTolerance. This
        // covers values pushed in from the binding and the revert at the No branch below, so the
        // user is not prompted twice.
        if (RhinoMath.EpsilonEquals(ns_voxel_size.Value, ViewModel.VoxelSize, RhinoMath.ZeroTolerance)) return;
        // Without preview, any value is accepted at once and no warning is checked.
        if (!ViewModel.Preview)
        {
          ViewModel.VoxelSize = ns_voxel_size.Value;
          return;
        }
        // With preview on, a value that VoxelSizeWarningCheck flags needs a Yes from the user
        // before it is applied.
        if (ViewModel.VoxelSizeWarningCheck(ns_voxel_size.Value))
        {
          var result = Dialogs.ShowMessage(ViewModel.WarningMessage, string.Empty,
            ShowMessageButton.YesNo, ShowMessageIcon.Information);

          if (result != ShowMessageResult.Yes)
          {
            // On No, the control is put back to the old view-model value. The ValueChanged this
            // raises stops at the equality check above.
            ns_voxel_size.Value = ViewModel.VoxelSize;
            return;
          }

          ViewModel.VoxelSize = ns_voxel_size.Value;
        }
        else
        {
          ViewModel.VoxelSize = ns_voxel_size.Value;
        }
      };

      var adaptivityLabel = new Label()
      {
        Text = Localization.LocalizeString("Polygon Optimization %:", 17)
      };

      // Whole percentages only, from 0 to 100.
      var ns_adaptive_percent = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 100,
        DecimalPlaces = 0,
        MaximumDecimalPlaces = 0,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both,
        WantReturn = true
      };
      BindableExtension.BindDataContext(ns_adaptive_percent, (NumericUpDownWithUnitParsing c) => c.Value,
        (ShrinkWrapViewModel m) => m.AdaptiveInt, DualBindingMode.TwoWay);

      var smoothingLabel = new Label()
      {
        Text = Localization.LocalizeString("Smoothing iterations:", 18)
      };

      // A whole number of iterations from 0 up to int.MaxValue.
      var ns_smooth_i = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = (double) int.MaxValue,
        MaximumDecimalPlaces = 0,
        DecimalPlaces = 0,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both,
        WantReturn = true
      };
      BindableExtension.BindDataContext(ns_smooth_i, (NumericUpDownWithUnitParsing c) => c.Value,
        (ShrinkWrapViewModel m) => m.SmoothingIterations, DualBindingMode.TwoWay);

      var offsetLabel = new Label()
      {
        Text = Localization.LocalizeString("Offset:", 19)
      };

      // No bounds, so the offset may be negative as well as positive.
      var ns_offset = new NumericUpDownWithUnitParsing(true)
      {
        ShowPlaceholderWhenEmpty = false,
        UseDistanceDisplayMode = false,
        MinValue = double.MinValue,
        MaxValue = double.MaxValue,
        MaximumDecimalPlaces = 5,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both,
        WantReturn = true
      };
      BindableExtension.BindDataContext(ns_offset, (NumericUpDownWithUnitParsing c) => c.Value,
        (ShrinkWrapViewModel m) => m.Offset, DualBindingMode.TwoWay);
      BindableExtension.BindDataContext(ns_offset, (NumericUpDownWithUnitParsing c) => c.Increment,
        (ShrinkWrapViewModel m) => m.OffsetIncrement, DualBindingMode.TwoWay);

      var chk_fit_verts = new CheckBox()
      {
        Text = Localization.LocalizeString("Inflate Vertices and Points", 20),
        ThreeState = false
      };
      BindableExtension.BindDataContext(chk_fit_verts, (CheckBox c) => c.Checked,
        (ShrinkWrapViewModel m) => m.UseVertices, DualBindingMode.TwoWay);

      var chk_close = new CheckBox()
      {
        Text = Localization.LocalizeString("Fill holes in input objects", 21),
        ThreeState = false
      };
      BindableExtension.BindDataContext(chk_close, (CheckBox c) => c.Checked,
        (ShrinkWrapViewModel m) => m.CloseMeshes, DualBindingMode.TwoWay);

      var chk_preview = new CheckBox()
      {
        Text = Localization.LocalizeString("Preview", 22),
        ThreeState = false
      };
      // Preview is not bound; this handler alone sets ViewModel.Preview. A confirmation is asked
      // only when preview is turned on and the current voxel size is flagged. Turning preview off
      // never prompts.
      chk_preview.CheckedChanged += (sender, args) =>
      {
        if (chk_preview.Checked == true && ViewModel.VoxelSizeWarningCheck(ns_voxel_size.Value))
        {
          var result = Dialogs.ShowMessage(ViewModel.WarningMessage, string.Empty,
            ShowMessageButton.YesNo, ShowMessageIcon.Information);
          if (result != ShowMessageResult.Yes)
          {
            ViewModel.Preview = false;
            // Unchecking raises CheckedChanged again with Checked false, which skips the prompt
            // and sets Preview to false at the end of the handler.
            chk_preview.Checked = false;
            return;
          }
        }

        ViewModel.Preview = chk_preview.Checked == true;
      };

      var chk_preview_mesh_wires = new CheckBox()
      {
        Text = Localization.LocalizeString("Draw mesh wires", 23),
        ThreeState = false
      };
      BindableExtension.BindDataContext(chk_preview_mesh_wires, (CheckBox c) => c.Checked,
        (ShrinkWrapViewModel m) => m.DrawMeshWires, DualBindingMode.TwoWay);
      // Enabled follows Preview, so the wire option can only be changed while a preview is shown.
      BindableExtension.BindDataContext(chk_preview_mesh_wires, (CheckBox c) => c.Enabled,
        (ShrinkWrapViewModel m) => m.Preview, DualBindingMode.TwoWay);

      var chk_hide_input = new CheckBox()
      {
        Text = Localization.LocalizeString("Hide input objects", 24),
        ThreeState = false
      };
      BindableExtension.BindDataContext(chk_hide_input, (CheckBox c) => c.Checked,
        (ShrinkWrapViewModel m) => m.HideInput, DualBindingMode.TwoWay);
      // The hide-input option is likewise enabled only while Preview is true.
      BindableExtension.BindDataContext(chk_hide_input, (CheckBox c) => c.Enabled,
        (ShrinkWrapViewModel m) => m.Preview, DualBindingMode.TwoWay);

      var chk_delete_input = new CheckBox()
      {
        Text = Localization.LocalizeString("Delete input objects", 25),
        ThreeState = false
      };
      BindableExtension.BindDataContext(chk_delete_input, (CheckBox c) => c.Checked,
        (ShrinkWrapViewModel m) => m.DeleteInput, DualBindingMode.TwoWay);

      var chk_use_color = new CheckBox()
      {
        Text = Localization.LocalizeString("Compute vertex colors", 50),
        ThreeState = false
      };
      BindableExtension.BindDataContext(chk_use_color, (CheckBox c) => c.Checked,
        (ShrinkWrapViewModel m) => m.ComputeVertexColors, DualBindingMode.TwoWay);

      var previewMeshInfoLabel = new Label()
      {
        TextAlignment = TextAlignment.Center
      };
      
      // These two bindings use the default mode. The label shows MeshInfo and is visible only
      // while previewing.
      BindableExtension.BindDataContext(previewMeshInfoLabel, (Label c) => c.Text,
        (ShrinkWrapViewModel m) => m.MeshInfo);
      BindableExtension.BindDataContext(previewMeshInfoLabel, (Label c) => c.Visible,
        (ShrinkWrapViewModel m) => m.Preview);


      // The second cell is an empty label set to scale, so it takes the spare width and the info
      // label stays at its natural width.
      var previewInfoPanel = new TableLayout(new TableRow(new TableCell(previewMeshInfoLabel), new TableCell(new Label(), true)))
      {
        Padding = new Padding(5),
      };

      var innerLayout = new TableLayout
      {
        Spacing = new Size(8, 8)
      };

      // The scaling label cell lets the label column take the spare width, so the numeric inputs
      // keep their own size.
      innerLayout.Rows.Add(new TableRow(new TableCell(voxelSizeLabel, true), new TableCell(ns_voxel_size)));
      
      innerLayout.Rows.Add(new TableRow(new TableCell(offsetLabel), new TableCell(ns_offset)));
      innerLayout.Rows.Add(new TableRow(new TableCell(smoothingLabel), new TableCell(ns_smooth_i)));
      innerLayout.Rows.Add(new TableRow(new TableCell(adaptivityLabel), new TableCell(ns_adaptive_percent)));

      var innerLayout3 = new TableLayout
      {
        Spacing = new Size(8, 8)
      };

      // The empty first cell gives an empty column beside each checkbox.
      innerLayout3.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_fit_verts)));
      innerLayout3.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_close)));
      innerLayout3.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_use_color)));
      innerLayout3.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_delete_input)));

      var innerLayout2 = new TableLayout
      {
        Spacing = new Size(8, 8)
      };

      innerLayout2.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_preview)));
      innerLayout2.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_preview_mesh_wires)));
      innerLayout2.Rows.Add(new TableRow(new TableCell(null), new TableCell(chk_hide_input)));

      // The sections stack top to bottom in this order: numeric parameters, mesh options, preview
      // options, then the mesh info. A LabelSeparator sits between each pair.
      layout.Rows.Add(new TableRow(new TableCell(innerLayout)));
      layout.Rows.Add(new TableRow(new TableCell(new LabelSeparator())));
      layout.Rows.Add(new TableRow(new TableCell(innerLayout3)));
      layout.Rows.Add(new TableRow(new TableCell(new LabelSeparator())));
      layout.Rows.Add(new TableRow(new TableCell(innerLayout2)));
      layout.Rows.Add(new TableRow(new TableCell(new LabelSeparator())));
      layout.Rows.Add(new TableRow(previewInfoPanel));
      
      return layout;
    }
    
    protected override void OnClosing(CancelEventArgs e)
    {
      // Cleanup runs before the base class handles closing.
      ClosingOnWindows();
      base.OnClosing(e);
    }

    private void ClosingOnWindows()
    {
      if (ViewModel == null) return;
      // InvokeAsync queues clearing the command prompt on the UI thread instead of doing it here
      // during the close.
      Eto.Forms.Application.Instance.InvokeAsync(() => { RhinoApp.SetCommandPrompt(string.Empty); });

      // The worker is cancelled first. Then the conduit is disabled and the views refreshed, in
      // that order.
      ViewModel.CancelWorker(true);
      ViewModel.PreviewConduit.Enabled = false;
      ViewModel.RefreshPreviews();
      // SaveSettings and InputObjectVisibility(false) run on every close, whether or not preview
      // was ever turned on.
      ViewModel.SaveSettings();
      ViewModel.InputObjectVisibility(false);
    }
  }
}
