using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.GH;

/// <summary>
/// Represents a strongly typed script parameter, which can be used
/// by a script's input or output environment.
/// </summary>
public class ScriptParam : Param
{
  /// <summary>
  /// Gets (or protected sets) the access information of this parameter.
  /// </summary>
  public ScriptParamAccess Access { get; protected set; }

  /// <summary>
  /// Gets (or protected sets) a value indicating the kind of this parameter.
  /// </summary>
  public ScriptParamKind Kind { get; protected set; }

  /// <summary>
  /// Gets (or protected sets) a value indicating whether this parameter
  /// is hidden.
  /// </summary>
  public bool IsHidden { get; protected set; }

  /// <summary>
  /// Gets (or protected sets) the pretty verbose named for this parameter.
  /// </summary>
  public string PrettyName { get; protected set; } = string.Empty;

  /// <summary>
  /// Gets (or protected sets) the description of this parameter.
  /// </summary>
  public string Description { get; protected set; } = string.Empty;

  /// <summary>
  /// Gets (or protected sets) a value indicating whether this parameter
  /// is capable of creating previews.
  /// </summary>
  public bool IsPreviewCapable { get; protected set; } = true;


  /// <inheritdoc/>
  [DataConstructor]
  protected ScriptParam() { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ScriptParam"/> class.
  /// </summary>
  /// <param name="name">The name of the parameter.</param>
  /// <param name="type">The data type of the parameter.</param>
  /// <param name="prettyName">The pretty verbose name of the parameter.</param>
  /// <param name="description">The verbose description of the parameter.</param>
  /// <param name="access">The data access of the parameter.</param>
  /// <param name="kind">The parameter kind.</param>
  /// <param name="isHidden">The hidden state of the parameter.</param>
  /// <param name="strict">Whether the parameter is strict about data types.</param>
  /// <param name="isPreviewCapable">The preview capable state of the parameter.</param>
  public ScriptParam(string name, Type type, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool strict = true, bool isPreviewCapable = true) : base(name, type, strict)
  {
    Name = name;
    PrettyName = prettyName;
    Description = description;
    Access = access;
    Kind = kind;
    IsHidden = isHidden;
    IsPreviewCapable = isPreviewCapable;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ScriptParam"/> class.
  /// </summary>
  /// <param name="name">The name of the parameter.</param>
  /// <param name="paramType">The data type of the parameter.</param>
  /// <param name="prettyName">The pretty verbose name of the parameter.</param>
  /// <param name="description">The verbose description of the parameter.</param>
  /// <param name="access">The data access of the parameter.</param>
  /// <param name="kind">The parameter kind.</param>
  /// <param name="isHidden">The hidden state of the parameter.</param>
  /// <param name="strict">Whether the parameter is strict about data types.</param>
  /// <param name="isPreviewCapable">The preview capable state of the parameter.</param>
  public ScriptParam(string name, ParamType paramType, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool strict = true, bool isPreviewCapable = true) : base(name, paramType, strict)
  {
    Name = name;
    PrettyName = prettyName;
    Description = description;
    Access = access;
    Kind = kind;
    IsHidden = isHidden;
    IsPreviewCapable = isPreviewCapable;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ScriptParam"/> class.
  /// </summary>
  /// <param name="name">The name of the parameter.</param>
  /// <param name="namespaces">The list of namespaces used to resolve the <paramref name="typeName"/>.</param>
  /// <param name="typeName">The type name of <see cref="ParamType"/> of this parameter.</param>
  /// <param name="prettyName">The pretty verbose name of the parameter.</param>
  /// <param name="description">The verbose description of the parameter.</param>
  /// <param name="access">The data access of the parameter.</param>
  /// <param name="kind">The parameter kind.</param>
  /// <param name="isHidden">The hidden state of the parameter.</param>
  /// <param name="strict">Whether the parameter is strict about data types.</param>
  /// <param name="isPreviewCapable">The preview capable state of the parameter.</param>
  public ScriptParam(string name, IEnumerable<string> namespaces, string typeName, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool strict = true, bool isPreviewCapable = true) :
    this(name, typeof(object), prettyName, description, access, kind, isHidden, strict, isPreviewCapable)
  {
    // An unresolved type name leaves the value type as object instead of throwing.
    if ( TryGetParamType(namespaces, typeName, out var pType) )
    {
      ValueType = pType;
    }
  }


  /// <inheritdoc cref="ParamType.TryGetPrimitiveType(string, out ParamType)"/>
  /// <inheritdoc cref="ParamType.TryGetConverterType(string, out ParamType)"/>
  public static bool TryGetParamType(string name, out ParamType paramType)
  {
    // Lookup order is primitive, then converter, then namespace search, so a primitive or
    // converter with the same name wins over a namespaced type.
    if ( ParamType.TryGetPrimitiveType(name, out paramType) )
      return true;
    if ( ParamType.TryGetConverterType(name, out paramType) )
      return true;
    return false;
  }

  /// <inheritdoc cref="ParamType.TryGetType(IEnumerable{string}, string, out ParamType)"/>
  /// <inheritdoc cref="ParamType.TryGetPrimitiveType(string, out ParamType)"/>
  /// <inheritdoc cref="ParamType.TryGetConverterType(string, out ParamType)"/>
  public static bool TryGetParamType(IEnumerable<string> namespaces, string name, out ParamType paramType)
  {
    if ( TryGetParamType(name, out paramType) )
      return true;
    if ( ParamType.TryGetType(namespaces, name, out paramType) )
      return true;
    return false;
  }


  /// <inheritdoc/>
  public override void Read(IReader reader)
  {
    // Each key is optional; when a key is missing, the current value or its default is kept, so
    // older data without these keys still reads.
    base.Read(reader);

    if ( reader.TryReadString("pretty", out var pretty))
    {
      PrettyName = pretty;
    }
    if ( reader.TryReadString("desc", out var desc))
    {
      Description = desc;
    }
    if ( reader.TryReadEnum("access", out ScriptParamAccess access))
    {
      Access = access;
    }
    if ( reader.TryReadEnum("kind", out ScriptParamKind kind))
    {
      Kind = kind;
    }
    if ( reader.TryReadBoolean("hidden", out var hidden))
    {
      IsHidden = hidden;
    }
    if ( reader.TryReadBoolean("previews", out var previews))
    {
      IsPreviewCapable = previews;
    }
  }

  /// <inheritdoc/>
  public override void Write(IWriter writer)
  {
    base.Write(writer);

    // Only values that differ from their defaults are written. This mirrors Read, where a missing
    // key keeps the default: empty text, Default kind, not hidden, previews on.
    if ( !string.IsNullOrEmpty(PrettyName) )
    {
      writer.WriteString("pretty", PrettyName);
    }
    if ( !string.IsNullOrEmpty(Description) )
    {
      writer.WriteString("desc", Description);
    }
    // None is never written, so it reads back as whatever value Access had before Read.
    if ( Access != ScriptParamAccess.None )
    {
      writer.WriteEnum("access", Access);
    }
    if ( Kind != ScriptParamKind.Default )
    {
      writer.WriteEnum("kind", Kind);
    }
    if ( IsHidden )
    {
      writer.WriteBoolean("hidden", IsHidden);
    }
    if ( !IsPreviewCapable )
    {
      writer.WriteBoolean("previews", IsPreviewCapable);
    }
  }
}
