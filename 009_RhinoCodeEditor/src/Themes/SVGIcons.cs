/*
 * Renders SVG icons embedded as assembly resources into Eto icons through the native resvg
 * library. A static constructor finds the library path and loads it with dlopen, and rendering is
 * tried only when that load succeeded; any exception during rendering yields null. The private SVG
 * wrapper parses the text into a native render tree, renders into a pinned RGBA byte buffer, then
 * converts each pixel into an Eto bitmap. Each icon gets frames for scale 1 and scale 2.
 */
#pragma warning disable CA5392

using System.Reflection;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Rhino.Runtime.Code;

namespace RhinoCodeEditor.Themes;

public sealed partial class SVGIcons
{
    /// <summary>
    /// Stays null when the library path is not found, and is true or false after dlopen;
    /// FromSVGResource treats null and false alike.
    /// </summary>
    static readonly bool? s_resvgExists;

    /// <summary>
    /// One file name serves both the imports below and the path lookup in the static constructor.
    /// </summary>
    internal const string RESVGLIB = "libresvg_rhino.dylib";

    #region Resvg glue

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr resvg_options_create();

    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void resvg_options_destroy(IntPtr opt);

    /// <summary>
    /// The text is marshalled as a null-terminated ANSI string with its length passed separately;
    /// callers treat a zero result as success, with renderTree filled in.
    /// </summary>
    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal static extern int resvg_parse_tree_from_data([MarshalAs(UnmanagedType.LPStr)] string data, IntPtr len, IntPtr options, ref IntPtr renderTree);

