/*
 * Turns a Rhino3D project's commands into a compiled .rhp plugin, an optional .rui toolbar file
 * and the generated C# sources plus a .csproj. Each source is filled in from a template picked for
 * the target's major Rhino version: 8 or 7. Version 7 command templates also differ by script
 * language. Toolbar XML is assembled from per-command button and macro fragments. Icons go in
 * either as SVG items (version 8) or as tiled PNG bitmap strips at 16, 24 and 32 pixels (other
 * versions). Images are shared through the IImageHandler implementations.
 */
using System.IO.Compression;
using System.Text;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;
using RhinoCodeEditor.Drawing;
using RhinoCodeEditor.Extensions;

using RhinoCodeLanguages = Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin;

internal sealed class PluginBuilder : BaseBuilder
{
  public override string Name { get; }

  private readonly Rhino3DProject _plugin;
  private readonly Rhino3DCommand[] _codes;

  public PluginBuilder(BuildInfo buildInfo, Rhino3DProject project) : base(buildInfo)
  {
    Name = buildInfo.Identity.Name;
    // Only Rhino3DCommand codes become commands and toolbar entries; any other codes in the plugin
    // project are ignored.
    _plugin = project.MakePluginProject();
    _codes = _plugin.Codes.OfType<Rhino3DCommand>().ToArray();
  }

  /// <summary>
  /// Returns false with all outputs null when the project has no commands. Otherwise rhp and files
  /// are always set, but rui is null when no toolbar image exists.
  /// </summary>
  public bool TryBuild(out BuildFile rhp, out BuildFile rui, out CompileSource[] files)
  {
    if (_codes.Any() is false)
    {
      rhp = null;
      rui = null;
      files = null;
      return false;
    }

    var sources = new List<CompileSource>
    {
      GenerateAssemblySource(),
      GeneratePluginInteropSource(),
      GeneratePluginSource()
    };
    
    // Add ProjectLibs.cs file for R7 since it can not load nuget references
    if (m_bi.Target.AppVersion.Major == 7)
    {
      var libs = GetTemplateSource("ProjectLibs.cs");
      sources.Add(new CompileSource(libs, "ProjectLibs.cs"));
    }

    foreach (var command in _codes)
      sources.Add(GenerateCommandSource(command));
    
    // Major 8 builds an SVG icon toolbar; every other major uses the bitmap-strip toolbar.
    var success = m_bi.Target.AppVersion.Major == 8
      ? TryGenerateToolbar(_codes, out rui)
      : TryGenerateToolbar_R7(_codes, out rui);

    // Compilation runs before the .csproj is appended, so the project file is returned with the
    // sources but never passed to the compiler.
    rhp = new BuildFile($"{Name}.rhp", CompilePlugin(Name, sources).ToArray());
    sources.Add(GenerateCSProjSource());
    files = sources.ToArray();
    return true;
  }

  private CompileSource GenerateAssemblySource()
  {
    // Optional publisher and identity fields become empty strings, so no placeholder is left in
    // the generated attributes.
    var source = GetTemplateSource("AssemblyInfo.cs")
      .Replace("[[DESCRIPTION-ADDRESS]]", m_bi.Publisher.Address ?? string.Empty)
      .Replace("[[DESCRIPTION-COUNTRY]]", m_bi.Publisher.Country ?? string.Empty)
      .Replace("[[DESCRIPTION-EMAIL]]", m_bi.Publisher.Email ?? string.Empty)
      .Replace("[[DESCRIPTION-PHONE]]", m_bi.Publisher.Phone ?? string.Empty)
      .Replace("[[DESCRIPTION-ORG]]", m_bi.Publisher.Company ?? string.Empty)
      .Replace("[[DESCRIPTION-WEBSITE]]", m_bi.Publisher.Url?.ToString() ?? string.Empty)
      .Replace("[[PLUGIN-UPDATE-URL]]", m_bi.Identity.Url?.ToString() ?? string.Empty)
      .Replace("[[PLUGIN-COPYRIGHT]]", m_bi.Identity.Copyright ?? string.Empty)
      .Replace("[[ASSEMBLY-UUID]]", m_bi.Id.ToString())
      .Replace("[[ASSEMBLY-VERSION]]", m_bi.Version.ToString())
      .Replace("[[ASSEMBLY-FILEVERSION]]", m_bi.Version.ToString())
      .Replace("[[ASSEMBLY-SEMANTIC-VERSION]]", m_bi.Version.ToString())
      .Replace("[[ASSEMBLY-NAME]]", m_bi.Identity.Name)
      .Replace("[[ASSEMBLY-TITLE]]", m_bi.Identity.Name ?? string.Empty)
      .Replace("[[ASSEMBLY-DESCRIPTION]]", m_bi.Identity.Description ?? string.Empty)
      .Replace("[[ASSEMBLY-PRODUCT]]", m_bi.Identity.Name)
      .Replace("[[ASSEMBLY-COMPANY]]", m_bi.Publisher.Company ?? string.Empty)
      .Replace("[[PLUGIN-COPYRIGHT]]", m_bi.Identity.Copyright ?? string.Empty)
      ;
    
    return new CompileSource(source, "AssemblyInfo.cs");
  }

