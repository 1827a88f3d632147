// Stands in for the scripting runtime's editor library of an assembly: its namespaces, exported types and members read with Mono.Cecil, each with the help page its url builder gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mono.Cecil;
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Editing
{
  public sealed class AssemblyEditorLibrary : EditorLibrary
  {
    /// <summary>Gives the help pages of namespaces, types and members.</summary>
    public abstract class UrlBuilder
    {
      protected readonly Uri m_baseUri;

      protected UrlBuilder(Uri baseUri) { m_baseUri = baseUri; }

      public abstract UriSet CreateUri(string nameSpace);
      public abstract UriSet CreateUri(TypeDefinition typeDef);
      public abstract UriSet CreateUri(TypeDefinition typeDef, MethodDefinition methodDef);
      public abstract UriSet CreateUri(TypeDefinition typeDef, FieldDefinition fieldDef);
      public abstract UriSet CreateUri(TypeDefinition typeDef, PropertyDefinition propertyDef);
      public abstract UriSet CreateUri(TypeDefinition typeDef, EventDefinition eventDef);
    }

    readonly UrlBuilder m_urls;
    readonly Dictionary<string, TypeDefinition[]> m_namespaces;
    readonly Dictionary<string, TypeDefinition> m_types;
    readonly Dictionary<string, string> m_docs = new Dictionary<string, string>();

    /// <summary>Reads the assembly at the path; a versioned library shows its version in its name (an older release beside the current one).</summary>
    public AssemblyEditorLibrary(string path, string xmlPath, UrlBuilder urlBuilder, bool versioned = false)
      : base(new Uri(Path.GetFullPath(path)))
    {
      m_urls = urlBuilder;
      var module = ModuleDefinition.ReadModule(path);
      var types = module.Types.Where(t => t.IsPublic).ToArray();
      m_types = types.ToDictionary(t => t.FullName);
      m_namespaces = types.GroupBy(t => t.Namespace).ToDictionary(g => g.Key, g => g.OrderBy(t => t.Name).ToArray());
      Version = module.Assembly.Name.Version;
      Name = versioned ? $"{module.Assembly.Name.Name} {Version.Major}" : module.Assembly.Name.Name;

      xmlPath ??= Path.ChangeExtension(path, ".xml");
      if (File.Exists(xmlPath))
        foreach (var member in XDocument.Load(xmlPath).Descendants("member"))
          m_docs[(string)member.Attribute("name")] = member.Element("summary")?.Value.Trim();
    }

    public override void Expand(EditorLibraryPath path) => Expand(path, EditorLibraryFilter.Any);

    /// <summary>The root lists namespaces, a namespace its types, a type its members.</summary>
    public override void Expand(EditorLibraryPath path, EditorLibraryFilter filter)
    {
      IEditorLibraryPath target = path;
      target.Reset();
      var key = path.Uri.OriginalString;
      if (path.IsRoot)
      {
        foreach (var ns in m_namespaces.Keys.OrderBy(n => n).Where(filter.Criteria.Passes))
          target.Add(new EditorLibraryPath(EditorLibraryKind.None, new Uri(ns, UriKind.Relative), ns, Card(ns, "N:" + ns, m_urls.CreateUri(ns)), EditorLibraryAttribute.None));
      }
      else if (m_namespaces.TryGetValue(key, out var types))
      {
        if (filter.Kind.HasFlag(EditorLibraryKind.Type))
          foreach (var type in types.Where(t => filter.Criteria.Passes(t.Name)))
            target.Add(new EditorLibraryPath(EditorLibraryKind.Type, new Uri(type.FullName, UriKind.Relative), type.Name,
              Card(type.FullName, "T:" + type.FullName, m_urls.CreateUri(type)), type.IsAbstract && type.IsSealed ? EditorLibraryAttribute.Static : EditorLibraryAttribute.None));
      }
      else if (m_types.TryGetValue(key, out var typeDef) && filter.Kind.HasFlag(EditorLibraryKind.Entry))
      {
        foreach (var entry in Members(typeDef).Where(e => filter.Criteria.Passes(e.Name)))
          target.Add(entry);
      }
      OnLibraryChanged();
    }

    public override void Reduce(EditorLibraryPath path)
    {
      ((IEditorLibraryPath)path).Reset();
      OnLibraryChanged();
    }

    IEnumerable<EditorLibraryEntry> Members(TypeDefinition type)
    {
      foreach (var m in type.GetExportedMethods())
        yield return Entry(type, m.IsConstructor ? type.Name : m.Name, "M:", m_urls.CreateUri(type, m), m.IsStatic);
      foreach (var f in type.Fields.Where(f => f.IsPublic))
        yield return Entry(type, f.Name, "F:", m_urls.CreateUri(type, f), f.IsStatic);
      foreach (var p in type.Properties.Where(p => (p.GetMethod ?? p.SetMethod).IsPublic))
        yield return Entry(type, p.Name, "P:", m_urls.CreateUri(type, p), (p.GetMethod ?? p.SetMethod).IsStatic);
      foreach (var e in type.Events.Where(e => e.AddMethod.IsPublic))
        yield return Entry(type, e.Name, "E:", m_urls.CreateUri(type, e), e.AddMethod.IsStatic);
    }

    EditorLibraryEntry Entry(TypeDefinition type, string name, string prefix, UriSet uri, bool isStatic) =>
      new EditorLibraryEntry(EditorLibraryKind.Entry, new Uri(type.FullName + "/" + name, UriKind.Relative), name,
        Card(type.FullName + "." + name, prefix + type.FullName + "." + name, uri), isStatic ? EditorLibraryAttribute.Static : EditorLibraryAttribute.None);

    EditorLibraryCard Card(string title, string docId, UriSet uri)
    {
      m_docs.TryGetValue(docId, out var description);
      return new EditorLibraryCard(title, description, uri.HasUri ? uri.Light.ToString() : null);
    }
  }

  public static class AssemblyEditorLibraryExtensions
  {
    /// <summary>The public and protected methods and constructors of the type, property and event accessors left out.</summary>
    public static IEnumerable<MethodDefinition> GetExportedMethods(this TypeDefinition type) =>
      type.Methods.Where(m => (m.IsPublic || m.IsFamily) && !m.IsGetter && !m.IsSetter && !m.IsAddOn && !m.IsRemoveOn);
  }
}
