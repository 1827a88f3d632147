using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace ShrinkWrap
{
  /// <summary>
  /// Volume parameters the test commands use, kept in the plug-in's settings between runs.
  /// </summary>
  internal class VolumeParameters
  {
    readonly PersistentSettings m_settings;

    public VolumeParameters(PersistentSettings settings)
    {
      m_settings = settings;
      VoxelSize = settings.GetDouble(nameof(VoxelSize), 1.0);
      ExteriorBandWidth = settings.GetDouble(nameof(ExteriorBandWidth), 3.0);
      InteriorBandWidth = settings.GetDouble(nameof(InteriorBandWidth), 3.0);
      IsoValue = settings.GetDouble(nameof(IsoValue), 0.0);
      Adaptivity = settings.GetDouble(nameof(Adaptivity), 0.0);
    }

    /// <summary>
    /// Size of one voxel in model units.
    /// </summary>
    public double VoxelSize { get; private set; }

    /// <summary>
    /// Band widths outside and inside the surface, in voxels.
    /// </summary>
    public double ExteriorBandWidth { get; private set; }
    public double InteriorBandWidth { get; private set; }

    public double IsoValue { get; private set; }

    /// <summary>
    /// 0 to 1.
    /// </summary>
    public double Adaptivity { get; private set; }

    /// <summary>
    /// Prompts for the parameters on the command line until Enter, then stores them in the settings.
    /// Returns Cancel when the prompt is cancelled, leaving the parameters as they were.
    /// </summary>
    public Result Get(string prompt = null)
    {
      var voxelSize = new OptionDouble(VoxelSize, 1e-5, double.MaxValue);
      var exterior = new OptionDouble(ExteriorBandWidth, 1.0, double.MaxValue);
      var interior = new OptionDouble(InteriorBandWidth, 1.0, double.MaxValue);
      var isoValue = new OptionDouble(IsoValue, double.MinValue, double.MaxValue);
      var adaptivity = new OptionDouble(Adaptivity, 0.0, 1.0);

      var go = new GetOption();
      go.SetCommandPrompt(prompt ?? "Volume parameters");
      go.AcceptNothing(true);
      go.AddOptionDouble(nameof(VoxelSize), ref voxelSize);
      go.AddOptionDouble(nameof(ExteriorBandWidth), ref exterior);
      go.AddOptionDouble(nameof(InteriorBandWidth), ref interior);
      go.AddOptionDouble(nameof(IsoValue), ref isoValue);
      go.AddOptionDouble(nameof(Adaptivity), ref adaptivity);

      GetResult res;
      do
      {
        res = go.Get();
      } while (res == GetResult.Option);

      if (res != GetResult.Nothing)
        return Result.Cancel;

      VoxelSize = voxelSize.CurrentValue;
      ExteriorBandWidth = exterior.CurrentValue;
      InteriorBandWidth = interior.CurrentValue;
      IsoValue = isoValue.CurrentValue;
      Adaptivity = adaptivity.CurrentValue;

      m_settings.SetDouble(nameof(VoxelSize), VoxelSize);
      m_settings.SetDouble(nameof(ExteriorBandWidth), ExteriorBandWidth);
      m_settings.SetDouble(nameof(InteriorBandWidth), InteriorBandWidth);
      m_settings.SetDouble(nameof(IsoValue), IsoValue);
      m_settings.SetDouble(nameof(Adaptivity), Adaptivity);
      return Result.Success;
    }
  }
}