  private CompileSource GeneratePluginInteropSource()
  {
    var source = GetTemplateSource("ProjectInterop.cs");
    return new CompileSource(source, "ProjectInterop.cs");
  }

  private CompileSource GeneratePluginSource()
  {
    var source = GetTemplateSource("ProjectPlugin.cs");
    if (m_bi.Target.AppVersion.Major == 8)
    {
      source = source.Replace("[[PROJECT-UUID]]", m_bi.Id.ToString());
      source = source.Replace("[[PROJECT-DATA]]", Rhino3DProject.Serialize(_plugin));
    }
    else
    {
      source = source.Replace("[[COPYRIGHT_MESSAGE]]", m_bi.Identity.Copyright ?? string.Empty);
    }

    return new CompileSource(source, "ProjectPlugin.cs");
  }

  /// <summary>
  /// Version 8 uses one generic command template. Version 7 picks Python 2, RhinoScript or
  /// Grasshopper by the command's language and throws ProjectBuildException for anything else.
  /// </summary>
  private CompileSource GenerateCommandSource(Rhino3DCommand command)
  {
    var filename = string.Empty;
    var text = string.Empty;

    // default for R8
    if (m_bi.Target.AppVersion.Major == 8)
    {
      filename = "ProjectCommand.cs";
      text = GetTemplateSource(filename);
    }
    else if (m_bi.Target.AppVersion.Major == 7)
    {
      // languages
      var codeSpec = command.LanguageSpec;
      if (RhinoCodeLanguages.LanguageSpec.Python2.Matches(codeSpec))
      {
        filename = "ProjectCommand_Python.cs";
        text = GetTemplateSource(filename);
        text = text.Replace("[[COMMAND-PYTHON-TEXT]]", command.Text);
      }
      else if (Rhino3DCode.RhinoScriptSpec.Matches(codeSpec))
      {
        filename = "ProjectCommand_RhinoScript.cs";
        text = GetTemplateSource(filename);
        text = text.Replace("[[COMMAND-RHINOSCRIPT-TEXT]]", command.Text);
      }
      else if (command.IsGrasshopper1)
      {
        filename = "ProjectCommand_Grasshopper.cs";
        text = GetTemplateSource(filename);
        // Lowercased so the boolean becomes a valid C# literal ("true" or "false") in the spot
        // held by the comment placeholder.
        text = text.Replace("/*[[COMMAND-GH-BINARY-SOURCE]]*/", command.IsBinarySource.ToString().ToLower());
        text = text.Replace("[[COMMAND-GH-DEFINITION-TEXT]]", command.Text);
      }
      else
      {
        RhinoCode.Logger.Error($"Unknown code language {command}");
        throw new ProjectBuildException(Rhino.UI.Localization.LocalizeString("Unknown command language", 49));
      }
    }

    text = text.Replace("[[COMMAND-ID]]", command.Id.ToString());
    // The title is used directly as the command class name and the command name.
    text = text.Replace("/*[[COMMAND-CLASS]]*/", command.Title);
    text = text.Replace("[[COMMAND-NAME]]", command.Title);
    // ScriptRunner is always set, and the kind adds flags. For example, TransparentAndHidden
    // yields "ScriptRunner | Transparent | Hidden" with full qualifiers.
    var commandStyle = "Rhino.Commands.Style.ScriptRunner";
    switch (command.Kind)
    {
      case Rhino3DCommandKind.Hidden:
        commandStyle += " | Rhino.Commands.Style.Hidden";
        break;
      case Rhino3DCommandKind.Transparent:
        commandStyle += " | Rhino.Commands.Style.Transparent";
        break;
      case Rhino3DCommandKind.TransparentAndHidden:
        commandStyle += " | Rhino.Commands.Style.Transparent | Rhino.Commands.Style.Hidden";
        break;
    }
    text = text.Replace("/*[[COMMAND-STYLE]]*/", commandStyle);
    // Gives each command its own file: template "ProjectCommand_Python.cs" with title "Foo"
    // becomes "ProjectCommand_Python_Foo.cs".
    return new CompileSource(text, filename.Replace(".cs", $"_{command.Title}.cs"));
  }

