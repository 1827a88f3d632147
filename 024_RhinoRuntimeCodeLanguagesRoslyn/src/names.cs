/*
 * Defines a Visual Basic language on top of a shared Roslyn layer that compiles script text into
 * an in-memory assembly and runs it. The language object installs .NET Framework 4.8 reference
 * assemblies, then starts the runtime and a language server, reporting progress through Status. A
 * code object's Compile gathers references and sources, hands them to the language-specific
 * TryCompile (VBCompiler for Visual Basic), loads the bytes and asks CreateCache for a cache that
 * Execute and ExecuteAsync run through. Console redirection during a run uses static state guarded
 * by a lock, so BeginStreams must pair with EndStreams.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.VisualBasic;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.Roslyn.Core;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn {
    /// <summary>
    /// Passes "VB" as the error prefix, so initialization failures get ids like "VB001" for a
    /// failed start and "VB002" for a declined prompt.
    /// </summary>
    public abstract class VisualBasic<TCode> : RoslynLanguage<TCode, LanguageVersion> where TCode : VisualBasicCode {
        public LanguageVersion VisualBasicVersion { get; } = LanguageVersion.VisualBasic16;
        public sealed override LanguageCapabilities Capabilities { get; } = LanguageCapabilities.ExecutableText;
        public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } = StorageExtensionLanguageSpecifier.VisualBasicSpecifiers;
        public VisualBasic(string name, string taxonomy) : base(name, taxonomy, new Version(16, 0), "VB") { }
    }
}

namespace Rhino.Runtime.Code.Languages.Roslyn {
    public abstract class VisualBasicCode : RoslynCode<LanguageVersion> {
        /// <summary>
        /// Stores the Roslyn language version used by TryCompile and gives new code the default
        /// title "Untitled.vb".
        /// </summary>
        public VisualBasicCode(ILanguage lang, IEnviron env, LanguageVersion langVersion, string text, bool readOnly) : base(lang, env, text, readOnly) {
            LanguageVersion = langVersion;
            base.Title = "Untitled.vb";
        }
        /// <summary>
        /// Performs no analysis: the result is always the empty diagnosis.
        /// </summary>
        public override void Diagnose(out IEnumerable<Diagnostic> diagnostics) {
            diagnostics = Diagnosis.Empty;
        }
        /// <summary>
        /// Visual Basic adds no extra sources, so compilation sees only the code's own transformed
        /// text.
        /// </summary>
        protected override IEnumerable<CompileSource> GetTextReferenceSources() => Enumerable.Empty<CompileSource>();
        /// <summary>
        /// Compiler diagnostics are passed through unfiltered.
        /// </summary>
        protected override IEnumerable<Diagnostic> FilterDiagnosis(Diagnosis diagnosis) => diagnosis;
        /// <summary>
        /// Returns no cache, so m_cache is null after a successful compile and IsCached reports
        /// false.
        /// </summary>
        protected override RoslynCompileCache? CreateCache(Assembly assembly, BuildContext context) => null;
        protected override bool TryCompile(BuildContext context, ICollection<CompileSource> sources, ICollection<CompileReference> compileRefs, out MemoryStream? assembly, out Diagnosis diagnosis) {
            // Optimization is off unless the build options set "visualbasic.compiler.optimize" to
            // true.
            var optimize = context.Options.Get<bool>("visualbasic.compiler.optimize", false);
            // The assembly name is the code id, lowercased, with ".dll" appended; an id of "Abc"
            // gives "abc.dll".
            var asmname = $"{base.Id}.dll".ToLower();
            return VBCompiler.TryCompile(new VBCompileRequest(context, LanguageVersion, asmname, sources, compileRefs, null, optimize), out assembly, out diagnosis);
        }
    }
}

namespace Rhino.Runtime.Code.Languages.Roslyn.Core {
    public abstract class RoslynCode<TLangVersion> : Code {
        public TLangVersion LanguageVersion { get; protected set; }
        /// <summary>
        /// Null means not compiled or expired; Compile sets it and ExpireCache clears it.
        /// </summary>
        protected RoslynCompileCache? m_cache = null;
        protected RoslynCode(ILanguage lang, IEnviron env, string text, bool readOnly) : base(lang) {
            Text.Set(text);
            Text.IsReadOnly = readOnly;
            base.Environ = env;
        }
        /// <summary>
        /// The "is true" pattern turns a null cache into false instead of null.
        /// </summary>
        public override bool IsCached() => m_cache?.IsValid(this) is true;
        public override bool IsCached(BuildContext context) => m_cache?.IsValid(this, context) is true;
        public sealed override void ExpireCache() { m_cache = null; }
        #region Streams
        /// <summary>
        /// Writers that were active before redirection, kept so EndStreams can restore or dispose
        /// them.
        /// </summary>
        static TextWriter? s_stdout_prev = null;
        static TextWriter? s_stderr_prev = null;
        /// <summary>
        /// Only the first caller redirects: while s_hasStreams is set, further calls return early.
        /// If the context has neither stream, nothing changes and the flag stays false.
        /// </summary>
        protected override void BeginStreams(RunContext context) {
            lock (s_iolock) {
                if(s_hasStreams)
                    return;
                if(context.HasOutputStream) {
                    s_stdout_prev = Console.Out;
                    // AutoFlush makes script output reach the context stream as it is written,
                    // without an explicit flush.
                    Console.SetOut(new StreamWriter(context.OutputStream) { AutoFlush = true });
                }
                if(context.HasErrorStream) {
                    s_stderr_prev = Console.Error;
                    Console.SetError(new StreamWriter(context.ErrorStream) { AutoFlush = true });
                }
                s_hasStreams = context.HasOutputStream || context.HasErrorStream;
            }
        }
        /// <summary>
        /// Chooses replacement writers by policy: RoslynDefault disposes the saved writers and
        /// opens fresh platform streams; Restore reinstates the saved writers or falls back to the
        /// defaults, disposing nothing; Default and any other value dispose the saved writers and
        /// use the defaults.
        /// </summary>
        protected override void EndStreams(ResetStreamPolicy resetPolicy) {
            lock(s_iolock) {
                if(!s_hasStreams)
                    return;
                TextWriter std_out, std_err;
                switch(resetPolicy) {
                    case ResetStreamPolicy.RoslynDefault:
                        DisposePrevStreams();
                        std_out = new StreamWriter(PlatformStream.CreateOutput()) { AutoFlush = true };
                        std_err = new StreamWriter(PlatformStream.CreateError()) { AutoFlush = true };
                        break;
                    case ResetStreamPolicy.Restore:
                        // Restore leaves the saved fields set, so a later DisposePrevStreams can
                        // still release them.
                        std_out = s_stdout_prev ?? RoslynLanguageRuntime.DefaultStandardOutput!;
                        std_err = s_stderr_prev ?? RoslynLanguageRuntime.DefaultStandardError!;
                        break;
                    default:
                    case ResetStreamPolicy.Default:
                        DisposePrevStreams();
                        std_out = RoslynLanguageRuntime.DefaultStandardOutput!;
                        std_err = RoslynLanguageRuntime.DefaultStandardError!;
                        break;
                }
                Console.SetOut(std_out);
                Console.SetError(std_err);
                // Clearing the flag lets the next BeginStreams redirect again.
                s_hasStreams = false;
            }
        }
        /// <summary>
        /// Writers that match the startup defaults are never disposed, and only StreamWriter
        /// instances are. Both fields are cleared either way.
        /// </summary>
        void DisposePrevStreams() {
            if(s_stdout_prev != RoslynLanguageRuntime.DefaultStandardOutput)
                (s_stdout_prev as StreamWriter)?.Dispose();
            s_stdout_prev = null;
            if(s_stderr_prev != RoslynLanguageRuntime.DefaultStandardError)
                (s_stderr_prev as StreamWriter)?.Dispose();
            s_stderr_prev = null;
        }

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each TLangVersion has
        /// its own lock and flag.
        /// </summary>
        static object s_iolock = new object();
        static bool s_hasStreams = false;
        #endregion
        #region Tracer
        /// <summary>
        /// Registers this code with the shared tracker so the tracer can follow its run; EndTrace
        /// unregisters it.
        /// </summary>
        protected override void BeginTrace(IExecTracer tracer) {
            RoslynTracer.Tracker.BeginTrack(this, tracer);
        }
        protected override void EndTrace() {
            RoslynTracer.Tracker.EndTrack(this);
        }
        #endregion
        public abstract void Diagnose(out IEnumerable<Diagnostic> diagnosis);
        protected abstract IEnumerable<CompileSource> GetTextReferenceSources();
        protected abstract RoslynCompileCache? CreateCache(Assembly assembly, BuildContext context);
        /// <summary>
        /// The source is the transformed text, named by the code's Uri. On success the bytes are
        /// loaded into the current domain through Assembly.Load. On failure the diagnostic
        /// positions are mapped back from the transformed text before CompileException is thrown.
        /// </summary>
        protected override void Compile(BuildContext context) {
            var source = new CompileSource(this.TransformText(context), this.Uri.ToString());
            if(TryCompile(context, source, out var asm, out var diag)) {
                m_cache = CreateCache(Assembly.Load(asm!.ToArray()), context);
            } else
                throw new CompileException(Text.Transformers.ConvertPositions(context.BuildKind, diag));
        }
        /// <summary>
        /// Runs the script under the runtime's culture (invariant by default) and puts the thread's
        /// culture back once RunScript returns.
        /// </summary>
        protected override void Execute(RunContext context) {
            try {
                var culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = Language.Runtime.CurrentCulture;
                m_cache!.RunScript(This!, context);
                Thread.CurrentThread.CurrentCulture = culture;
            } catch(Exception ex) {
                // In release builds, exceptions the base class does not recognize are traced
                // before being rethrown; "throw;" keeps the original stack trace.
                if(BuildKind.Release == context.BuildKind && !base.TryParseKnownException(context, ex, out _))
                    RoslynTracer.TraceCatch(Id, Uri, ex);
                throw;
            }
        }
        /// <summary>
        /// Awaits the cache directly when it reports an async entry point; otherwise defers to the
        /// base implementation.
        /// </summary>
        protected override async Task ExecuteAsync(RunContext context) {
            try {
                if(m_cache!.IsAsyncRunScript) {
                    var culture = Thread.CurrentThread.CurrentCulture;
                    Thread.CurrentThread.CurrentCulture = Language.Runtime.CurrentCulture;
                    await m_cache.RunScriptAsync(This!, context);
                    Thread.CurrentThread.CurrentCulture = culture;
                } else
                    await base.ExecuteAsync(context);
            } catch(Exception ex) {
                if(BuildKind.Release == context.BuildKind && !base.TryParseKnownException(context, ex, out _))
                    RoslynTracer.TraceCatch(Id, Uri, ex);
                throw;
            }
        }
        /// <summary>
        /// Tries the base known-exception parser first. A CompileException takes its message and
        /// position from the first error diagnostic that has a source reference; if there is none,
        /// it keeps its own message with TextPosition.None. Anything else is converted by the
        /// tracer.
        /// </summary>
        protected override ExecuteException ParseException(RunContext context, Exception exception) {
            if(base.TryParseKnownException(context, exception, out var known))
                return known!;
            if(exception is CompileException self) {
                var msg = self.Message;
                var pos = TextPosition.None;
                var diag = self.Diagnosis.Where(d => d.Severity == DiagnosticSeverity.Error && d.HasReference).FirstOrDefault();
                if(diag is not null) {
                    msg = diag.Message;
                    pos = diag.Reference!.Position;
                }
                return new(msg, self.ToString(), pos, self);
            }
            return RoslynTracer.CreateException(this, context.BuildKind, exception);
        }
        /// <summary>
        /// Collects references in a fixed order, then compiles. Any reference whose TryLoad fails
        /// is silently skipped rather than reported.
        /// </summary>
        protected bool TryCompile(BuildContext context, CompileSource source, out MemoryStream? assemblyData, out IEnumerable<Diagnostic>? diagnostics) {
            assemblyData = null;
            diagnostics = null;
            var src = Uri;
            var diag = new List<Diagnostic>();
            // The assembly that defines RoslynCode is always referenced so scripts can reach the
            // runtime types.
            var refs = new List<CompileReference>() {
                    CompileReference.FromAssembly(typeof(RoslynCode<>).Assembly)
                };
            if(Language.Runtime.References.Any()) {
                foreach(var rr in Language.Runtime.References)
                    refs.Add(rr.Path);
            }
            foreach(var rr in RhinoCode.Platforms.GetReferences())
                refs.Add(rr.Path);
            // If package references cannot be resolved, their diagnostics are returned and the
            // compiler is never called.
            if(QueryPackageSpecs().TryResolveReferences(src, Environ, out var restsrefs, out var restsdiag)) {
                foreach(var rest in restsrefs) {
                    if(rest.TryLoad())
                        refs.Add(rest);
                }
            } else {
                diag.AddRange(restsdiag);
                diagnostics = diag.AsEnumerable();
                return false;
            }
            foreach(var r in References) {
                if(r.TryLoad())
                    refs.Add(r);
            }
            foreach(var l in Libraries.Build(new LibraryBuildOptions(context))) {
                if(l.TryLoad())
                    refs.Add(l);
            }
            // The code's own source is placed first, ahead of any text reference sources the
            // subclass supplies.
            var text = new List<CompileSource>(GetTextReferenceSources());
            text.Insert(0, source);
            if(TryCompile(context, text, refs, out assemblyData, out var compdiag))
                return true;
            // diag is empty at this point, since earlier failures return. A failed compile with no
            // diagnostics leaves diagnostics null.
            if(compdiag.Any())
                diagnostics = diag.Concat(FilterDiagnosis(compdiag));
            return false;
        }

        protected abstract bool TryCompile(BuildContext context, ICollection<CompileSource> sources, ICollection<CompileReference> compileRefs, out MemoryStream? assembly, out Diagnosis diagnosis);
        protected abstract IEnumerable<Diagnostic> FilterDiagnosis(Diagnosis diagnosis);
    }

    /// <summary>
    /// Holds the loaded assembly; subclasses set IsAsyncRunScript to choose the path ExecuteAsync
    /// takes.
    /// </summary>
    public abstract class RoslynCompileCache : CompileCache<Assembly>
    {
        public abstract void RunScript(IThisCode code, RunContext context);
        public abstract Task RunScriptAsync(IThisCode code, RunContext context);
        public bool IsAsyncRunScript { get; protected set; }
        protected RoslynCompileCache(Code code, Assembly assembly, BuildContext context) : base(code, assembly, context) { }
    }
}

namespace Rhino.Runtime.Code.Languages.Roslyn.Core {
    public abstract class RoslynLanguage<TCode, TLangVersion> : Language<TCode> where TCode : RoslynCode<TLangVersion>
    {
        protected readonly string m_errPrefix;
        protected RoslynLanguageRuntime m_runtime;
        protected ISupport m_server;
        public sealed override LanguageIdentity Id { get; }
        public sealed override IRuntime Runtime => m_runtime;
        public sealed override ISupport Support => m_server;
        /// <summary>
        /// Starts at once when the 4.8 reference assemblies are already present. Otherwise it asks
        /// the user, and a "no" ends initialization with the cancelled error coded with prefix plus
        /// "002".
        /// </summary>
        protected RoslynLanguage(string name, string taxonomy, Version version, string errorPrefix) {
            m_errPrefix = errorPrefix;
            Id = new(name, taxonomy, version);
            m_runtime = new();
            if(NuGetEnvirons.HasReferenceAssemblies(4, 8)) {
                Start();
            } else
                Status.BeginQuery(new QueryYesNo($"Initialize {Id.Name} Runtime?", choice => {
                    if(choice.IsYes) {
                        Start();
                    } else
                        Status.EndInit($"Cancelled Initializing {Id.Name}", new RuntimeInitCancelledError($"{m_errPrefix}002", Id));
                }));
        }
        /// <summary>
        /// Reports progress at 0.25, 0.5 and 0.75. With internet access the reference package is
        /// added by name; offline, the package bundled in this assembly is extracted and added. Any
        /// exception ends initialization with the error coded prefix plus "001", is logged, and
        /// leaves the language server unset.
        /// </summary>
        void Start() {
            try {
                Status.BeginStep("Installing .NET Framework Reference Assemblies v4.8", 0.25f);
                if(m_runtime.HasInternet) {
                    RhinoCode.Logger.Info("Installing Microsoft.NETFramework.ReferenceAssemblies.net48");
                    NuGetEnvirons.User.AddPackage(new PackageSpec("Microsoft.NETFramework.ReferenceAssemblies.net48"));
                } else {
                    var extract = new RuntimePackage("Microsoft.NETFramework.ReferenceAssemblies.net48", typeof(RoslynLanguage<,>).Assembly, "microsoft.netframework.referenceassemblies.net48.1.0.3.nupkg").Extract();
                    if(extract.Failure)
                        throw new Exception("Error extracting microsoft.netframework.referenceassemblies.net48.1.0.3.nupkg");
                    RhinoCode.Logger.Info("Installing microsoft.netframework.referenceassemblies.net48.1.0.3.nupkg");
                    NuGetEnvirons.User.AddPackage(extract.Value!);
                }
                Status.BeginStep($"Initializing {Id.Name} Runtime", 0.5f);
                m_runtime.InitRuntime();
                Status.BeginStep($"Starting {Id.Name} Language Server", 0.75f);
                // The server is created only after the runtime has initialized.
                m_server = new RoslynLanguageServer<TCode, TLangVersion>();
                Status.EndInit();
            } catch(Exception ex) {
                Status.EndInit($"Error Initializing {Id.Name}", new RuntimeInitError($"{m_errPrefix}001", Id, ex));
                RhinoCode.Logger.Error($"Error Initializing {Id.Name} | {ex.Message}\n{ex.StackTrace}");
            }
        }
    }
}

namespace Rhino.Runtime.Code.Languages.Roslyn.Core {
    public sealed class RoslynLanguageRuntime : RoslynRuntime {
        public bool HasInternet { get; private set; }
        public void InitRuntime() {
            // Duplicate paths from RefreshAssemblies are removed before they become the runtime's
            // reference set.
            References = RefreshAssemblies().Distinct().Select(a => CompileReference.FromPath(a)).ToHashSet();
            CheckInternetAccess();
        }
        CultureInfo _ci = CultureInfo.InvariantCulture;
        /// <summary>
        /// Setting null resets the culture to invariant; every change is logged.
        /// </summary>
        public override CultureInfo? CurrentCulture { get => _ci; set {
            _ci = value ?? CultureInfo.InvariantCulture;
            RhinoCode.Logger.Info($"Setting roslyn culture to {_ci}");
        } }
        /// <summary>Gets the generated assemblies.</summary>
        public override IEnumerable<Assembly> GetGeneratedAssemblies() {
            // Scans every assembly loaded in the current domain on each enumeration and yields
            // those marked with SourceIdentityAttribute.
            foreach(var asm in AppDomain.CurrentDomain.GetAssemblies()) {
                if(asm.GetCustomAttributes(typeof(SourceIdentityAttribute)).Any())
                    yield return asm;
            }
        }
        void CheckInternetAccess() {
            // Both conditions are required: internet access must be allowed and a web endpoint
            // must answer.
            HasInternet = RhinoCode.CanAccessInternet && RhinoCode.IsWebConnected("https://www.google.com");
        }
        static readonly string s_dllfilter = "*.dll";
        /// <summary>
        /// On .NET Core, scans the folder of the core library and keeps System.*, Microsoft.*,
        /// mscorlib.dll and netstandard.dll. Any name containing ".Native." is skipped,
        /// case-insensitively: "System.Linq.dll" is kept, while "System.IO.Compression.Native.dll"
        /// and "WindowsBase.dll" are dropped. On the full framework, the paths come from the NuGet
        /// 4.8 reference assemblies.
        /// </summary>
        static IEnumerable<string> RefreshAssemblies() {
            if(RhinoCode.TargetRuntime == TargetRuntime.NetCore) {
                var sdir = Path.GetDirectoryName(typeof(object).Assembly.Location)!;
                foreach(var dll in Directory.GetFiles(sdir, s_dllfilter)) {
                    var fn = Path.GetFileName(dll);
                    if(fn.IndexOf(".Native.", StringComparison.OrdinalIgnoreCase) == -1) {
                        if(fn.StartsWith("System.", StringComparison.OrdinalIgnoreCase))
                            yield return dll;
                        else if(fn.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase))
                            yield return dll;
                        else {
                            var fnlower = fn.ToLowerInvariant();
                            if(fnlower is "mscorlib.dll" or "netstandard.dll")
                                yield return dll;
                        }
                    }
                }
            } else if(RhinoCode.TargetRuntime == TargetRuntime.FullFramework) {
                foreach(var fxref in NuGetEnvirons.GetNETFrameworkReferenceAssemblies(4, 8, false))
                    yield return fxref;
            }
            // These two assemblies are always added for either runtime; InitRuntime's Distinct
            // drops them if the scan already found them.
            yield return typeof(DynamicAttribute).Assembly.Location;
            yield return typeof(RunContext).Assembly.Location;
        }
        #region IO
        /// <summary>
        /// Captured once, when the type is initialized, so these stay the console writers in place
        /// before any redirection.
        /// </summary>
        public static TextWriter DefaultStandardOutput { get; } = Console.Out;
        public static TextWriter DefaultStandardError { get; } = Console.Error;
        #endregion
    }
}
