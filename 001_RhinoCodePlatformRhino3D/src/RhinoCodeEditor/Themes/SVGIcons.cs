/*
 * Renders SVG resources embedded in an assembly into Eto icons through the native resvg library.
 * The static constructor tries to load that library with dlopen, and FromSVGResource renders only
 * when that load succeeded. The nested SVG class wraps a parsed resvg tree and its options. It
 * renders RGBA pixmaps into pinned byte arrays and converts them to Eto bitmaps. Each icon gets a
 * scale-1 frame and a scale-2 frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Rhino.Runtime.Code;

namespace RhinoCodeEditor.Themes
{
  internal sealed class SVGIcons
  {
    /// <summary>
    /// Library file name, used both by every resvg DllImport and by the static constructor to
    /// locate and preload the file.
    /// </summary>
    internal const string RESVGLIB = "libresvg_rhino.dylib";
    /// <summary>
    /// dlopen flag that resolves all of the library's symbols when it is opened rather than on
    /// first use.
    /// </summary>
    internal const int RTLD_NOW = 2;
    /// <summary>
    /// Stays null when the library path cannot be found, and is false when dlopen returns a null
    /// handle; FromSVGResource renders only when it is true.
    /// </summary>
    private static readonly bool? s_resvgExists;

    /// <summary>
    /// With Pack 4 the byte field is padded so the float sits at offset 4, giving the declared
    /// 8-byte size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 4)]
    internal struct resvg_fit_to
    {
      public byte _fitToType;
      public float _value;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 4)]
    internal struct resvg_size
    {
      public double _width;
      public double _height;
    }

    private class SVG : IDisposable
    {
      /// <summary>
      /// Shared instance with zero handles and zero size, handed out whenever parsing fails.
      /// </summary>
      public static SVG Empty { get; } = new();

      public int Width;
      public int Height;

      private readonly IntPtr _renderTree = IntPtr.Zero;

      private readonly IntPtr _options = IntPtr.Zero;

      /// <summary>
      /// Bit positions for packing one pixel into a 32-bit ARGB int in CreateEtoBitmap.
      /// </summary>
      const int
        AlphaShift = 24,
        RedShift = 16,
        GreenShift = 8,
        BlueShift = 0;

      private SVG() { }

      private SVG(IntPtr tree, IntPtr options)
      {
        _renderTree = tree;
        _options = options;

        // The image size comes back as doubles and is truncated to int, so a width of 23.9 becomes
        // 23.
        var size = resvg_get_image_size(tree);
        Width = (int) size._width;
        Height = (int) size._height;
      }

      /// <summary>
      /// Rejects blank text, or text without an xmlns attribute (case-insensitive), before calling
      /// native code. On a nonzero parse result the options are destroyed and Empty is returned.
      /// </summary>
      public static bool TryCreateSVG(string svg, out SVG svgProxy)
      {
        if (
          string.IsNullOrWhiteSpace(svg) ||
          svg.IndexOf("xmlns", StringComparison.OrdinalIgnoreCase) < 0)
        {
          svgProxy = Empty;
          return false;
        }

        var options = resvg_options_create();
        var tree = IntPtr.Zero;

        int returnCode = resvg_parse_tree_from_data(svg, new IntPtr(svg.Length), options, ref tree);

        if (returnCode == 0)
        {
          svgProxy = new SVG(tree, options);
          return true;
        }

        resvg_options_destroy(options);
        svgProxy = Empty;
        return false;
      }

      public Bitmap Render()
      {
        return Render(Width, Height);
      }

      /// <summary>
      /// Scales the intrinsic size and truncates, so a 48x48 image at scale 0.5 renders at 24x24.
      /// </summary>
      public Bitmap Render(float scale)
      {
        int scaledWidth = (int)(Width * scale);
        int scaledHeight = (int)(Height * scale);
        return Render(scaledWidth, scaledHeight);
      }

      public Bitmap Render(int width, int height)
      {
        // Four bytes per pixel, so a 24x24 render needs 2304 bytes.
        byte[] pixmap = new byte[width * height * 4];

        var fitTo = new resvg_fit_to
        {
          _fitToType = 1, // width
          _value = width
        };

        // The array is pinned so the native renderer writes to an address the garbage collector
        // cannot move; it is unpinned right after rendering.
        var h = GCHandle.Alloc(pixmap, GCHandleType.Pinned);
        var pixmapPtr = h.AddrOfPinnedObject();

        resvg_render(_renderTree, fitTo, (uint)width, (uint)height, pixmapPtr);
        h.Free();

        return CreateEtoBitmap(pixmap, width, height);
      }

      /// <summary>
      /// Copies the pixmap row by row into a locked Eto bitmap; a null pixmap gives null.
      /// </summary>
      public static unsafe Bitmap? CreateEtoBitmap(byte[]? pixmap, int width, int height)
      {
        if (pixmap == null)
          return null;

        var bmp = new Bitmap(new Size(width, height), PixelFormat.Format32bppRgba);

        using var bitmapData = bmp.Lock();

        fixed (byte* pixmapPtr = pixmap)
        {
          byte* data = (byte*)bitmapData.Data;
          byte* srcData = pixmapPtr;
          for (int y = 0; y < height; y++)
          {
            int* dataRow = (int*)data;
            for (int x = 0; x < width; x++)
            {
              // Source bytes are read in R, G, B, A order and scaled to the range 0 to 1.
              float red = *srcData++ / 255f, green = *srcData++ / 255f, blue = *srcData++ / 255f, alpha = *srcData++ / 255f;

              // Dividing color by alpha turns premultiplied color back into straight color, and
              // fully transparent pixels skip the division by zero. For example, bytes 64,0,0,128
              // give red 0.251 / alpha 0.502 = 0.5, which ends up as red 128 and alpha 128.
              if (alpha > 0)
              {
                red /= alpha;
                green /= alpha;
                blue /= alpha;
              }

              // Adding 0.5 before the byte cast rounds to the nearest value. The packed ARGB int
              // is then translated into the bitmap's own channel layout.
              byte br = (byte)(red * 255 + 0.5f), bg = (byte)(green * 255 + 0.5f), bb = (byte)(blue * 255 + 0.5f), ba = (byte)(alpha * 255 + 0.5f);
              *dataRow++ = bitmapData.TranslateArgbToData(bb | (bg << GreenShift) | (br << RedShift) | (ba << AlphaShift));
            }
            // Rows advance by ScanWidth rather than width times four, so any row padding in the
            // bitmap is respected.
            data += bitmapData.ScanWidth;
          }
        }

        return bmp;
      }

      /// <summary>
      /// Destroys the options handle that TryCreateSVG created.
      /// </summary>
      public void Dispose()
      {
        resvg_options_destroy(_options);
      }
    }

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "resvg_options_create", ExactSpelling = false)]
    internal static extern IntPtr resvg_options_create();

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "resvg_options_destroy", ExactSpelling = false)]
    internal static extern void resvg_options_destroy(IntPtr opt);

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "resvg_parse_tree_from_data", ExactSpelling = false)]
    internal static extern int resvg_parse_tree_from_data([MarshalAs(UnmanagedType.LPStr)] string data, IntPtr len, IntPtr options, ref IntPtr renderTree);

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "resvg_get_image_size", ExactSpelling = false)]
    internal static extern resvg_size resvg_get_image_size(IntPtr renderTree);

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "resvg_render", ExactSpelling = false)]
    internal static extern void resvg_render(IntPtr renderTree, resvg_fit_to fit_to, uint width, uint height, IntPtr pixmap);

    [DllImport("libdl", CallingConvention = CallingConvention.Cdecl, EntryPoint = "dlopen", ExactSpelling = false)]
    internal static extern IntPtr dlopen(string filename, int flags);

    /// <summary>
    /// Returns null unless the library was loaded, and also when rendering throws, since every
    /// exception is caught and discarded.
    /// </summary>
    public static Icon? FromSVGResource(string resourceId, int width, int height, Assembly assembly)
    {
      if (s_resvgExists.HasValue && s_resvgExists.Value)
      {
        try
        {
          return GetFrameFromSVGResource(resourceId, width, height, assembly);
        }
        catch
        {
        }
      }

      return null;
    }

    /// <summary>
    /// Returns null if the resource is missing or the SVG fails to parse. With a positive width and
    /// height it renders frames at that size and at double it, such as 16x16 and 32x32. Otherwise
    /// it uses half the intrinsic size for scale 1 and the full intrinsic size for scale 2.
    /// </summary>
    private static Icon? GetFrameFromSVGResource(
      string resourceId, int width, int height,
      Assembly assembly
      )
    {
      using var resourceStream = assembly.GetManifestResourceStream(resourceId);
      if (resourceStream == null)
        return null;

      using var reader = new StreamReader(resourceStream);
      var svgContent = reader.ReadToEnd();

      if (SVG.TryCreateSVG(svgContent, out var svgObj))
      {
        var frames = new List<IconFrame>();
        // The SVG wrapper is disposed once both frames are rendered.
        using (svgObj)
        {
          if (width > 0 && height > 0)
          {
            var bmp = svgObj.Render(width, height);
            if (bmp is not null)
              frames.Add(new IconFrame(1, bmp));

            var bmp2x = svgObj.Render(width * 2, height * 2);
            if (bmp2x is not null)
              frames.Add(new IconFrame(2, bmp2x));
          }
          else
          {
            var bmp = svgObj.Render(0.5f);
            if (bmp is not null)
              frames.Add(new IconFrame(1, bmp));

            var bmp2x = svgObj.Render();
            if (bmp2x is not null)
              frames.Add(new IconFrame(2, bmp2x));
          }
        }
        return new Icon(frames);
      }
      return null;
    }

    /// <summary>
    /// Runs once before the first use. It looks up the library's path through the platform, opens
    /// it with dlopen and records whether that worked in s_resvgExists.
    /// </summary>
    static SVGIcons()
    {
      if (Rhino.Runtime.Code.RhinoCode.Platforms.TryGetAssemblyPath(RESVGLIB, out var path))
      {
        var ptr = IntPtr.Zero;
        ptr = dlopen(path!, RTLD_NOW);
        s_resvgExists = ptr != IntPtr.Zero;
      }
    }
  }
}