  private CompileSource GenerateCSProjSource()
  {
    var text = GetTemplateSource("ProjectPlugin.csproj");
    text = text.Replace("[[ASSEMBLY-NAME]]", Name);
    text = text.Replace("[[ASSEMBLY-VERSION]]", m_bi.Version.ToString());
    text = text.Replace("[[RHINO-VERSION]]", m_bi.Target.AppVersion.Major.ToString());
    return new CompileSource(text, $"{Name}.csproj");
  }

  #region toolbar

  /// <summary>
  /// Returns false with a null toolbar when neither the commands nor the plugin has a usable image.
  /// Otherwise every command gets a button and a macro, with or without an icon.
  /// </summary>
  private bool TryGenerateToolbar(Rhino3DCode[] codes, out BuildFile toolbar)
  {
    var items = new StringBuilder();
    var macros = new StringBuilder();

    var icons = new Icons();
    
    if (CountToolbarItems(codes) <= 0)
    {
      toolbar = null;
      return false;
    }

    foreach (var code in codes)
    {
      items.Append(PrepareToolbarButton(code));
      macros.Append(PrepareToolbarMacro(code, icons));
    }

    // The plugin icon is added after the command icons, keyed by the project id.
    icons.TryAddImage(this, m_bi.Id, m_bi.Identity.Image);
    var source = PrepareToolbarBase();
    source = source.Replace("[[TOOLBAR-ITEMS]]", items.ToString());
    source = source.Replace("[[MACRO-ITEMS]]", macros.ToString());
    source = source.Replace("[[ICON-ITEMS]]", icons.GetIcons());

    toolbar = new BuildFile($"{Name}.rui", Encoding.UTF8.GetBytes(source));
    return true;
  }

  private bool TryGenerateToolbar_R7(Rhino3DCode[] codes, out BuildFile toolbar)
  {
    var items = new StringBuilder();
    var macros = new StringBuilder();

    var count = CountToolbarItems(codes);
    if (count <= 0)
    {
      toolbar = null;
      return false;
    }

    // The image count fixes the size of the bitmap strips before any image is added.
    var bitmaps = new Bitmaps(this, count);
    foreach (var code in codes)
    {
      items.Append(PrepareToolbarButton(code));
      macros.Append(PrepareToolbarMacro(code, bitmaps));
    }

    bitmaps.TryAddImage(this, m_bi.Id, m_bi.Identity.Image);
    var source = PrepareToolbarBase();
    source = source.Replace("[[TOOLBAR-ITEMS]]", items.ToString());
    source = source.Replace("[[MACRO-ITEMS]]", macros.ToString());
    source = source.Replace("[[SMALL-BITMAP-ITEMS]]", bitmaps.Small.GetItems());
    source = source.Replace("[[SMALL-BITMAP-DATA]]", bitmaps.Small.GetPayload());
    source = source.Replace("[[NORMAL-BITMAP-ITEMS]]", bitmaps.Normal.GetItems());
    source = source.Replace("[[NORMAL-BITMAP-DATA]]", bitmaps.Normal.GetPayload());
    source = source.Replace("[[LARGE-BITMAP-ITEMS]]", bitmaps.Large.GetItems());
    source = source.Replace("[[LARGE-BITMAP-DATA]]", bitmaps.Large.GetPayload());

    toolbar = new BuildFile($"{Name}.rui", Encoding.UTF8.GetBytes(source));
    return true;
  }

