/*
 * Lets a native late post-effect plug-in stand in for the managed LatePostEffectPlugIn type. Each
 * override is a single call into the matching IRhRdkLatePostEffectPlugIn_ entry point, with m_cpp
 * as the target. Strings go through StringWrapper and StringHolder, and parameter values go
 * through Variant. Pipelines, UI, state and channel lists go through their CppPointer or
 * NonConstPointer. m_cpp is set by the constructor and cleared by disposal, and calls in between
 * depend on it being valid.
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
  internal class LatePostEffectPlugInNative : LatePostEffectPlugIn, IDisposable
  {
    public LatePostEffectPlugInNative(IntPtr p)
    {
      m_cpp = p;
    }

    ~LatePostEffectPlugInNative()
    {
      // The finalizer only clears m_cpp through Dispose(false); no native call is made while
      // finalizing.
      Dispose(false);
    }

    private void Dispose(bool bDisposing)
    {
      // A second disposal finds m_cpp already zero and returns at once.
      if (m_cpp == IntPtr.Zero)
        return;
      m_cpp = IntPtr.Zero;
    }

    public override void AddUISections(PostEffectUI ui)
    {
      UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_AddUISections(m_cpp, ui.CppPointer);
    }

    public override bool CanDisplayHelp()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_CanDisplayHelp(m_cpp);
    }

    public override bool DisplayHelp()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_DisplayHelp(m_cpp);
    }

    public override bool Execute(PostEffectPipeline pipeline, Rectangle rect)
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_Execute(m_cpp, pipeline.CppPointer, rect.Left, rect.Top, rect.Width, rect.Height);
    }

    public override PostEffectPlugIn.ExecuteWhileRenderingOptionsValue GetExecuteWhileRenderingOptions()
    {
      // The native integer is cast to the enum with no range check, so a value without a named
      // member passes through unchanged as an unnamed enum value.
      return (ExecuteWhileRenderingOptionsValue)UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_GetExecuteWhileRenderingOption(m_cpp);
    }

    public override bool GetParam(string param, ref object vValue)
    {
      using( var strParam = new StringWrapper(param) )
      {
        Variant v = new Variant(vValue);
        bool rc = UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_GetParameter(m_cpp, strParam.ConstPointer, v.NonConstPointer());
        vValue = v.AsObject();
        return rc;
      }
    }

    public override bool SetParam(string param, object vValue)
    {
      using( var strParam = new StringWrapper(param) )
      {
        // The variant is built from vValue and handed over as a pointer; unlike GetParam, nothing
        // is read back from it afterwards.
        Variant v = new Variant(vValue);
        return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_SetParameter(m_cpp, strParam.ConstPointer, v.NonConstPointer());
      }
    }

    public override string LocalName()
    {
      using (var strOut = new StringHolder())
      {
        IntPtr pConstOut = strOut.NonConstPointer();
        UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_LocalName(m_cpp, pConstOut);
        // ToString runs inside the using block, so the text is copied out before the StringHolder
        // is disposed.
        return strOut.ToString();
      }
    }

    public override bool ReadState(PostEffectState state)
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_ReadState(m_cpp, state.CppPointer);
    }

    public override void ResetToFactoryDefaults()
    {
      UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_ResetToFactoryDefaults(m_cpp);
    }

    public override uint UsageFlags()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_UsageFlags(m_cpp);
    }

    public override Guid UUID()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_UUID(m_cpp);
    }

    public override bool WriteState(ref PostEffectState state)
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_WriteState(m_cpp, state.CppPointer);
    }

    public override bool ReadFromDocumentDefaults(RhinoDoc doc)
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_ReadFromDocumentDefaults(m_cpp, doc.RuntimeSerialNumber);
    }

    public override bool WriteToDocumentDefaults(RhinoDoc doc)
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_WriteToDocumentDefaults(m_cpp, doc.RuntimeSerialNumber);
    }

    public override bool CanExecute(PostEffectPipeline pipeline)
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_CanExecute(m_cpp, pipeline.CppPointer);
    }

    public override uint CRC()
    {
      // The value comes straight from native code, with no managed-side computation.
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_CRC(m_cpp);
    }

    public override int ExecuteWhileRenderingDelayMS()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_ExecuteWhileRenderingDelayMS(m_cpp);
    }

    public override void RequiredChannels(SimpleArrayGuid channels)
    {
      // The caller's GUID list is passed by non-const pointer for native code to fill; it is not
      // cleared on the managed side first.
      UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_RequiredChannels(m_cpp, channels.NonConstPointer());
    }

    public override bool SupportsHDRData()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_SupportsHDRData(m_cpp);
    }

    public override bool Fixed()
    {
      return UnsafeNativeMethods.IRhRdkLatePostEffectPlugIn_Fixed(m_cpp);
    }
  }
}
