/*
 * Builds the editor libraries that give the code editor intellisense and context help for
 * RhinoCommon, Grasshopper, GH_IO and Eto. Each library pairs an assembly path with a URL builder
 * that turns Cecil type and member definitions into documentation page addresses. Two address
 * schemes exist: a lowercase path style for RhinoCommon and a SandCastle-style file naming for the
 * rest. When the running Rhino major version is 8 or higher, assemblies of the previous major
 * version are also fetched through NuGet package lookups, and any that fail to load are logged and
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using Mono.Cecil;

// Core
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;

namespace RhinoCodePlatform.Rhino3D
{
  /// <summary>
  /// Defines the Editor Library loader.
  /// </summary>
  static class EditorLibraryLoader
  {
    /// <summary>
    /// Addresses are a lowercased type full name plus a slash, then the lowercased member name; for
    /// example method Add on Rhino.Geometry.Point3d maps to "rhino.geometry.point3d/add".
    /// </summary>
    private sealed class DocifyUrlBuilder : AssemblyEditorLibrary.UrlBuilder
    {
      public DocifyUrlBuilder(Uri baseUri)
        : base(baseUri)
      { }

      public override UriSet CreateUri(string nameSpace)
      {
        // namespaces do not have documentation pages
        return UriSet.Empty;
      }

      public override UriSet CreateUri(TypeDefinition typeDef)
      {
        return CreateUriSet(GetTypeUri(typeDef) ?? "");
      }

      public override UriSet CreateUri(TypeDefinition typeDef, MethodDefinition methodDef)
      {
        // A constructor's name is not used as the page name; the type's simple name is used
        // instead, so a Point3d constructor maps to "rhino.geometry.point3d/point3d".
        if (methodDef.IsConstructor)
        {
          // constructors end in the name of the type when doing the lookup
          var name = typeDef.Name ?? typeDef.FullName;
          return CreateUriSet(GetTypeUri(typeDef) + name.ToLower());
        }
        return CreateUriSet(GetTypeUri(typeDef) + methodDef.Name.ToLower());
      }

      public override UriSet CreateUri(TypeDefinition typeDef, FieldDefinition fieldDef)
      {
        return CreateUriSet(GetTypeUri(typeDef) + fieldDef.Name.ToLower());
      }

      public override UriSet CreateUri(TypeDefinition typeDef, PropertyDefinition propertyDef)
      {
        return CreateUriSet(GetTypeUri(typeDef) + propertyDef.Name.ToLower());
      }

      public override UriSet CreateUri(TypeDefinition typeDef, EventDefinition eventDef)
      {
        return CreateUriSet(GetTypeUri(typeDef) + eventDef.Name.ToLower());
      }

      /// <summary>
      /// Every page gets a light variant with "?plain=true" and a dark variant that adds
      /// "&amp;dark=true". The relative path resolves against m_baseUri, so the base must end in a
      /// slash or its last segment is replaced.
      /// </summary>
      private UriSet CreateUriSet(string u)
      {
        return new UriSet(new Uri(m_baseUri, u + "?plain=true"), new Uri(m_baseUri, u + "?plain=true&dark=true"));
      }

      private static string GetTypeUri(TypeDefinition typeDef)
      {
        return GetTypeName(typeDef).ToLower() + "/";
      }

      private static string GetTypeName(TypeDefinition typeDef)
      {
        return typeDef.FullName ?? typeDef.Name;
      }
    }

    /// <summary>
    /// Pages are flat ".htm" files named from a one-letter kind prefix and the type name with dots
    /// and plus signs turned into underscores; the light and dark URIs are the same address.
    /// </summary>
    private sealed class SandCastleUrlBuilder : AssemblyEditorLibrary.UrlBuilder
    {
      public SandCastleUrlBuilder(Uri baseUri)
        : base(baseUri)
      { }

      public override UriSet CreateUri(string nameSpace)
      {
        // A blank namespace has no page of its own, so the base address itself is returned.
        if (string.IsNullOrWhiteSpace(nameSpace))
          return new UriSet(m_baseUri, m_baseUri);

        var endpoint = GetEndpoint("N", nameSpace);

        var uri = new Uri(m_baseUri, endpoint);

        return new UriSet(uri, uri);
      }

      public override UriSet CreateUri(TypeDefinition typeDef)
      {
        return CreateUri("T", typeDef);
      }

      public override UriSet CreateUri(TypeDefinition typeDef, MethodDefinition methodDef)
      {
        // Overload numbering follows the order of GetExportedMethods, so reordering that list
        // changes which page each overload opens.
        var methods = typeDef.GetExportedMethods().ToArray();

        if (methodDef.IsConstructor)
        {
          // The index counts only constructors. The second constructor of Foo.Bar gives
          // "M_Foo_Bar__ctor_1.htm", while the first (index 0) gets no suffix.
          int index = methods.Where(m => m.IsConstructor).ToList().IndexOf(methodDef);
          return CreateUri("M", typeDef, "_ctor", index);
        }

        var overloads = methods.Where(m => m.Name == methodDef.Name).ToList();

        // A method with a unique name gets no index. For overloads, the first one listed stays
        // unsuffixed and later ones get "_1", "_2" and so on.
        if (overloads.Count > 1)
        {
          int index = overloads.IndexOf(methodDef);
          return CreateUri("M", typeDef, methodDef.Name, index);
        }

        return CreateUri("M", typeDef, methodDef.Name);
      }

      public override UriSet CreateUri(TypeDefinition typeDef, FieldDefinition fieldDef)
      {
        return CreateUri("F", typeDef, fieldDef.Name);
      }

      public override UriSet CreateUri(TypeDefinition typeDef, PropertyDefinition propertyDef)
      {
        return CreateUri("P", typeDef, propertyDef.Name);
      }

      public override UriSet CreateUri(TypeDefinition typeDef, EventDefinition eventDef)
      {
        return CreateUri("E", typeDef, eventDef.Name);
      }

      private UriSet CreateUri(string prefix, TypeDefinition typeDef, string memberName = null, int memberIndex = -1)
      {
        var endpoint = GetEndpoint(prefix, typeDef.FullName ?? typeDef.Name, memberName, memberIndex);

        var uri = new Uri(m_baseUri, endpoint);

        return new UriSet(uri, uri);
      }

      /// <summary>
      /// For example, prefix "T" with "Eto.Forms.Control" gives "T_Eto_Forms_Control.htm", and
      /// nested type "A+B" becomes "A_B".
      /// </summary>
      private static string GetEndpoint(string prefix, string name, string memberName = null, int memberIndex = -1)
      {
        string endpoint = name;
        endpoint = endpoint.Replace(".", "_").Replace("+", "_");

        if (string.IsNullOrEmpty(memberName))
        {
          endpoint = prefix + "_" + endpoint;
        }
        else
        {
          endpoint = $"{prefix}_{endpoint}_{memberName}";
        }

        // Both 0 and the default -1 leave the name without a numeric suffix, so a member missing
        // from its list falls back to the unindexed page.
        if (memberIndex > 0)
          endpoint += $"_{memberIndex}";

        endpoint += ".htm";
        return endpoint;
      }
    }

    /// <summary>
    /// Gets an enumerable collection of 3D Rhinoceros libraries.
    /// </summary>
    /// <remarks>
    /// This method is used by platform to build the editor metadata,
    /// such as intellisense, information, errors and context help.
    /// </remarks>
    public static IEnumerable<EditorLibrary> GetEditorLibraries()
    {
      // RhinoCommon
      var libLocation = Assembly.Load("RhinoCommon").Location;

      // Outside macOS on .NET Core, xmlPath stays null. On that platform the XML file is looked
      // for in the parent of the folder that holds the assembly.
      string xmlPath = null;
      if (RhinoCode.TargetOS == TargetOS.Mac &&
          RhinoCode.TargetRuntime == TargetRuntime.NetCore)
      {
        // Ghoulish hack to fish out the xml doc on .NET Core for macOS
        xmlPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(libLocation)), "RhinoCommon.xml");
      }

      yield return new AssemblyEditorLibrary(
                      libLocation, xmlPath,
                      new DocifyUrlBuilder(new Uri("https://developer.rhino3d.com/api/rhinocommon/")));

      // Grasshopper

      yield return new AssemblyEditorLibrary(
                      Assembly.Load("Grasshopper").Location, null,
                      new SandCastleUrlBuilder(new Uri("https://developer.rhino3d.com/api/grasshopper/html/")));

      yield return new AssemblyEditorLibrary(
                      Assembly.Load("GH_IO").Location, null,
                      new SandCastleUrlBuilder(new Uri("https://developer.rhino3d.com/api/grasshopper/html/")));

      // Eto
      yield return new AssemblyEditorLibrary(
                        Assembly.Load("Eto").Location, null,
                        new SandCastleUrlBuilder(new Uri("https://pages.picoe.ca/docs/api/html/")));

      // For example, Rhino 8 gives 7 and loads packages "RhinoCommon==7" and "Grasshopper==7".
      // Rhino 7 gives 6, which stops the iterator right after the Eto library.
      var prevMajor = RhinoApp.Version.Major - 1;
      if (prevMajor < 7)
      {
        // Skip older "RhinoCommon" assemblies
        yield break;
      }

      // Rhinoceros previous versions (if any)
      foreach (var lib in NuGetEnvirons.GetPackageLibraries(
                  new("RhinoCommon==" + prevMajor),
                  TargetRuntime.NetCore | TargetRuntime.NetFramework)
                .Where(l => l.EndsWith("RhinoCommon.dll")))
      {
        // The library is built in a try block so that one bad package only logs a warning and the
        // loop continues. The yield sits outside because C# forbids yield return inside a try that
        // has a catch.
        AssemblyEditorLibrary editorLib = null;
        try
        {
          var urlBuilder = new DocifyUrlBuilder(
            new Uri("https://developer.rhino3d.com/api/rhinocommon/"));

          editorLib = new AssemblyEditorLibrary(
            lib, null,
            urlBuilder, true);
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Warn($"Error generating docs for Rhino {prevMajor} libraries | {ex.Message}");
        }

        if (editorLib is not null)
          yield return editorLib;
      }

      // Grasshopper previous version assemblies, if any
      foreach (var lib in NuGetEnvirons.GetPackageLibraries(
                  new(("Grasshopper==" + prevMajor)),
                  TargetRuntime.NetCore | TargetRuntime.NetFramework)
                .Where(l => l.EndsWith("Grasshopper.dll") || l.EndsWith("GH_IO.dll"))
                .OrderBy(l => l.EndsWith("Grasshopper.dll") ? 0 :
                              l.EndsWith("GH_IO.dll") ? 1 :
                              int.MaxValue))
      {
        // The ordering above yields Grasshopper.dll before GH_IO.dll; each assembly is built and
        // guarded on its own, like the RhinoCommon loop.
        AssemblyEditorLibrary editorLib = null;
        try
        {
          var urlBuilder = new SandCastleUrlBuilder(
            new Uri("https://developer.rhino3d.com/api/grasshopper/html/"));

          editorLib = new AssemblyEditorLibrary(
            lib, null,
            urlBuilder, true);
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Warn($"Error generating docs for Grasshopper {prevMajor} libraries | {ex.Message}");
        }

        if (editorLib is not null)
          yield return editorLib;
      }
    }
  }
}
