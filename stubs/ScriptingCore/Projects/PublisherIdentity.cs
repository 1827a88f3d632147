// Stands in for the scripting runtime's project publisher identity: who publishes a project, kept with the project and in the editor's publisher list.
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Projects
{
  public sealed class PublisherIdentity : ISerializable, IEquatable<PublisherIdentity>
  {
    public string Email { get; private set; }
    public string Name { get; private set; }
    public string Company { get; private set; }
    public string Phone { get; private set; }
    public string Address { get; private set; }
    public string Country { get; private set; }
    public Uri Url { get; private set; }

    /// <summary>A publisher is known by its email and name.</summary>
    public bool IsValid => !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(Name);

    [DataConstructor]
    public PublisherIdentity() { }

    public PublisherIdentity(string email, string name, string company, string phone, string address, string country, Uri url)
    {
      Email = email;
      Name = name;
      Company = company;
      Phone = phone;
      Address = address;
      Country = country;
      Url = url;
    }

    public void Read(IReader reader)
    {
      Email = reader.TryReadString("email", out var email) ? email : null;
      Name = reader.TryReadString("name", out var name) ? name : null;
      Company = reader.TryReadString("company", out var company) ? company : null;
      Phone = reader.TryReadString("phone", out var phone) ? phone : null;
      Address = reader.TryReadString("address", out var address) ? address : null;
      Country = reader.TryReadString("country", out var country) ? country : null;
      Url = reader.TryReadString("url", out var url) && Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri : null;
    }

    public void Write(IWriter writer)
    {
      writer.WriteString("email", Email);
      writer.WriteString("name", Name);
      writer.WriteString("company", Company);
      writer.WriteString("phone", Phone);
      writer.WriteString("address", Address);
      writer.WriteString("country", Country);
      writer.WriteString("url", Url?.ToString());
    }

    public bool Equals(PublisherIdentity other) =>
      other is not null && string.Equals(Email, other.Email, StringComparison.OrdinalIgnoreCase) && Name == other.Name;

    public override bool Equals(object obj) => Equals(obj as PublisherIdentity);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Email ?? string.Empty) * 397 ^ (Name ?? string.Empty).GetHashCode();

    public override string ToString() => $"{Name} <{Email}>";
  }
}
