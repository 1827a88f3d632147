/*
 * Presents an editable Rhino plugin project as a tree of paths and codes. The root holds a
 * Commands folder and a Components folder, and under Components each Grasshopper archive expands
 * into subcategory folders that hold its components. New codes added to the project, and codes
 * restored by Read, are wrapped as editable commands or editable component sources; traversal
 * hands them out after calling SetExposure on them. Build targets come from the running Rhino
 * major version and from RhinoCommon versions found through NuGet. Before saving, Write renders
 * the project's SVG icons into bitmaps, a single-image ICO stream and, for legacy hosts, tiled
 * Rhino 7 icon grids.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json.Serialization;

using Rhino;
using Rhino.UI;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.Toolbars;

namespace RhinoCodePlatform.Rhino3D.Projects;

public sealed partial class Rhino3DProjectEditable : Rhino3DProject
{
    static readonly ProjectPublishTarget s_yakPublishTarget = new ProjectPublishTarget(text: Localization.LocalizeString("TelteRa Yak Server", 54));
    /// <summary>
    /// Commands folder for Rhino 8 and later build targets. CommandsPathR7 shares its id but
    /// carries the Rhino 7 language specs. The trailing slash makes each folder URI a directory
    /// prefix, and GetComponentSourceCategoryPaths builds child URIs by appending to
    /// ComponentsPath.Uri.
    /// </summary>
    static Rhino3DProjectPath CommandsPath { get; } = new Rhino3DProjectPath(RhinoCommandsPathId, new Uri($"{Localization.LocalizeString("Commands", 55)}/", UriKind.Relative), s_rhpLangSpecs_8, isDirectory: true, isSpecial: false);
    static Rhino3DProjectPath CommandsPathR7 { get; } = new Rhino3DProjectPath(RhinoCommandsPathId, new Uri($"{Localization.LocalizeString("Commands", 56)}/", UriKind.Relative), s_rhpLangSpecs_7, isDirectory: true, isSpecial: false);
    static Rhino3DProjectPath ComponentsPath { get; } = new Rhino3DProjectPath(GrasshopperPathId, new Uri($"{Localization.LocalizeString("Components", 57)}/", UriKind.Relative), ScriptSpecs.Grasshopper1, isDirectory: true, isSpecial: false);

    public override IProjectServer Server => Rhino3DProjectServer.Instance;

    [DataConstructor]
    public Rhino3DProjectEditable() : base()
    {
        // The host and the default build target both follow the running Rhino. The target's label
        // is the major version plus ".*", it names no OS or architecture, and its short id is "rh"
        // plus the major number, for example "rh8".
        Host = new Host("Rhino3D", new HostVersion(RhinoApp.Version));
        Settings = new Rhino3DProjectSettings(
            new ProjectBuildTarget(
                $"{"Rhino3D"} ({RhinoApp.Version.Major}.*)",
                "Rhino3D",
                new HostVersionSpec((uint) RhinoApp.Version.Major),
                TargetOS.None,
                TargetArchitecture.None,
                $"rh{RhinoApp.Version.Major}"
            ),
            s_yakPublishTarget
        );
    }

    /// <summary>
    /// Wraps the code as a CustomPython command. It rejects the code with
    /// LibraryCodeExistsException when any existing code has the same Title, so command titles stay
    /// unique within the project.
    /// </summary>
    public override Rhino3DProjectCode Add(Rhino3DProjectCode code)
    {
        var command = new Rhino3DCommandEditable(Rhino3DCommandKind.CustomPython, code);
        if (GetCodes().Any(ce => ce.Title == command.Title))
        {
            throw new LibraryCodeExistsException(command);
        }
        LockAndAdd(command);
        return command;
    }

    public override Rhino3DProjectCode Add(Rhino3DProjectPath path, Rhino3DProjectCode code)
    {
        // Only the Components folder treats the code as a Grasshopper component source, and only
        // when its language spec matches Grasshopper. Every other path falls through to Add(code)
        // and becomes a command.
        if (ComponentsPath.Equals(path))
        {
            if (ScriptSpecs.Grasshopper.Matches(code.LanguageSpec))
            {
                var gh = new Rhino3DComponentSourceEditable(code);
                LockAndAdd(gh);
                return gh;
            }
            throw new ProjectException(Localization.LocalizeString("Only Grasshopper scripts are supported.", 58));
        }
        return Add(code);
    }

    public override bool Remove(Rhino3DProjectPath path)
    {
        // Only Grasshopper archive paths can be removed. The method returns false when no editable
        // source matches the path, and any other path, including the built-in folders, throws.
        if (IsComponentSourcePath(path))
        {
            if (GetComponentSourceAtPath(path) is { } ghComponent)
            {
                Remove(ghComponent.Id);
                return true;
            }
            return false;
        }
        throw new ProjectException(Localization.LocalizeString("Can not delete builtin path", 59));
    }

    protected override IEnumerable<Rhino3DProjectPath> SafeGetPaths()
    {
        // Only the root is listed here; the folders below it are produced by SafeTraversePaths.
        yield return m_rootPath;
    }

    protected override IEnumerable<Rhino3DProjectCode> SafeGetCodes()
    {
        // Each command is given SetExposure(this) as it is enumerated, so every caller of GetCodes
        // sees commands tied to this project.
        foreach (var code in base.SafeGetCodes())
        {
            if (code is Rhino3DCommandEditable cmd)
            {
                cmd.SetExposure(this);
            }
            yield return code;
        }
    }

    protected override IEnumerable<Rhino3DProjectCode> SafeGetCodes(Rhino3DProjectPath path)
    {
        // Only the Rhino 8 CommandsPath yields codes here; any other path yields an empty
        // sequence.
        if (CommandsPath.Equals(path))
        {
            return SafeGetCodes().OfType<Rhino3DCommandEditable>();
        }
        return Enumerable.Empty<Rhino3DProjectCode>();
    }

    protected override IEnumerable<Rhino3DProjectPath> SafeTraversePaths(Rhino3DProjectPath path)
    {
        // The root expands to the Commands folder, picked by the build target's host major version
        // (8 and above use CommandsPath, lower versions use CommandsPathR7), followed by the
        // Components folder.
        if (path.Uri.Equals(m_rootUri))
        {
            if (Settings.BuildTarget.Host.Version.Major >= 8)
            {
                yield return CommandsPath;
            }
            else
            {
                yield return CommandsPathR7;
            }
            yield return ComponentsPath;
            yield break;
        }

        // The Components folder lists one path per Grasshopper component source, and each source
        // path lists its subcategory folders. Any other path has no children.
        if (path.Equals(ComponentsPath))
        {
            foreach (var p in GetComponentSourcePaths())
            { yield return p; }
            yield break;
        }

        if (IsComponentSourcePath(path))
        {
            foreach (var p in GetComponentSourceCategoryPaths(path))
            { yield return p; }
            yield break;
        }
    }

    protected override IEnumerable<Rhino3DProjectCode> SafeTraverseCodes(Rhino3DProjectPath path)
    {
        if (path.Equals(CommandsPath))
        {
            return GetCodes().OfType<Rhino3DCommandEditable>();
        }

        // Category paths are recognised by the "source=" query that
        // GetComponentSourceCategoryPaths puts into their URI.
        if (IsCategoryPath(path))
        {
            return GetComponentsAt(path);
        }

        return Enumerable.Empty<Rhino3DProjectCode>();
    }

    protected override void OnEventsEnabled()
    {
        base.OnEventsEnabled();
        // File watching runs only while project events are enabled: every editable component
        // source starts watching here and stops in OnEventsDisabled.
        foreach (var editable in GetCodes().OfType<Rhino3DComponentSourceEditable>())
        {
            editable.BeginWatch();
        }
    }

    protected override void OnEventsDisabled()
    {
        base.OnEventsDisabled();
        foreach (var editable in GetCodes().OfType<Rhino3DComponentSourceEditable>())
        {
            editable.EndWatch();
        }
    }

    IEnumerable<Rhino3DProjectPath> GetComponentSourcePaths()
    {
        // Each component source becomes a file-like special path whose URI is the source's own
        // URI, so GetComponentSourceAtPath can match it back by plain string comparison.
        return GetComponentSources()
            .Select(c =>
            {
                return new Rhino3DProjectPath(
                    Rhino3DProject.GrasshopperComponentSourceId,
                    c.Uri,
                    c.LanguageSpec,
                    isDirectory: false,
                    isSpecial: true
                );
            });
    }

    IEnumerable<Rhino3DProjectPath> GetComponentSourceCategoryPaths(Rhino3DProjectPath path)
    {
        // The HashSet collapses components that share a subcategory into one folder. For example,
        // three components in "Mesh" from a source titled T give one path,
        // "Components/T/Mesh/?source=" followed by the source URI.
        var categoryPaths = new HashSet<Rhino3DProjectPath>();

        var comp = GetComponentSourceAtPath(path);
        if (comp is not null)
        {
            foreach (var item in comp.GetEditableComponents())
            {
                var catPath = new Rhino3DProjectPath(
                    Rhino3DProject.GrasshopperComponentCategoryId,
                    new Uri($"{ComponentsPath.Uri}{comp.Uri.GetEndpointTitle()}/{item.SubCategory}/?source={comp.Uri}", UriKind.Relative),
                    isDirectory: true,
                    isSpecial: true
                );
                categoryPaths.Add(catPath);
            }
        }

        return categoryPaths;
    }

    Rhino3DComponentSourceEditable? GetComponentSourceAtPath(Rhino3DProjectPath path)
    {
        // For a category path, the part after the first '=' and before any later '=' is taken as
        // the source URI; otherwise the whole path URI is used. A source that matches but is not
        // editable yields null, just as no match does.
        string uriStr = path.Uri.ToString();
        if (uriStr.Contains("source="))
        {
            uriStr = uriStr.Split('=')[1];
        }

        var comp = GetComponentSources().FirstOrDefault(c => c.Uri.ToString().Equals(uriStr)) as Rhino3DComponentSourceEditable;

        if (comp is not null)
        {
            return comp;
        }

        return null;
    }

    IEnumerable<Rhino3DProjectCode> GetComponentsAt(Rhino3DProjectPath path)
    {
        // Runs only when the endpoint has no extension. The subcategory name taken from the
        // endpoint is compared for exact string equality with each component's SubCategory, and
        // each match is given SetExposure(this) before it is returned.
        if (string.IsNullOrEmpty(path.Uri.GetEndpointExt()))
        {
            var subcategory = path.Uri.GetEndpointTitleNoSeparator();
            var comp = GetComponentSourceAtPath(path);
            if (comp is not null)
            {
                var components = comp.GetEditableComponents();
                foreach (var item in components.Where(s => subcategory == s.SubCategory))
                {
                    item.SetExposure(this);
                    yield return item;
                }
            }
        }
    }

    bool IsComponentSourcePath(Rhino3DProjectPath path)
    {
        // A path counts as a component source only when its URI is recognised as a Grasshopper
        // archive.
        return GH_ArchiveIO.IsGrasshopperArchive(path.Uri);
    }

    bool IsCategoryPath(Rhino3DProjectPath path)
    {
        return path.Uri.ToString().Contains("source=");
    }

    public override IEnumerable<ProjectBuildTarget> BuildTargets
    {
        get
        {
            // GetBuildTargets is an iterator, so the NuGet queries run when the caller enumerates
            // the returned sequence.
            try
            {
                return GetBuildTargets();
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error querying build targets from NuGet | {ex}");
                throw;
            }
        }
    }

    public override IEnumerable<ProjectPublishTarget> PublishTargets
    {
        get
        {
            yield return s_yakPublishTarget;
            yield break;
        }
    }

    IEnumerable<ProjectBuildTarget> GetBuildTargets()
    {
        // Walks from the running major version down to 8, then adds at most 10 Rhino 7 targets. On
        // Rhino 8 this yields all targets for 8, then the first 10 for 7. The loop stops at 7, so
        // the unsigned counter does not wrap.
        uint major = (uint) RhinoApp.Version.Major;
        for (; major >= 8; major--)
        {
            foreach (var tg in GetRhinoBuildTargets(major))
            {
                yield return tg;
            }
        }
        foreach (var tg in GetRhinoBuildTargets(7).Take(10))
        {
            yield return tg;
        }
    }

    IEnumerable<ProjectBuildTarget> GetRhinoBuildTargets(uint major)
    {
        var os = RhinoCode.TargetOS;
        // Each major version always yields two general targets, one without and one with the
        // current OS. It then yields a pair for each RhinoCommon package of that major version
        // whose minor version is not 0, taken in reverse of the order NuGet returns them.
        yield return CreateBuildTarget(major);
        yield return CreateBuildTarget(major, os);

        var versions = NuGetEnvirons.User.GetPackageVersions(new($"RhinoCommon=={major}"));
        foreach (var version in versions.Reverse())
        {
            if (version.Minor != 0)
            {
                yield return CreateBuildTarget(major, (uint) version.Minor);
                yield return CreateBuildTarget(major, (uint) version.Minor, os);
            }
        }
    }

    protected override StorageData Write(StorageState currentState, StorableSerializerContext context)
    {
        var lg = RenderedSet.Empty;
        var dk = RenderedSet.Empty;
        var l7 = Rhino7ImageSet.Empty;
        // The category-size icon is attempted only when the main-size render of the same SVG
        // succeeded. lg holds the main size plus an ICO stream, and dk holds the category size.
        if (Identity.Image.HasImage)
        {
            Bitmap light = Bitmap.Empty, dark = Bitmap.Empty, lightc = Bitmap.Empty, darkc = Bitmap.Empty;
            if (Identity.Image.Light is Svg lSvg)
            {
                if (Rhino3DProjectServer.TryRenderSvg(lSvg, GH1AssemblyIconSize, out var bmp))
                {
                    light = bmp;
                    Rhino3DProjectServer.TryRenderSvg(lSvg, GH1AssemblyCategoryIconSize, out lightc);
                }
            }
            if (Identity.Image.Dark is Svg dSvg)
            {
                if (Rhino3DProjectServer.TryRenderSvg(dSvg, GH1AssemblyIconSize, out var bmp))
                {
                    dark = bmp;
                    Rhino3DProjectServer.TryRenderSvg(dSvg, GH1AssemblyCategoryIconSize, out darkc);
                }
            }
            // The ICO is built from the light bitmap, or from the dark one when only it rendered.
            var icoSource = light.Bytes is { Length: > 0 } ? light : dark;
            // The ICO stream is added only when light or dark produced bytes, so a failed render
            // leaves a set without an ICO.
            lg = icoSource.Bytes is { Length: > 0 } ? new RenderedSet(light, dark, CreateICOStream(icoSource)) : new RenderedSet(light, dark);
            dk = new RenderedSet(lightc, darkc);
        }

        // Legacy hosts get one tile per visible command, plus one for the project image when its
        // light image is an SVG. The slot for the project image is counted even if its renders
        // later fail.
        if (IsLegacyHost(Settings.BuildTarget.Host))
        {
            var host = Settings.BuildTarget.Host.Version;
            var vis = GetVisibleCommands().ToArray();
            int count = vis.Length;
            if (Identity.Image.HasImage && Identity.Image.Light is Svg)
            {
                count++;
            }
            if (count > 0)
            {
                var icg = new Rhino7IconGroup(count);
                if (Identity.Image.HasImage && Identity.Image.Light is Svg lsvg2)
                {
                    // An image is added only when all three sizes (S, N, L) render; otherwise that
                    // id gets nothing from this branch.
                    if (Rhino3DProjectServer.TryRenderSvg(lsvg2, LegacyBitmapGroup<Rhino7IconSection>.Size_S, out Bitmap img16)
                        && Rhino3DProjectServer.TryRenderSvg(lsvg2, LegacyBitmapGroup<Rhino7IconSection>.Size_N, out Bitmap img24)
                        && Rhino3DProjectServer.TryRenderSvg(lsvg2, LegacyBitmapGroup<Rhino7IconSection>.Size_L, out Bitmap img32))
                    {
                        icg.TryAddImage(Id,
                            new RenderedSet(img16, Bitmap.Empty),
                            new RenderedSet(img24, Bitmap.Empty),
                            new RenderedSet(img32, Bitmap.Empty)
                        );
                    }
                }
                foreach (var cmd in vis)
                {
                    // A command's own light SVG is used first. If any of its three sizes fails to
                    // render, all three sizes of the command's language icon are tried instead.
                    // Only light images are filled, and the dark group stays empty.
                    if (cmd.Image.Light is Svg cmdlsvg
                        && Rhino3DProjectServer.TryRenderSvg(cmdlsvg, LegacyBitmapGroup<Rhino7IconSection>.Size_S, out Bitmap img16)
                        && Rhino3DProjectServer.TryRenderSvg(cmdlsvg, LegacyBitmapGroup<Rhino7IconSection>.Size_N, out Bitmap img24)
                        && Rhino3DProjectServer.TryRenderSvg(cmdlsvg, LegacyBitmapGroup<Rhino7IconSection>.Size_L, out Bitmap img32))
                    {
                        icg.TryAddImage(cmd.Id,
                            new RenderedSet(img16, Bitmap.Empty),
                            new RenderedSet(img24, Bitmap.Empty),
                            new RenderedSet(img32, Bitmap.Empty)
                        );
                    }
                    else if (TryGetLanguageIcon(host, cmd.LanguageSpec, LegacyBitmapGroup<Rhino7IconSection>.Size_S, out Bitmap img16l)
                        && TryGetLanguageIcon(host, cmd.LanguageSpec, LegacyBitmapGroup<Rhino7IconSection>.Size_N, out Bitmap img24l)
                        && TryGetLanguageIcon(host, cmd.LanguageSpec, LegacyBitmapGroup<Rhino7IconSection>.Size_L, out var img32l))
                    {
                        icg.TryAddImage(cmd.Id,
                            new RenderedSet(img16l, Bitmap.Empty),
                            new RenderedSet(img24l, Bitmap.Empty),
                            new RenderedSet(img32l, Bitmap.Empty)
                        );
                    }
                }
                l7 = new Rhino7ImageSet(icg, Rhino7IconGroup.Empty);
            }
        }

        // Identity.Image is replaced before base.Write so that the rendered sets are stored along
        // with the project.
        Identity.Image = new Rhino3DProjectIdentityImageSet(Identity.Image, lg, dk, l7);
        return base.Write(currentState, context);
    }

    protected override void Read(StorageState currentState)
    {
        base.Read(currentState);

        // make editable
        var codes = new HashSet<Rhino3DProjectCode>();
        // Codes restored by the base Read are replaced by editable wrappers, each announced
        // through OnCodeAdded. A code that is neither a command nor a component source is not
        // carried into the new set.
        foreach (var code in m_codes)
        {
            if (code is Rhino3DCommand c)
            {
                var cmd = new Rhino3DCommandEditable(c);
                OnCodeAdded(cmd);
                codes.Add(cmd);
                continue;
            }
            if (code is Rhino3DComponentSource ghc)
            {
                var ghp = new Rhino3DComponentSourceEditable(ghc);
                OnCodeAdded(ghp);
                codes.Add(ghp);
                continue;
            }
        }
        m_codes = codes;
    }

    protected override Rhino3DProject CreateSerializationProject()
    {
        // Both serialization hooks produce Rhino3DProjectEditable, so a saved and reloaded project
        // stays editable.
        return new Rhino3DProjectEditable();
    }

    protected override Rhino3DProject DeserializeProject(StorageCharData charData)
    {
        return JsonStream.Read<Rhino3DProjectEditable>(charData.Characters);
    }

    #region Icon Stream

    static Stream CreateICOStream(Bitmap bitmap)
    {
        // Writes the ICO directory first with a zeroed entry, then fills that entry once the PNG
        // size is known, then appends the PNG bytes. The stream is rewound so readers start at the
        // header.
        var rhinobmp = new Eto.Drawing.Bitmap(bitmap.Bytes);
        var stream = new MemoryStream();
        Write_ICONDIR(stream, 1);
        var data = rhinobmp.ToByteArray(Eto.Drawing.ImageFormat.Png);
        int size = data.Length;
        Write_ICONDIRENTRY(stream, 0, (byte) rhinobmp.Width, (byte) rhinobmp.Height, size);
        foreach (var b in data)
        {
            stream.WriteByte(b);
        }
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }

    /// <summary>
    /// Writes the 6-byte header, then reserves 16 zero bytes per entry. The count is a byte, so at
    /// most 255 entries fit here; a single image takes 6 + 16 = 22 bytes before the image data.
    /// </summary>
    static void Write_ICONDIR(Stream stream, byte count)
    {
        // https://devblogs.microsoft.com/oldnewthing/20101018-00/?p=12513
        // https://www.daubnet.com/en/file-format-ico
        stream.WriteByte(0x00); // always zero
        stream.WriteByte(0x00); // always zero
        stream.WriteByte(0x01); // 1 means it is icon
        stream.WriteByte(0x00); // always zero
        // This byte specifies the number of images in the file. This value cannot be zero, and is limited to a maximum of 65,535 images.
        stream.WriteByte(count); // lower bit of count
        stream.WriteByte(0x00); // higher bit of count, always zero
        for (int i = 0; i < count; i++)
        {
            for (int j = 0; j < 16; j++) // Write ICONDIRENTRY
            {
                stream.WriteByte(0x00);
            }
        }
    }

    /// <summary>
    /// Must be called after the image directory is written and before the image bytes. The current
    /// end of the stream is then where the image data starts, and it is stored as the offset: 22
    /// for one entry.
    /// </summary>
    static void Write_ICONDIRENTRY(Stream stream, int index, byte width, byte height, long size)
    {
        long pos = stream.Position;
        stream.Seek(6 + (index) * 16, SeekOrigin.Begin); // -- Write ICONDIRENTRY

        // Width and height are cast to byte, so a 256-pixel side becomes 0, which the ICO format
        // reads as 256.
        stream.WriteByte(width);
        stream.WriteByte(height);
        stream.WriteByte(0x00);
        stream.WriteByte(0x00);
        stream.WriteByte(0x01);
        stream.WriteByte(0x00);
        // 0x20 gives 32 bits per pixel, and the bytes before it set the colour count and reserved
        // byte to 0 and the plane count to 1.
        stream.WriteByte(0x20);
        stream.WriteByte(0x00); // number of bits per pixel

        // size of image data in bytes
        stream.WriteByte((byte) size);
        stream.WriteByte((byte) (size >> 0x08));
        stream.WriteByte((byte) (size >> 0x10));
        stream.WriteByte((byte) (size >> 0x18));

        // The offset is written little-endian in the same way.
        stream.WriteByte((byte) pos);
        stream.WriteByte((byte) (pos >> 0x08));
        stream.WriteByte((byte) (pos >> 0x10));
        stream.WriteByte((byte) (pos >> 0x18));
        // Returns to the end of the stream so the image bytes are appended after the directory.
        stream.Seek(0, SeekOrigin.End);
    }

    #endregion


    #region legacy

    abstract partial class BitmapGrid : Eto.Drawing.Bitmap
    {
        protected readonly Eto.Drawing.Size m_tileSize = Eto.Drawing.Size.Empty;
        protected readonly int m_columns = 1;
        protected readonly int m_tileCount = 1;

        /// <summary>
        /// The bitmap is laid out as a grid of equal tiles: columns times tile width wide and rows
        /// times tile height high. The tile count is rows times columns.
        /// </summary>
        protected BitmapGrid(int rows, int columns, Eto.Drawing.Size tileSize, Eto.Drawing.PixelFormat pixelFormat)
            : base(columns * tileSize.Width, rows * tileSize.Height, pixelFormat)
        {
            m_columns = columns;
            m_tileSize = tileSize;
            m_tileCount = rows * columns;
        }
    }

    sealed class Rhino7IconSection : BitmapGrid, ILegacyBitmapSection, ISerializable
    {
        static readonly Eto.Drawing.Size EmptyTileSize = new(1, 1);
        public static Rhino7IconSection Empty { get; } = new();

        // empty for serialization
        Rhino7IconSection()
            : base(1, 1, EmptyTileSize, Eto.Drawing.PixelFormat.Format32bppRgba) { }

        const int MAX_COLS = 50;
        /// <summary>
        /// Rows are count/50 + 1, and columns are 50 when there is more than one row, otherwise
        /// count. For example, 3 icons give a 1×3 grid, and 120 icons give 3×50 with 150 slots. A
        /// count of exactly 50 gives 2 rows of 50.
        /// </summary>
        public Rhino7IconSection(int count, int size)
            : base(count/MAX_COLS + 1, count/MAX_COLS + 1 > 1 ? MAX_COLS : count, new Eto.Drawing.Size(size, size), Eto.Drawing.PixelFormat.Format32bppRgba)
        {
        }

        public void AddImage(Bitmap bitmap, int index)
        {
            // Decodes the stored bytes into an Eto bitmap and places it at the given tile index
            // through the Eto overload.
            AddImage(new Eto.Drawing.Bitmap(bitmap.Bytes), index);
        }

        public byte[] GetData()
        {
            return ToByteArray(Eto.Drawing.ImageFormat.Png);
        }

        /// <summary>
        /// Sections are written only; reading one throws NotSupportedException.
        /// </summary>
        public void Read(IReader reader)
        {
            throw new NotSupportedException();
        }

        public void Write(IWriter writer)
        {
            // Serialization goes through a LegacyBitmapSection built from this grid.
            new LegacyBitmapSection(this).Write(writer);
        }
    }

    sealed class Rhino7IconGroup : LegacyBitmapGroup<Rhino7IconSection>
    {
        public static Rhino7IconGroup Empty { get; } = new();

        // empty for serialization
        [DataConstructor]
        Rhino7IconGroup()
            : base(Rhino7IconSection.Empty, Rhino7IconSection.Empty, Rhino7IconSection.Empty) { }

        /// <summary>
        /// All three sections get the same number of slots, one per icon, at their own tile size.
        /// </summary>
        public Rhino7IconGroup(int count)
        {
            S = new Rhino7IconSection(count, Size_S);
            N = new Rhino7IconSection(count, Size_N);
            L = new Rhino7IconSection(count, Size_L);
        }
    }

    sealed class Rhino7ImageSet : ImageSet<Rhino7IconGroup, Rhino7IconGroup>, ILegacyBitmapSet, ISerializable
    {
        public static Rhino7ImageSet Empty { get; } = new();

        #region mask

        /// <summary>
        /// These explicit members expose the light and dark groups and HasImage through the
        /// ILegacyBitmapSet interface.
        /// </summary>
        ILegacyBitmapGroup ILegacyBitmapSet.Light => Light;
        ILegacyBitmapGroup ILegacyBitmapSet.Dark => Dark;
        bool ILegacyBitmapSet.HasImage => HasImage;

        #endregion

        // for deserialization
        [DataConstructor]
        Rhino7ImageSet() : base(Rhino7IconGroup.Empty, Rhino7IconGroup.Empty) { }

        public Rhino7ImageSet(Rhino7IconGroup light, Rhino7IconGroup dark) : base(light, dark)
        {
        }

        public override void Read(IReader reader)
        {
            // Keys that are missing leave the Empty groups set by the data constructor in place.
            if (reader.TryRead<Rhino7IconGroup>("light", out var lt))
            {
                Light = lt;
            }
            if (reader.TryRead<Rhino7IconGroup>("dark", out var dk))
            {
                Dark = dk;
            }
        }

        public override void Write(IWriter writer)
        {
            // Groups without images are left out of the stored data, and Read then falls back to
            // Empty for them.
            if (Light.HasImage)
            {
                writer.Write("light", Light);
            }
            if (Dark.HasImage)
            {
                writer.Write("dark", Dark);
            }
        }
    }

    #endregion
}
