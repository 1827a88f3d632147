/*
 * Builds a Grasshopper plugin assembly (.gha) from a project's component scripts by filling text
 * templates and compiling the results. The constructor keeps every script whose exposure is not
 * Excluded. TryBuild then gathers template-based sources: assembly info, interop, the plugin
 * class, Rhino 7 legacy and base classes, and one source per eligible component. It compiles them
 * all, then appends a .csproj that is returned to the caller but never compiled. Templates are
 * filled by plain string replacement of bracketed placeholders, and the target's major version (7
 * or 8) decides which templates and payloads are used.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Text.Json;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Server;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.Analysis;
using RhinoCodePlatform.Rhino3D.Editors;
using RhinoCodePlatform.Rhino3D.Geometry;
using RhinoCodePlatform.Rhino3D.GH;
using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Projects.Grasshopper;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  sealed class PluginBuilder_Grasshopper1 : BaseBuilder
  {
    #region (static) Serialization

    public static string Serialize(IGrasshopper1Script script)
    {
      // The JSON is base64-encoded so it can sit inside a generated C# string literal without
      // escaping; for Rhino 8 it fills [[COMPONENT-DATA]] in GenerateComponentSource.
      return RhinoCodeJson.Serialize(script).ToBase64();
    }
    public static IGrasshopper1Script? Deserialize(string serialized)
    {
      // Reverses Serialize: base64 text is decoded to JSON, then read back as a script.
      return RhinoCodeJson.Deserialize<IGrasshopper1Script>(serialized.StringFromBase64Chars());
    }

    #endregion

    public override string Name { get; }

    public string AssemblyName { get; }

    private readonly Rhino3DProject _plugin;
    /// <summary>
    /// The constructor replaces this value, so the empty array is only an initial value.
    /// </summary>
    private readonly IGrasshopper1Script[] _scripts = Array.Empty<IGrasshopper1Script>();

    // building grasshopper plugins vending the selected scripts
    public PluginBuilder_Grasshopper1(BuildInfo buildInfo, Rhino3DProject project) : base(buildInfo)
    {
      Name = buildInfo.Identity.Name;
      // For a project named "Tools", the assembly is "Tools.GH", while TryBuild names the output
      // file "Tools.gha" after Name.
      AssemblyName = buildInfo.Identity.Name + ".GH";
      _plugin = project.MakeGH1PluginProject();
      // Excluded scripts are dropped here, so they never produce a component source.
      _scripts = project.GetComponentScripts().
        OfType<IGrasshopper1Script>().
        Where(s => s.Exposure != ScriptExposure.Excluded).
        ToArray();
    }

    public bool TryBuild(out BuildFile? gha, out CompileSource[]? files)
    {
      // With no eligible scripts nothing is compiled; both outputs are null and the caller gets
      // false.
      if (!_scripts.Any())
      {
        gha = null;
        files = null;
        return false;
      }

      var srcs = new List<CompileSource>
      {
        GenerateAssemblySource(),
        GeneratePluginInteropSource(),
        GeneratePluginSource(),
      };
      srcs.AddRange(GenerateLegacySources());

      // Rhino 7 targets also need the shared component base class and library helpers compiled
      // into the same assembly.
      if (m_bi.Target.AppVersion.Major == 7)
      {
        var baseCodeSrc = GetTemplateSource("ProjectComponent_Base.cs");
        srcs.Add(new(baseCodeSrc, "ProjectComponent_Base.cs"));

        var projLibSrc = GetTemplateSource("ProjectLibs.cs");
        srcs.Add(new(projLibSrc, "ProjectLibs.cs"));
      }

      foreach (var component in _scripts)
      {
        // On any target other than Rhino 7 every script becomes a component. On Rhino 7 only
        // scripts whose language matches Python 2 do; the rest are left out of the assembly.
        bool isGh1Python_On_GH1 = m_bi.Target.AppVersion.Major != 7 ||
          LanguageSpec.Python2.Matches(component.LanguageSpec);

        if (isGh1Python_On_GH1)
        {
          srcs.Add(GenerateComponentSource(component));
        }
      }

      // build the gha

      gha = new BuildFile(Name + ".gha", CompilePlugin(AssemblyName, srcs).ToArray());

      // add project file after the build
      srcs.Add(GenerateCSProjSource());

      // The returned file list includes the .csproj added after compilation, so it is written out
      // alongside the sources but was not part of the compiled set.
      files = srcs.ToArray();
      return true;
    }

    private CompileSource GenerateAssemblySource()
    {
      string sourceTemplate = GetTemplateSource("AssemblyInfo.cs");
      // Optional publisher and identity fields that are null become empty strings. The same
      // version string fills the assembly version, file version and semantic version placeholders.
      string sourceCode = sourceTemplate.
        Replace("[[DESCRIPTION-ADDRESS]]", m_bi.Publisher.Address ?? string.Empty).
        Replace("[[DESCRIPTION-COUNTRY]]", m_bi.Publisher.Country ?? string.Empty).
        Replace("[[DESCRIPTION-EMAIL]]", m_bi.Publisher.Email ?? string.Empty).
        Replace("[[DESCRIPTION-PHONE]]", m_bi.Publisher.Phone ?? string.Empty).
        Replace("[[DESCRIPTION-ORG]]", m_bi.Publisher.Company ?? string.Empty).
        Replace("[[DESCRIPTION-WEBSITE]]", m_bi.Publisher.Url?.ToString() ?? string.Empty).
        Replace("[[PLUGIN-UPDATE-URL]]", m_bi.Identity.Url?.ToString() ?? string.Empty).
        Replace("[[PLUGIN-COPYRIGHT]]", m_bi.Identity.Copyright ?? string.Empty).
        Replace("[[ASSEMBLY-UUID]]", m_bi.Id.ToString()).
        Replace("[[ASSEMBLY-VERSION]]", m_bi.Version.ToString()).
        Replace("[[ASSEMBLY-FILEVERSION]]", m_bi.Version.ToString()).
        Replace("[[ASSEMBLY-SEMANTIC-VERSION]]", m_bi.Version.ToString()).
        Replace("[[ASSEMBLY-NAME]]", AssemblyName).
        Replace("[[ASSEMBLY-TITLE]]", m_bi.Identity.Name ?? string.Empty).
        Replace("[[ASSEMBLY-DESCRIPTION]]", m_bi.Identity.Description ?? string.Empty).
        Replace("[[ASSEMBLY-PRODUCT]]", m_bi.Identity.Name).
        Replace("[[ASSEMBLY-COMPANY]]", m_bi.Publisher.Company ?? string.Empty).
        Replace("[[PLUGIN-COPYRIGHT]]", m_bi.Identity.Copyright ?? string.Empty);
      return new CompileSource(sourceCode, "AssemblyInfo.cs");
    }

    private CompileSource GeneratePluginInteropSource()
    {
      var templateSource = GetTemplateSource("ProjectInterop.cs");
      return new CompileSource(templateSource, "ProjectInterop.cs");
    }

    private CompileSource GeneratePluginSource()
    {
      string source = GetTemplateSource("ProjectPlugin_Grasshopper.cs");
      source = source.Replace("[[ASSEMBLY-UUID]]", m_bi.Id.ToString());
      source = source.Replace("[[ASSEMBLY-VERSION]]", m_bi.Version.ToString());
      source = source.Replace("[[ASSEMBLY-NAME]]", AssemblyName);
      source = source.Replace("[[ASSEMBLY-DESCRIPTION]]", m_bi.Identity.Description ?? string.Empty);
      source = source.Replace("[[ASSEMBLY-AUTHOR-NAME]]", m_bi.Publisher.Name ?? string.Empty);
      source = source.Replace("[[ASSEMBLY-AUTHOR-EMAIL]]", m_bi.Publisher.Email ?? string.Empty);
      source = source.Replace("[[ASSEMBLY-CATEGORY]]", m_bi.Identity.Name);
      // Only Rhino 8 templates embed the serialized project, keyed by the build id.
      if (m_bi.Target.AppVersion.Major == 8)
      {
        source = source.Replace("[[PROJECT-UUID]]", m_bi.Id.ToString());
        source = source.Replace("[[PROJECT-DATA]]", Rhino3DProject.Serialize(_plugin));
      }
      // Rhino 8 embeds the whole image as base64 JSON. Rhino 7 instead needs raster PNG icons, for
      // both the assembly and its category.
      if (m_bi.Identity.Image.HasImage)
      {
        if (m_bi.Target.AppVersion.Major == 8)
        {
          string data = RhinoCodeJson.Serialize(m_bi.Identity.Image);
          source = source.Replace("[[ASSEMBLY-ICON]]", data.ToBase64());
        }
        else if (m_bi.Target.AppVersion.Major == 7)
        {
          // On Rhino 7 only an SVG light image can be rasterized. Otherwise the source is returned
          // with its icon placeholders left as they are.
          if (m_bi.Identity.Image.Light is not Svg svg)
            return new CompileSource(source, "ProjectPlugin_Grasshopper.cs");

          // Each bitmap is saved as PNG into memory and inserted as base64 text.
          var gh1assIcon = Rhino3DProjectServer.GetGH1AssemblyIcon(svg);
          using (var ms = new MemoryStream())
          {
            gh1assIcon.Save(ms, ImageFormat.Png);
            source = source.Replace("[[ASSEMBLY-ICON]]", Convert.ToBase64String(ms.ToArray()));
          }
          var gh1CatIcon = Rhino3DProjectServer.GetGH1CategoryIcon(svg);
          using (var ms = new MemoryStream())
          {
            gh1CatIcon.Save(ms, ImageFormat.Png);
            source = source.Replace("[[ASSEMBLY-CATEGORY-ICON]]", Convert.ToBase64String(ms.ToArray()));
          }

        }
      }
      return new CompileSource(source, "ProjectPlugin_Grasshopper.cs");
    }

    private IEnumerable<CompileSource> GenerateLegacySources()
    {
      // For targets other than Rhino 7 this yields nothing, so AddRange in TryBuild adds no
      // sources.
      if (m_bi.Target.AppVersion.Major == 7)
      {
        string[] legacyClasses =
        {
          "Legacy.NotSupportedInGHException.cs",
          "Legacy.ProxyDocument.cs",
          "Legacy.ProxyObjectTable.cs",
          "Legacy.ProxyRhinoObject.cs",
          "Legacy.ProxyViewTable.cs",
          "Legacy.ScriptEnv.cs",
        };

        foreach (var cls in legacyClasses)
        {
          string legacySource = GetTemplateSource(cls);
          // The dotted template name maps to a subfolder path, e.g. "Legacy.ScriptEnv.cs" becomes
          // "Legacy/ScriptEnv.cs".
          yield return new CompileSource(legacySource, $"Legacy/{cls.Replace("Legacy.", string.Empty)}");
        }
      }
    }

    private CompileSource GenerateComponentSource(IGrasshopper1Script component)
    {
      // Emits one registration line per parameter. The parameter class name is taken from the
      // runtime type of CreateParameter(7). Text values pass through EscapeLiteral so they stay
      // valid C# string literals. Access is written as an integer cast to GH_ParamAccess.
      void appendParam(StringBuilder r, ScriptParam p)
      {
        string paramType = p.CreateParameter(7).GetType().Name;
        r.Append("\t\t\tpm.AddParameter(new ");
        r.Append(paramType);
        r.Append("(), \"");
        r.Append(EscapeLiteral(p.Name));
        r.Append("\", \"");
        r.Append(EscapeLiteral(p.PrettyName));
        r.Append("\", \"");
        r.Append(EscapeLiteral(p.Description));
        r.Append("\", (GH_ParamAccess)");
        r.Append((int)p.Access);
        r.Append(");");
        r.AppendLine();
      }

      string filename = string.Empty;
      string sourceTemplate = string.Empty;
      // Rhino 8 embeds the full serialized script, while Rhino 7 embeds only the script text plus
      // generated parameter code. For any other major version, both filename and template stay
      // empty.
      if (m_bi.Target.AppVersion.Major == 8)
      {
        filename = "ProjectComponent.cs";
        sourceTemplate = GetTemplateSource(filename);
        sourceTemplate = sourceTemplate.Replace("[[COMPONENT-DATA]]", Serialize(component));
      }
      else if (m_bi.Target.AppVersion.Major == 7)
      {
        filename = "ProjectComponent_Python.cs";
        sourceTemplate = GetTemplateSource(filename);

        sourceTemplate = sourceTemplate.Replace("[[COMPONENT-DATA]]", component.Text.ToBase64());

        var inputSb = new StringBuilder();
        // Hidden inputs are not registered, but every output is.
        foreach (var param in component.Inputs.Where(sp => !sp.IsHidden))
        {
          appendParam(inputSb, param);
        }
        // TrimEnd drops the trailing newline from the last appended line so the placeholder's
        // surrounding layout is kept.
        sourceTemplate = sourceTemplate.Replace("/*[[COMPONENT-INPUTS]]*/", inputSb.ToString().TrimEnd());
        var outputSb = new StringBuilder();
        foreach (var param in component.Outputs)
        {
          appendParam(outputSb, param);
        }
        sourceTemplate = sourceTemplate.Replace("/*[[COMPONENT-OUTPUTS]]*/", outputSb.ToString().TrimEnd());
      }

      var exposure = Grasshopper1Script.ConvertToGHExposure(component.Exposure);
      var obsolete = component.Exposure == ScriptExposure.Excluded || component.Exposure == ScriptExposure.Legacy;

      sourceTemplate = sourceTemplate.Replace("[[COMPONENT-ID]]", component.Id.ToString());
      // The class name suffix is the first 8 characters of the id's default string form, e.g. id
      // 1b4e28ba-2fa1-11d2-883f-0016d3cca427 gives "1b4e28ba".
      sourceTemplate = sourceTemplate.Replace("/*[[COMPONENT-CLASS]]*/", component.Id.ToString().Substring(0, 8));
      sourceTemplate = sourceTemplate.Replace("/*[[COMPONENT-EXPOSURE]]*/", exposure.ToString());
      // bool.ToString gives "True"/"False", so it is lowercased to form a C# literal.
      sourceTemplate = sourceTemplate.Replace("/*[[COMPONENT-OBSOLETE]]*/", obsolete.ToString().ToLower());
      sourceTemplate = sourceTemplate.Replace("[[COMPONENT-NAME]]", EscapeLiteral(component.Title));
      sourceTemplate = sourceTemplate.Replace("[[COMPONENT-NICKNAME]]", EscapeLiteral(component.Nickname));
      sourceTemplate = sourceTemplate.Replace("[[COMPONENT-DESCRIPTION]]", EscapeLiteral(component.Description));
      sourceTemplate = sourceTemplate.Replace("[[COMPONENT-CATEGORY]]", EscapeLiteral(m_bi.Identity.Name));
      sourceTemplate = sourceTemplate.Replace("[[COMPONENT-SUBCATEGORY]]", EscapeLiteral(component.Group));

      return new CompileSource(sourceTemplate, filename);
    }

    /// <summary>
    /// Backslashes are doubled first so the backslashes added by later replacements are not doubled
    /// again. For example, a title of He said "hi" becomes He said \"hi\". Null or empty input
    /// gives an empty string.
    /// </summary>
    private static string EscapeLiteral(string? text)
    {
      if (string.IsNullOrEmpty(text))
        return string.Empty;
      return text.
        Replace("\\", "\\\\").
        Replace("\"", "\\\"").
        Replace("\r", "\\r").
        Replace("\n", "\\n").
        Replace("\t", "\\t");
    }

    private CompileSource GenerateCSProjSource()
    {
      var csProjSourceTemplate = GetTemplateSource("ProjectPlugin_Grasshopper.csproj");
      // Rhino and Grasshopper versions are both filled with the target's major version number.
      var csProjSourceCode = csProjSourceTemplate.
        Replace("[[ASSEMBLY-NAME]]", AssemblyName).
        Replace("[[ASSEMBLY-VERSION]]", m_bi.Version.ToString()).
        Replace("[[[TARGET-NAME]]]", Name).
        Replace("[[CSHARP-VERSION]]", "4.7.0").
        Replace("[[RHINO-VERSION]]", m_bi.Target.AppVersion.Major.ToString()).
        Replace("[[GRASSHOPPER-VERSION]]", m_bi.Target.AppVersion.Major.ToString());
      // The file is named after the assembly, e.g. "Tools.GH.csproj". PluginSolution.AddProject
      // finds it by its .csproj suffix and uses its base name as the project folder.
      return new CompileSource(csProjSourceCode, $"{AssemblyName}.csproj");
    }
  }
}