  /// <summary>
  /// Counts command images plus the plugin image, the latter only when its light variant is an SVG.
  /// For example, 2 commands with images and an SVG plugin icon give 3.
  /// </summary>
  private int CountToolbarItems(Rhino3DCode[] codes)
  {
    var needs = codes.Where(c => c.Image.HasImage).Count();
    if (m_bi.Identity.Image.HasImage && m_bi.Identity.Image.Light is Svg)
      needs++;
    return needs;
  }

  /// <summary>
  /// The project id fills every id placeholder, and the project name fills every title placeholder.
  /// </summary>
  private string PrepareToolbarBase()
  {
    var source = GetTemplateSource("Toolbar.Plugin.xml")
      .Replace("[[RUI-ID]]", m_bi.Id.ToString())
      .Replace("[[PLUGIN-ID]]", m_bi.Id.ToString())
      .Replace("[[TOOLBAR-ID]]", m_bi.Id.ToString())
      .Replace("[[TOOLBAR-GROUP-ID]]", m_bi.Id.ToString())
      .Replace("[[TOOLBAR-GROUP-ITEM-ID]]", m_bi.Id.ToString())
      .Replace("[[TOOLBAR-TITLE]]", m_bi.Identity.Name)
      .Replace("[[TOOLBAR-GROUP-TITLE]]", m_bi.Identity.Name)
      .Replace("[[TOOLBAR-GROUP-ITEM-TITLE]]", m_bi.Identity.Name)
      .Replace("[[TOOLBAR-ICON-ID]]", m_bi.Id.ToString());
    return source;
  }

  private string PrepareToolbarButton(Rhino3DCode code)
  {
    var source = GetTemplateSource("Toolbar.ToolbarItem.xml")
      .Replace("[[TOOLBAR-ITEM-ID]]", code.Id.ToString())
      .Replace("[[TOOLBAR-ITEM-TITLE]]", code.Title)
      .Replace("[[TOOLBAR-ITEM-MACRO-ID]]", code.Id.ToString());
    return source;
  }
  
  /// <summary>
  /// The macro runs the command by name ("! _Title"). If the handler adds no image, the icon id
  /// falls back to an empty GUID.
  /// </summary>
  private string PrepareToolbarMacro(Rhino3DCode code, IImageHandler images)
  {
    var source = GetTemplateSource("Toolbar.MacroItem.xml");
    source = source.Replace("[[MACRO-ITEM-ID]]", code.Id.ToString());
    source = source.Replace("[[MACRO-ITEM-TITLE]]", "Macro." + code.Title);
    source = source.Replace("[[MACRO-ITEM-TOOLTIP]]", code.Title);
    source = source.Replace("[[MACRO-ITEM-HELP]]", code.Title);
    source = source.Replace("[[MACRO-ITEM-BUTTON-TEXT]]", code.Title);
    source = source.Replace("[[MACRO-ITEM-MENU-TEXT]]", code.Title);
    source = source.Replace("[[MACRO-ITEM-SCRIPT]]", "! _" + code.Title);
    if (images.TryAddImage(this, code.Id, code.Image))
      source = source.Replace("[[MACRO-ITEM-ICON-ID]]", code.Id.ToString());
    else
      source = source.Replace("[[MACRO-ITEM-ICON-ID]]", Guid.Empty.ToString());
    return source;
  }

  #endregion


  #region nested types

  /// <summary>
  /// Shared by both toolbar formats so macro generation can register an icon without knowing how it
  /// is stored.
  /// </summary>
  private interface IImageHandler
  {
    bool TryAddImage(PluginBuilder builder, Guid id, ImageSet image);
  }

