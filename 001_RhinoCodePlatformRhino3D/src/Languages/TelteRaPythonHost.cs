using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

namespace RhinoCodePlatform.Rhino3D.Languages;

/// <summary>
/// Static helpers for Python 3 scripts: Escape polling and loose point coercion.
/// </summary>
public sealed class TelteRaPythonHost
{
  static TelteRaPythonHost()
  {
    Rhino.RhinoApp.EscapeKeyPressed += OnEscapeKey;
  }
  static void OnEscapeKey(object sender, EventArgs e)
  {
    // An Escape pressed while Rhino is waiting for user input belongs to that prompt and is not
    // recorded.
    if (!m_bEscapePressed // Haven't pressed escape yet.
     && !Rhino.Input.RhinoGet.InGet(Rhino.RhinoDoc.ActiveDoc))
    {
      m_bEscapePressed = true;
    }
  }
  static bool m_bEscapePressed;

  /// <summary>
  /// Sets the state of the Escape flag to "not pressed".
  /// </summary>
  public static void ResetEscape()
  {
    m_bEscapePressed = false;
  }

  /// <summary>
  /// Checks whether the Escape key has been pressed.
  /// </summary>
  /// <returns>true if the Escape key has been pressed.</returns>
  [DispId(1), ComVisible(true)]
  public static bool EscapePressed(bool reset)
  {
    // Wait for Rhino to finish processing its queue of messages.
    // This gives it a chance to process the Escape key message and set the flag if necessary.
    Rhino.RhinoApp.Wait();
    // The flag stays set until reset, so several polls can see the same press.
    bool result = m_bEscapePressed;
    if (reset)
    {
      ResetEscape();
    }

    return result;
  }
  [DispId(2), ComVisible(true)]
  public static object? Coerce3dPointFromEnumerables(object point)
  {
    // Strings are enumerable but are never treated as coordinate lists.
    if (point is string)
    {
      return null;
    }

    if (point is IEnumerable)
    {
      return Enumerable(point as IEnumerable);
    }

    return null;
  }

  /// <summary>
  /// Accepts two or three numeric items; with two, Z stays 0. Example: [1, 2] gives (1, 2, 0).
  /// </summary>
  static object? Enumerable(IEnumerable point)
  {
    int i = 0;
    Rhino.Geometry.Point3d rc = new Rhino.Geometry.Point3d();
    foreach (object obj in point)
    {
      // A fourth item rejects the whole input as not a point.
      if (i > 2)
      {
        i = -1;
        break;
      }
      if (obj is double)
      {
        rc[i] = (double)obj;
      }
      else if (obj is int)
      {
        rc[i] = (double)((int)obj);
      }
      else if (TryConvertToDouble(obj, out double val))
      {
        rc[i] = val;
      }
      else
      {
        i = -1;
        break;
      }
      ++i;
    }

    // Fewer than two items, or a rejected one (i = -1), gives null.
    if (i < 2)
    {
      return null;
    }

    return rc;
  }

  /// <summary>
  /// Converts an object to a double.
  /// </summary>
  /// <param name="o">An object to be converted to a double.</param>
  /// <param name="val">The conversion result.</param>
  /// <returns>True if the conversion was successful; otherwise, false.</returns>
  static bool TryConvertToDouble( object o, out double val )
  {
#pragma warning disable CA1031 // Do not catch general exception types
    try
    {
      // Invariant culture so "1.5" parses the same in every locale.
      val = Convert.ToDouble( o, CultureInfo.InvariantCulture );
      return true;
    }
    catch (InvalidCastException)
    {
      val = double.NaN;
      return false;
    }
    catch (FormatException)
    {
      val = double.NaN;
      return false;
    }
    catch (OverflowException)
    {
      val = double.NaN;
      return false;
    }
#pragma warning restore CA1031 // Do not catch general exception types
  }
}
