/*
 * Builds browsable help trees for a code editor from an IronPython engine. One library lists the
 * builtin module's functions and types, and the other lists a named module's own submodules and
 * Python functions. Both derive from a shared base that holds the runtime and a script scope, and
 * that widens the caller's filter kind before any expansion. Expanding a None-kind path rebuilds
 * content from the scope and then raises the library-changed notification. Reducing such a path
 * clears its children and also notifies. The module library remembers each listed submodule by URI
 * so that a later expansion of that path can fill it on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IronPython.Runtime;
using IronPython.Runtime.Types;
using Microsoft.Scripting.Hosting;

using i3d = Rhino.Runtime.Code.Editing;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  internal abstract class IronPythonEditorLibrary : i3d.EditorLibrary
  {
    protected readonly IronPythonRuntime m_runtime;
    protected readonly ScriptScope m_scope;

    public IronPythonEditorLibrary(IronPythonRuntime runtime, ScriptScope scope, Uri baseUri) : base(baseUri)
    {
      m_runtime = runtime;
      m_scope = scope;
    }

    /// <summary>
    /// Widens the kind so that asking for entries also includes types, and asking for types also
    /// includes the root. A kind that is only Root (or None) becomes Any. For example, Entry
    /// becomes Entry|Type|Root, while a bare Root filter turns into Any.
    /// </summary>
    protected i3d.EditorLibraryFilter FixFilter(i3d.EditorLibraryFilter filter)
    {
      i3d.EditorLibraryKind kind = filter.Kind | i3d.EditorLibraryKind.None;
      if (kind.HasFlag(i3d.EditorLibraryKind.Entry))
      {
        kind |= i3d.EditorLibraryKind.Type;
      }
      if (kind.HasFlag(i3d.EditorLibraryKind.Type))
      {
        kind |= i3d.EditorLibraryKind.Root;
      }
      if ((kind | i3d.EditorLibraryKind.Root) == i3d.EditorLibraryKind.Root)
      {
        kind = i3d.EditorLibraryKind.Any;
      }

      return new i3d.EditorLibraryFilter(filter.Criteria, kind);
    }
  }

  internal sealed class IronPythonHelp : IronPythonEditorLibrary
  {
    /// <summary>
    /// Scope names left out of the builtin listing.
    /// </summary>
    private static readonly string[] s_skip = new string[] { "__doc__", "__class__", "__name__" };
    /// <summary>
    /// Name suffixes that file a builtin type under the exceptions group instead of the types
    /// group.
    /// </summary>
    private static readonly string[] s_errors = new string[] { "Error", "Exception", "Warning" };

    private const string BUILTIN_NAME = "<python>";

    /// <summary>
    /// The scope is the engine's builtin module, and the base URI is the builtin name under
    /// RhinoCode.Base, which function entry URIs resolve against. The version is fixed rather than
    /// read from the engine.
    /// </summary>
    public IronPythonHelp(IronPythonRuntime runtime) : base(runtime, global::IronPython.Hosting.Python.GetBuiltinModule(runtime.ScriptEngine), new Uri(RhinoCode.Base, $"{BUILTIN_NAME}/"))
    {
      Name = BUILTIN_NAME;
      Version = new Version(2, 7, 12);
    }

    public override void Expand(i3d.EditorLibraryPath path)
    {
      Expand(path, i3d.EditorLibraryFilter.Any);
    }

    /// <summary>
    /// Only a None-kind path is handled, and the root is rebuilt whichever such path is passed.
    /// Other kinds do nothing and raise no notification.
    /// </summary>
    public override void Expand(i3d.EditorLibraryPath path, i3d.EditorLibraryFilter filter)
    {
      filter = FixFilter(filter);
      if (path.Kind == i3d.EditorLibraryKind.None)
      {
        ExpandRoot(filter);
        OnLibraryChanged();
      }
    }

    /// <summary>
    /// Clears the children of a None-kind path and ignores every other kind.
    /// </summary>
    public override void Reduce(i3d.EditorLibraryPath path)
    {
      if (path.Kind == i3d.EditorLibraryKind.None)
      {
        ((i3d.EditorLibrary.IEditorLibraryPath)path).Reset();
        OnLibraryChanged();
      }
    }

    /// <summary>
    /// Rebuilds the root from scratch. The two group paths are added first so types and exceptions
    /// can be filed under them, and functions go straight under the root. Any group left empty is
    /// removed at the end.
    /// </summary>
    private void ExpandRoot(i3d.EditorLibraryFilter filter)
    {
      ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Reset();

      var builtinTypes = new Uri("builtintypes/", UriKind.Relative);
      var typesPath = new i3d.EditorLibraryPath(i3d.EditorLibraryKind.Type, builtinTypes, "Built-in Types", null, 0);
      var builtinExcepts = new Uri("builtinexcepts/", UriKind.Relative);
      var exceptsPath = new i3d.EditorLibraryPath(i3d.EditorLibraryKind.Type, builtinExcepts, "Built-in Exceptions", null, 0);

      ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Add(typesPath);
      ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Add(exceptsPath);

      foreach (var item in m_scope.GetItems())
      {
        string name = item.Key;

        if (s_skip.Contains(name))
          continue;

        switch (item.Value)
        {
          // Builtin functions become entries directly under the root, with a URI resolved against
          // Base and their docstring as card text.
          case BuiltinFunction builtin:
          {
            if (!filter.Criteria.Passes(name))
              break;

            var builtinData = new i3d.EditorLibraryCard(name, builtin.__doc__, null);
            var builtinEntry = new i3d.EditorLibraryEntry(i3d.EditorLibraryKind.Entry, new Uri(Base, name), name, builtinData, 0);
            ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Add(builtinEntry);
            break;
          }

          case PythonType pythonType:
          {
            if (!filter.Criteria.Passes(name))
              break;

            var typeData = new i3d.EditorLibraryCard(name, null, null);
            // Classification is by name suffix only: ValueError and DeprecationWarning go to
            // exceptions, while int and str go to types.
            var isError = s_errors.Any(e => name.EndsWith(e));
            var typeUri = isError ? builtinExcepts : builtinTypes;

            // A relative URI such as "builtintypes/int" places the entry under its group's URI.
            var typeEntry = new i3d.EditorLibraryEntry(
              i3d.EditorLibraryKind.Type,
              new Uri(typeUri + name, UriKind.Relative),
              name, typeData, 0);

            if (isError)
              ((i3d.EditorLibrary.IEditorLibraryPath)exceptsPath).Add(typeEntry);
            else
              ((i3d.EditorLibrary.IEditorLibraryPath)typesPath).Add(typeEntry);
            break;
          }

          // These values, like any other unmatched value type, add nothing.
          case Ellipsis _:
          case NotImplementedType _:
            break;
        }
      }

      // Dropping empty groups keeps filtered views from showing a heading with no children, for
      // example when the criteria match no exception names.
      if (!typesPath.Entries.Any()) ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Remove(typesPath);
      if (!exceptsPath.Entries.Any()) ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Remove(exceptsPath);
    }
  }

  internal sealed class IronPythonModuleHelp : IronPythonEditorLibrary
  {
    /// <summary>
    /// Maps each submodule path URI created by ExpandModule to its module, so a later Expand on
    /// that path can fill it. Entries are overwritten but never removed here.
    /// </summary>
    private readonly Dictionary<Uri, PythonModule> _modules = new Dictionary<Uri, PythonModule>();

    /// <summary>
    /// Names from sys.builtin_module_names; modules and functions with these names are not listed.
    /// Tuple items that are not strings become null.
    /// </summary>
    readonly string[] _builtins;

    /// <summary>
    /// The scope comes from running an import of the module name, so ExpandRoot later finds the
    /// module in that scope under Name.
    /// </summary>
    public IronPythonModuleHelp(IronPythonRuntime runtime, string moduleName) : base(runtime, runtime.RunScope($"import {moduleName}"), new Uri(RhinoCode.Base, $"{moduleName}/"))
    {
      Name = moduleName;

      var sys = global::IronPython.Hosting.Python.GetSysModule(runtime.ScriptEngine);
      var builtins = sys.GetVariable("builtin_module_names") as PythonTuple;
      _builtins =
        builtins.Select(p =>  p as string).ToArray();
    }

    public override void Expand(i3d.EditorLibraryPath path)
    {
      Expand(path, i3d.EditorLibraryFilter.Any);
    }

    /// <summary>
    /// A None-kind path registered in _modules is filled with its submodule, and otherwise a root
    /// path rebuilds the whole tree. The change notification is raised on every call, even when
    /// nothing was expanded.
    /// </summary>
    public override void Expand(i3d.EditorLibraryPath path, i3d.EditorLibraryFilter filter)
    {
      filter = FixFilter(filter);

      if (path.Kind == i3d.EditorLibraryKind.None)
      {
        if (_modules.TryGetValue(path.Uri, out var module))
        {
          ExpandModule(path, filter, module);
        }
        else if (path.IsRoot)
        {
          ExpandRoot(filter);
        }
      }

      OnLibraryChanged();
    }

    public override void Reduce(i3d.EditorLibraryPath path)
    {
      if (path.Kind == i3d.EditorLibraryKind.None)
      {
        ((i3d.EditorLibrary.IEditorLibraryPath)path).Reset();
        OnLibraryChanged();
      }
    }

    private void ExpandRoot(i3d.EditorLibraryFilter filter)
    {
      ((i3d.EditorLibrary.IEditorLibraryPath)m_root).Reset();

      // If the scope holds no module under Name, the root stays empty after the reset.
      if (m_scope.GetVariable(Name) is PythonModule module)
      {
        ExpandModule(m_root, filter, module);
      }
    }

    /// <summary>
    /// Clears the path, then lists the module's members. Names starting with a double underscore
    /// are skipped, submodules become child paths, functions defined in this module become entries,
    /// and other values are ignored. Nothing is listed for a module without __name__ or one whose
    /// name is a builtin module name.
    /// </summary>
    private void ExpandModule(i3d.EditorLibraryPath path, i3d.EditorLibraryFilter filter, PythonModule module)
    {
      ((i3d.EditorLibrary.IEditorLibraryPath)path).Reset();

      if (!TryGetName(module, out var moduleName) || _builtins.Contains(moduleName))
        return;

      foreach (var entry in module.Get__dict__())
      {
        if (entry.Key.ToString().StartsWith("__", StringComparison.Ordinal))
          continue;

        switch (entry.Value)
        {
          case PythonModule subModule:
          {
            // Only submodules named below this module (its name and a dot) are listed; the module
            // itself, imported foreign or built-in modules are skipped, which also keeps the walk
            // from cycling.
            if (!TryGetName(subModule, out var subModName) || _builtins.Contains(subModName) || !subModName.StartsWith(moduleName + "."))
              break;

            // When the filter equals Any, submodules are added unexpanded and are filled once
            // their own path is expanded. Otherwise they are expanded recursively now and kept
            // only if something inside them matched.
            var isLazyLoad = filter == i3d.EditorLibraryFilter.Any;

            // The child URI nests under the parent: a parent "a/" and submodule "pkg.sub" give
            // "a/pkg.sub/".
            var subUri = new Uri(path.Uri + subModName + "/", UriKind.Relative);

            _modules[subUri] = subModule;
            var subPath = new i3d.EditorLibraryPath(i3d.EditorLibraryKind.None, subUri, subModName, null, 0);

            if (isLazyLoad)
            {
              ((i3d.EditorLibrary.IEditorLibraryPath)path).Add(subPath);
            }
            else
            {
              ExpandModule(subPath, filter, subModule);

              if (subPath.Paths.Any() || subPath.Entries.Any())
                ((i3d.EditorLibrary.IEditorLibraryPath)path).Add(subPath);
            }

            break;
          }

          case PythonFunction function:
          {
            // Functions imported from another module are skipped by comparing their __module__
            // with this module's name.
            if (!(function.__module__ is string declModule) || declModule != moduleName)
              break;

            AddFunction(path, filter, function);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Adds an entry only when the filter kind includes Entry, the function name is not a builtin
    /// module name, and the name passes the criteria. The signature serves as both the entry title
    /// and the card title.
    /// </summary>
    private void AddFunction(i3d.EditorLibraryPath path, i3d.EditorLibraryFilter filter, PythonFunction func)
    {
      if (!filter.Kind.HasFlag(i3d.EditorLibraryKind.Entry))
        return;

      string funcName = func.__name__;
      string docs = func.__doc__ as string;

      if (_builtins.Contains(func.__name__))
        return;

      if (!filter.Criteria.Passes(funcName))
        return;

      // A parent URI "a/" and function "f" give "a/f".
      var funcUri = new Uri($"{path.Uri}{funcName}", UriKind.Relative);
      var signature = GetFunctionSignature(func);
      var data = new i3d.EditorLibraryCard(signature, docs, null);
      var helpEntry = new i3d.EditorLibraryEntry(i3d.EditorLibraryKind.Entry, funcUri, signature, data, attr: 0);

      ((i3d.EditorLibrary.IEditorLibraryPath)path).Add(helpEntry);
    }

    /// <summary>
    /// Returns true whenever __name__ is present in the module dictionary, even if its value is not
    /// a string; in that case name is null.
    /// </summary>
    private bool TryGetName(PythonModule module, out string name)
    {
      name = null;
      if (module.Get__dict__().TryGetValue((object)"__name__", out var n))
      {
        name = n as string;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Builds "name(a, b)" from the first co_argcount names in co_varnames. For def f(x, y, *args)
    /// this gives "f(x, y)", since *args is not counted, and a function with no parameters gives
    /// "f()".
    /// </summary>
    private string GetFunctionSignature(PythonFunction func)
    {
      var sb = new StringBuilder(func.__name__);
      sb.Append('(');

      // i is the last argument index; a comma and space follow every argument except that one.
      int i = func.func_code.co_argcount - 1;
      for (int v = 0; v < func.func_code.co_argcount; v++)
      {
        string arg = func.func_code.co_varnames[v] as string;
        sb.Append(arg);

        if (v < i)
        {
          sb.Append(',');
          sb.Append(' ');
        }
      }

      sb.Append(')');
      return sb.ToString();
    }
  }
}
