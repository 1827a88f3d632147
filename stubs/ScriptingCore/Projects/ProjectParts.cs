// Stands in for the scripting runtime's project identity (name, description, links, version, publisher, icon), the project version, and the resources' own form in a project file.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  public sealed class ProjectVersion : ISerializable
  {
    public uint Major { get; private set; }
    public uint Minor { get; private set; }
    public uint Patch { get; private set; }
    public string Prerelease { get; private set; } = string.Empty;
    public uint Build { get; private set; }

    [DataConstructor]
    ProjectVersion() { }

    public ProjectVersion(uint major, uint minor) { Major = major; Minor = minor; }

    public ProjectVersion(uint major, uint minor, uint patch, string prerelease) : this(major, minor)
    {
      Patch = patch;
      Prerelease = prerelease ?? string.Empty;
    }

    public ProjectVersion(uint major, uint minor, uint patch, string prerelease, uint build) : this(major, minor, patch, prerelease) { Build = build; }

    public void Read(IReader reader)
    {
      var text = reader.ReadString();
      var dash = text.IndexOf('-');
      var parts = (dash < 0 ? text : text.Substring(0, dash)).Split('.').Select(uint.Parse).ToArray();
      Major = parts[0];
      Minor = parts.Length > 1 ? parts[1] : 0;
      Patch = parts.Length > 2 ? parts[2] : 0;
      Build = parts.Length > 3 ? parts[3] : 0;
      Prerelease = dash < 0 ? string.Empty : text.Substring(dash + 1);
    }

    public void Write(IWriter writer) => writer.WriteString(ToString());

    public Version ToVersion() => new Version((int)Major, (int)Minor, (int)Patch, (int)Build);

    /// <summary>The version a package is published under: "major.minor.patch", with "-prerelease" when there is one.</summary>
    public string BuildVersion => $"{Major}.{Minor}.{Patch}" + (string.IsNullOrEmpty(Prerelease) ? string.Empty : "-" + Prerelease);

    /// <summary>"major.minor.patch.build", with "-prerelease" when there is one.</summary>
    public override string ToString() => $"{Major}.{Minor}.{Patch}.{Build}" + (string.IsNullOrEmpty(Prerelease) ? string.Empty : "-" + Prerelease);
  }

  public partial class ProjectIdentity : ISerializable
  {
    protected ImageSet m_image = ImageSet.Empty;

    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public Uri Url { get; set; }
    public string Copyright { get; set; } = string.Empty;
    public string License { get; set; } = string.Empty;
    public ProjectVersion Version { get; set; } = new ProjectVersion(0, 1, 0, null, 0);

    public ImageSet Image
    {
      get => m_image;
      set => OnImageSet(value);
    }

    protected virtual void OnImageSet(ImageSet image) => m_image = image ?? ImageSet.Empty;

    protected virtual void ReadImage(IReader reader, string name)
    {
      if (reader.TryRead<ImageSet>(name, out var image))
        m_image = image;
    }

    protected virtual void WriteImage(IWriter writer, string name)
    {
      if (m_image.HasImage)
        writer.Write(name, m_image);
    }

    public virtual void Read(IReader reader)
    {
      if (reader.TryReadString("name", out var name)) Name = name;
      if (reader.TryReadString("description", out var description)) Description = description;
      if (reader.TryReadString("url", out var url)) Url = new Uri(url);
      if (reader.TryReadString("copyright", out var copyright)) Copyright = copyright;
      if (reader.TryReadString("license", out var license)) License = license;
      if (reader.TryRead<ProjectVersion>("version", out var version)) Version = version;
      if (reader.TryRead<PublisherIdentity>("publisher", out var publisher)) Publisher = publisher;
      ReadImage(reader, "image");
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("name", Name);
      writer.WriteString("description", Description);
      if (Url is not null) writer.WriteString("url", Url.ToString());
      writer.WriteString("copyright", Copyright);
      writer.WriteString("license", License);
      writer.Write("version", Version);
      writer.Write("publisher", Publisher);
      WriteImage(writer, "image");
    }
  }

  public partial class ProjectSettings : ISerializable
  {
    public virtual void Read(IReader reader)
    {
      if (reader.TryReadString("buildTarget", out var title) && reader.TryReadString("buildTargetSlug", out var slug))
      {
        var os = reader.TryReadEnum("buildTargetOS", out TargetOS targetOS) ? targetOS : TargetOS.Any;
        var app = reader.TryReadString("buildTargetApp", out var appName) ? appName : string.Empty;
        BuildTarget = new ProjectBuildTarget(title, app, new HostVersionSpec(reader.TryReadString("buildTargetVersion", out var v) ? v : title), os, TargetArchitecture.Any, slug);
      }
      if (reader.TryReadString("publishTarget", out var publish))
        PublishTarget = new ProjectPublishTarget(publish);
      if (reader.TryReadString("buildPath", out var buildPath))
        BuildPath = new Uri(buildPath, UriKind.RelativeOrAbsolute);
    }

    public virtual void Write(IWriter writer)
    {
      if (BuildTarget is { } target)
      {
        writer.WriteString("buildTarget", target.Title);
        writer.WriteString("buildTargetApp", target.Host.Name);
        writer.WriteString("buildTargetVersion", target.Host.Version.ToString());
        writer.WriteEnum("buildTargetOS", target.Host.OS);
        writer.WriteString("buildTargetSlug", target.Slug);
      }
      if (PublishTarget is { } publish)
        writer.WriteString("publishTarget", publish.Title);
      if (BuildPath is { } buildPath)
        writer.WriteString("buildPath", buildPath.OriginalString);
    }

    /// <summary>The build folder: the settings' own when absolute, else under the folder of the project's storage ("build" when none is set).</summary>
    public Uri GetBuildPathAt(IStorage storage)
    {
      if (BuildPath is { IsAbsoluteUri: true })
        return BuildPath;
      var projectFolder = storage?.Uri.GetParentUri() ?? new Uri(System.IO.Path.GetTempPath());
      return new Uri(projectFolder, BuildPath?.OriginalString ?? "build/");
    }
  }

  public sealed partial class ProjectResource
  {
    public Guid Id { get; } = Guid.NewGuid();

    public ProjectResource(Guid id, Uri uri) : this(uri) { Id = id; }

    public string Title => Uri.GetEndpointTitle();

    public bool IsAssembly => Title.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
  }

  public sealed partial class ProjectResources : ISerializable
  {
    public ProjectResources() : this((IProject)null) { }

    public ProjectResources(IEnumerable<ProjectResource> resources) : this(null, resources) { }

    /// <summary>The resources under the location made relative to it.</summary>
    public ProjectResources ToRelativeResources(Uri location) =>
      new ProjectResources(this.Select(r => r.Uri.IsAbsoluteUri && location.IsBaseOf(r.Uri) ? new ProjectResource(r.Id, location.GetRelativeUri(r.Uri)) : r));

    public ProjectResources ToAbsoluteResources(Uri location) =>
      new ProjectResources(this.Select(r => r.Uri.IsAbsoluteUri ? r : new ProjectResource(r.Id, new Uri(location, r.Uri))));

    public void Read(IReader reader)
    {
      if (reader.TryReadArray<Guid>("ids", out var ids) && reader.TryReadArray<string>("uris", out var uris))
        m_resources.AddRange(ids.Zip(uris, (id, uri) => new ProjectResource(id, new Uri(uri, UriKind.RelativeOrAbsolute))));
    }

    public void Write(IWriter writer)
    {
      writer.WriteArray("ids", m_resources.Select(r => r.Id));
      writer.WriteArray("uris", m_resources.Select(r => r.Uri.OriginalString));
    }
  }
}
