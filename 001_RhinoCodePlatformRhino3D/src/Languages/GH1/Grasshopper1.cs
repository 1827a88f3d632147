/*
 * Registers Grasshopper 1 as a code language and supplies the value converters that script
 * parameters use, along with helpers that read a definition from an archive and find its inputs,
 * outputs and scripts. GetConverters builds a fixed list of converters and then appends registry
 * converters whose taxon family is "gh1". Its LanguageSpec overload swaps the string and double
 * converters for Any or Python variants. GetConverter resolves an id through that list, then
 * through the special singletons, then through the registry, and falls back to Goo.
 * ExtractDocument produces a GH_Document, which GetInputs, GetOutputs and GetScripts then scan.
 */
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.GH;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1
{
    /// <summary>
    /// Instances only create Grasshopper1Code objects. Library creation is not supported, and the
    /// converter and document helpers are all static.
    /// </summary>
    public sealed class Grasshopper1 : Language<Grasshopper1Code>
    {
        /// <summary>
        /// Each enumeration creates new converter instances, which is why later code tests them by
        /// type and not by reference. Order matters because TryGetConverter and GetConverter take
        /// the first match.
        /// </summary>
        public static IEnumerable<IParamValueConverter> GetConverters()
        {
            yield return new BooleanConverter();
            yield return new IntConverter();
            yield return new StringConverter();
            yield return new DoubleConverter();
            yield return new ComplexConverter();
            yield return new DateTimeConverter();
            yield return new ColorConverter();
            yield return new FilePathConverter();

            yield return new Point3dConverter();
            yield return new Point3dListConverter();
            yield return new Vector3dConverter();
            yield return new PlaneConverter();
            yield return new IntervalConverter();
            yield return new UVIntervalConverter();
            yield return new GuidConverter();
            yield return new BoxConverter();
            yield return new TransformConverter();
            yield return new LineConverter();
            yield return new CircleConverter();
            yield return new ArcConverter();
            yield return new CurveConverter();
            yield return new PolylineConverter();
            yield return new Rectangle3dConverter();

            yield return new MeshConverter();
            yield return new SurfaceConverter();
            yield return new ExtrusionConverter();
            yield return new SubDConverter();
            yield return new BrepConverter();
            yield return new PointCloudConverter();
            yield return new GeometryBaseConverter();

            yield return new HatchConverter();
            yield return new TextDotConverter();
            yield return new TextEntityConverter();
            yield return new LeaderConverter();

            // Registry converters come after the built-ins, so a registry converter whose id
            // matches a built-in is never reached by GetConverter.
            foreach (var converter in RhinoCode.ParamConverters.WherePasses(c => IsGH1Converter(c)))
            {
                yield return converter;
            }
        }

        /// <summary>
        /// Goo is yielded first for every spec, including null. For a Python spec the sequence is
        /// Goo, PythonDynamic, then the built-ins with String replaced by PythonString and Double
        /// replaced by PythonFloat.
        /// </summary>
        public static IEnumerable<IParamValueConverter> GetConverters(LanguageSpec langSpec)
        {
            yield return GooConverter;

            // A null spec yields only Goo.
            if (langSpec is null)
                yield break;

            bool isPython = LanguageSpec.Python.Matches(langSpec);
            if (isPython)
                yield return PythonDynamicConverter;

            foreach (var converter in GetConverters())
            {
                // Any is checked by equality before the Python branch. Any therefore gets the Any
                // string and double variants, even though isPython was computed by Matches.
                if (LanguageSpec.Any == langSpec)
                {
                    if (converter is StringConverter)
                        yield return AnyStringConverter;

                    else if (converter is DoubleConverter)
                        yield return AnyDoubleConverter;

                    else
                        yield return converter;
                }
                else if (isPython)
                {
                    if (converter is StringConverter)
                        yield return PythonStringConverter;

                    else if (converter is DoubleConverter)
                        yield return PythonFloatConverter;

                    else
                        yield return converter;
                }
                else
                {
                    // Other languages get the built-in and registry converters unchanged.
                    yield return converter;
                }
            }
        }

        /// <summary>
        /// Resolves an id in this order: built-ins and gh1 registry converters, then the special
        /// singletons, then any gh1 registry entry. An unknown id, including Guid.Empty, resolves
        /// to Goo and never to null.
        /// </summary>
        public static IParamValueConverter GetConverter(Guid guid)
        {
            foreach (var converter in GetConverters())
            {
                if (converter.Id.Id == guid)
                    return converter;
            }

            if (TryGetSpecialConverter(guid, out IParamValueConverter special))
                return special;

            if (RhinoCode.ParamConverters.TryGetConverter(guid, out var tempConv) && IsGH1Converter(tempConv))
                return tempConv;

            // default
            return GooConverter;
        }

        /// <summary>
        /// An empty configured hint gives the dynamic converter. A non-empty hint goes through
        /// GetConverter, so an unknown id resolves to Goo, not to dynamic.
        /// </summary>
        public static IParamValueConverter GetConfiguredPythonConverter()
        {
            if (Guid.Empty == ScriptConfigs.Current.DefaultPythonHint)
                return PythonDynamicConverter;

            return GetConverter(ScriptConfigs.Current.DefaultPythonHint);
        }

        /// <summary>
        /// Takes the first converter in the spec's sequence whose target type equals the requested
        /// type exactly, with no assignability check. Because Goo is first, it wins for whatever
        /// type it targets.
        /// </summary>
        public static bool TryGetConverter(LanguageSpec langSpec, Type type, out IParamValueConverter converter)
        {
            converter = default;
            foreach (var conv in GetConverters(langSpec))
            {
                // A float request maps to PythonFloatConverter, which appears in the sequence only
                // for Python specs. For other specs, float finds no match unless some converter
                // targets float itself.
                if (conv.TargetType.Type == type || (conv is PythonFloatConverter && type == typeof(float)))
                {
                    converter = conv;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each check runs independently, so if ids coincided the last match would win. The method
        /// returns true when any singleton matched, and converter is left null otherwise.
        /// </summary>
        public static bool TryGetSpecialConverter(Guid id, out IParamValueConverter converter)
        {
            converter = default;

            if (GooConverter.Id.Id == id)
                converter = GooConverter;

            if (CastConverter.Id.Id == id)
                converter = CastConverter;

            if (AnyStringConverter.Id.Id == id)
                converter = AnyStringConverter;

            if (AnyDoubleConverter.Id.Id == id)
                converter = AnyDoubleConverter;

            if (PythonDynamicConverter.Id.Id == id)
                converter = PythonDynamicConverter;

            if (PythonStringConverter.Id.Id == id)
                converter = PythonStringConverter;

            if (PythonFloatConverter.Id.Id == id)
                converter = PythonFloatConverter;

            return converter is not null;
        }

        /// <summary>
        /// Only converters whose taxon family is exactly "gh1" are accepted from the shared
        /// registry.
        /// </summary>
        static bool IsGH1Converter(IParamValueConverter converter) => converter.Id.Taxon.Family == "gh1";

        /// <summary>
        /// Both values are read from the loader once, when the instance is constructed.
        /// </summary>
        public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } = GrasshopperLoader.Grasshopper1Specifiers;
        public override LanguageCapabilities Capabilities { get; } = GrasshopperLoader.Grasshopper1Capabilities;

        public override LanguageIdentity Id { get; }

        public Grasshopper1(LanguageIdentity identity)
        {
            Id = identity;
        }

        public override Grasshopper1Code CreateCode() => new Grasshopper1Code(this);


        /// <summary>
        /// Both library overloads throw NotSupportedException.
        /// </summary>
        public override LanguageStoredLibrary CreateLibrary(Uri uri)
        {
            throw new NotSupportedException();
        }

        public override LanguageSourceLibrary CreateLibrary(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Info, and any severity not listed, maps to Blank.
        /// </summary>
        public static GH_RuntimeMessageLevel GetRuntimeMessageLevel(DiagnosticSeverity severity)
        {
            switch (severity)
            {
                case DiagnosticSeverity.Error:
                    return GH_RuntimeMessageLevel.Error;
                case DiagnosticSeverity.Warning:
                    return GH_RuntimeMessageLevel.Warning;
                case DiagnosticSeverity.Info:
                default:
                    return GH_RuntimeMessageLevel.Blank;
            }
        }

        /// <summary>
        /// Adds the assemblies that contain IGH_Param and GH_ISerializable, so that compiled
        /// scripts can use Grasshopper types.
        /// </summary>
        public static IEnumerable<CompileReference> GetGrasshopperReferences()
        {
            yield return CompileReference.FromAssembly(typeof(IGH_Param).Assembly);
            yield return CompileReference.FromAssembly(typeof(GH_ISerializable).Assembly);
        }

        /// <summary>
        /// Extracts the <see cref="GH_Document"/> from a storage state.
        /// </summary>
        public static GH_Document ExtractDocument(StorageState storageState) => ExtractDocument(GH_ArchiveIO.ReadArchive(storageState), storageState.Uri);

        /// <summary>
        /// Extracts a document from a Grasshopper Archive.
        /// </summary>
        public static GH_Document ExtractDocument(GH_Archive archive, Uri storageUri = null)
        {
            // The document is created before the try block so that it can be disposed on both
            // failure paths: when extraction throws and when it returns false.
            var doc = new GH_Document();

            try
            {
                // Reads the object stored under the "Definition" chunk name.
                if (archive.ExtractObject(doc, "Definition"))
                {
                    // Without a storage uri, FilePath is set to an empty string.
                    doc.FilePath = storageUri?.ToPath() ?? string.Empty;
                    return doc;
                }
            }
            catch
            {
                doc.Dispose();
                throw;
            }

            doc.Dispose();
            // Reached only when ExtractObject returns false, after the document has been disposed.
            throw new Exception("Unable to extract definition from archive");
        }

        /// <summary>
        /// Attempts to extract the <see cref="GH_Document"/> from a <see cref="StorageState"/>.
        /// </summary>
        public static bool TryExtractDocument(StorageState storageState, out GH_Document document)
        {
            // Any exception from reading or extraction is swallowed and reported as false with
            // document left null.
            document = null;
            try
            {
                var local = ExtractDocument(storageState);
                if (local is not null)
                {
                    document = local;
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Attempts to extract the <see cref="GH_Document"/> from a Grasshopper Archive.
        /// </summary>
        public static bool TryExtractDocument(GH_Archive archive, Uri storageUri, out GH_Document document)
        {
            // Same pattern as the storage-state overload, but it forwards the uri so that FilePath
            // gets set.
            document = null;
            try
            {
                var local = ExtractDocument(archive, storageUri);
                if (local is not null)
                {
                    document = local;
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Attempts to extract the <see cref="GH_Document"/> from a Grasshopper Archive.
        /// </summary>
        public static bool TryExtractDocument(GH_Archive archive, out GH_Document document)
        {
            // Passes no uri, so an extracted document has an empty FilePath.
            document = null;
            try
            {
                var local = ExtractDocument(archive);
                if (local is not null)
                {
                    document = local;
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Tries the document's own FilePath first, then the FilePath of its owner's document. Each
        /// candidate counts only when ToUri yields a non-null value.
        /// </summary>
        public static bool TryGetDocumentUri(GH_Document document, out Uri storageUri)
        {
            storageUri = null;

            // try current document
            var uri = document.FilePath.ToUri();
            if (uri is not null)
            {
                storageUri = uri;
                return true;
            }

            // try owner document
            var owner = document.Owner?.OwnerDocument();
            if (owner is not null)
            {
                uri = owner.FilePath.ToUri();
                if (uri is not null)
                {
                    storageUri = uri;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any object in the document implements IGH_ContextualParameter. GetScripts uses
        /// this to decide between contextual and script-based handling.
        /// </summary>
        public static bool HasAnyContextualComponents(GH_Document document)
        {
            return document.Objects.OfType<IGH_ContextualParameter>().Any();
        }

        /// <summary>
        /// Objects are sorted by the top edge of their bounds in ascending order, with rightmost
        /// first on ties. For example, objects at (10,0), (50,0) and (0,20) come out as (50,0),
        /// (10,0), (0,20).
        /// </summary>
        public static IEnumerable<GH_ScriptParamCTX> GetInputs(GH_Document document, bool contextParams = true, bool legacyGroupParams = true)
        {
            foreach (var docObject in document.Objects.OrderBy(d => d.Attributes.Bounds.Y).ThenByDescending(d => d.Attributes.Bounds.X))
            {
                // Contextual output components are left to GetOutputs.
                if (IsContextualOutput(docObject))
                    continue;

                if (legacyGroupParams)
                {
                    // Group matching is a substring test on the nickname, so "RH_IN:radius" and
                    // "MY_RH_IN" both match. A matched group is consumed here and never reaches
                    // the contextual-parameter check.
                    if (docObject is GH_Group group && (group.NickName ?? string.Empty).Contains("RH_IN"))
                    {
                        foreach (var p in CreateParamFromGroup(GH_ParameterSide.Input, group))
                            yield return p;
                        continue;
                    }
                }

                // is script parameter
                if (contextParams && docObject is IGH_ContextualParameter contextParam)
                {
                    if (GH_ScriptParamCTX.TryCreate((IGH_Param)contextParam, out var param))
                        yield return param;
                }
            }
        }

        /// <summary>
        /// Unlike GetInputs, outputs follow the document's own object order with no sorting.
        /// </summary>
        public static IEnumerable<GH_ScriptParamCTX> GetOutputs(GH_Document document, bool contextParams = true, bool legacyGroupParams = true)
        {
            foreach (var docObject in document.Objects)
            {
                if (legacyGroupParams)
                {
                    if (docObject is GH_Group group && (group.NickName ?? string.Empty).Contains("RH_OUT"))
                    {
                        foreach (var p in CreateParamFromGroup(GH_ParameterSide.Output, group))
                            yield return p;
                        continue;
                    }
                }

                // is script component
                if (contextParams)
                {
                    if (IsContextualOutput(docObject))
                    {
                        // The output parameter is built from the component's first input, which is
                        // the value fed into the output component.
                        if (GH_ScriptParamCTX.TryCreate(((GH_Component)docObject).Params.Input[0], out var param))
                            yield return param;
                    }
                }
            }
        }

        /// <summary>
        /// When any contextual parameter exists, this yields nothing, so scripts are collected only
        /// from definitions without contextual parameters.
        /// </summary>
        public static IEnumerable<IScriptArchive> GetScripts(GH_Document document)
        {
            if (HasAnyContextualComponents(document))
                yield break;

            // Only script objects that report a script are wrapped.
            var comps = document.Objects.OfType<IScriptObject>().Where(so => so.HasScript);
            foreach (var scriptComp in comps)
                yield return new Grasshopper1Script((IScriptComponent)scriptComp);
        }

        /// <summary>
        /// Clears cached data only on objects implementing IGH_ContextualParameter2. Other
        /// contextual parameters are left as they are.
        /// </summary>
        public static void ExpireCache(GH_Document document)
        {
            foreach (var ctx in document.Objects.OfType<IGH_ContextualParameter2>())
                ctx.ClearContextualData();
        }

        // HELPER

        static bool IsContextualOutput(IGH_DocumentObject docObject)
        {
            if (docObject is null)
                return false;

            return GH_ArchiveIO.IsContextOutput(docObject.ComponentGuid);
        }

        /// <summary>
        /// Only the group's first object is examined, and an empty group yields nothing.
        /// </summary>
        static IEnumerable<GH_ScriptParamCTX> CreateParamFromGroup(GH_ParameterSide side, GH_Group group)
        {
            var objs = group.Objects();
            if (objs.Count > 0)
            {
                // For "RH_IN:radius" the override is "radius". Without a colon, the override stays
                // null.
                var hasNameOverride = TryGetGroupParameterName(group.NickName, out var nameOverride);

                var first = objs[0];

                // direct
                if (first is IGH_Param param && GH_ScriptParamCTX.TryCreate(param, out var full, nameOverride))
                {
                    yield return full;
                    yield break;
                }

                // parent
                if (first is GH_Component parent)
                {
                    // get params
                    var parms = side == GH_ParameterSide.Input ? parent.Params.Input : parent.Params.Output;

                    foreach (var fparam in parms)
                    {
                        // With an override, only the first parameter whose NickName equals it
                        // exactly, and which converts, is yielded. Without one, every convertible
                        // parameter is yielded in order.
                        if (hasNameOverride)
                        {
                            // skip not matching name
                            if (fparam.NickName != nameOverride)
                                continue;

                            if (GH_ScriptParamCTX.TryCreate(fparam, out var scriptFparam))
                            {
                                yield return scriptFparam;
                                yield break;
                            }
                        }
                        else
                        {
                            if (GH_ScriptParamCTX.TryCreate(fparam, out var scriptFparam))
                            {
                                yield return scriptFparam;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires exactly one colon: "RH_OUT:result" gives "result", while "RH_OUT" and
        /// "RH_OUT:a:b" both return false with name null.
        /// </summary>
        static bool TryGetGroupParameterName(string nickname, out string name)
        {
            name = null;
            var split = nickname.Split(':');
            if (split.Length == 2)
            {
                name = split[1].Trim();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Single shared instances, returned by reference from TryGetSpecialConverter and from
        /// GetConverters(langSpec). Unlike GetConverters(), they are not recreated on each call.
        /// </summary>
        public static IParamValueConverter GooConverter { get; } = new GooConverter();
        public static IParamValueConverter CastConverter { get; } = new CastConverter();
        public static IParamValueConverter AnyStringConverter { get; } = new AnyStringConverter();
        public static IParamValueConverter AnyDoubleConverter { get; } = new AnyDoubleConverter();
        public static IParamValueConverter DoubleConverter { get; } = new DoubleConverter();
        public static IParamValueConverter StringConverter { get; } = new StringConverter();
        public static IParamValueConverter PythonDynamicConverter { get; } = new PythonDynamicConverter();
        public static IParamValueConverter PythonStringConverter { get; } = new PythonStringConverter();
        public static IParamValueConverter PythonFloatConverter { get; } = new PythonFloatConverter();
    }
}
