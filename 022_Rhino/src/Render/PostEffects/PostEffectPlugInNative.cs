/*
 * Exposes a native post-effect plug-in through the managed PostEffectPlugIn type. It forwards each
 * override to the matching IRhRdkPostEffectPlugIn_ entry point with the stored m_cpp pointer.
 * Unlike the early, late and tone-mapping wrappers, this one has a public Dispose. That Dispose
 * runs the same cleanup as the finalizer and then suppresses finalization; either path only clears
 * m_cpp.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using Rhino.UI.Gumball;
using Rhino.Display;
using Rhino.Commands;
using Rhino.Runtime.InteropWrappers;
using Rhino.Render;
using Rhino.Render.PostEffects;

#pragma warning disable 1591
namespace Rhino.Render.PostEffects
#pragma warning restore 1591
{
  internal class PostEffectPlugInNative : PostEffectPlugIn, IDisposable
  {
    public PostEffectPlugInNative(IntPtr p)
    {
      // The given pointer is kept without a zero check, and nothing in this class releases it.
      m_cpp = p;
    }

    ~PostEffectPlugInNative()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      // Dispose(true) runs first, so m_cpp is cleared before GC.SuppressFinalize removes the
      // finalizer; after that, Dispose(false) is not run later for this object.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public override void AddUISections(PostEffectUI ui)
    {
      UnsafeNativeMethods.IRhRdkPostEffectPlugIn_AddUISections(m_cpp, ui.CppPointer);
    }

    public override bool CanDisplayHelp()
    {
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_CanDisplayHelp(m_cpp);
    }

    public override bool DisplayHelp()
    {
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_DisplayHelp(m_cpp);
    }

    public override bool Execute(PostEffectPipeline pipeline, Rectangle rect)
    {
      // The four integers are origin and size. For example, a rectangle at (0, 0) sized 640 by 480
      // passes 0, 0, 640, 480.
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_Execute(m_cpp, pipeline.CppPointer, rect.Left, rect.Top, rect.Width, rect.Height);
    }

    public override PostEffectPlugIn.ExecuteWhileRenderingOptionsValue GetExecuteWhileRenderingOptions()
    {
      return (ExecuteWhileRenderingOptionsValue)UnsafeNativeMethods.IRhRdkPostEffectPlugIn_GetExecuteWhileRenderingOption(m_cpp);
    }

    public override bool GetParam(string param, ref object vValue)
    {
      using( var strParam = new StringWrapper(param) )
      {
        Variant v = new Variant(vValue);
        // The variant starts from the caller's value, and the native result is copied back into
        // vValue regardless of rc.
        bool rc = UnsafeNativeMethods.IRhRdkPostEffectPlugIn_GetParameter(m_cpp, strParam.ConstPointer, v.NonConstPointer());
        vValue = v.AsObject();
        return rc;
      }
    }

    public override bool SetParam(string param, object vValue)
    {
      using( var strParam = new StringWrapper(param) )
      {
        Variant v = new Variant(vValue);
        return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_SetParameter(m_cpp, strParam.ConstPointer, v.NonConstPointer());
      }
    }

    public override string LocalName()
    {
      using (var strOut = new StringHolder())
      {
        IntPtr pConstOut = strOut.NonConstPointer();
        UnsafeNativeMethods.IRhRdkPostEffectPlugIn_LocalName(m_cpp, pConstOut);
        return strOut.ToString();
      }
    }

    public override bool ReadState(PostEffectState state)
    {
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_ReadState(m_cpp, state.CppPointer);
    }

    public override void ResetToFactoryDefaults()
    {
      UnsafeNativeMethods.IRhRdkPostEffectPlugIn_ResetToFactoryDefaults(m_cpp);
    }

    public override uint UsageFlags()
    {
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_UsageFlags(m_cpp);
    }

    public override Guid UUID()
    {
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_UUID(m_cpp);
    }

    public override bool WriteState(ref PostEffectState state)
    {
      // The ref is never reassigned; only state.CppPointer reaches native code.
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_WriteState(m_cpp, state.CppPointer);
    }

    public override bool ReadFromDocumentDefaults(RhinoDoc doc)
    {
      // A null doc fails on RuntimeSerialNumber before the native call.
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_ReadFromDocumentDefaults(m_cpp, doc.RuntimeSerialNumber);
    }

    public override bool WriteToDocumentDefaults(RhinoDoc doc)
    {
      return UnsafeNativeMethods.IRhRdkPostEffectPlugIn_WriteToDocumentDefaults(m_cpp, doc.RuntimeSerialNumber);
    }

    private void Dispose(bool bDisposing)
    {
      // bDisposing is ignored, so explicit disposal and finalizer disposal do the same thing; the
      // zero check lets Dispose be called more than once.
      if (m_cpp == IntPtr.Zero)
        return;
      m_cpp = IntPtr.Zero;
    }
  }
}
