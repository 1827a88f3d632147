/*
 * Registers Grasshopper 1 definitions as a runnable language and loads them from storage into
 * Grasshopper documents. Files are recognised as .gh or .ghx by URI or title extension, or by a
 * text line containing the XML root-archive marker. Loading runs GetStorageData, which undoes
 * base64 if present, then ReadArchive, which picks the binary or XML reader, then ExtractDocument.
 * On a loaded document, GetInputs and GetOutputs collect contextual parameters, either from
 * contextual objects themselves or from groups whose nickname contains RH_IN or RH_OUT, and
 * ExpireCache clears data previously assigned to contextual inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

using GH_IO.Serialization;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.GH1.Params;

using ContextualComponents;

using IGH_Param = Grasshopper.Kernel.IGH_Param;
using GH_ParameterSide = Grasshopper.Kernel.GH_ParameterSide;
using GH_Document = Grasshopper.Kernel.GH_Document;

namespace RhinoCodePlatform.Rhino3D.Languages;

using Rhino.Runtime.Code.Editing;

///<inheritdoc />
sealed class Grasshopper1 : Language<Grasshopper1Code>
{
    #region Language Code Spec
    /// <summary>
    /// GrasshopperSpec uses a wildcard for the dialect segment, so it matches any Grasshopper spec;
    /// Grasshopper1Spec is limited to gh1 with any 1.* version.
    /// </summary>
    public static LanguageSpec GrasshopperSpec { get; } = new LanguageSpec("*.*.grasshopper");
    public static LanguageSpec Grasshopper1Spec { get; } = new LanguageSpec("*.gh1.grasshopper", "1.*");
    #endregion

    #region Creation   
    /// <summary>
    /// One shared spec instance, so every specifier below resolves a detected file to the same gh1
    /// version "1" spec.
    /// </summary>
    static readonly LanguageSpec s_gh1Spec = new LanguageSpec("*.gh1.grasshopper", "1");

    public override Grasshopper1Code CreateCode() => new Grasshopper1Code(this);
    #endregion


    public override LanguageIdentity Id { get; } = new LanguageIdentity("Grasshopper", "teltera.gh1.grasshopper", new Version(1, 0));

    /// <summary>
    /// The library spec is the language identity itself.
    /// </summary>
    public override LanguageSpec LibrarySpec => Id;

    public override LanguageCapabilities Capabilities { get; } = LanguageCapabilities.Execution.EditableWith(EditorKind.Code);

    /// <summary>
    /// Five detection routes: URI extension, title extension, and a text line matching the XML
    /// root-archive marker.
    /// </summary>
    public override ILanguageSpecifier[] LanguageSpecifiers { get; } = new ILanguageSpecifier[]
    {
        new UriExtensionLanguageSpecifier("Grasshopper Binary (*.gh)", "gh", s_gh1Spec),
        new UriExtensionLanguageSpecifier("Grasshopper XML (*.ghx)", "ghx", s_gh1Spec),
        new TitleExtensionLanguageSpecifier("gh", s_gh1Spec),
        new TitleExtensionLanguageSpecifier("ghx", s_gh1Spec),
        new TextLineLanguageSpecifier(new Regex("Archive name=\"Root\""), s_gh1Spec)
    };


    #region Library

    public override LanguageLibrary CreateLibrary(Uri uri)
    {
        // Neither library overload is supported; both always throw.
        throw new NotSupportedException();
    }

    public override LanguageSourceLibrary CreateLibrary(string name)
    {
        throw new NotSupportedException();
    }
    #endregion


    #region Archive Information and Reading/Extraction
    public static bool IsGrasshopperArchive(Uri uri)
    {
        var endpoint = uri.GetEndpointTitle();
        if (endpoint.EndsWith(GH_Archive.GrasshopperBinaryExtension) || endpoint.EndsWith(GH_Archive.GrasshopperXmlExtension))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tri-state result: true for the binary extension, false for the XML extension, and null for
    /// anything else, so ReadArchive can fall back to inspecting the bytes.
    /// </summary>
    public static bool? IsBinaryArchive(Uri uri)
    {
        var endpoint = uri.GetEndpointTitle();
        if (endpoint.EndsWith(GH_Archive.GrasshopperBinaryExtension))
        {
            return true;
        }
        else if (endpoint.EndsWith(GH_Archive.GrasshopperXmlExtension))
        {
            return false;
        }

        return null;
    }

    public static bool IsBinaryArchive(StorageState storageState) => IsBinaryArchive(GetStorageData(storageState));

    /// <summary>
    /// Content sniff: any data whose characters do not start with "&lt;?xml" counts as binary,
    /// including empty data.
    /// </summary>
    public static bool IsBinaryArchive(byte[] data)
    {
        var chars = StorageCharData.GetCharacters(data);
        return !chars.StartsWith("<?xml");
    }

    public static GH_Archive ReadBinaryArchive(StorageState storageState) => ReadBinaryArchive(GetStorageData(storageState));

    public static GH_Archive ReadXMLArchive(StorageState storageState) => ReadXMLArchive(GetStorageData(storageState));

    public static GH_Archive ReadBinaryArchive(byte[] data)
    {
        var archive = new GH_Archive();
        archive.Deserialize_Binary(data);
        return archive;
    }

    public static GH_Archive ReadXMLArchive(byte[] data)
    {
        var archive = new GH_Archive();
        archive.Deserialize_Xml(StorageCharData.GetCharacters(data));
        return archive;
    }

    /// <summary>
    /// The extension decides first and content only breaks the tie; for example "a.ghx" reads as
    /// XML whatever it contains, while "a.txt" goes through IsBinaryArchive(byte[]).
    /// </summary>
    public static GH_Archive ReadArchive(StorageState storageState)
    {
        var archiveData = GetStorageData(storageState);
        var binaryArchive = IsBinaryArchive(storageState.Uri);
        if (binaryArchive.HasValue ? binaryArchive.Value : IsBinaryArchive(archiveData))
        {
            return ReadBinaryArchive(archiveData);
        }
        else
        {
            return ReadXMLArchive(archiveData);
        }
    }

    public static GH_Document ExtractDocument(StorageState storageState)
    {
        var document = ExtractDocument(ReadArchive(storageState));
        // Stamps the document with the storage location, which the archive bytes themselves do not
        // carry.
        document.FilePath = storageState.Uri.ToPath();
        return document;
    }

    public static GH_Document ExtractDocument(GH_Archive archive)
    {
        var document = new GH_Document();
        // The definition is stored under the "Definition" chunk of the archive.
        archive.ExtractObject(document, "Definition");
        return document;
    }

    private static byte[] GetStorageData(StorageState storageState)
    {
        // Base64 storage holds the base64 text as UTF-8 bytes, so it is decoded to a string and
        // then to the raw archive bytes; otherwise the bytes are returned unchanged.
        if (StorageData.IsBase64Encoded(storageState.Data))
        {
            return Convert.FromBase64String(Encoding.UTF8.GetString(storageState.Data.Bytes));
        }

        return storageState.Data.Bytes;
    }
    #endregion

    public static IEnumerable<GH_ContextParam> GetInputs(GH_Document document)
    {
        // Inputs are ordered by the top edge of each object's bounds, then right to left where
        // tops are equal, so parameters appear roughly top-down on the canvas.
        foreach (var obj in document.Objects
            .OrderBy(d => d.Attributes.Bounds.Y)
            .ThenByDescending(d => d.Attributes.Bounds.X))
        {
            // Bake and print components are outputs, so they are skipped here and never appear as
            // inputs.
            if (IsContextualOutput(obj))
            {
                continue;
            }

            if (obj is GH_Group group && (group.NickName ?? string.Empty).Contains("RH_IN"))
            {
                foreach (var ghParam in CreateParamFromGroup(GH_ParameterSide.Input, group))
                {
                    yield return ghParam;
                }
            }
            else if (obj is IGH_ContextualParameter contextParam && GH_ContextParam.TryCreate((IGH_Param)contextParam, out GH_ContextParam param))
            {
                yield return param;
            }
        }
    }

    /// <summary>
    /// Unlike GetInputs, outputs follow the document's object order with no sorting.
    /// </summary>
    public static IEnumerable<GH_ContextParam> GetOutputs(GH_Document document)
    {
        foreach (var obj in document.Objects)
        {
            if (obj is GH_Group group && (group.NickName ?? string.Empty).Contains("RH_OUT"))
            {
                foreach (var ghParam in CreateParamFromGroup(GH_ParameterSide.Output, group))
                {
                    yield return ghParam;
                }
            }
            else if (IsContextualOutput(obj) && GH_ContextParam.TryCreate(((GH_Component)obj).Params.Input[0], out GH_ContextParam param))
            {
                yield return param;
            }
        }
    }

    public static void ExpireCache(GH_Document document)
    {
        foreach (var obj in document.Objects)
        {
            if (IsContextualOutput(obj))
            {
                continue;
            }

            if (obj is IGH_ContextualParameter contextParam)
            {
                // Assigning an empty array clears the contextual data; outputs are skipped as in
                // GetInputs.
                contextParam.AssignContextualData(Array.Empty<object>());
            }
        }
    }

    private static bool IsContextualOutput(IGH_DocumentObject docObject) => docObject is ContextBakeComponent || docObject is ContextPrintComponent;

    /// <summary>
    /// Only the group's first object is considered, and an empty group yields nothing.
    /// </summary>
    private static IEnumerable<GH_ContextParam> CreateParamFromGroup(GH_ParameterSide side, GH_Group group)
    {
        var objects = group.Objects();
        if (objects.Count > 0)
        {
            var nameOverride = GetGroupParameterName(group);
            var docObject = objects[0];
            // A standalone parameter is wrapped directly and may be renamed through the override.
            if (docObject is IGH_Param param && GH_ContextParam.TryCreate(param, out GH_ContextParam ghParam, nameOverride))
            {
                yield return ghParam;
            }
            else if (docObject is GH_Component component)
            {
                // "RH_IN:" trims to an empty override, which counts as no override, so every
                // parameter on that side is offered.
                var hasNameOverride = !string.IsNullOrEmpty(nameOverride);
                // Only expose parameters exposed on the component itself
                var componentParams = side == GH_ParameterSide.Input ? component.Params.Input : component.Params.Output;
                foreach (var p in componentParams)
                {
                    if (hasNameOverride)
                    {
                        // If a nickname override has been given, we need to find the specific parameter to match with it
                        if (p.NickName == nameOverride && GH_ContextParam.TryCreate(p, out ghParam))
                        {
                            yield return ghParam;
                            // With an override, only the first parameter whose nickname matches is
                            // yielded.
                            break;
                        }
                    }
                    else if (GH_ContextParam.TryCreate(p, out ghParam))
                    {
                        yield return ghParam;
                    }
                }
            }
        }
    }

    /// <summary>
    /// For example "RH_IN: radius " splits into two parts and returns "radius"; "RH_IN" alone or
    /// "RH_IN:a:b" gives a part count other than two and returns null.
    /// </summary>
    private static string GetGroupParameterName(GH_Group group)
    {
        // Parameter name is specified in the form RH_IN:parameterName, though could contain additional spaces so trim
        var splitTitle = group.NickName.Split(':');
        if (splitTitle.Length == 2)
        {
            return splitTitle[1].Trim();
        }
        return null;
    }
}
