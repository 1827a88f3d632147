using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using ShrinkWrap.UI;

namespace ShrinkWrap.Standard
{
  /// <summary>
  /// State of one ShrinkWrap run, shared by the dialog (through bindings) and the scripted command:
  /// the selection, the options, the preview and its worker.
  /// </summary>
  internal class ShrinkWrapViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Target edge lengths below the ideal one divided by this ask before a preview is made.
    /// </summary>
    const double WARNING_FACTOR = 10.0;

    private double m_voxel_size = 1.0;
    private double m_ideal_voxel_size = 1.0;
    private double m_offset;
    private int m_smoothing_iterations = 2;
    private int m_adaptive_int = 50;
    private bool m_use_vertices;
    private bool m_close_meshes = true;
    private bool m_preview;
    private bool m_hide_input;
    private bool m_draw_mesh_wires = true;
    private string m_mesh_info = string.Empty;
    private CancellationTokenSource m_worker_cancel;
    private Task m_worker;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// With UsePreviousSettings stored on, the values of the last run are read back.
    /// </summary>
    public ShrinkWrapViewModel()
    {
      var settings = ShrinkWrapPlugin.Instance.Settings;
      UsePreviousSettings = settings.GetBool(nameof(UsePreviousSettings), false);
      if (!UsePreviousSettings) return;
      m_voxel_size = settings.GetDouble(nameof(VoxelSize), m_voxel_size);
      m_offset = settings.GetDouble(nameof(Offset), m_offset);
      m_smoothing_iterations = settings.GetInteger(nameof(SmoothingIterations), m_smoothing_iterations);
      m_adaptive_int = settings.GetInteger(nameof(AdaptiveInt), m_adaptive_int);
      m_use_vertices = settings.GetBool(nameof(UseVertices), m_use_vertices);
      m_close_meshes = settings.GetBool(nameof(CloseMeshes), m_close_meshes);
      ComputeVertexColors = settings.GetBool(nameof(ComputeVertexColors), false);
      DeleteInput = settings.GetBool(nameof(DeleteInput), false);
    }

    public uint DocumentSerialNumber { get; set; }
    public List<RhinoObject> SelectedObjects { get; set; } = new List<RhinoObject>();
    public List<Guid> SelectedObjectGuids { get; set; } = new List<Guid>();
    public RunMode RunMode { get; set; }
    public PreviewConduit PreviewConduit { get; } = new PreviewConduit();
    public bool RestartDialog { get; set; }
    public bool UsePreviousSettings { get; set; }
    public bool ComputeVertexColors { get; set; }
    public bool DeleteInput { get; set; }
    public string WarningMessage { get; private set; } = string.Empty;

    /// <summary>
    /// Target edge length, which is also the voxel size.
    /// </summary>
    public double VoxelSize
    {
      get => m_voxel_size;
      set => SetPreviewValue(ref m_voxel_size, value);
    }

    public double VoxelSizeIncrementValue { get; set; } = 0.1;

    public double Offset
    {
      get => m_offset;
      set => SetPreviewValue(ref m_offset, value);
    }

    public double OffsetIncrement { get; set; } = 0.1;

    public int SmoothingIterations
    {
      get => m_smoothing_iterations;
      set => SetPreviewValue(ref m_smoothing_iterations, value);
    }

    /// <summary>
    /// Polygon optimization in percent, 0 to 100.
    /// </summary>
    public int AdaptiveInt
    {
      get => m_adaptive_int;
      set => SetPreviewValue(ref m_adaptive_int, value);
    }

    public bool UseVertices
    {
      get => m_use_vertices;
      set => SetPreviewValue(ref m_use_vertices, value);
    }

    public bool CloseMeshes
    {
      get => m_close_meshes;
      set => SetPreviewValue(ref m_close_meshes, value);
    }

    /// <summary>
    /// Turning preview on starts the worker; turning it off clears the preview.
    /// </summary>
    public bool Preview
    {
      get => m_preview;
      set
      {
        if (m_preview == value) return;
        m_preview = value;
        OnPropertyChanged();
        InputObjectVisibility(m_preview && m_hide_input);
        RefreshPreviews();
      }
    }

    public bool HideInput
    {
      get => m_hide_input;
      set
      {
        if (m_hide_input == value) return;
        m_hide_input = value;
        PreviewConduit.HideInputObjects = value;
        OnPropertyChanged();
        InputObjectVisibility(m_preview && m_hide_input);
      }
    }

