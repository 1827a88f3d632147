using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
#if USING_V5_SDK || USING_V6_SDK || USING_V7_SDK || USING_V8_SDK
using Rhino.DocObjects.Custom;
#else
using Rhino.Collections;
#endif
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.UI;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.DocObjects.Tables;

namespace Rhino.Input.Custom
{
  /// <summary>
  /// Args passed to GetContextCallback.BeforeGetPoint
  /// </summary>
  public class GetContextArgs
  {
    GetPoint m_gp;
    internal GetContextArgs(GetPoint gp)
    {
      m_gp = gp;
    }

    /// <summary>
    /// Must match the m_context_name string that was set for the GetPoint
    /// </summary>
    public string ContextName
    {
      get { return m_gp.m_contextName; }
    }

    /// <summary>
    /// Must match the m_context_object_refid that was set for the GetPoint
    /// </summary>
    public object ContextObject
    {
      get { return m_gp.m_contextObject; }
    }

    /// <summary>
    /// Number of times RhinoGetPoint::BeforeGetPoint is called.  This is
    /// reset to 0 when GetPoint::Reset() is called
    /// </summary>
    public int CallCount
    {
      get { return m_gp.m_callCount; }
    }

    /// <summary>
    /// BeforeGetPoint can set the result of a GetPoint call.
    /// </summary>
    /// <param name="point"></param>
    public void SetPoint(Point3d point)
    {
      UnsafeNativeMethods.CRhinoGetPoint_SetResultPoint(m_gp.NonConstPointer(), point);
    }

    /// <summary>
    /// BeforeGetPoint can set the result of a GetPoint call.
    /// </summary>
    /// <param name="result"></param>
    [System.CLSCompliant(false)]
    public void SetGetResult(GetResult result)
    {
      UnsafeNativeMethods.CRhinoGetPoint_SetResult(m_gp.NonConstPointer(), (uint)result);
    }
  }

  /// <summary>
  /// Any user interactions with the GetPoint class will pass through
  /// any callback functors assigned for the current m_context_name.  This callback
  /// base class will have to be overridden in order to work properly.
  /// </summary>
  public abstract class GetContextCallback
  {
    static System.Collections.Generic.Dictionary<string, GetContextCallback> m_callbacks;
    internal static GetContextCallback FromCallback(string name)
    {
      GetContextCallback rc;
      if (m_callbacks != null && !string.IsNullOrWhiteSpace(name))
	    {
        if (m_callbacks.TryGetValue(name, out rc))
          return rc;
      }
      return null;
    }

    /// <summary>
    /// Enable the current callback for a context using GetPoint
    /// </summary>
    /// <param name="contextName"></param>
    public void EnableForContext(string contextName)
    {
      if (m_callbacks == null)
        m_callbacks = new System.Collections.Generic.Dictionary<string, GetContextCallback>();
      m_callbacks[contextName] = this;
    }

    /// <summary>
    /// Remove the callback for a specific context name
    /// </summary>
    /// <param name="contextName"></param>
    public void DisableForContext(string contextName)
    {
      if ( m_callbacks!=null && m_callbacks.ContainsKey(contextName) )
      {
		m_callbacks.Remove(contextName);
		if (m_callbacks.Count == 0)
		  m_callbacks = null;
      }
    }

    /// <summary>
    /// Remove the callback for all context names
    /// </summary>
    public void DisableForAllContexts()
    {
      if (m_callbacks != null)
      {
		var keys = new List<string>(m_callbacks.Keys);
        foreach (var key in keys)
        {
          if (m_callbacks.ContainsKey(key))
          {
            if ( m_callbacks[key] == this )
              m_callbacks.Remove(key);
          }
        }
        if (m_callbacks.Count == 0)
          m_callbacks = null;
      }
    }

    /// <summary>
    /// BeforeGetPoint is called at the very beginning of each
    /// GetPoint::MouseMove call.  Override this to modify the
    /// behavior of GetPoint.
    /// </summary>
    /// <param name="gp"></param>
    /// <param name="onMouseUp"></param>
    /// <param name="get2DPoint"></param>
    /// <param name="args"></param>
    [System.CLSCompliant(false)]
    public virtual void BeforeGetPoint(GetPoint gp, bool onMouseUp, bool get2DPoint, GetContextArgs args)
    {
    }
  }
}
