// Stands in for the host SDK's post-effect plug-in bases (Rhino.Render.PostEffects): the members their native wrappers override.
using System;
using System.Drawing;
using Rhino.Runtime.InteropWrappers;

namespace Rhino.Render.PostEffects
{
  public abstract class PostEffectPlugIn
  {
    internal IntPtr m_cpp;

    public enum ExecuteWhileRenderingOptionsValue
    {
    }

    public abstract void AddUISections(PostEffectUI ui);
    public abstract bool CanDisplayHelp();
    public abstract bool DisplayHelp();
    public abstract bool Execute(PostEffectPipeline pipeline, Rectangle rect);
    public abstract ExecuteWhileRenderingOptionsValue GetExecuteWhileRenderingOptions();
    public abstract bool GetParam(string param, ref object vValue);
    public abstract bool SetParam(string param, object vValue);
    public abstract string LocalName();
    public abstract bool ReadState(PostEffectState state);
    public abstract void ResetToFactoryDefaults();
    public abstract uint UsageFlags();
    public abstract Guid UUID();
    public abstract bool WriteState(ref PostEffectState state);
    public abstract bool ReadFromDocumentDefaults(RhinoDoc doc);
    public abstract bool WriteToDocumentDefaults(RhinoDoc doc);
  }

  /// <summary>The base of the early, late and tone-mapping post effects.</summary>
  public abstract class PostEffectPlugInWithChannels : PostEffectPlugIn, IDisposable
  {
    public abstract bool CanExecute(PostEffectPipeline pipeline);
    public abstract uint CRC();
    public abstract int ExecuteWhileRenderingDelayMS();
    public abstract void RequiredChannels(SimpleArrayGuid channels);
    public abstract bool SupportsHDRData();

    /// <summary>Forgets the native post effect, which the wrapper does not own.</summary>
    public void Dispose()
    {
      m_cpp = IntPtr.Zero;
      GC.SuppressFinalize(this);
    }
  }

  public abstract class EarlyPostEffectPlugIn : PostEffectPlugInWithChannels
  {
    public abstract bool Fixed();
  }

  public abstract class LatePostEffectPlugIn : PostEffectPlugInWithChannels
  {
    public abstract bool Fixed();
  }

  public abstract class ToneMappingPostEffectPlugIn : PostEffectPlugInWithChannels
  {
  }

  /// <summary>The sections of a post effect's user interface (native).</summary>
  public class PostEffectUI
  {
    internal IntPtr CppPointer { get { return IntPtr.Zero; } }
  }

  /// <summary>The post-effect pipeline a post effect runs in (native).</summary>
  public class PostEffectPipeline
  {
    internal IntPtr CppPointer { get { return IntPtr.Zero; } }
  }

  /// <summary>A post effect's saved state (native).</summary>
  public class PostEffectState
  {
    internal IntPtr CppPointer { get { return IntPtr.Zero; } }
  }
}
