/*
 * Wraps a native early post-effect plug-in so it can be used wherever the managed
 * EarlyPostEffectPlugIn type is expected. Every override forwards to the matching
 * IRhRdkEarlyPostEffectPlugIn_ entry point. It passes the stored m_cpp pointer and turns managed
 * arguments into native pointers, serial numbers or plain integers. None of the overrides checks
 * m_cpp, so the pointer given to the constructor must stay valid for every call made through this
 * object.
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

namespace Rhino.Render.PostEffects
{
  internal class EarlyPostEffectPlugInNative : EarlyPostEffectPlugIn, IDisposable
  {
    public EarlyPostEffectPlugInNative(IntPtr p)
    {
      // The pointer is stored as given, with no zero check, and nothing in this class frees it.
      m_cpp = p;
    }

    ~EarlyPostEffectPlugInNative()
    {
      Dispose(false);
    }

    private void Dispose(bool bDisposing)
    {
      // bDisposing is not read, so both disposal paths behave alike. The zero check makes a repeat
      // call do nothing, and clearing m_cpp is the only effect.
      if (m_cpp == IntPtr.Zero)
        return;
      m_cpp = IntPtr.Zero;
    }

    public override void AddUISections(PostEffectUI ui)
    {
      UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_AddUISections(m_cpp, ui.CppPointer);
    }

    public override bool CanDisplayHelp()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_CanDisplayHelp(m_cpp);
    }

    public override bool DisplayHelp()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_DisplayHelp(m_cpp);
    }

    public override bool Execute(PostEffectPipeline pipeline, Rectangle rect)
    {
      // The rectangle goes across as origin plus size, not as corners. For example, Rectangle(10,
      // 20, 100, 50) passes 10, 20, 100, 50, not a right edge of 110 and a bottom of 70.
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_Execute(m_cpp, pipeline.CppPointer, rect.Left, rect.Top, rect.Width, rect.Height);
    }

    public override PostEffectPlugIn.ExecuteWhileRenderingOptionsValue GetExecuteWhileRenderingOptions()
    {
      return (ExecuteWhileRenderingOptionsValue)UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_GetExecuteWhileRenderingOption(m_cpp);
    }

    public override bool GetParam(string param, ref object vValue)
    {
      using( var strParam = new StringWrapper(param) )
      {
        Variant v = new Variant(vValue);
        bool rc = UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_GetParameter(m_cpp, strParam.ConstPointer, v.NonConstPointer());
        // vValue is replaced by the variant's contents after the native call whether or not rc is
        // true, so callers should check rc before trusting vValue.
        vValue = v.AsObject();
        return rc;
      }
    }

    public override bool SetParam(string param, object vValue)
    {
      using( var strParam = new StringWrapper(param) )
      {
        Variant v = new Variant(vValue);
        return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_SetParameter(m_cpp, strParam.ConstPointer, v.NonConstPointer());
      }
    }

    public override string LocalName()
    {
      using (var strOut = new StringHolder())
      {
        IntPtr pConstOut = strOut.NonConstPointer();
        UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_LocalName(m_cpp, pConstOut);
        return strOut.ToString();
      }
    }

    public override bool ReadState(PostEffectState state)
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_ReadState(m_cpp, state.CppPointer);
    }

    public override void ResetToFactoryDefaults()
    {
      UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_ResetToFactoryDefaults(m_cpp);
    }

    public override uint UsageFlags()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_UsageFlags(m_cpp);
    }

    public override Guid UUID()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_UUID(m_cpp);
    }

    public override bool WriteState(ref PostEffectState state)
    {
      // Only the state's native pointer is passed and the ref argument is never reassigned, so the
      // caller keeps the same PostEffectState reference.
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_WriteState(m_cpp, state.CppPointer);
    }

    public override bool ReadFromDocumentDefaults(RhinoDoc doc)
    {
      // Documents are identified to native code by RuntimeSerialNumber, so a null doc throws
      // NullReferenceException before native code is reached.
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_ReadFromDocumentDefaults(m_cpp, doc.RuntimeSerialNumber);
    }

    public override bool WriteToDocumentDefaults(RhinoDoc doc)
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_WriteToDocumentDefaults(m_cpp, doc.RuntimeSerialNumber);
    }

    public override bool CanExecute(PostEffectPipeline pipeline)
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_CanExecute(m_cpp, pipeline.CppPointer);
    }

    public override uint CRC()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_CRC(m_cpp);
    }

    public override int ExecuteWhileRenderingDelayMS()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_ExecuteWhileRenderingDelayMS(m_cpp);
    }

    public override void RequiredChannels(SimpleArrayGuid channels)
    {
      UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_RequiredChannels(m_cpp, channels.NonConstPointer());
    }

    public override bool SupportsHDRData()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_SupportsHDRData(m_cpp);
    }

    public override bool Fixed()
    {
      return UnsafeNativeMethods.IRhRdkEarlyPostEffectPlugIn_Fixed(m_cpp);
    }
  }
}
