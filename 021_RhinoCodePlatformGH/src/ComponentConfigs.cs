/*
 * Keeps one shared set of Grasshopper component settings in `Current`, backed by a
 * "component.json" file in the RhinoCode staging directory. The static constructor creates the
 * file if needed and loads it. It then listens for storage changes so that edits made outside the
 * process reload `Current`. Setting `DefaultLanguageTaxonomy` on `Current` writes the whole object
 * back through `StoreComponent`. `DefaultLanguage` turns the stored taxonomy into a registered
 * language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;

namespace RhinoCodePlatform.GH
{
    /// <summary>
    /// This class holds the Grasshopper component options, reads/writes it from a local json file.
    /// </summary>
    public sealed class ComponentConfigs
    {
        /// <summary>
        /// `LoadComponent` accepts a file only when its "$schema" value equals this exact string,
        /// and `StoreComponent` writes the same string.
        /// </summary>
        const string ComponentSchemaV1 = @"https://files.teltera.com/schemas/rhinocode/component.schema.v1.json";

        static readonly string s_componentFile;
        static readonly FileStorage s_componentStorage;
        static readonly JsonSerializerOptions s_jsonOptions;

        /// <summary>
        /// Used until a loaded file supplies a non-blank "defaultLanguage" value.
        /// </summary>
        string _defaultTaxonomy = "teltera.pythonnet.python";

        [JsonPropertyName("defaultLanguage")]
        public string DefaultLanguageTaxonomy
        {
            get => _defaultTaxonomy;
            set
            {
                // Null or blank values are ignored and the previous taxonomy is kept, so a blank
                // entry in the file leaves the default in place.
                if (string.IsNullOrWhiteSpace(value))
                    return;

                _defaultTaxonomy = value;
                // Every accepted change to Current is written straight to disk. The whole of Current is
                // serialized, not only this field.
                if (ReferenceEquals(this, Current))
                    StoreComponent();
            }
        }

        [JsonIgnore]
        public ILanguage DefaultLanguage
        {
            // Returns the newest registered language matching the stored taxonomy. If none
            // matches, it falls back to the first language the registry returns, and it gives null
            // only when that query yields nothing.
            get
            {
                // Get default required in settings
                var lang = RhinoCode.Languages.WherePasses(new LanguageSpec(DefaultLanguageTaxonomy)).QueryLatest();
                if (lang != null)
                    return lang;

                // We couldn't find the default required in settings 
                // grab the first language in the registry.
                var first = RhinoCode.Languages.Query().FirstOrDefault();
                if (first != null)
                    return first;

                return null;
            }
        }

        /// <summary>
        /// Current component options
        /// </summary>
        public static ComponentConfigs Current { get; private set; } = new ComponentConfigs();

        /// <summary>
        /// Static field initializers run before this body, so `Current` already holds a default
        /// instance if loading finds nothing usable.
        /// </summary>
        static ComponentConfigs()
        {
            s_componentFile = Path.Combine(RhinoCode.StagingDirectory, "component.json");
            s_jsonOptions = new JsonSerializerOptions()
            {
                WriteIndented = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };

            // Creates an empty file so the storage has a file to wrap; `LoadComponent` skips empty
            // content, so `Current` keeps its defaults.
            if (!File.Exists(s_componentFile))
                File.Create(s_componentFile).Close();
            s_componentStorage = new FileStorage(s_componentFile);

            // The first load runs before the change handler is attached and before events are
            // turned on.
            LoadComponent();
            s_componentStorage.Changed += OnConfigStorageChanged;
            s_componentStorage.Events = true; 
        }

        private static void OnConfigStorageChanged(object sender, StorageChangedEventArgs e)
        {
            LoadComponent();
        }

        static void LoadComponent()
        {
            try
            {
                // An empty file gives empty characters, and the whole load is skipped.
                var contents = new StorageCharData(s_componentStorage.Load()).Characters;
                if (!string.IsNullOrEmpty(contents))
                {
                    var obj = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(contents);
                    if (obj.TryGetValue("$schema", out var schemaProp))
                    {
                        // A "$schema" value that is not a JSON string throws here, and the catch
                        // below logs it.
                        var schemaValue = JsonSerializer.Deserialize<string>(schemaProp.GetRawText(), s_jsonOptions);
                        if (schemaValue == ComponentSchemaV1)
                        {
                            RhinoCode.Logger.Info($"Parsing component schema \"{schemaProp}\" in {s_componentFile}");
                            // Without a "configs" entry `Current` is left as it was. While
                            // deserializing, the setter runs on a new object that is not yet
                            // `Current`, so loading never writes back.
                            if (obj.TryGetValue("configs", out var configsProp))
                                Current = JsonSerializer.Deserialize<ComponentConfigs>(configsProp.GetRawText(), s_jsonOptions);
                        }
                        else
                            RhinoCode.Logger.Error($"Unknown component schema \"{schemaValue}\" in {s_componentFile}");
                    }
                    else
                        RhinoCode.Logger.Error($"Can not detect component schema in {s_componentFile}");
                }
            }
            catch (Exception ex)
            {
                // Any parse failure is logged, and `Current` stays on its previous value.
                RhinoCode.Logger.Error($"Error reading component from {s_componentFile} | {ex}");
            }
        }

        static void StoreComponent()
        {
            try
            {
                // This is the same two-key shape that `LoadComponent` expects, so a stored file
                // reloads unchanged.
                var data = new Dictionary<string, object>()
                {
                    { "$schema", ComponentSchemaV1 },
                    { "configs", Current }
                };
                var contents = JsonSerializer.Serialize(data, s_jsonOptions);

                // Avoid loading in OnConfigStorageChanged
                s_componentStorage.Changed -= OnConfigStorageChanged;
                s_componentStorage.Store(new StorageCharData(contents));
                s_componentStorage.Changed += OnConfigStorageChanged;
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error writing component to {s_componentFile} | {ex}");
            }
        }
    }
}