  /// <summary>
  /// Collects SVG icon XML fragments; an image counts as added when HasImage is true, even if
  /// neither variant is an SVG.
  /// </summary>
  private sealed class Icons : IImageHandler
  {
    private readonly StringBuilder _icons = new();

    public bool TryAddImage(PluginBuilder builder, Guid id, ImageSet image)
    {
      if (image.HasImage)
      {
        var source = builder.GetTemplateSource("Toolbar.IconItem.xml");
        source = source.Replace("[[TOOLBAR-ICON-ID]]", id.ToString());
        source = source.Replace("[[TOOLBAR-ITEM-ICON-LIGHT-SVG]]",
          image.Light is Svg lightSvg ? lightSvg.SvgData : string.Empty);
        source = source.Replace("[[TOOLBAR-ITEM-ICON-DARK-SVG]]",
          image.Dark is Svg darkSvg ? darkSvg.SvgData : string.Empty);
        _icons.Append(source);
        return true;
      }
      return false;
    }

    public string GetIcons() => _icons.ToString();
  }

  /// <summary>
  /// Adds each light-SVG image to all three sizes under one index, so a given id sits at the same
  /// tile position in every strip.
  /// </summary>
  private sealed class Bitmaps : IImageHandler
  {
    public BitmapSection Small { get; }
    public BitmapSection Normal { get; }
    public BitmapSection Large { get; }

    /// <summary>
    /// Starts at -1 so the first added image gets index 0.
    /// </summary>
    private int _index = -1;

    public Bitmaps(PluginBuilder builder, int count)
    {
      Small = new BitmapSection(builder, count, 16);
      Normal = new BitmapSection(builder, count, 24);
      Large = new BitmapSection(builder, count, 32);
    }

    public bool TryAddImage(PluginBuilder builder, Guid id, ImageSet image)
    {
      if (image.HasImage)
      {
        if (image.Light is Svg svg)
        {
          _index += 1;
          Small.AddImage(id, svg, _index);
          Normal.AddImage(id, svg, _index);
          Large.AddImage(id, svg, _index);
          return true;
        }
      }

      return false;
    }
  }

  /// <summary>
  /// One bitmap size: it renders SVGs into a tiled image and keeps the matching XML items that map
  /// ids to tile indices.
  /// </summary>
  private sealed class BitmapSection : TiledBitmap
  {
    private readonly PluginBuilder _builder;
    private readonly int _size;
    private readonly Eto.Drawing.Size _etoSize;
    private const int MAX_COLS = 50;
    private readonly string _itemSource;
    private readonly StringBuilder _items = new();

    /// <summary>
    /// With at most 50 columns, the first two base arguments are count / 50 + 1 and either 50 or
    /// count. For example, 3 images give 1 and 3, and 120 images give 3 and 50.
    /// </summary>
    public BitmapSection(PluginBuilder builder, int count, int size)
      : base(count / MAX_COLS + 1,
        count / MAX_COLS + 1 > 1 ? MAX_COLS : count,
        new Eto.Drawing.Size(size, size),
        Eto.Drawing.PixelFormat.Format32bppRgba)
    {
      _builder = builder;
      _size = size;
      _etoSize = new Eto.Drawing.Size(_size, _size);
      _itemSource = builder.GetTemplateSource("Toolbar.BitmapItem.xml");
    }

    public string GetItems() => _items.ToString();

    /// <summary>
    /// The whole tiled image is encoded as PNG and embedded as Base64 text in the toolbar XML.
    /// </summary>
    public string GetPayload() => Convert.ToBase64String(ToByteArray(Eto.Drawing.ImageFormat.Png));

    /// <summary>
    /// The XML item and the rendered tile use the same index, so the toolbar can find the image by
    /// position.
    /// </summary>
    public void AddImage(Guid id, Svg svg, int index)
    {
      var item = _itemSource;
      item = item.Replace("[[BITMAP-ITEM-ID]]", id.ToString());
      item = item.Replace("[[BITMAP-ITEM-INDEX]]", index.ToString());
      _items.Append(item);
      base.AddImage(svg.ToEtoBitmap(_etoSize), index);
    }
  }
  #endregion
}
