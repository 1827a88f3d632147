/*
 * Turns a script project into a Rhino plugin build. It fills C# templates for assembly info, the
 * plugin class, interop or embedded libraries and one class per command, then passes them to
 * CompilePlugin to produce the .rhp bytes. It also writes an .rui toolbar file from XML templates.
 * Build is the entry point: the target host decides between legacy and modern templates, and every
 * generator fills placeholders by plain string replacement. Toolbar icons are gathered through
 * ITryAddImage, using SVGImages for modern hosts and PNGImages for legacy hosts. The .csproj
 * source is appended only after compilation, so it is returned in files but not compiled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Languages;

using RhinoCodePlatform.Projects.Toolbars;
using RhinoCodePlatform.Projects.UI;

using Rhino.Runtime.Code.Display;

namespace RhinoCodePlatform.Projects.Plugin
{
  /// <summary>
  /// Relies on base members m_buildInfo, AssemblyName, AssemblyId, AssemblyVersion and
  /// GetTemplateSource; every generated file is derived from these and from the project in
  /// m_buildInfo.
  /// </summary>
  internal sealed class PluginBuilder : BaseBuilder
  {
    public PluginBuilder(BuildInfo buildInfo) : base(buildInfo) { }

    /// <summary>
    /// Throws NoPluginContentException when the project has no commands, whether visible or not;
    /// otherwise rhp and files are always set, while rui stays null when TryGenerateToolbar or its
    /// legacy variant declines to build a toolbar.
    /// </summary>
    public void Build
    (
      out BuildFile rhp,
      out BuildFile rui,
      out CompileSource[] files,
      out PluginIcon icon
    )
    {
      rhp = null;
      rui = null;
      files = null;

      RhinoCode.Logger.Debug("Creating Rhino plugin project");

      Rhino3DProject project = m_buildInfo.Project.CreateRhinoProject();

      Rhino3DCommand[] commands = m_buildInfo.Project.GetCommands().ToArray();
      Rhino3DCommand[] visibleCommands = m_buildInfo.Project.GetVisibleCommands().ToArray();

      // The toolbar count adds one for an SVG project icon, so 2 visible commands plus an SVG
      // light icon give 3, and 0 visible commands with an SVG icon still give 1, which lets the
      // toolbar be generated with no command buttons.
      int visibleCount = visibleCommands.Count();
      if (m_buildInfo.Project.Identity.Image.HasImage)
      {
        if (m_buildInfo.Project.Identity.Image.Light is Svg)
          visibleCount++;
      }

      if (commands.Any())
      {
        RhinoCode.Logger.Debug($"Rhino toolbar commands count: {commands.Length}");
        RhinoCode.Logger.Debug("Generating Rhino plugin sources");

        // This single flag selects the template family for the plugin class, the library or
        // interop source, every command class and the toolbar format, so all generated parts stay
        // consistent with one another.
        bool legacy = Rhino3DProject.IsLegacyHost(m_buildInfo.Target.Host);
        List<CompileSource> sources = new List<CompileSource>
        {
          GenerateAssemblySource(),
          GeneratePluginSource(project, legacy)
        };

        // Legacy hosts get the ProjectLibs.cs template unchanged, while newer hosts get the
        // interop template instead; exactly one of the two is ever added.
        if (legacy)
        {
          RhinoCode.Logger.Debug("Generating source for embedded libraries");

          string source = GetTemplateSource("ProjectLibs.cs");
          sources.Add(new CompileSource(source, "ProjectLibs.cs"));
        }
        else
          sources.Add(GeneratePluginInteropSource());

        foreach (Rhino3DCommand command in commands)
          sources.Add(GenerateCommandSource(command, legacy));

        // The boolean result is ignored; only the out value matters, and it is null when no
        // toolbar was built.
        if(legacy)
          TryGenerateToolbar_Legacy(visibleCommands, visibleCount, out rui);
        else
          TryGenerateToolbar(visibleCommands, visibleCount, out rui);

        // CompilePlugin is called before the .csproj source is added, so the project file is kept
        // out of the compiled inputs; the icon out parameter is assigned only here.
        rhp = new BuildFile(AssemblyName + ".rhp", CompilePlugin(AssemblyName, sources, out icon).ToArray());

        sources.Add(GenerateCSProjSource());
        files = sources.ToArray();

        return;
      }

      throw new Exceptions.NoPluginContentException("There are no commands in this project");
    }

    /// <summary>
    /// Null publisher and identity fields become empty strings so that no placeholder is left
    /// behind; identity.Name is the one value used without that fallback.
    /// </summary>
    private CompileSource GenerateAssemblySource()
    {
      RhinoCode.Logger.Trace("Generating assembly info sources");

      string template = GetTemplateSource("AssemblyInfo.cs");

      Rhino3DProjectIdentity identity = m_buildInfo.Project.Identity;
      PublisherIdentity publisher = identity.Publisher;

      string source = template
        .Replace("[[DESCRIPTION-ADDRESS]]", publisher.Address ?? string.Empty)
        .Replace("[[DESCRIPTION-COUNTRY]]", publisher.Country ?? string.Empty)
        .Replace("[[DESCRIPTION-EMAIL]]", publisher.Email ?? string.Empty)
        .Replace("[[DESCRIPTION-PHONE]]", publisher.Phone ?? string.Empty)
        .Replace("[[DESCRIPTION-ORG]]", publisher.Company ?? string.Empty)
        .Replace("[[DESCRIPTION-WEBSITE]]", publisher.Url?.ToString() ?? string.Empty)
        .Replace("[[PLUGIN-UPDATE-URL]]", identity.Url?.ToString() ?? string.Empty)
        .Replace("[[PLUGIN-COPYRIGHT]]", identity.Copyright ?? string.Empty)
        .Replace("[[ASSEMBLY-UUID]]", AssemblyId.ToString())
        .Replace("[[ASSEMBLY-NAME]]", AssemblyName)
        .Replace("[[ASSEMBLY-TITLE]]", AssemblyName);

      // The same version string fills the assembly version, file version and semantic version
      // placeholders, so all three always agree.
      string version = AssemblyVersion.ToString();
      source = source
        .Replace("[[ASSEMBLY-VERSION]]", version)
        .Replace("[[ASSEMBLY-FILEVERSION]]", version)
        .Replace("[[ASSEMBLY-SEMANTIC-VERSION]]", version)
        .Replace("[[ASSEMBLY-DESCRIPTION]]", identity.Description ?? string.Empty)
        .Replace("[[ASSEMBLY-PRODUCT]]", identity.Name)
        .Replace("[[ASSEMBLY-COMPANY]]", publisher.Company ?? string.Empty)
        .Replace("[[PLUGIN-COPYRIGHT]]", identity.Copyright ?? string.Empty);

      return new CompileSource(source, "AssemblyInfo.cs");
    }

    private CompileSource GeneratePluginInteropSource()
    {
      RhinoCode.Logger.Debug("Generating plugin interop sources");

      string source = GetTemplateSource("ProjectInterop.cs");

      return new CompileSource(source, "ProjectInterop.cs");
    }

    private CompileSource GeneratePluginSource(Rhino3DProject project, bool isLegacyTemplates)
    {
      RhinoCode.Logger.Debug("Generating command sources");

      string source = GetTemplateSource("ProjectPlugin.cs");
      if (isLegacyTemplates)
      {
        source = source
          .Replace("[[COPYRIGHT_MESSAGE]]", m_buildInfo.Project.Identity.Copyright ?? string.Empty);
      }
      else
      {
        source = source
          .Replace("[[PROJECT-UUID]]", m_buildInfo.Project.Id.ToString())
          .Replace("[[PROJECT-DATA]]", Rhino3DProject.EncryptProject(project))
          .Replace("[[COMMAND-RESULT-PARAM]]", "commandResult");
      }

      return new CompileSource(source, "ProjectPlugin.cs");
    }

    /// <summary>
    /// Modern hosts use one template for every command language. Legacy hosts choose a template by
    /// Python 2, RhinoScript or Grasshopper 1 and paste command.Text into it, and any other
    /// language throws ProjectBuildException.
    /// </summary>
    private CompileSource GenerateCommandSource(Rhino3DCommand command, bool isLegacyTemplates)
    {
      RhinoCode.Logger.Debug("Generating command source \"" + command.Title + "\"");

      string classTemplate;
      string classSource;
      if (!isLegacyTemplates)
      {
        RhinoCode.Logger.Debug(
          $"Generating Rhino {m_buildInfo.Target.Host.Version.Major} command source \"{command.Title}\""
        );

        classTemplate = "ProjectCommand.cs";
        classSource = GetTemplateSource(classTemplate);
      }
      else if (LanguageSpec.Python2.Matches(command.LanguageSpec))
      {
        RhinoCode.Logger.Debug("Generating Rhino 7 python command source \"" + command.Title + "\"");

        classTemplate = "ProjectCommand_Python.cs";
        classSource = GetTemplateSource(classTemplate);
        classSource = classSource.Replace("[[COMMAND-PYTHON-TEXT]]", command.Text);
      }

      else if (Rhino3DProjectCode.RhinoScriptSpec.Matches(command.LanguageSpec))
      {
        RhinoCode.Logger.Debug("Generating Rhino 7 rhinoscript command source \"" + command.Title + "\"");

        classTemplate = "ProjectCommand_RhinoScript.cs";
        classSource = GetTemplateSource(classTemplate);
        classSource = classSource.Replace("[[COMMAND-RHINOSCRIPT-TEXT]]", command.Text);
      }
      else if (command.IsGrasshopper1)
      {
        RhinoCode.Logger.Debug("Generating Rhino 7 grasshopper command source \"" + command.Title + "\"");

        classTemplate = "ProjectCommand_Grasshopper.cs";
        classSource = GetTemplateSource(classTemplate);

        // bool.ToString gives "True" or "False", so lowering it yields a valid C# literal; the
        // placeholder sits inside a comment so the template itself can still compile.
        classSource = classSource.Replace("/*[[COMMAND-GH-BINARY-SOURCE]]*/", command.IsBinarySource.ToString().ToLower());
        classSource = classSource.Replace("[[COMMAND-GH-DEFINITION-TEXT]]", command.Text);
      }
      else
      {
        string error = string.Format(
          Localization.LocalizeString("Unknown command language for command {0}", 5),
          command.Title
        );
        throw new ProjectBuildException(error);
      }

      // generate and encode class id
      string classId = command.Id.ToString().Substring(0, 8);

      // classId holds the first 8 characters of the Guid in its default format, so the id
      // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes "3f2504e0" and is substituted into the
      // comment-wrapped class name placeholder.
      classSource = classSource.Replace("[[COMMAND-ID]]", command.Id.ToString());
      classSource = classSource.Replace("/*[[COMMAND-CLASS]]*/", classId);
      classSource = classSource.Replace("[[COMMAND-NAME]]", command.Title);

      // Only the light variant of the help URL is written into the command class.
      classSource = classSource.Replace("[[COMMAND-HELPURL]]", command.HelpURL.Light.ToString());

      RhinoCode.Logger.Trace($"Command \"{command.Title}\" kind: {command.Kind}");
      // Every command runs as ScriptRunner. For example, TransparentAndHidden produces
      // "Rhino.Commands.Style.ScriptRunner | Rhino.Commands.Style.Transparent |
      // Rhino.Commands.Style.Hidden", while Normal and any unlisted kind add nothing.
      string style = "Rhino.Commands.Style.ScriptRunner";
      switch (command.Kind)
      {
        case Rhino3DCommandKind.Hidden:
          style += " | Rhino.Commands.Style.Hidden";
          break;

        case Rhino3DCommandKind.Transparent:
          style += " | Rhino.Commands.Style.Transparent";
          break;

        case Rhino3DCommandKind.TransparentAndHidden:
          style += " | Rhino.Commands.Style.Transparent | Rhino.Commands.Style.Hidden";
          break;

        case Rhino3DCommandKind.Normal:
        default: break;
      }

      classSource = classSource.Replace("/*[[COMMAND-STYLE]]*/", style);

      // generate and encode file name
      // ReSharper disable once StringLiteralTypo
      classTemplate = classTemplate.Replace(".cs", "_" + classId + ".cs");

      RhinoCode.Logger.Trace("Command \"" + command.Title + "\" class id: " + classTemplate);

      return new CompileSource(classSource, classTemplate);
    }

    /// <summary>
    /// Targets the host's major version, for example 8 for a Rhino 8 host, and reuses the assembly
    /// name and version from the compiled plugin.
    /// </summary>
    private CompileSource GenerateCSProjSource()
    {
      string source = GetTemplateSource("ProjectPlugin.csproj")
        .Replace("[[ASSEMBLY-NAME]]", AssemblyName)
        .Replace("[[ASSEMBLY-VERSION]]", AssemblyVersion.ToString())
        .Replace("[[RHINO-VERSION]]", m_buildInfo.Target.Host.Version.Major.ToString());

      string name = AssemblyName + ".csproj";

      RhinoCode.Logger.Trace("Rhino plugin project source name: " + name);

      return new CompileSource(source, name);
    }

    /// <summary>
    /// The project icon is added before the count check, but when the count is zero or less nothing
    /// is written and the method returns false with a null toolbar.
    /// </summary>
    private bool TryGenerateToolbar(Rhino3DCommand[] commands, int count, out BuildFile toolbar)
    {
      StringBuilder items = new StringBuilder();
      StringBuilder macro = new StringBuilder();
      SVGImages images = new SVGImages(this);

      string rui = AssemblyName + ".rui";

      RhinoCode.Logger.Trace("RUI file: " + rui);
      RhinoCode.Logger.Debug("Adding project icon to toolbar");

      images.TryAddImage(this, m_buildInfo.Project.Id, m_buildInfo.Project.Identity.Image);

      if (count <= 0)
      {
        RhinoCode.Logger.Debug("No commands in the toolbar. Skipping command toolbar buttons");

        toolbar = null;
        return false;
      }

      foreach (Rhino3DCommand command in commands)
      {
        RhinoCode.Logger.Debug("Prepare toolbar button definition for command \"" + command.Title + "\"");

        items.Append(PrepareToolbarButton(command));
        macro.Append(PrepareToolbarMacro(command, images));
      }

      // The base template receives the concatenated button, macro and SVG icon XML; the project
      // icon entry is always included when the project has an image.
      string source = PrepareToolbarBase();
      source = source.Replace("[[TOOLBAR-ITEMS]]", items.ToString());
      source = source.Replace("[[MACRO-ITEMS]]", macro.ToString());
      source = source.Replace("[[ICON-ITEMS]]", images.ToString());

      toolbar = new BuildFile(rui, Encoding.UTF8.GetBytes(source));
      return true;
    }

    /// <summary>
    /// Follows the same flow as TryGenerateToolbar, but the icons become indexed entries in small,
    /// normal and large bitmap strips, each with its own item list and base64 data.
    /// </summary>
    private bool TryGenerateToolbar_Legacy(Rhino3DCommand[] commands, int count, out BuildFile toolbar)
    {
      StringBuilder items = new StringBuilder();
      StringBuilder macro = new StringBuilder();
      PNGImages images = new PNGImages(this);

      string rui = AssemblyName + ".rui";

      RhinoCode.Logger.Trace("RUI file: " + rui);
      RhinoCode.Logger.Debug("Adding project icon to toolbar");

      images.TryAddImage(this, m_buildInfo.Project.Id, m_buildInfo.Project.Identity.Image);

      if (count <= 0)
      {
        RhinoCode.Logger.Debug("No commands in the toolbar. Skipping command toolbar buttons");

        toolbar = null;
        return false;
      }

      foreach (Rhino3DCommand command in commands)
      {
        RhinoCode.Logger.Debug("Prepare toolbar button definition for command \"" + command.Title + "\"");

        items.Append(PrepareToolbarButton(command));
        macro.Append(PrepareToolbarMacro(command, images));
      }

      string source = PrepareToolbarBase();
      source = source.Replace("[[TOOLBAR-ITEMS]]", items.ToString());
      source = source.Replace("[[MACRO-ITEMS]]", macro.ToString());
      source = source.Replace("[[SMALL-BITMAP-ITEMS]]", images.S.GetItems());
      source = source.Replace("[[SMALL-BITMAP-DATA]]", images.S.GetItemsData());
      source = source.Replace("[[NORMAL-BITMAP-ITEMS]]", images.N.GetItems());
      source = source.Replace("[[NORMAL-BITMAP-DATA]]", images.N.GetItemsData());
      source = source.Replace("[[LARGE-BITMAP-ITEMS]]", images.L.GetItems());
      source = source.Replace("[[LARGE-BITMAP-DATA]]", images.L.GetItemsData());

      toolbar = new BuildFile(rui, Encoding.UTF8.GetBytes(source));
      return true;
    }

    /// <summary>
    /// One AssemblyId value fills the RUI, plugin, toolbar, group, group item and icon ids, and
    /// AssemblyName fills every title.
    /// </summary>
    private string PrepareToolbarBase()
    {
      string id = AssemblyId.ToString();

      string source = GetTemplateSource("Toolbar.Plugin.xml")
        .Replace("[[RUI-ID]]", id)

        .Replace("[[PLUGIN-ID]]", id)

        .Replace("[[TOOLBAR-ID]]", id)

        .Replace("[[TOOLBAR-GROUP-ID]]", id)

        .Replace("[[TOOLBAR-GROUP-ITEM-ID]]", id)

        .Replace("[[TOOLBAR-TITLE]]", AssemblyName)

        .Replace("[[TOOLBAR-GROUP-TITLE]]", AssemblyName)

        .Replace("[[TOOLBAR-GROUP-ITEM-TITLE]]", AssemblyName)

        .Replace("[[TOOLBAR-ICON-ID]]", id);

      return source;
    }

    /// <summary>
    /// The button's macro id is the command id, the same value PrepareToolbarMacro uses as the
    /// macro item id, which is how a button is linked to its macro.
    /// </summary>
    private string PrepareToolbarButton(Rhino3DProjectCode code)
    {
      return GetTemplateSource("Toolbar.ToolbarItem.xml")
        .Replace("[[TOOLBAR-ITEM-ID]]", code.Id.ToString())
        .Replace("[[TOOLBAR-ITEM-TITLE]]", code.Title)
        .Replace("[[TOOLBAR-ITEM-MACRO-ID]]", code.Id.ToString());
    }

    private string PrepareToolbarMacro(Rhino3DCommand code, ITryAddImage images)
    {
      string source = GetTemplateSource("Toolbar.MacroItem.xml");

      source = source.Replace("[[MACRO-ITEM-ID]]", code.Id.ToString());

      source = source.Replace("[[MACRO-ITEM-TITLE]]", "Macro." + code.Title);
      source = source.Replace("[[MACRO-ITEM-TOOLTIP]]", code.Title);
      source = source.Replace("[[MACRO-ITEM-HELP]]", code.Title);

      source = source.Replace("[[MACRO-ITEM-BUTTON-TEXT]]", code.Title);
      source = source.Replace("[[MACRO-ITEM-MENU-TEXT]]", code.Title);

      // The macro runs the command by its title with the "! _" prefix that Rhino macros use to
      // cancel any running command first.
      source = source.Replace("[[MACRO-ITEM-SCRIPT]]", "! _" + code.Title);

      // When no icon was recorded, Guid.Empty is written as the icon id, so the macro refers to no
      // icon.
      if (images.TryAddImage(this, code))
      {
        RhinoCode.Logger.Trace($"Toolbar button icon for command \"{code.Title}\": {code.Id}");
        source = source.Replace("[[MACRO-ITEM-ICON-ID]]", code.Id.ToString());
      }
      else source = source.Replace("[[MACRO-ITEM-ICON-ID]]", Guid.Empty.ToString());

      return source;
    }

    // ReSharper disable once InconsistentNaming
    private sealed class SVGImages : ITryAddImage
    {
      private readonly string _template;
      private readonly BuildInfo _buildInfo;
      private readonly StringBuilder _xml = new StringBuilder();

      public SVGImages(PluginBuilder builder)
      {
        _buildInfo = builder.m_buildInfo;
        _template = builder.GetTemplateSource("Toolbar.IconItem.xml");
      }

      /// <summary>
      /// Returns false only when the set has no image. A variant that is not an Svg becomes an
      /// empty string, so a set with only a light SVG still yields an entry with an empty dark
      /// icon.
      /// </summary>
      public bool TryAddImage(PluginBuilder builder, Guid id, ImageSet image)
      {
        if (!image.HasImage)
          return false;

        string source = _template;
        source = source.Replace("[[TOOLBAR-ICON-ID]]", id.ToString());
        source = source.Replace("[[TOOLBAR-ITEM-ICON-LIGHT-SVG]]", image.Light is Svg light ? light.SvgData : string.Empty);
        source = source.Replace("[[TOOLBAR-ITEM-ICON-DARK-SVG]]", image.Dark is Svg dark ? dark.SvgData : string.Empty);
        _xml.AppendLine(source);

        return true;
      }

      /// <summary>
      /// A command without its own image falls back to the language icon for the target host
      /// version when one exists; otherwise the empty image makes the other overload return false.
      /// </summary>
      public bool TryAddImage(PluginBuilder builder, Rhino3DCommand command)
      {
        ImageSet image = command.Image;
        if (!image.HasImage && Rhino3DProject.TryGetLanguageIcon(_buildInfo.Target.Host.Version, command.LanguageSpec, out SvgSet icon))
          image = icon;

        return TryAddImage(builder, command.Id, image);
      }

      /// <summary>
      /// AppendLine leaves a trailing newline after the last entry, and TrimEnd removes it before
      /// the text is placed into the template.
      /// </summary>
      public override string ToString()
      {
        return _xml.ToString().TrimEnd();
      }
    }

    private sealed class PNGImages : ITryAddImage
    {
      /// <summary>
      /// Holds the project's toolbar bitmap set; index lookups use only its light variant.
      /// </summary>
      private readonly ILegacyBitmapSet _set;

      /// <summary>
      /// Represents one bitmap size. It collects XML items that map an id to a position in the
      /// strip and encodes the strip data supplied by the matching ILegacyBitmapSection.
      /// </summary>
      public sealed class Section
      {
        private readonly int _size;
        private readonly PluginBuilder _builder;
        private readonly ILegacyBitmapSection _section;
        private readonly string _template;

        private readonly StringBuilder _items = new StringBuilder();

        public Section(int size, PluginBuilder builder, ILegacyBitmapSection section)
        {
          _size = size;
          _builder = builder;
          _section = section;
          _template = builder.GetTemplateSource("Toolbar.BitmapItem.xml");
        }

        /// <summary>
        /// The index is the image's position within the strip, and the same id and index pair is
        /// added to each size section.
        /// </summary>
        public void AddImage(Guid id, int index)
        {
          string source = _template;
          source = source.Replace("[[BITMAP-ITEM-ID]]", id.ToString());
          source = source.Replace("[[BITMAP-ITEM-INDEX]]", index.ToString());
          _items.AppendLine(source);
        }

        public string GetItems()
        {
          return _items.ToString().TrimEnd();
        }

        /// <summary>
        /// Encodes the whole section's data, not just the images added through AddImage.
        /// </summary>
        public string GetItemsData()
        {
          return Convert.ToBase64String(
            _section.GetData()
          );
        }
      }
      public Section S { get; }
      public Section N { get; }
      public Section L { get; }

      public PNGImages(PluginBuilder builder)
      {
        _set = builder.m_buildInfo.Project.Identity.Image.ToolbarIcons;

        Rhino3DProjectIdentityImageSet image = builder.m_buildInfo.Project.Identity.Image;
        // All three sections read from the light variant of the toolbar icons.
        S = new Section(LegacyBitmapGroup<ILegacyBitmapSection>.Size_S, builder, image.ToolbarIcons.Light.S);
        N = new Section(LegacyBitmapGroup<ILegacyBitmapSection>.Size_N, builder, image.ToolbarIcons.Light.N);
        L = new Section(LegacyBitmapGroup<ILegacyBitmapSection>.Size_L, builder, image.ToolbarIcons.Light.L);
      }

      // Only support light icons!
      public bool TryAddImage(PluginBuilder builder, Guid id, ImageSet a)
      {
        // The ImageSet argument is ignored: an id produces an entry only when the light bitmap set
        // already holds an index for it. That index is then added to all three sizes, keeping the
        // small, normal and large strips aligned.
        if (!_set.Light.TryGetIndex(id, out int i))
          return false;

        S.AddImage(id, i);
        N.AddImage(id, i);
        L.AddImage(id, i);

        return true;
      }

      /// <summary>
      /// Unlike SVGImages, there is no fallback to a language icon here, since the result depends
      /// only on whether the command id is indexed.
      /// </summary>
      public bool TryAddImage(PluginBuilder builder, Rhino3DCommand command)
      {
        return TryAddImage(builder, command.Id, command.Image);
      }
    }

    // ReSharper disable once InconsistentNaming
    private interface ITryAddImage
    {
      /// <summary>
      /// Implementations return true only when they recorded an icon under the given id, so callers
      /// may then refer to that id as an icon id.
      /// </summary>
      public bool TryAddImage(PluginBuilder builder, Guid id, ImageSet image);

      public bool TryAddImage(PluginBuilder builder, Rhino3DCommand command);
    }
  }
}
