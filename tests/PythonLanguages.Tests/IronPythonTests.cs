/*
 * Runs an IronPython language end to end against a runtime deployed into a private temporary
 * RhinoCode directory. It covers scripts with inputs, outputs and printing, error positions,
 * completion, environments and wheel packages, search path order, and the help trees for builtins
 * and modules. The static constructor creates the language once and answers its deployment
 * question, so every test shares one runtime. Run builds a code with an int input x and an object
 * output y, runs it with its output captured and returns the printed text, while
 * SelfImportingPackageHelp writes a package that imports itself into the shared environment.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.IronPython2;
using Rhino.Runtime.Code.Languages.IronPython2.Exceptions;
using Xunit;

namespace PythonLanguages.Tests
{
  // An IronPython language as a platform sets one up (part 001's is not in the build yet).
  sealed class TestIronPython : IronPython<TestIronPythonCode>
  {
    public TestIronPython() : base("IronPython", "test.ironpython.python") { }

    public override TestIronPythonCode CreateCode() => new TestIronPythonCode(this);

    /// <summary>
    /// The runtime id is built from the version parts; for example, 2, 7 and 3 give "py27-test",
    /// and the patch is left out.
    /// </summary>
    protected override string CreateRuntimeId(int major, int minor, int patch) => $"py{major}{minor}-test";
  }

  sealed class TestIronPythonCode : IronPythonCode
  {
    public TestIronPythonCode(ILanguage language) : base(language, string.Empty, false) { }
  }

  // An environment whose search paths were added in the order given.
  sealed class PathsEnviron : IronPythonEnviron
  {
    public PathsEnviron(string location, params string[] paths) : base("paths", location)
    {
      // Paths are added in the order given; SearchPaths then reorders them, as a test below shows.
      foreach (var path in paths)
        m_searchPaths.Add(path);
    }
  }

  public class IronPythonTests
  {
    static readonly TestIronPython s_language;
    static readonly IronPythonRuntime s_runtime;

    static IronPythonTests()
    {
      // Pointing RhinoCode.Directory at a fresh folder before the language is created keeps its
      // deployed runtime apart from any other.
      RhinoCode.Directory = Path.Combine(Path.GetTempPath(), "rhinocode-" + Guid.NewGuid().ToString("N"));
      s_language = new TestIronPython();
      // A runtime not yet deployed asks first.
      s_language.Status.Query?.Answer(true);
      // The cast to IronPythonRuntime gives the tests access to its environments and package
      // calls.
      s_runtime = (IronPythonRuntime)s_language.Runtime;
    }

    static string Temp()
    {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(path);
      return path;
    }

    // A wheel holding one module: name/__init__.py and its dist-info folder.
    static string MakeWheel(string name, string version, string init)
    {
      // The file name follows the wheel pattern name-version-py3-none-any.whl.
      var path = Path.Combine(Temp(), $"{name}-{version}-py3-none-any.whl");
      using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
      {
        using (var writer = new StreamWriter(zip.CreateEntry($"{name}/__init__.py").Open()))
          writer.Write(init);
        // The Name and Version in METADATA are what the added package reports as its id and
        // version.
        using (var writer = new StreamWriter(zip.CreateEntry($"{name}-{version}.dist-info/METADATA").Open()))
          writer.Write($"Name: {name}\nVersion: {version}\n");
      }
      return path;
    }

    static string Run(string text, object x, out object y)
    {
      var code = s_language.CreateCode();
      code.Text.Set(text);
      // Input x is typed int and output y is typed object, so y comes back as whatever the script
      // assigned.
      code.Inputs.Add(new Param("x", typeof(int)));
      code.Outputs.Add(new Param("y", typeof(object)));
      // The code's printing goes to this stream rather than to the console.
      var output = new MemoryStream();
      var context = new RunContext { OutputStream = output };
      context.Inputs.Set("x", x);
      code.Run(context);
      y = context.Outputs.Get("y");
      // The printed bytes are decoded as UTF-8.
      return Encoding.UTF8.GetString(output.ToArray());
    }

    [Fact]
    public void AScriptRunsWithItsInputAndOutputPrintingToTheRun()
    {
      // Readiness is checked first, so a failed deployment reports its status message rather than
      // a run error.
      Assert.True(s_language.Status.IsReady, s_language.Status.Message);

      var printed = Run("print('twice', x)\ny = x * 2\n", 21, out var y);

      Assert.Equal(42, y);
      // Line endings are normalized, so the check holds whichever ones the runtime writes.
      Assert.Equal("twice 21\n", printed.Replace("\r\n", "\n"));
    }

    [Fact]
    public void AScriptErrorNamesItsLine()
    {
      var e = Assert.Throws<ExecuteException>(() => Run("y = 1\ny = x / 0\n", 1, out _));

      // The division by zero is on the script's second line.
      Assert.Equal(2, e.Position.LineNumber);
    }

    [Theory]
    [InlineData("y = le", "len")]
    [InlineData("y = str.jo", "join")]
    public void CompletionOffersTheNamesThatStartWithTheWordAtTheCaret(string text, string offered)
    {
      var code = s_language.CreateCode();
      code.Text.Set(text);

      // The caret sits at the end of the text, right after the partial word "le" or "jo".
      var names = s_language.Support.Complete(SupportRequest.Empty, code, text.Length, new CompleteOptions()).Select(c => c.Text);

      Assert.Contains(offered, names);
    }

    [Fact]
    public void AnEnvironmentIsCreatedListedGivenAWheelEmptiedAndDeleted()
    {
      var environs = s_runtime.Environs;
      var environ = environs.CreateEnviron("jobs");
      Assert.Contains(environ, environs.QueryEnvirons());
      // Ids are compared without regard to case, so "JOBS" clashes with "jobs" and creation
      // throws.
      Assert.Throws<Exception>(() => environs.CreateEnviron("JOBS"));

      var added = environ.AddPackage(new PythonWheelSpec(MakeWheel("wheelpkg", "1.2", "VALUE = 7\n")));
      Assert.Equal(("wheelpkg", "1.2"), (added.Id, added.Version));
      Assert.True(environ.Contains(new PackageSpec("wheelpkg==1.2")));
      // The wheel is unpacked into the environment's own folder.
      Assert.True(File.Exists(Path.Combine(environ.Location, "wheelpkg", "__init__.py")));

      environ.RemovePackage(new PackageSpec("wheelpkg"));
      Assert.Empty(environ.QueryPackages());
      // Removing the package deletes its folder too.
      Assert.False(Directory.Exists(Path.Combine(environ.Location, "wheelpkg")));

      Assert.True(environs.DeleteEnviron(environ));
      Assert.DoesNotContain(environ, environs.QueryEnvirons());
      // Deleting returns true and removes the environment's folder.
      Assert.False(Directory.Exists(environ.Location));
    }

    [Fact]
    public void AWheelInTheSharedEnvironmentIsImported()
    {
      // Added to the runtime itself, the wheel lands in the shared environment, which scripts
      // import from: 7 * 3 gives 21.
      s_runtime.AddPackage(new PythonWheelSpec(MakeWheel("sharedpkg", "0.1", "VALUE = 7\n")));

      Run("import sharedpkg\ny = sharedpkg.VALUE * x\n", 3, out var y);

      Assert.Equal(21, y);
    }

    [Fact]
    public void PackagesThatCanNotBeAddedOrRemovedThrow()
    {
      var environ = s_runtime.Environs.CreateEnviron("errors");

      // A plain name==version spec is not a wheel file, so adding it throws.
      Assert.Throws<PackageIsNotWheelException>(() => environ.AddPackage(new PackageSpec("notawheel==1.0")));
      // Removing a package the environment does not hold throws.
      Assert.Throws<EnvironException>(() => environ.RemovePackage(new PackageSpec("notinstalled")));
    }

    // The folder of an environment is "id-uniqueid"; read back, the id is the text before the last '-'.
    [Theory]
    [InlineData("project", "project")]
    [InlineData("my-env", "my-env")]
    public void AnEnvironmentReadBackFromItsFolderHasTheIdBeforeTheLastDash(string created, string readBack)
    {
      var environ = s_runtime.Environs.CreateEnviron(created);

      // Both ways of reading an environment back are checked: from its folder alone, and through a
      // fresh listing. The folder name splits only at its last dash, so "my-env" keeps its own
      // dash.
      Assert.Equal(readBack, new IronPythonEnviron(environ.Location).Id);
      Assert.Equal(readBack, new IronPythonEnvirons(s_runtime).QueryEnvirons().Single(e => e.Location == environ.Location).Id);
    }

    [Fact]
    public void SearchPathsPutTheLastAddedFirstAndKeepTheFirstOfDuplicates()
    {
      var location = Temp();

      var paths = new PathsEnviron(location, "a", "b", "a").SearchPaths;

      // Added a, b, a, the paths read a, b, a when reversed, and keeping the first of each
      // duplicate leaves a, b; the environment's location comes last.
      Assert.Equal(new[] { "a", "b", location }, paths);
    }

    [Fact]
    public void BuiltinsHelpListsFunctionsTypesAndExceptions()
    {
      var help = new IronPythonHelp(s_runtime);
      var root = help.Paths.Single();

      // Entries are filled in only when the path is expanded.
      help.Expand(root);

      Assert.Contains(root.Entries, e => e.Name == "len" && e.Kind == EditorLibraryKind.Entry);
      var types = root.Paths.Single(p => p.Name == "Built-in Types");
      var exceptions = root.Paths.Single(p => p.Name == "Built-in Exceptions");
      Assert.Contains(types.Entries, e => e.Name == "int");
      Assert.Contains(exceptions.Entries, e => e.Name == "ValueError");
      // ValueError is listed under exceptions only, not among the types.
      Assert.DoesNotContain(types.Entries, e => e.Name == "ValueError");
    }

    // A package that imports itself and its submodule, which imports the package again.
    static IronPythonModuleHelp SelfImportingPackageHelp()
    {
      // The package is written into the shared environment so the runtime can import it; when both
      // tests call this, CreateDirectory and WriteAllText simply reuse and overwrite.
      var folder = Path.Combine(s_runtime.Environs.Shared.Location, "selfpkg");
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "__init__.py"), "import selfpkg\nfrom selfpkg import sub\ndef top(a, b):\n  pass\n");
      File.WriteAllText(Path.Combine(folder, "sub.py"), "import selfpkg\ndef inner(x):\n  return x\n");
      return new IronPythonModuleHelp(s_runtime, "selfpkg");
    }

    [Fact]
    public void AFilteredModuleWalkEndsOnAPackageThatImportsItself()
    {
      var help = SelfImportingPackageHelp();
      var root = help.Paths.Single();

      // The criteria match "inner" and the kind asks for entries, and the walk must still end
      // despite the import cycle.
      help.Expand(root, new EditorLibraryFilter(new EditorLibraryCriteria("inner"), EditorLibraryKind.Entry));

      var sub = root.Paths.Single();
      Assert.Equal("selfpkg.sub", sub.Name);
      Assert.Equal("inner(x)", sub.Entries.Single().Name);
      // top(a, b) does not match "inner", so the root keeps no entries, while sub holds the one
      // match.
      Assert.Empty(root.Entries);
    }

    // Entry pulls in Type and Root; a kind of Root alone (or none) lists everything; Type alone lists no functions.
    [Theory]
    [InlineData(EditorLibraryKind.Entry, true)]
    [InlineData(EditorLibraryKind.Root, true)]
    [InlineData(EditorLibraryKind.None, true)]
    [InlineData(EditorLibraryKind.Type, false)]
    public void TheFilterKindDecidesWhetherFunctionsAreListed(EditorLibraryKind kind, bool listed)
    {
      var help = SelfImportingPackageHelp();
      var root = help.Paths.Single();

      help.Expand(root, new EditorLibraryFilter(EditorLibraryCriteria.Any, kind));

      // Functions are listed with their signatures, as in "top(a, b)".
      Assert.Equal(listed, root.Entries.Any(e => e.Name == "top(a, b)"));
    }
  }
}
