/*
 * Declares the P/Invoke entry points of a native library for strings, interrupters, float meshes
 * and float grids. Every entry uses the Cdecl convention, so the caller clears the stack; a
 * mismatch with the native side corrupts the stack on 32-bit processes. Native objects travel only
 * as IntPtr handles, and the marshaller neither checks nor frees them. Arrays are passed together
 * with separate counts because a marshalled array reaches native code as a bare pointer with no
 * length. Returned and passed bools are marked U1.
 */
using System;
using System.Runtime.InteropServices;

namespace ShrinkWrap
{
  /// <summary>
  /// The native library's exports. Grids, float meshes, interrupters and strings are native
  /// objects handed around by pointer; each New is matched by a Delete.
  /// </summary>
  internal static class UnsafeNativeMethods
  {
    /// <summary>
    /// Returns a handle that callers must release through VDB_String_Delete.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_String_New();
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_String_Delete(IntPtr ptr);
    /// <summary>
    /// Returns a raw pointer rather than a managed string, so the caller converts the text into
    /// managed memory itself.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_String_Get(IntPtr ptr);

    /// <summary>
    /// The handle is passed as the last argument of the long-running grid calls below, and
    /// VDB_Interrupter_Interrupt is called on it.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_Interrupter_New();
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_Interrupter_Delete(IntPtr ptr);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_Interrupter_Interrupt(IntPtr ptr);

    /// <summary>
    /// Fetched from the library at run time, so managed code keeps no copy of this value.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int VDB_FloatMesh_InvalidIndex();
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatMesh_New(IntPtr constPtrSource);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_FloatMesh_Delete(IntPtr ptr);
    /// <summary>
    /// U1 marshals the flag as a single byte, matching a one-byte native bool rather than the
    /// four-byte BOOL that is the default.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_FloatMesh_SetClosed(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool closed);
    /// <summary>
    /// count is passed next to the array because the array's own length is not marshalled; it must
    /// not exceed what the array holds.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_FloatMesh_AddVertices(IntPtr ptr, int count, float[] vertices, double voxelSize);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_FloatMesh_AddFaces(IntPtr ptr, int count, int[] faces);
    /// <summary>
    /// The second handle is passed through as given, and U1 reads the one-byte result.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatMesh_IsValid(IntPtr constPtr, IntPtr log);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int VDB_FloatMesh_VertexCount(IntPtr constPtr);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int VDB_FloatMesh_FaceCount(IntPtr constPtr);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int VDB_FloatMesh_VertexColorCount(IntPtr constPtr);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_FloatMesh_ScaleVertices(IntPtr ptr, double scale);
    /// <summary>
    /// [Out] marks the array as filled by the callee, so the caller allocates it before the call;
    /// the bool result tells whether it was filled.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatMesh_GetVertices(IntPtr constPtr, int count, [Out] float[] vertices);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatMesh_GetFaces(IntPtr constPtr, int count, [Out] int[] faces);

    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_New(IntPtr constPtrSource);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VDB_FloatGrid_Delete(IntPtr ptr);
    /// <summary>
    /// The matrix goes in as a flat double array with its element count beside it.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatGrid_Transform(IntPtr ptr, int count, double[] xform);
    /// <summary>
    /// Returns a new grid handle and takes the interrupter handle last; flags is an unsigned bit
    /// field passed through unchanged.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_CreateFromMesh(IntPtr constPtrMesh, double voxelSize, double exteriorBandWidth, double interiorBandWidth, uint flags, IntPtr interrupter);
    /// <summary>
    /// Points and radii each carry their own count, so the two arrays may differ in length.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_CreateFromPoints(int count, double[] points, int radiusCount, double[] radius, double voxelSize, double halfWidth, IntPtr interrupter);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatGrid_Offset(IntPtr ptr, double offset, IntPtr interrupter);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatGrid_Smooth(IntPtr ptr, uint smoothType, int iterations, int width, IntPtr interrupter);
    /// <summary>
    /// The first argument is the only non-const handle and the call returns a bool; the
    /// CreateFromBoolean variants below return a new handle and leave both inputs const.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatGrid_BooleanUnion(IntPtr ptr, IntPtr constPtrOther);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatGrid_BooleanDifference(IntPtr ptr, IntPtr constPtrOther);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool VDB_FloatGrid_BooleanIntersection(IntPtr ptr, IntPtr constPtrOther);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_CreateFromBooleanUnion(IntPtr constPtr0, IntPtr constPtr1);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_CreateFromBooleanDifference(IntPtr constPtr0, IntPtr constPtr1);
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_CreateFromBooleanIntersection(IntPtr constPtr0, IntPtr constPtr1);
    /// <summary>
    /// Returns a new float-mesh handle, which the caller releases with VDB_FloatMesh_Delete.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_GetUniformFloatMesh(IntPtr constPtr, double isovalue);
    /// <summary>
    /// Compared with the uniform variant, this one adds an adaptivity value and a one-byte flag.
    /// </summary>
    [DllImport(Import.lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr VDB_FloatGrid_GetAdaptiveFloatMesh(IntPtr constPtr, double isovalue, double adaptivity, [MarshalAs(UnmanagedType.U1)] bool relaxDisorientedTriangles);
  }
}
