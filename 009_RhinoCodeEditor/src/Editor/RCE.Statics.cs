/*
 * Holds state shared by every editor window in the process: shared options, publishers and
 * workspace records, all stored in one JSON config file. EnsureConfigs creates the file if needed,
 * loads it and watches it. A change on disk reloads it and raises EditorConfigsChanged on the UI
 * thread. Workspaces are lent to editors: BorrowWorkspace marks an id as open, ReturnWorkspace
 * stamps the time and releases it, and each change writes the configs back. Static helpers also
 * open URLs and file browsers, copy paths and probe internet access.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;

using App = Eto.Forms.Application;

namespace RhinoCodeEditor.Editor
{
  partial class RCE
  {
    #region Options
    public static Options DefaultOptions { get; }

    public static Options SharedOptions { get; private set; }

    public static event EditorOptionsChangedHandler EditorOptionsChanged;

    /// <summary>
    /// Stores the configs first, then raises EditorOptionsChanged synchronously on the UI thread.
    /// </summary>
    public static void OnSharedOptionsChanged()
    {
      StoreConfigs();

      App.Instance.Invoke(() =>
      {
        // changed from workspace event to app event to update groups too
        EditorOptionsChanged?.Invoke();
      });
    }

    public static PublishersRegistry Publishers { get; set; }

    /// <summary>
    /// Set of publisher identities that keeps and yields only valid ones and is serialised as an
    /// array.
    /// </summary>
    public class PublishersRegistry : IEnumerable<PublisherIdentity>, ISerializable
    {
      private HashSet<PublisherIdentity> _publishers = new HashSet<PublisherIdentity>();

      [DataConstructor]
      public PublishersRegistry()
      {
      }

      public PublishersRegistry(IEnumerable<PublisherIdentity> publishers)
      {
        // This constructor copies without the IsValid filter; enumeration still skips invalid
        // entries.
        _publishers = new HashSet<PublisherIdentity>(publishers);
      }

      public void Register(PublisherIdentity publisher)
      {
        if (publisher is null)
          return;

        // Invalid publishers are ignored, and a duplicate leaves the set as it is.
        if (publisher.IsValid)
          _publishers.Add(publisher);
      }

      public void Unregister(PublisherIdentity publisher)
      {
        if (publisher is null)
          return;

        _publishers.Remove(publisher);
      }

      public void Clear()
      {
        _publishers.Clear();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      public IEnumerator<PublisherIdentity> GetEnumerator()
      {
        // Validity is checked again on each enumeration into a new set, so callers iterate a
        // separate copy.
        return _publishers
          .Where(p => p.IsValid)
          .ToHashSet()
          .GetEnumerator();
      }

      public void Read(IReader reader)
      {
        // When the array cannot be read, the existing set stays.
        if (reader.TryReadArray(out PublisherIdentity[] publishers))
        {
          _publishers = new HashSet<PublisherIdentity>(publishers.Where(p => p.IsValid));
        }
      }

      public void Write(IWriter writer)
      {
        writer.WriteArray(_publishers);
      }
    }
    #endregion

    #region Workspaces

    /// <summary>
    /// Ordered by the last editor's time stamp, newest first, with duplicates removed.
    /// </summary>
    public static IEnumerable<Workspace> GetWorkspaces()
    {
      return s_sharedWorkspaces
        .OrderByDescending(ws => ws.LastEditor.TimeStamp)
        .ToHashSet()
        .ToList();
    }

    public static Workspace GetEditorWorkspace(Guid editorId)
    {
      return s_sharedWorkspaces.FirstOrDefault(ws => ws.IsEditedBy(editorId));
    }

    public static Workspace GetWorkspace(Guid workspaceId)
    {
      return s_sharedWorkspaces.FirstOrDefault(ws => ws.Id == workspaceId);
    }

    /// <summary>
    /// A workspace counts as borrowed while its id is in s_openWorkspaces, which is kept in memory
    /// only and is not part of the stored configs.
    /// </summary>
    public static bool IsWorkspaceBorrowed(Guid workspaceId)
    {
      return s_openWorkspaces.Contains(workspaceId);
    }

    /// <summary>
    /// Creates a new workspace for the editor, records it as open and stores the configs.
    /// </summary>
    public static Workspace BorrowWorkspace(Guid editorId)
    {
      var workspace = new Workspace
      {
        Id = Guid.NewGuid(),
        LastEditor = new WorkspaceEditor(editorId)
      };

      s_sharedWorkspaces.Add(workspace);
      s_openWorkspaces.Add(workspace.Id);

      StoreConfigs();
      return workspace;
    }

    /// <summary>
    /// Unknown ids are ignored, and a known id that is already open throws; otherwise the editor
    /// becomes its last editor.
    /// </summary>
    public static void BorrowWorkspace(Guid editorId, Guid workspaceId)
    {
      var workspace = GetWorkspace(workspaceId);
      if (workspace != null)
      {
        if (IsWorkspaceBorrowed(workspaceId))
          throw new Exception("Workspace is already open");

        s_openWorkspaces.Add(workspaceId);
        workspace.LastEditor.Id = editorId;

        StoreConfigs();
      }
    }

    /// <summary>
    /// Only an open workspace is returned; its time stamp is set to the current UTC time, which
    /// moves it toward the front of GetWorkspaces.
    /// </summary>
    public static void ReturnWorkspace(Guid workspaceId)
    {
      var workspace = GetWorkspace(workspaceId);
      if (workspace != null && IsWorkspaceBorrowed(workspaceId))
      {
        workspace.LastEditor.TimeStamp = DateTime.UtcNow;
        s_openWorkspaces.Remove(workspace.Id);

        StoreConfigs();
      }
    }

    /// <summary>
    /// Open workspaces are never deleted.
    /// </summary>
    public static void DeleteWorkspace(Guid workspaceId)
    {
      var workspace = GetWorkspace(workspaceId);
      if (workspace != null && !IsWorkspaceBorrowed(workspaceId))
      {
        s_sharedWorkspaces.Remove(workspace);
        StoreConfigs();
      }
    }

    /// <summary>
    /// Writes the configs only while the workspace is open.
    /// </summary>
    public static void RefreshWorkspace(Guid workspaceId)
    {
      if (IsWorkspaceBorrowed(workspaceId))
      {
        StoreConfigs();
      }
    }
    #endregion

    #region Groups
    public static event EditorGroupExecuteHandler GroupBeginExecute;

    public static event EditorGroupExecuteHandler GroupEndExecute;

    /// <summary>
    /// Group events are raised synchronously on the UI thread.
    /// </summary>
    public static void OnGroupBeginExecute(Guid groupId, Guid workspaceId)
    {
      App.Instance.Invoke(() =>
      {
        GroupBeginExecute?.Invoke(groupId, workspaceId);
      });
    }

    public static void OnGroupEndExecute(Guid groupId, Guid workspaceId)
    {
      App.Instance.Invoke(() =>
      {
        GroupEndExecute?.Invoke(groupId, workspaceId);
      });
    }
    #endregion

    #region Settings
    /// <summary>
    /// Posts to the UI thread asynchronously, and only when there are subscribers.
    /// </summary>
    private static void OnEditorConfigsChanged()
    {
      if (EditorConfigsChanged?.GetInvocationList().Any() is true)
      {
        App.Instance.AsyncInvoke(() =>
        {
          EditorConfigsChanged?.Invoke();
        });
      }
    }

    /// <summary>
    /// Reads the whole file, and an empty file loads nothing. Only the v1 schema is parsed; a
    /// missing or unknown $schema is logged and leaves the current settings. Any exception is
    /// logged and not thrown.
    /// </summary>
    private static void LoadConfigs()
    {
      try
      {
        // single json file
        var loaded = s_configStorage.Load();
        var chars = StorageCharData.GetCharacters(loaded.Data, null);

        if (!string.IsNullOrEmpty(chars))
        {
          var configs = JsonStream.Read<Dictionary<string, JsonElement>>(chars, s_jsonOptions);
          if (configs.TryGetValue("$schema", out var schema))
          {
            // The $schema value is a JSON string, so it is deserialised before it is compared with
            // ConfigSchemaV1.
            var rawSchema = JsonStream.Read<string>(schema.GetRawText(), s_jsonOptions);
            if (ConfigSchemaV1 == rawSchema)
            {
              RhinoCode.Logger.Info($"Parsing configs schema \"{schema}\" in {s_configFile}");
              LoadConfigsV1(configs);
            }
            else
            {
              RhinoCode.Logger.Error($"Unknown configs schema \"{schema}\" in {s_configFile}");
            }
          }
          else
          {
            RhinoCode.Logger.Error($"Can not detect configs schema in {s_configFile}");
          }
        }
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error reading configs from {s_configFile} | {ex}");
      }
    }

    /// <summary>
    /// A missing section leaves its static value unchanged.
    /// </summary>
    private static void LoadConfigsV1(Dictionary<string, JsonElement> configs)
    {
      if (configs.TryGetValue("options", out var optsRaw))
      {
        SharedOptions = JsonStream.Read<Options>(optsRaw.GetRawText(), s_jsonOptions);
      }

      if (configs.TryGetValue("workspaces", out var workspacesRaw))
      {
        s_sharedWorkspaces = JsonStream.Read<HashSet<Workspace>>(workspacesRaw.GetRawText(), s_jsonOptions);
      }

      if (configs.TryGetValue("publishers", out var publishersRaw))
      {
        Publishers = JsonStream.Read<PublishersRegistry>(publishersRaw.GetRawText(), s_jsonOptions);
      }
    }

    public static event EditorConfigsChangedHandler EditorConfigsChanged;

    /// <summary>
    /// Writes the schema, options, workspaces and publishers as one JSON object. The Changed
    /// handler is removed around Store, so this write does not make the file it just wrote reload.
    /// </summary>
    public static void StoreConfigs()
    {
      try
      {
        var bundle = new Dictionary<string, object>
        {
          { "$schema", ConfigSchemaV1 },
          { "options", SharedOptions },
          { "workspaces", GetWorkspaces() },
          { "publishers", Publishers }
        };

        var json = JsonStream.Write(bundle, s_jsonOptions);
        s_configStorage.Changed -= OnConfigStorageChanged;
        s_configStorage.Store(new StorageCharData(json));
        s_configStorage.Changed += OnConfigStorageChanged;
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error writing configs to {s_configFile} | {ex}");
      }
    }

    /// <summary>
    /// Setup runs once: after success, s_hasStorage makes later calls return at once. An empty file
    /// is created when none exists; if that fails, setup stops and is tried again on the next call.
    /// A load failure also leaves s_hasStorage false.
    /// </summary>
    public static void EnsureConfigs()
    {
      if (s_hasStorage)
        return;

      if (!File.Exists(s_configFile))
      {
        try
        {
          File.Create(s_configFile).Close();
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error creating editor settings | {ex}");
          return;
        }
      }

      try
      {
        s_configStorage = new FileStorage(s_configFile);
        LoadConfigs();

        s_configStorage.Events = true;
        s_configStorage.Changed += OnConfigStorageChanged;
        s_hasStorage = true;
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error loading component settings | {ex}");
      }
    }

    /// <summary>
    /// A change to the file from another writer reloads the configs, then notifies.
    /// </summary>
    private static void OnConfigStorageChanged(object sender, StorageChangedEventArgs e)
    {
      LoadConfigs();
      OnEditorConfigsChanged();
    }

    private static HashSet<Workspace> s_sharedWorkspaces;
    private static readonly HashSet<Guid> s_openWorkspaces;
    private static readonly string s_configFile;
    private static readonly JsonSerializerOptions s_jsonOptions;
    private static FileStorage s_configStorage;
    private static bool s_hasStorage;
    const string ConfigSchemaV1 =
      "https://files.teltera.com/schemas/rhinocode/editor.schema.v1.json";

    /// <summary>
    /// Languages that can execute and require the editor.
    /// </summary>
    public static LanguageRegistryEntryQuery EditableRegisteredLanguages
    {
      get
      {
        return RhinoCode.Languages
          .QueryRegistered()
          .WherePasses(e => e.Capabilities.CanExecute && 
            e.Capabilities.EditorKind == Rhino.Runtime.Code.Editing.EditorKind.RequireEditing);
      }
    }

    /// <summary>
    /// Languages that can execute and have any editor kind other than Inaccessible.
    /// </summary>
    public static LanguageRegistryEntryQuery OpenableRegisteredLanguages
    {
      get
      {
        return RhinoCode.Languages
          .QueryRegistered()
          .WherePasses(e => e.Capabilities.CanExecute && 
          e.Capabilities.EditorKind != Rhino.Runtime.Code.Editing.EditorKind.Inaccessible);
      }
    }
    #endregion

    #region Utility Methods

    public static void OpenUrl(string url)
    {
      Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    public static void OpenFileBrowser(Uri uri)
    {
      if (uri != null && uri.IsAbsoluteUri && uri.IsFile)
        OpenFileBrowser(uri.ToPath());
    }

    /// <summary>
    /// Runs the open command; for an existing file -R is added so the file is revealed rather than
    /// opened.
    /// </summary>
    public static void OpenFileBrowser(string path)
    {
      var args = $"\"{path}\"";
      if (File.Exists(path))
        args = $"-R \"{path}\"";

      Process.Start(new ProcessStartInfo("open", args) { UseShellExecute = true });
    }

    public static void OpenFileBrowser(ILibraryPath path)
    {
      OpenFileBrowser(path.Uri);
    }

    public static void OpenFileBrowser(ICode code)
    {
      if (code.HasUri())
        OpenFileBrowser(code.Uri);
    }

    public static void CopyLibraryPath(ILibraryPath path)
    {
      CopyPath(path.Uri);
    }

    public static void CopyCodePath(ICode code)
    {
      if (code.HasUri())
        CopyPath(code.Uri);
    }

    /// <summary>
    /// File URIs are copied as full local paths and anything else as URI text; null copies nothing.
    /// </summary>
    public static void CopyPath(Uri uri)
    {
      if (uri == null)
        return;

      if (uri.IsAbsoluteUri && uri.IsFile)
      {
        var path = Path.GetFullPath(uri.ToPath());
        CopyText(path);
        return;
      }

      CopyText(uri.ToString());
    }

    public static void CopyText(string text)
    {
      Clipboard.Instance.Text = text;
    }

    public static string GetCopiedText()
    {
      return Clipboard.Instance.Text;
    }
   
    /// <summary>
    /// Returns true only for a 200 response from a fixed web address within one second; any failure
    /// or other status gives false.
    /// </summary>
    public static async Task<bool> IsInternetConnectedAsync()
    {
      try
      {
        using var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(1000) };
        var result = await client.GetAsync("https://www.google.com");

        if (result.StatusCode == HttpStatusCode.OK)
        {
          return true;
        }
      }
      catch
      {
      }

      return false;
    }
    #endregion
  }
}