    /// <summary>
    /// Passed by value to resvg_render; Render sets the type field and uses the requested width as
    /// the value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 8)]
    internal struct resvg_fit_to
    {
        public byte _fitToType;
        public float _value;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 8)]
    internal struct resvg_size
    {
        public double _width;
        public double _height;
    }

    /// <summary>
    /// Returns the document's own size, which the SVG constructor truncates to whole pixels.
    /// </summary>
    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl)]
    internal static extern resvg_size resvg_get_image_size(IntPtr renderTree);

    /// <summary>
    /// Draws the tree into a caller-provided buffer of width*height*4 bytes, which has to stay
    /// pinned for the call.
    /// </summary>
    [DllImport(RESVGLIB, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void resvg_render(
        IntPtr renderTree,
        resvg_fit_to fit_to,
        uint width,
        uint height,
        IntPtr pixmap);

    /// <summary>
    /// Runs once before first use; the library is loaded from the path the platform reports, and a
    /// zero handle from dlopen marks it unusable.
    /// </summary>
    static SVGIcons()
    {
        if (RhinoCode.Platforms.TryGetAssemblyPath(RESVGLIB, out var destPath))
        {
            IntPtr handle = IntPtr.Zero;
            handle = dlopen(destPath, RTLD_NOW);
            s_resvgExists = handle != IntPtr.Zero;
        }
    }

    #pragma warning disable CA1031
    internal const int RTLD_NOW = 2; // for dlopen's flags
    [DllImport("libdl", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr dlopen(string filename, int flags);
    #pragma warning restore CA1031

    #endregion

    /// <summary>
    /// Returns null when the library did not load, the resource is missing or not SVG, or rendering
    /// throws; exceptions are swallowed so a bad icon does not reach the caller.
    /// </summary>
    public static Icon? FromSVGResource(string resourceId, int width, int height, Assembly assembly)
    {
        if (s_resvgExists.HasValue && s_resvgExists == true)
        {
            try
            {
                return GetFrameFromSVGResource(resourceId, width, height, assembly);
            }
            catch
            {
                // ignore
            }
        }
        return null;
    }

    static Icon? GetFrameFromSVGResource(string resourceId, int width, int height, Assembly assembly)
    {
        using var fileStream = assembly.GetManifestResourceStream(resourceId);
        if (fileStream is null) return null;
        var streamReader = new StreamReader(fileStream);
        var svgText = streamReader.ReadToEnd();
        if (SVG.TryCreateSVG(svgText, out SVG svg))
        {
            List<IconFrame> frames = new();
            using (svg)
            {
                // With a positive size, the scale 1 frame uses that size and the scale 2 frame
                // doubles it, e.g. 16x16 gives 16x16 and 32x32.
                if (width > 0 && height > 0)
                {
                    var bmp = svg.Render(width, height);
                    if (bmp is not null)
                        frames.Add(new IconFrame(1, bmp));

                    var bmp2 = svg.Render(width * 2, height * 2);
                    if (bmp2 is not null)
                        frames.Add(new IconFrame(2, bmp2));
                }
                else
                {
                    // Without a size, the document's own size becomes the scale 2 frame and half
                    // of it the scale 1 frame, e.g. a 48x48 document gives 24x24 and 48x48.
                    var bmp = svg.Render(0.5f);
                    if (bmp is not null)
                        frames.Add(new IconFrame(1, bmp));
                    var bmp2 = svg.Render();
                    if (bmp2 is not null)
                        frames.Add(new IconFrame(2, bmp2));
                }
            }
            return new Icon(frames);
        }
        return null;
    }

    /// <summary>
    /// Wraps the native options and render tree of one parsed document and exposes its size in
    /// whole pixels.
    /// </summary>
    private class SVG : IDisposable
    {
        /// <summary>
        /// Bit positions used to pack the channels into one 32-bit ARGB value for Eto.
        /// </summary>
        const int AlphaShift = 24, RedShift = 16, GreenShift = 8, BlueShift = 0;
        readonly IntPtr _renderTree = IntPtr.Zero;
        readonly IntPtr _options = IntPtr.Zero;
        private SVG()
        { }
        private SVG(IntPtr tree, IntPtr options)
        {
            _renderTree = tree;
            _options = options;
            var size = resvg_get_image_size(tree);
            Width = (int)size._width;
            Height = (int)size._height;
        }

        /// <summary>
        /// Placeholder handed out on failure, with zero handles and a 0x0 size.
        /// </summary>
        public static SVG Empty { get; } = new SVG();
        public static bool TryCreateSVG(string svg, out SVG svgProxy)
        {
            // Text that is blank or has no xmlns mention is rejected before any native call.
            if (string.IsNullOrWhiteSpace(svg) || svg.IndexOf("xmlns", StringComparison.OrdinalIgnoreCase) < 0)
            {
                svgProxy = SVG.Empty;
                return false;
            }
            IntPtr options = resvg_options_create();
            IntPtr renderTree = IntPtr.Zero;
            // On a failed parse the options are freed here; on success they pass to the wrapper,
            // whose Dispose frees them.
            if (0 == resvg_parse_tree_from_data(svg, new IntPtr(svg.Length), options, ref renderTree))
            {
                svgProxy = new SVG(renderTree, options);
                return true;
            }
            else
            {
                resvg_options_destroy(options);
                svgProxy = SVG.Empty;
                return false;
            }
        }

        public int Width;
        public int Height;

        public Bitmap? Render() => Render(Width, Height);

        /// <summary>
        /// Scales the size and truncates, e.g. 0.5 on a 25x25 document renders 12x12.
        /// </summary>
        public Bitmap? Render(float scale) => Render((int)(Width * scale), (int)(Height * scale));

        public Bitmap? Render(int width, int height)
        {
            // Four bytes per pixel; a zero width or height gives an empty buffer.
            byte[] pixmap_arr = new byte[width * height * 4];
            resvg_fit_to fit_to = new() { _fitToType = 1, _value = width };
            // Pinning keeps the array from moving while native code writes into it, and the handle
            // is freed right after rendering.
            GCHandle pixmap_hnd = GCHandle.Alloc(pixmap_arr, GCHandleType.Pinned);
            var pixmap_ptr = pixmap_hnd.AddrOfPinnedObject();
            resvg_render(_renderTree, fit_to, (uint)width, (uint)height, pixmap_ptr);
            pixmap_hnd.Free();

            return CreateEtoBitmap(pixmap_arr, width, height);
        }

        /// <summary>
        /// Source pixels are premultiplied RGBA bytes that are repacked as ARGB, then turned into
        /// the bitmap's own format. For example, the source (64, 0, 0, 128) gives alpha 0.502 and
        /// red 0.251/0.502 = 0.5, so it is stored with alpha 128 and red 128.
        /// </summary>
        public unsafe static Bitmap? CreateEtoBitmap(byte[] pixmap, int width, int height)
        {
            if (pixmap is null) return null;

            float af, rf, gf, bf; // float alpha, red, green, blue (0 - 1.0)
            uint pixel, final_pixel; // 1 pixel containing all colors, unpremultiplied for Eto
            var bitmap = new Bitmap(new Size(width, height), PixelFormat.Format32bppRgba);
            // The lock is released when the method returns, after every pixel is written.
            using var bitmap_data = bitmap.Lock();

            fixed (byte* oFirst = pixmap) // Must use fixed statement to access pixmap
            {
                // scan straight sequentially through pixmap array

                var pix_srcPtr = oFirst;
                // Destination rows may be padded, so each row starts from a pointer advanced by
                // ScanWidth rather than by width*4.
                var pix_dstPtr = (byte*)bitmap_data.Data;
                for (var y = 0; y < height; ++y)
                {
                    var pix_dstrow = (uint*)pix_dstPtr;
                    for (var x = 0; x < width; ++x)
                    {
                        // red   pixel value from 0 to 255 = pix_srcPtr[0]
                        // green pixel value from 0 to 255 = pix_srcPtr[1]
                        // blue  pixel value from 0 to 255 = pix_srcPtr[2]
                        // alpha pixel value from 0 to 255 = pix_srcPtr[3]

                        // Take those 4 values and convert them to floats from 0 to 1.0 for easier multiplication
                        rf = (*pix_srcPtr++ / 255.0f);
                        gf = (*pix_srcPtr++ / 255.0f);
                        bf = (*pix_srcPtr++ / 255.0f);
                        af = (*pix_srcPtr++ / 255.0f);

                        // Fully transparent pixels skip the division, which avoids dividing by
                        // zero, and they stay all zero.
                        if (af > 0.0f)
                        {
                            // Eto needs the pixmap unpremulitplied (divided by alpha)
                            rf /= af;
                            gf /= af;
                            bf /= af;
                        }
                        // Convert the floats back to 0 - 255, and rearrange to a single 32 bit pixel

                        pixel = (uint)(((byte)(af * 255.0f + 0.5f)) << AlphaShift | ((byte)(bf * 255.0f + 0.5f)) << BlueShift | ((byte)(gf * 255.0f + 0.5f)) << GreenShift | ((byte)(rf * 255.0f + 0.5f)) << RedShift);

                        // Finally translate the 32bpp ARGB pixel to the bitmap's internal pixel format and write it
                        final_pixel = (uint)bitmap_data.TranslateArgbToData((int)pixel);
                        *pix_dstrow++ = final_pixel;
                    }
                    pix_dstPtr = pix_dstPtr + bitmap_data.ScanWidth; // Advance to the next row
                }
            }
            return bitmap;
        }
        public void Dispose()
        {
            resvg_options_destroy(_options);
        }
    }
}
