/*
 * Turns a project's Grasshopper component scripts into a compiled .gha plugin and the C# sources
 * behind it. Build walks every component document and gathers each script not marked excluded. It
 * then fills text templates: assembly info, the plugin class, either legacy proxy sources or one
 * interop source, a component base, and one class per script. Each template is a string whose
 * [[...]] placeholders are replaced with project identity, icon and script values, and component
 * texts are escaped with EscapeLiteral. The sources are compiled into the .gha, and only then is a
 * .csproj appended, so the returned files can also be written out as a standalone project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.Exceptions;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.Projects.Exceptions;
using RhinoCodePlatform.Projects.UI;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Registry;

namespace RhinoCodePlatform.Projects.Plugin
{
    internal sealed class PluginBuilder_Grasshopper1 : BaseBuilder
    {
        public PluginBuilder_Grasshopper1(BuildInfo buildInfo) : base(buildInfo)
        {
            // The suffix carries into every later use of AssemblyName: a base name of "Tools"
            // yields "Tools.Components.gha", a matching "Tools.Components.csproj" and the same
            // assembly title.
            AssemblyName += ".Components";
        }

        /// <summary>
        /// Callers get the .gha bytes, every generated source including the .csproj, and the icon
        /// resource from CompilePlugin; a project with no usable component script raises
        /// NoPluginContentException instead.
        /// </summary>
        public void Build(out BuildFile gha, out CompileSource[] files, out PluginIcon icon)
        {
            gha = null;
            files = null;
            RhinoCode.Logger.Debug("Creating Grasshopper plugin project");

            var project = m_buildInfo.Project.CreateGrasshopper1Project();

            // Only hosts 8.0 through 8.10 match: 8.9 gives true, 8.11 gives false, and a 7.x host
            // gives false because Major must be 8. On those hosts, documents that use legacy
            // RH_IN/RH_OUT group params are rejected.
            var isLegacyTemplates = m_buildInfo.Target.Host.Version is { Major: 8, Minor: < 11 };

            // Every script that will become a component, across all documents, in document order.
            var exists = new List<IScriptArchive>();
            foreach (var doc in m_buildInfo.Project.GetComponentSources())
            {
                RhinoCode.Logger.Debug($"Extracting components from grasshopper document @ {doc.Uri}");
                if (isLegacyTemplates && doc.HasLegacyGroupParams)
                {
                    throw new ProjectBuildException(string.Format(Localization.LocalizeString(@"Grasshopper legacy RH_IN/RH_OUT params are only supported on Rhino 8.11 or above (""{0}"")", 6), doc.Title));
                }

                try
                {
                    var supported = m_buildInfo.Project.GetSupportedComponentSpecs();
                    // Excluded scripts are dropped here, so the excluded value never reaches
                    // ConvertToGHExposure from this path.
                    foreach (var script in doc.GetScripts(supported).Where(s => s.Exposure != ScriptExposure.excluded))
                    {
                        RhinoCode.Logger.Debug($"Adding grasshopper component \"{script.Name}\"");
                        exists.Add(script);
                    }
                }
                catch (Exception ex) when (ex is InvalidScriptParameterVersion or InvalidScriptComponentVersion)
                {
                    throw new ProjectBuildException(string.Format(Localization.LocalizeString(@"Grasshopper file is saved on Rhino 8.9 or earlier. Please re-save the file in Rhino 8.11 or above (""{0}"")", 7), doc.Title));
                }
            }

            // An empty list means no document had an includable script, which ends the build with
            // NoPluginContentException rather than producing an empty plugin.
            if (exists.Any())
            {
                RhinoCode.Logger.Debug("Generating Grasshopper plugin sources");
                // This check is separate from the 8.x range test above and picks the template
                // family that every later step uses.
                var legacyTemplates = Rhino3DProject.IsLegacyHost(m_buildInfo.Target.Host);

                var sources = new List<CompileSource>
                {
                    GenerateAssemblySource(),
                    GeneratePluginSource(project, legacyTemplates),
                };

                // Legacy builds bundle the proxy sources plus ProjectLibs.cs; other builds take
                // the single interop source instead.
                if (legacyTemplates)
                {
                    sources.AddRange(GenerateLegacySources());

                    RhinoCode.Logger.Debug("Generating source for embedded libraries");
                    sources.Add(new CompileSource(GetTemplateSource("ProjectLibs.cs"), "ProjectLibs.cs"));
                }
                else
                {
                    sources.Add(GeneratePluginInteropSource());
                }

                sources.Add(new CompileSource(GetTemplateSource("ProjectComponent_Base.cs"), "ProjectComponent_Base.cs"));

                foreach (var script in exists)
                {
                    // With legacy templates only Python 2 scripts get a component class; scripts
                    // in other languages are collected but produce no source.
                    if (!legacyTemplates || LanguageSpec.Python2.Matches(script.LanguageSpec))
                    {
                        sources.Add(GenerateComponentSource(script, legacyTemplates));
                    }
                }

                // Compilation runs before the .csproj is added, so the project file is never
                // handed to the compiler but still reaches the returned files.
                gha = new BuildFile($"{AssemblyName}.gha", CompilePlugin(AssemblyName, sources, out icon).ToArray());

                // PluginSolution.AddProject looks for the .csproj entry to name the project
                // folder, so it has to be part of files.
                sources.Add(GenerateCSProjSource());
                files = sources.ToArray();
            }
            else
            {
                throw new NoPluginContentException("There are no components in this project");
            }
        }

        /// <summary>
        /// Fills AssemblyInfo.cs from the project identity and its publisher. Absent optional
        /// values become empty strings, and the single assembly version string fills all three
        /// version slots.
        /// </summary>
        private CompileSource GenerateAssemblySource()
        {
            RhinoCode.Logger.Trace("Generating assembly info sources");

            var template = GetTemplateSource("AssemblyInfo.cs");
            var identity = m_buildInfo.Project.Identity;
            var publisher = identity.Publisher;

            var content = template.Replace("[[DESCRIPTION-ADDRESS]]", publisher.Address ?? string.Empty)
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

            var version = AssemblyVersion.ToString();

            return new CompileSource(content
                    .Replace("[[ASSEMBLY-VERSION]]", version)
                    .Replace("[[ASSEMBLY-FILEVERSION]]", version)
                    .Replace("[[ASSEMBLY-SEMANTIC-VERSION]]", version)
                    .Replace("[[ASSEMBLY-DESCRIPTION]]", identity.Description ?? string.Empty)
                    .Replace("[[ASSEMBLY-PRODUCT]]", identity.Name)
                    .Replace("[[ASSEMBLY-COMPANY]]", identity.Publisher.Company ?? string.Empty)
                    .Replace("[[PLUGIN-COPYRIGHT]]", identity.Copyright ?? string.Empty)
                , "AssemblyInfo.cs");
        }

        /// <summary>
        /// The interop source is the template copied unchanged.
        /// </summary>
        private CompileSource GeneratePluginInteropSource()
        {
            RhinoCode.Logger.Debug("Generating plugin interop sources");
            return new CompileSource(GetTemplateSource("ProjectInterop.cs"), "ProjectInterop.cs");
        }

        /// <summary>
        /// Fills the plugin class template. The project id and encrypted project data are written
        /// only for non-legacy builds, and the category placeholder gets the project name, the same
        /// value each component's category receives.
        /// </summary>
        private CompileSource GeneratePluginSource(Rhino3DProject project, bool isLegacyTemplates)
        {
            RhinoCode.Logger.Debug("Generating Grasshopper plugin source");
            var template = GetTemplateSource("ProjectPlugin_Grasshopper.cs");

            var identity = m_buildInfo.Project.Identity;
            template = template.Replace("[[ASSEMBLY-UUID]]", AssemblyId.ToString());
            template = template.Replace("[[ASSEMBLY-NAME]]", AssemblyName);
            template = template.Replace("[[ASSEMBLY-VERSION]]", AssemblyVersion.ToString());
            template = template.Replace("[[ASSEMBLY-DESCRIPTION]]", identity.Description ?? string.Empty);
            template = template.Replace("[[ASSEMBLY-AUTHOR-NAME]]", identity.Publisher.Name ?? string.Empty);
            template = template.Replace("[[ASSEMBLY-AUTHOR-EMAIL]]", identity.Publisher.Email ?? string.Empty);
            template = template.Replace("[[ASSEMBLY-CATEGORY]]", identity.Name);

            if (!isLegacyTemplates)
            {
                template = template.Replace("[[PROJECT-UUID]]", m_buildInfo.Project.Id.ToString());
                template = template.Replace("[[PROJECT-DATA]]", Rhino3DProject.EncryptProject(project));
            }

            // Icon placeholders are replaced only when a Light image exists; otherwise the
            // template text stays as written.
            var icon = identity.Image.ProjectIcon;
            if (icon.HasImage && icon.Light is { } bmpIcProject)
            {
                template = template.Replace("[[ASSEMBLY-ICON]]", Rhino3DProject.EncryptData(bmpIcProject.Bytes));
            }

            var categoryIcon = identity.Image.CategoryIcon;
            if (categoryIcon.HasImage && categoryIcon.Light is { } catIcon)
            {
                template = template.Replace("[[ASSEMBLY-CATEGORY-ICON]]", Rhino3DProject.EncryptData(catIcon.Bytes));
            }

            return new CompileSource(template, "ProjectPlugin_Grasshopper.cs");
        }

        /// <summary>
        /// Produced lazily. Each template name "Legacy.X.cs" maps to output path "Legacy/X.cs", so
        /// "Legacy.ScriptEnv.cs" becomes "Legacy/ScriptEnv.cs".
        /// </summary>
        private IEnumerable<CompileSource> GenerateLegacySources()
        {
            RhinoCode.Logger.Debug("Generating legacy source for Rhino 7 Grasshopper plugin");
            foreach (var legacySource in new[] {
                "Legacy.NotSupportedInGHException.cs",
                "Legacy.ProxyDocument.cs",
                "Legacy.ProxyObjectTable.cs",
                "Legacy.ProxyRhinoObject.cs",
                "Legacy.ProxyViewTable.cs",
                "Legacy.ScriptEnv.cs"
            })
            {
                RhinoCode.Logger.Trace($@"Generating legacy source ""{legacySource}""");
                var content = GetTemplateSource(legacySource);
                yield return new CompileSource(content, $"Legacy/{legacySource.Replace("Legacy.", string.Empty)}");
            }
        }

        /// <summary>
        /// Builds one component class from a per-kind template. Non-legacy builds embed the
        /// encrypted serialized script and choose the contextual or plain template. Legacy builds
        /// embed the encrypted script text in the Python template and spell out every input and
        /// output parameter as code.
        /// </summary>
        private CompileSource GenerateComponentSource(IScriptArchive script, bool isLegacyTemplates)
        {
            // Writes one AddParameter call, such as pm.AddParameter(new Param_GenericObject(),
            // "x", "X", "first value", (GH_ParamAccess)0); with the access enum written as its
            // integer value.
            void appendParam(StringBuilder sb, IScriptParameter prm)
            {
                // A missing converter maps to Guid.Empty, which skips the Rhino 7 check below and
                // falls through to the generic parameter.
                var converter = prm.Converter?.Id.Id ?? Guid.Empty;
                // A converter that is not a Rhino 7 hint aborts the whole plugin build.
                if (converter != Guid.Empty && !GH_ArchiveIO.IsRhino7Hint(converter))
                {
                    RhinoCode.Logger.Error($"Parameter {prm.VariableName} input type is not supported for \"{script.Name}\" in Rhino 7");
                    throw new ProjectBuildException(string.Format(Localization.LocalizeString(@"Input ""{0}"" of ""{1}"" is not supported in Rhino 7", 8), prm.VariableName, script.Name));
                }

                sb.Append("\t\t\tpm.AddParameter(");
                // Converters outside InAnyConverter are emitted by id and created at load time
                // through the Grasshopper component server; the rest use a generic object
                // parameter.
                if (prm.Converter != null && !GH_ArchiveIO.InAnyConverter(converter))
                {
                    sb.Append("(IGH_Param)Grasshopper.Instances.ComponentServer.EmitObject(new Guid(\"");
                    sb.Append(converter);
                    sb.Append("\")), \"");
                }
                else
                {
                    sb.Append("new Param_GenericObject(), \"");
                }
                sb.Append(EscapeLiteral(prm.VariableName));
                sb.Append("\", \"");
                sb.Append(EscapeLiteral(prm.PrettyName));
                sb.Append("\", \"");
                sb.Append(EscapeLiteral(prm.Description));
                sb.Append("\", (GH_ParamAccess)");
                sb.Append((int)prm.Access);
                sb.Append(");");
                sb.AppendLine();
            }
            RhinoCode.Logger.Debug($@"Generating Rhino {m_buildInfo.Target.Host.Version.Major} component source ""{script.Name}""");
            string contextual;
            string id;
            if (!isLegacyTemplates)
            {
                contextual = script.IsContextual ? "ProjectComponentCTX.cs" : "ProjectComponent.cs";
                id = Rhino3DProject.EncryptProject(new ComponentData(script));

                if (script.IsContextual)
                {
                    RhinoCode.Logger.Debug($@"Component ""{script.Name}"" is contextual");
                }
                else
                {
                    RhinoCode.Logger.Debug($@"Component ""{script.Name}"" is script");
                }
            }
            else
            {
                contextual = "ProjectComponent_Python.cs";
                // Legacy components carry the raw script text rather than the serialized archive.
                id = Rhino3DProject.Encrypt(script.Text);
            }

            var content = GetTemplateSource(contextual);
            content = content.Replace("[[COMPONENT-DATA]]", id);

            if (isLegacyTemplates)
            {
                var inputs = new StringBuilder();
                foreach (var input in script.Inputs)
                {
                    appendParam(inputs, input);
                }

                // TrimEnd drops the newline after the last AddParameter line, so the placeholder's
                // line keeps its own layout.
                content = content.Replace("/*[[COMPONENT-INPUTS]]*/", inputs.ToString().TrimEnd());

                var outputs = new StringBuilder();
                foreach (var output in script.Outputs)
                {
                    appendParam(outputs, output);
                }

                content = content.Replace("/*[[COMPONENT-OUTPUTS]]*/", outputs.ToString().TrimEnd());
            }

            var i = m_buildInfo.Project.Identity;
            var projIcon = i.Image.ProjectIcon;
            // The icon falls back in order: the script's rendered image, then the project icon,
            // then the host's default icon for the script language. If none is found, the
            // placeholder is left in place.
            var scriptIcon = script.Image.Rendered;
            if (scriptIcon.HasImage && scriptIcon.Light is { } bmpIcScript)
            {
                content = content.Replace("[[COMPONENT-ICON]]", Rhino3DProject.EncryptData(bmpIcScript.Bytes));
            }
            else if (projIcon.HasImage && projIcon.Light is { } bmpIcProject)
            {
                content = content.Replace("[[COMPONENT-ICON]]", Rhino3DProject.EncryptData(bmpIcProject.Bytes));
            }
            else
            {
                if (Rhino3DProject.TryGetLanguageIcon(m_buildInfo.Target.Host.Version, script.LanguageSpec, out Bitmap bmpIcDefault))
                {
                    content = content.Replace("[[COMPONENT-ICON]]", Rhino3DProject.EncryptData(bmpIcDefault.Bytes));
                }
            }

            var exposure = ConvertToGHExposure(script.Exposure);
            // Obscure and hidden components are flagged obsolete; the bool is lowered to "true" or
            // "false" so it reads as a valid C# literal.
            var isObsolete = script.Exposure == ScriptExposure.obscure || script.Exposure == ScriptExposure.hidden;
            // A GUID's default text form starts with eight hex digits, so an id of
            // 3f2504e0-4f89-... gives "3f2504e0", used as both the class-name and the file-name
            // suffix.
            var scriptId = script.Id.ToString().Substring(0, 8);

            content = content.Replace("[[COMPONENT-ID]]", script.Id.ToString());
            content = content.Replace("/*[[COMPONENT-CLASS]]*/", scriptId);
            content = content.Replace("/*[[COMPONENT-EXPOSURE]]*/", exposure);
            content = content.Replace("/*[[COMPONENT-OBSOLETE]]*/", isObsolete.ToString().ToLower());
            content = content.Replace("[[COMPONENT-NAME]]", EscapeLiteral(script.Name));
            content = content.Replace("[[COMPONENT-NICKNAME]]", EscapeLiteral(script.NickName));
            content = content.Replace("[[COMPONENT-DESCRIPTION]]", EscapeLiteral(script.Description));
            content = content.Replace("[[COMPONENT-CATEGORY]]", EscapeLiteral(i.Name));
            content = content.Replace("[[COMPONENT-SUBCATEGORY]]", EscapeLiteral(script.SubCategory));

            // Gives each component its own file name, so ProjectComponent.cs becomes
            // ProjectComponent_3f2504e0.cs.
            contextual = contextual.Replace(".cs", "_" + scriptId + ".cs");
            RhinoCode.Logger.Trace($@"Command ""{script.Name}"" class id: {contextual}");

            return new CompileSource(content, contextual);
        }

        /// <summary>
        /// Project file for the generated sources. The Rhino and Grasshopper version placeholders
        /// both take the host major version, for example 8 for an 8.11 host.
        /// </summary>
        private CompileSource GenerateCSProjSource()
        {
            var template = GetTemplateSource("ProjectPlugin_Grasshopper.csproj");
            template = template.Replace("[[ASSEMBLY-NAME]]", AssemblyName);
            template = template.Replace("[[ASSEMBLY-VERSION]]", AssemblyVersion.ToString());
            template = template.Replace("[[CSHARP-VERSION]]", "4.7.0");
            template = template.Replace("[[RHINO-VERSION]]", m_buildInfo.Target.Host.Version.Major.ToString());
            template = template.Replace("[[GRASSHOPPER-VERSION]]", m_buildInfo.Target.Host.Version.Major.ToString());
            
            var name = AssemblyName + ".csproj";
            RhinoCode.Logger.Trace("Grashopper plugin project source name: " + name);
            return new CompileSource(template, name);
        }

        /// <summary>
        /// The script data of a component: the script under the tag of its kind, as the project
        /// server reads a node-editor script back.
        /// </summary>
        private sealed class ComponentData : ScriptArchiveSerializer, Rhino.Runtime.Code.Serialization.ISerializable
        {
            /// <summary>
            /// Script written out by Write; the class is write-only, so Read throws.
            /// </summary>
            private readonly IScriptArchive _script;

            public ComponentData(IScriptArchive script) => _script = script;

            public void Write(Rhino.Runtime.Code.Serialization.IWriter writer) => TryWrite(writer, _script);

            public void Read(Rhino.Runtime.Code.Serialization.IReader reader) => throw new NotSupportedException();
        }

        /// <summary>
        /// Maps an exposure to the name written into the component template; any unlisted value,
        /// such as excluded, falls back to "primary".
        /// </summary>
        private static string ConvertToGHExposure(ScriptExposure exposure)
        {
            return exposure switch {
                ScriptExposure.obscure => "obscure",
                ScriptExposure.hidden => "hidden",
                ScriptExposure.primary => "primary",
                ScriptExposure.secondary => "secondary",
                ScriptExposure.tertiary => "tertiary",
                ScriptExposure.quarternary => "quarternary",
                _ => "primary"
            };
        }

        private static string EscapeLiteral(string text)
        {
            // Makes text safe inside a regular C# string literal, and null becomes empty.
            // Backslashes are doubled first so the escapes added later are not doubled again: a"b\
            // becomes a\"b\\. U+0085, U+2028 and U+2029 are line terminators in C#, so left raw
            // they would break the literal.
            return (text ?? string.Empty)
                .Replace("\\", "\\\\")
                .Replace("\"", "\\\"")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n")
                .Replace("\u0085", "\\u0085")
                .Replace("\u2028", "\\u2028")
                .Replace("\u2029", "\\u2029");
        }
    }
}
