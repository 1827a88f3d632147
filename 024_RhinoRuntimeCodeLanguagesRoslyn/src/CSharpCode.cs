using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Languages.Roslyn.Core;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
  /// <summary>
  /// Represents C# code.
  /// </summary>
  public abstract class CSharpCode : RoslynCode<LanguageVersion>
  {
    #region Fields
    const string CSHARP_COMPILER_OPTIMIZE = "csharp.compiler.optimize";
    const string CSHARP_COMPILER_UNSAFE = "csharp.compiler.unsafe";

    /// <summary>
    /// Warning ids removed from every diagnosis by FilterDiagnosis; an id in this list is never
    /// shown to the user.
    /// </summary>
    static readonly string[] s_skippedMessages = new string[]
    {
      "CS1633", // Warning CS1633 -- Unknown pragma warning directive
      "CS7011", // Warning CS7011 -- Expected an expression to reference value of type string.
      "CS8097", // Warning CS8097 -- The C# pattern correponding to expression weights has changed between versions X and Y. Please see https://go.microsoft.com/fwlink/?linkid=2013302 for more details.
      "CS8805"  // Warning CS8805 -- Program using top-level statements must be an executable.
    };

    private readonly CSharpCodeScriptTransformer
      _scriptTransformer;
    private readonly CSharpCodeTracerTransformer
      _scriptTraceTransformer;
    private readonly CSharpCodeLoadSpecifier
      _loadSpecifier = new CSharpCodeLoadSpecifier();
    #endregion

    #region Constructors
    /// <inheritdoc/>
    public CSharpCode(ILanguage lang, Environments.IEnviron env, LanguageVersion langVersion, string text, bool readOnly)
      : base(lang, env, text, readOnly)
    {
      LanguageVersion = langVersion;

      this.Title = "Untitled.cs";

      _scriptTransformer = new CSharpCodeScriptTransformer(this);
      _scriptTraceTransformer = new CSharpCodeTracerTransformer(this);

      // The completion transformer is held separately from the source transformer groups, so it
      // never takes part in a compile.
      Text.Transformers.Support.Push(new CSharpCompleteTransformer(this));
      // Primary holds the script transform used for a real compile; Tracer holds the build that
      // inserts trace calls.
      Text.Transformers.Push(SourceGroup.Primary, _scriptTransformer);
      Text.Transformers.Push(SourceGroup.Tracer, _scriptTraceTransformer);
    }
    #endregion

      /// <inheritdoc/>
    public override void Diagnose(out IEnumerable<Diagnostics.Diagnostic> diagnostics)
    {
      // Diagnose always makes a Release build, so the tracer transformer never affects what is
      // reported.
      BuildContext buildContext = new BuildContext(BuildKind.Release);
      if (Text.GetExecSpecs().TryGetContextOptions(out var opts))
        buildContext.Options.Merge(opts);

      // A new script transformer is used so this compile does not overwrite the PositionConverter
      // on _scriptTransformer.
      CSharpCodeScriptTransformer
        scriptTransformer = new CSharpCodeScriptTransformer(this);

      var compileTransformerStack = new TransformerStack();

      var transformers = Text.Transformers.OfSource(BuildKind.Release);

      // Transform the input to be compiled. We should compile exclusively the Primary
      // and not the Tracer sources.
      foreach (var transformer in transformers.Reverse())
      {
        // Compared by reference: only the shared script transformer is replaced by the new one,
        // and every other transformer is reused in the same order.
        if (System.Object.ReferenceEquals(transformer, _scriptTransformer))
          compileTransformerStack.Push(SourceGroup.Primary, scriptTransformer);
        else
          compileTransformerStack.Push(SourceGroup.Primary, transformer);
      }

      string compileText;
      compileTransformerStack.Transform(
        buildContext, this, Text, out compileText, Text.TransformOptions);

      var compileSource = new CompileSource(compileText, Uri.ToString());
      // A successful compile returns an empty diagnosis, which also drops any warnings the compile
      // produced.
      if (TryCompile(buildContext, compileSource, out MemoryStream assembly, out IEnumerable<Diagnostics.Diagnostic> assemblyDiagnostics))
      {
        diagnostics = Diagnostics.Diagnosis.Empty;
        return;
      }

      // Convert them to our own diagnosis.
      diagnostics = new Diagnostics.Diagnosis(
        compileTransformerStack.ConvertPositions(BuildKind.Release, assemblyDiagnostics));
    }

    #region CodeBase
    /// <inheritdoc />
    protected override IEnumerable<SourceCode> GetReferencedSources()
    {
      LoadSpecResult loadResult = _loadSpecifier.Specify(this);
      return loadResult.Sources;
    }

    /// <inheritdoc />
    public override ReadOnlyContextOptions GetContextOptionsDefaults()
    {
      return new ReadOnlyContextOptions(new Dictionary<string, object>
      {
        { CSHARP_COMPILER_OPTIMIZE, false },
        { CSHARP_COMPILER_UNSAFE, false }
      });
    }

    /// <inheritdoc />
    protected override IEnumerable<CompileSource> GetTextReferenceSources()
    {
      foreach (SourceCode source in Text.References)
      {
        // Referenced sources get only the directive rewrite, not the script class wrapping, so
        // they compile as ordinary C#.
        var scriptText = CSharpCodeScriptTransformer.TransformCompilerDirectives(source.Text);

        yield return new CompileSource(scriptText, source.Uri);
      }
    }

    /// <inheritdoc />
    protected override IEnumerable<Diagnostics.Diagnostic> FilterDiagnosis(Diagnostics.Diagnosis diagnosis)
    {
      return diagnosis.Where(d => !s_skippedMessages.Contains(d.Id));
    }
    #endregion

    #region Cache
    /// <inheritdoc />
    protected override RoslynCompileCache CreateCache(Assembly cache, BuildContext context)
    {
      return new CSharpCompileCache(this, cache, context);
    }
    #endregion

    #region Compile
    /// <inheritdoc />
    protected override bool TryCompile(
      BuildContext context, ICollection<CompileSource> sources, ICollection<CompileReference> compileRefs, out MemoryStream assembly, out Diagnostics.Diagnosis diagnosis)
    {
      // Both options default to false when a context does not set them, the same as
      // GetContextOptionsDefaults.
      bool optimize = context.Options.Get(CSHARP_COMPILER_OPTIMIZE, false);
      bool unsafeCode = context.Options.Get(CSHARP_COMPILER_UNSAFE, false);

      // ReSharper disable once HeapView.ObjectAllocation.Evident
      string assemblyFileName = Id.ToString().ToLower() + ".dll";

      // The version comes from the build kind only, with a zero time stamp, so the same Id and
      // build kind always give the same assembly version.
      var codeTimeStamp = BuildContext.GetVersionFromTimeStamp(0, (int)context.BuildKind);

      var aic = CSharpCompiler.CreateCodeAssemblyInfo(
        Id,
        assemblyFileName,
        codeTimeStamp,
        Id
        );
      // The caller's sources collection is changed here: the assembly info source is added to it.
      sources.Add(aic.GetCompileSource());

      var request = new CSharpCompileRequest(
        context,
        LanguageVersion,
        assemblyFileName,
        sources,
        compileRefs,
        null,
        optimize,
        unsafeCode
      );
      return CSharpCompiler.TryCompile(request, out assembly, out diagnosis);
    }
    #endregion
  }

  /// <summary>
  /// Internal class for c# load spec results.
  /// </summary>
  internal sealed class LoadSpecResult : CodeSpecifierResult
  {
    public SourceCode[] Sources { get; }

    /// <summary>
    /// For invalid result.
    /// </summary>
    private LoadSpecResult() : base(false)
    {
      Sources = Array.Empty<SourceCode>();
    }

    /// <summary>
    /// Creates a new instance.
    /// </summary>
    /// <param name="found">If the reference was found.</param>
    public LoadSpecResult(bool found, IEnumerable<SourceCode> path, ICode code) : base(found, code)
    {
      Sources = path.ToArray();
    }

    /// <summary>
    /// Checks if result is valid.
    /// </summary>
    public bool IsValid
    {
      get { return m_specified; }
    }

    /// <summary>
    /// Null load spec result.
    /// </summary>
    public static LoadSpecResult NotSpecified { get; } = new LoadSpecResult();
  }

  /// <summary>
  /// Load specifier for C# code.
  /// </summary>
  internal sealed class CSharpCodeLoadSpecifier : CodeSpecifierByText<LoadSpecResult>
  {
    /// <summary>
    /// Matches a whole line of the form // load "path" or #load "path"; whitespace may follow the
    /// marker, and the path is everything inside the quotes.
    /// </summary>
    readonly Regex _pathFinder = new Regex(
        @"^(\/\/|#)\s*load \s*""(?<path>.+)""$", RegexOptions.IgnoreCase);

    /// <summary>
    /// Creates a new instance.
    /// </summary>
    public CSharpCodeLoadSpecifier() : base(LoadSpecResult.NotSpecified)
    {
    }

    /// <inheritdoc />
    protected override LoadSpecResult Parse(ICode code)
    {
      string text = code.Text;
      if (!string.IsNullOrWhiteSpace(text))
      {
        // A set, so a file loaded by more than one line is included only once.
        var sources = new HashSet<SourceCode>();

        int lineNumber = TextPosition.Start.LineNumber;
        foreach (string line in text.ToLinesLazy(true))
        {
          // Only the first m_maxlines lines are scanned, so load lines further down are ignored.
          if (lineNumber >= m_maxlines)
            break;

          Match pathMatch = _pathFinder.Match(line.TrimEnd());
          if (pathMatch != null && pathMatch.Success)
          {
            string path = pathMatch.Groups["path"].Value;

            sources.UnionWith(GetSources(path, code.LanguageSpec, code.Uri));
          }

          lineNumber++;
        }

        // When no path resolves to a source, the result is NotSpecified, not an empty found
        // result.
        if (sources.Any())
          return new LoadSpecResult(true, sources, code);
      }

      return LoadSpecResult.NotSpecified;
    }

    /// <summary>
    /// Gets the source code from path / uri.
    /// </summary>
    private static IEnumerable<SourceCode> GetSources(string path, LanguageSpec languageSpec, Uri scriptPath = null)
    {
      Storage.IStorageSiteLibrary target = null;
      try
      {
        if (path.ToUri() is { } uri)
        {
          // Resolve the path to an absolute path.
          if (!uri.IsAbsoluteUri && scriptPath != null)
            uri = new Uri(scriptPath, uri);

          // Get the first site which is capable of parsing this path.
          // Ask the site capable of parsing it to query the library.
          target = RhinoCode.StorageSites.OfUri(uri).FirstOrDefault()?.Query(uri, languageSpec);
        }
      }
      catch (Exception ex)
      {
        // A failure is logged and produces no sources; it does not stop the parse of later lines.
        RhinoCode.Logger.Error($"Failed getting compile sources from {path} | {ex}");
      }

      if (target == null)
        yield break;

      foreach (ICode code in target.GetCodes())
        yield return new SourceCode(code);
    }
  }

  /// <summary>
  /// C# code script transformer.
  /// </summary>
  internal sealed class CSharpCodeScriptTransformer : CodeSourceTransformer
  {
    /// <summary>
    /// Finds #r and #load directives, which normal C# compilation does not accept.
    /// </summary>
    static readonly Regex s_directiveFinder = new Regex(@"#\s*(r|load)\s");

    /// <summary>
    /// Transforms compiler directives.
    /// </summary>
    /// <param name="text">Text to be transformed.</param>
    public static string TransformCompilerDirectives(string text)
    {
      // The directive becomes a comment, so "#load \"a.cs\"" turns into "// load \"a.cs\"", which
      // _pathFinder still matches.
      return s_directiveFinder.Replace(text, "// $1 ");
    }

    /// <summary>
    /// Gets the code owner of this transformer.
    /// </summary>
    public CSharpCode Code { get; }

    /// <inheritdoc />
    public CSharpCodeScriptTransformer(CSharpCode code)
    {
      Code = code;
    }

    /// <inheritdoc />
    public override bool Transform(
      BuildContext context, ICode code, string text, out string transformedText, CodeTransformOptions options)
    {
      var @params = CSharpParseOptions.Default
        .WithLanguageVersion(Code.LanguageVersion)
        .WithPreprocessorSymbols(context.CompileGuards.Select(c => c.Identifier));

      var tree = CSharpSyntaxTree.ParseText(TransformCompilerDirectives(text), @params);
      // Wraps the script in the generated script class; the async flag from the exec specs decides
      // the entry method's form.
      tree = CSharpSyntaxScriptClassMaker.Convert(tree, code, Code.Text.GetExecSpecs().GetAsyncOrDefault(false));

      // Set on each transform, so it always matches the text most recently produced.
      PositionConverter = new CSharpSyntaxLineConverter(tree);

      transformedText = tree.ToString();
      return true;
    }
  }

  /// <summary>
  /// C# code tracer transformer.
  /// </summary>
  internal sealed class CSharpCodeTracerTransformer : CodeSourceTransformer
  {
    public static SyntaxTree Transform(BuildOptions options, ICode code, LanguageVersion langVersion, string text)
    {
      var @params = CSharpParseOptions.Default
        .WithLanguageVersion(langVersion)
        .WithPreprocessorSymbols(options.CompileGuards.Select(c => c.Identifier));

      var tree = CSharpSyntaxTree.ParseText(text, @params);
      // Trace calls are inserted into the parsed tree; directives are not rewritten here, so
      // callers rewrite them first.
      return CSharpSyntaxTraceSprinkler.Sprinkle(tree, code, typeof(RoslynTracer).FullName);
    }

    /// <summary>
    /// Gets the ID for the code this transformer will apply to.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the language version.
    /// </summary>
    public LanguageVersion LanguageVersion { get; }

    public CSharpCodeTracerTransformer(CSharpCode code)
    {
      Id = code.Id;
      LanguageVersion = code.LanguageVersion;
    }

    /// <inheritdoc />
    public override bool Transform(
      BuildContext context, ICode code, string text, out string xformedText, CodeTransformOptions options)
    {
      var tree = Transform(context, code, LanguageVersion, text);

      PositionConverter = new CSharpSyntaxLineConverter(tree);

      xformedText = tree.ToString();
      return true;
    }
  }

  /// <summary>
  /// C# Cache type.
  /// </summary>
  internal class CSharpCompileCache : RoslynCompileCache
  {
    private Type _scriptClassType;
    private MethodInfo _scriptClassEntryMethod;

    private readonly object _scope;
    private readonly Uri _sourceUri;
    private readonly string _libSignature;

    /// <inheritdoc />
    public CSharpCompileCache(CSharpCode code, Assembly assembly, BuildContext context)
      : base(code, assembly, context)
    {
      if (code == null)
        throw new ArgumentNullException(nameof(code));
      if (assembly == null)
        throw new ArgumentNullException(nameof(assembly));

      // The compiled assembly must contain this type and method; if either is missing,
      // construction fails.
      _scriptClassType = CachedObject.GetType("__RhinoCodeScript__");
      _scriptClassEntryMethod = _scriptClassType.GetMethod("__RunScript__");

      // The entry method counts as async when the compiler marked it as an async state machine.
      IsAsyncRunScript = _scriptClassEntryMethod.CustomAttributes.Any(
        a => a.AttributeType == typeof(AsyncStateMachineAttribute));

      // Gather properties from this instance of code which will represent 
      // the state for this cache.
      _sourceUri = code.Uri;
      // Null libraries and an empty signature are treated the same, both here and in IsValid.
      _libSignature = code.Libraries?.Signature ?? string.Empty;

      // One instance per cache, so every run of this cache uses the same script object.
      _scope = Activator.CreateInstance(_scriptClassType);
    }

    /// <inheritdoc />
    public override bool IsValid(global::Rhino.Runtime.Code.Code code, BuildContext context)
    {
      if (!base.IsValid(code, context))
        return false;

      // Only the Standard policy also needs the same Uri and library signature; other policies
      // depend on the base check alone.
      return CachePolicy.Standard != context.CachePolicy ||
        _sourceUri.Equals(code.Uri) && (_libSignature == (code.Libraries?.Signature ?? string.Empty));
    }

    /// <inheritdoc />
    public override void RunScript(IThisCode code, RunContext context)
    {
      _scriptClassEntryMethod.Invoke(_scope, new object[] { code, context });
    }

    /// <inheritdoc />
    public override Task RunScriptAsync(IThisCode code, RunContext context)
    {
      // Assumes the entry method returns a Task, which holds only when IsAsyncRunScript is true.
      return (Task)_scriptClassEntryMethod.Invoke(_scope, new object[] { code, context });
    }
  }

  /// <summary>
  /// Provides basic completion support for C# scripts.
  /// </summary>
  internal sealed class CSharpCompleteTransformer : ISupportCompleteTransformer
  {
    const char DOT = '.';

    /// <summary>
    /// Gets the code owner of this transformer.
    /// </summary>
    public CSharpCode Code { get; }

    /// <inheritdoc />
    public CSharpCompleteTransformer(CSharpCode code)
    {
      Code = code;
    }

    /// <inheritdoc />
    public bool Transform(ICode code,
      string text, int position, CompleteOptions options,
      out string xformedText, out int xformedPosition)
    {
      xformedText = null;
      xformedPosition = 0;

      // Looks at the character before the caret; completion is rewritten only after a dot.
      int offCharacter = position == 0 ? 0 : position - 1;
      char c;
      TextPosition tPos;
      if (text.TryGetCharacter(offCharacter, out c) &&
          c == DOT &&
          text.TryGetPosition(offCharacter, out tPos))
      {
        CSharpParseOptions parseOptions = CSharpParseOptions.Default
          .WithLanguageVersion(Code.LanguageVersion);

        // Get nodes as written.
        var root = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(text, parseOptions)
          .GetRoot() as CSharpSyntaxNode;
        SyntaxNode[] nodes = root.ChildNodes().ToArray();

        // Obtain the using directives from this set and add it to a new
        // (and thus flat structured) compilation unit which will only
        // consist of using directives.
        CompilationUnitSyntax cu = SyntaxFactory.CompilationUnit()
          .AddUsings(nodes.OfType<UsingDirectiveSyntax>().ToArray());

        // Text with only the usings; its length decides whether the caret can stay where it is.
        xformedText = CSharpSyntaxTree.Create(cu).ToString();
        // If the caret lies past the usings-only text, it has to be moved by the number of lines
        // added.
        bool shouldReset = position > xformedText.Length;

        var members = new List<MemberDeclarationSyntax>();

        foreach (var param in code.Inputs)
        {
          if (!param.AutoDeclare)
            continue;

          // Sample: "byte varName = default";
          var xformedType = param.IsStrict ? param.ValueType.FullName : "object";
          members.Add(SyntaxFactory.GlobalStatement(
            SyntaxFactory.ParseStatement($"{xformedType} {param.Name} = default;\n")));
        }

        // Parameters that are both input and output are declared only once, in the input loop.
        foreach (var param in code.Outputs.Except(code.Inputs))
        {
          if (!param.AutoDeclare)
            continue;

          // Sample: "byte varName = default";
          var xformedType = param.IsStrict ? param.ValueType.FullName : "object";
          members.Add(SyntaxFactory.GlobalStatement(
            SyntaxFactory.ParseStatement($"{xformedType} {param.Name} = default;\n")));
        }

        // Each auto-declared parameter adds one line, so the caret line moves down by this count;
        // with two parameters, line 5 becomes line 7.
        int ctAutobinds = members.Count;

        // Other nods are global statements which we will move as-as.
        members.AddRange(nodes.OfType<GlobalStatementSyntax>().ToArray());

        cu = cu.AddMembers(members.ToArray());

        xformedText = CSharpSyntaxTree.Create(cu).ToString();

        if (shouldReset)
        {
          int xP;
          if (xformedText.TryGetIndex(new TextPosition(tPos.LineNumber + ctAutobinds, tPos.ColumnNumber), out xP))
          {
            // Adding 1 puts the caret back after the dot, since tPos was taken at position - 1.
            xformedPosition = position == 0 ? xP : xP + 1;
            return true;
          }
        }
        else
        {
          xformedPosition = position;
          return true;
        }
      }
      // Returns false when the caret does not follow a dot, or when the moved position is not in
      // the new text.
      return false;
    }
  }

  /// <summary>
  /// CSharp library (persisted on disk).
  /// </summary>
  internal sealed class CSharpLibrary : global::Rhino.Runtime.Code.Languages.CSharpLibrary
  {
    #region Properties
    /// <summary>
    /// Gets the language version applicable to this library.
    /// </summary>
    public LanguageVersion LanguageVersion { get; }
    #endregion

    /// <inheritdoc />
    public CSharpLibrary(LanguageSpec csharpSpec, Uri uri, LanguageVersion languageVersion)
    : base(csharpSpec, uri)
    {
      LanguageVersion = languageVersion;
    }
    #region Library

    /// <inheritdoc />
    public override LanguageSourceLibrary CreateSourceLibrary()
    {
      return new CSharpSourceLibrary(this);
    }

    /// <inheritdoc />
    public override IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options)
    {
      foreach (var compileRef in base.GetReferences(options))
        yield return compileRef;

      // Build kinds above Release are tracing builds, which need the tracer assembly for the
      // inserted trace calls.
      if (options.BuildKind > BuildKind.Release)
      {
        yield return CompileReference.FromAssembly(typeof(CSharpCodeTracerTransformer).Assembly);
      }
    }

    /// <inheritdoc />
    public override IEnumerable<CompileSource> GetSources(LibraryBuildOptions options)
    {
      foreach (var lCode in GetCodes())
      {
        var rawScriptText = new SourceCode(lCode).Text;
        // Directives are rewritten before tracing, so the tracer parses only valid C#.
        var scriptText = CSharpCodeScriptTransformer.TransformCompilerDirectives(rawScriptText);

        if (options.BuildKind > BuildKind.Release)
        {
          scriptText = CSharpCodeTracerTransformer.Transform(options, lCode, LanguageVersion, scriptText).ToString();
        }

        yield return new CompileSource(scriptText, lCode.Uri);
      }
    }
    #endregion
  }
}
