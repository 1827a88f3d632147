/*
 * Reads component settings from a file storage, checks which schema the JSON declares, and only
 * for the known v1 schema deserializes its "configs" object into the shared Current instance.
 * Every failure is written to the logger rather than thrown, so a bad or unknown file leaves
 * Current as it was. A storage-changed handler reruns the same load, which keeps Current following
 * edits to the file. Instance members then answer which script language and which Python hint
 * converter to use, each falling back when nothing usable is set.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using RhinoCodePlatform.Rhino3D.GH1.Converters;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;

namespace RhinoCodePlatform.Rhino3D.GH;

public sealed partial class ComponentConfigs
{
  const string ComponentSchemaV1 = "https://files.teltera.com/schemas/rhinocode/component.schema.v1.json";

  static readonly string s_componentFile;
  static readonly FileStorage s_componentStorage;
  static readonly JsonSerializerOptions s_jsonOptions;

  static void LoadComponent()
  {
    try
    {
      var raw = s_componentStorage.Load();
      var text = raw.Data.GetCharacters(null);
      // Null or empty text is not an error: nothing is parsed or logged and Current keeps its
      // value.
      if (!string.IsNullOrEmpty(text))
      {
        // load just to extract the schema version
        var json = RhinoCodeJson.Deserialize<Dictionary<string, JsonElement>>(text);
        if (json.TryGetValue("$schema", out var schemaJson))
        {
          // The element's raw text still holds the JSON quotes, so it is deserialized as a string
          // before it is compared with the constant.
          var schema = JsonSerializer.Deserialize<string>(schemaJson.GetRawText(), s_jsonOptions);
          if (schema == ComponentSchemaV1)
          {
            RhinoCode.Logger.Info($"Parsing component schema \"{schemaJson}\" in {s_componentFile}");
            // then try load the configs
            if (json.TryGetValue("configs", out var configJson))
            {
              // Current is replaced as a whole; when "configs" is absent nothing is assigned and
              // the earlier settings stay in effect.
              Current = RhinoCodeJson.Deserialize<ComponentConfigs>(configJson.GetRawText(), s_jsonOptions);
            }
          }
          else
          {
            RhinoCode.Logger.Error($"Unknown component schema \"{schema}\" in {s_componentFile}");
          }
        }
        else
        {
          RhinoCode.Logger.Error($"Can not detect component schema in {s_componentFile}");
        }
      }
    }
    catch (Exception e)
    {
      // Any exception from loading or parsing lands here, so one malformed file never propagates
      // to the caller.
      RhinoCode.Logger.Error($"Error reading component from {s_componentFile} | {e}");
    }
  }

  /// <summary>
  /// The event arguments are ignored; every change triggers a full reload.
  /// </summary>
  static void OnConfigStorageChanged(object? sender, StorageChangedEventArgs e)
  {
    LoadComponent();
  }

  public static ComponentConfigs? Current { get; private set; }

  public static void Save() => StoreComponent();

  public ILanguage? GetDefaultLanguage()
  {
    // Fallback order: the configured language, then the latest Python, then the first language
    // found, then null; e.g. DefaultLanguage left at Any goes straight to the Python query.
    if (DefaultLanguage != LanguageSpec.Any)
    {
      var lang = RhinoCode.Languages.QueryLatest(DefaultLanguage);
      if (lang is not null)
        return lang;
    }
    // backup with python since we use python components
    var pyLang = RhinoCode.Languages.QueryLatest(LanguageSpec.Python);
    if (pyLang is not null)
      return pyLang;
    // backup with whatever we have around
    var any = RhinoCode.Languages.Query().FirstOrDefault();
    if (any is not null)
      return any;
    return null;
  }

  public IParamValueConverter? GetDefaultPythonHint()
  {
    // Guid.Empty means no hint was chosen, so the Python dynamic converter is used; any other id
    // is looked up and may come back null.
    if (DefaultPythonHint == Guid.Empty)
    {
      return Rhino3DPlatform.PythonDynamicConverter;
    }
    return Rhino3DPlatform.GetConverter(DefaultPythonHint);
  }

  /// <summary>
  /// Keys missing from the JSON keep the initializer defaults below.
  /// </summary>
  [JsonPropertyName("defaultLanguage")]
  public LanguageSpec DefaultLanguage { get; set; } = LanguageSpec.Any;

  [JsonPropertyName("closeEditorOnSave")]
  public bool CloseEditorOnSave { get; set; } = false;

  [JsonPropertyName("openConsoleOnEdit")]
  public bool OpenConsoleOnEdit { get; set; } = true;

  [JsonPropertyName("defaultPythonHint")]
  public Guid DefaultPythonHint { get; set; } = Guid.Empty;
}