    public bool DrawMeshWires
    {
      get => m_draw_mesh_wires;
      set
      {
        m_draw_mesh_wires = value;
        PreviewConduit.DrawMeshWires = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Vertex and face counts of the last mesh made.
    /// </summary>
    public string MeshInfo
    {
      get => m_mesh_info;
      private set
      {
        m_mesh_info = value;
        OnPropertyChanged();
      }
    }

    private RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);

    private void OnPropertyChanged([CallerMemberName] string name = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    private void SetPreviewValue<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value)) return;
      field = value;
      OnPropertyChanged(name);
      if (m_preview) RefreshPreviews();
    }

    /// <summary>
    /// Sets the ideal target edge length, a hundredth of the selection's box diagonal to two
    /// significant digits, as the voxel size (unless the previous settings are used) and as the
    /// step of the number boxes.
    /// </summary>
    public void GetIdealVoxelSize()
    {
      var box = BoundingBox.Empty;
      foreach (var obj in SelectedObjects)
        box.Union(obj.Geometry.GetBoundingBox(true));
      var length = box.IsValid ? box.Diagonal.Length / 100.0 : 0.0;
      if (length <= 0.0) return;
      var digits = Math.Max(0, Math.Min(15, 1 - (int)Math.Floor(Math.Log10(length))));
      m_ideal_voxel_size = Math.Round(length, digits);
      VoxelSizeIncrementValue = m_ideal_voxel_size;
      OffsetIncrement = m_ideal_voxel_size;
      PreviewConduit.InputBoundingBox = box;
      if (!UsePreviousSettings)
        VoxelSize = m_ideal_voxel_size;
    }

    /// <summary>
    /// True, with WarningMessage set, when the voxel size is so much smaller than the ideal one that
    /// the wrap may take long.
    /// </summary>
    public bool VoxelSizeWarningCheck(double voxelSize)
    {
      if (voxelSize * WARNING_FACTOR >= m_ideal_voxel_size)
        return false;
      WarningMessage = $"A target edge length of {voxelSize} is much smaller than the suggested {m_ideal_voxel_size} and may take a long time. Continue?";
      return true;
    }

    /// <summary>
    /// Hides the input objects (hide true) or shows them again.
    /// </summary>
    public void InputObjectVisibility(bool hide)
    {
      var doc = Document;
      if (doc == null) return;
      foreach (var id in SelectedObjectGuids)
      {
        if (hide) doc.Objects.Hide(id, true);
        else doc.Objects.Show(id, true);
      }
    }

    /// <summary>
    /// Stops the preview worker; with wait, returns only once it has ended.
    /// </summary>
    public void CancelWorker(bool wait)
    {
      m_worker_cancel?.Cancel();
      if (wait && m_worker != null)
      {
        try { m_worker.Wait(); }
        catch (AggregateException) { }
      }
    }

    /// <summary>
    /// With preview on, wraps the selection again on the worker and shows the result; with preview
    /// off, clears the preview.
    /// </summary>
    public void RefreshPreviews()
    {
      CancelWorker(false);
      PreviewConduit.Enabled = m_preview;
      if (!m_preview)
      {
        PreviewConduit.DisplayMesh = null;
        Document?.Views.Redraw();
        return;
      }
      var cancel = new CancellationTokenSource();
      m_worker_cancel = cancel;
      m_worker = Task.Run(() =>
      {
        var mesh = GetShrinkWrapMesh();
        if (cancel.IsCancellationRequested) return;
        PreviewConduit.DisplayMesh = mesh;
        Document?.Views.Redraw();
      });
    }

    /// <summary>
    /// Stores the options in the plug-in's settings; the values are read back next time only when
    /// UsePreviousSettings is on.
    /// </summary>
    public void SaveSettings()
    {
      var settings = ShrinkWrapPlugin.Instance.Settings;
      settings.SetBool(nameof(UsePreviousSettings), UsePreviousSettings);
      settings.SetDouble(nameof(VoxelSize), VoxelSize);
      settings.SetDouble(nameof(Offset), Offset);
      settings.SetInteger(nameof(SmoothingIterations), SmoothingIterations);
      settings.SetInteger(nameof(AdaptiveInt), AdaptiveInt);
      settings.SetBool(nameof(UseVertices), UseVertices);
      settings.SetBool(nameof(CloseMeshes), CloseMeshes);
      settings.SetBool(nameof(ComputeVertexColors), ComputeVertexColors);
      settings.SetBool(nameof(DeleteInput), DeleteInput);
    }

    /// <summary>
    /// Wraps copies of the selected objects' geometry with the current options through the plug-in's
    /// service; null when the wrap fails.
    /// </summary>
    public Mesh GetShrinkWrapMesh()
    {
      var parameters = new ShrinkWrapParameters
      {
        TargetEdgeLength = VoxelSize,
        Offset = Offset,
        SmoothingIterations = SmoothingIterations,
        PolygonOptimization = AdaptiveInt,
        FillHolesInInputObjects = CloseMeshes,
        InflateVerticesAndPoints = UseVertices
      };
      var geometry = SelectedObjects.Select(o => o.Geometry.Duplicate()).ToList();
      var service = (IShrinkWrapService)ShrinkWrapPlugin.Instance.GetPlugInObject();
      var mesh = service.ShrinkWrap(geometry, parameters, MeshingParameters.Default);
      MeshInfo = mesh == null ? string.Empty : $"{mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces";
      return mesh;
    }
  }
}
