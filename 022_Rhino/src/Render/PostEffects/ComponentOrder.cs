using System;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;
using Rhino.DocObjects;
using Rhino.Render.PostEffects;

namespace Rhino.Render.PostEffects
{
  /// <summary>
  /// The input and output enums for the component order option.
  /// </summary>
  [System.CLSCompliant(false)]
  public enum ComponentOrder : uint
  {
    /// <summary>
    /// The post effect does not need to know this.
    /// </summary>
    Irrelevant,

    /// <summary>
    /// RGBA
    /// </summary>
    RGBA,

    /// <summary>
    /// ARGB
    /// </summary>
    ARGB,

    /// <summary>
    /// RGB
    /// </summary>
    RGB,

    /// <summary>
    /// BGR
    /// </summary>
    BGR,

    /// <summary>
    /// ABGR
    /// </summary>
    ABGR,

    /// <summary>
    /// BGRA
    /// </summary>
    BGRA,

    /// <summary>
    /// XYZ
    /// </summary>
    XYZ,

    /// <summary>
    /// ZYX
    /// </summary>
    ZYX
  }
}
