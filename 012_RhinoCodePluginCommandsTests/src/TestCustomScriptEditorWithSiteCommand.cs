/*
 * Opens a script editor whose browsing, loading and saving all go through an in-process storage
 * site rather than the file system. CustomStorageSite answers queries with the same three template
 * entries and reports every URI as existing. It creates a CustomStorage on each load or store, and
 * refuses moves and deletes. CustomStorage returns a fixed placeholder text and drops whatever is
 * written to it. When the site is opened on an Eto Window, CustomStorageSiteContext shows small
 * modal dialogs for choosing a path, loading and storing, and returns the dialog's Uri or Storage
 * after it closes. RunCommand activates the platforms, registers the single static site, then
 * builds and shows the editor bound to it.
 */
using System;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using RhinoCodeEditor;

using RhinoCodePlatform;
using RhinoCodePlatform.Rhino3D;

namespace RhinoCodePlugin.Commands.Tests
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestCustomScriptEditorWithSiteCommand : Command
  {
    public TestCustomScriptEditorWithSiteCommand()
    {
      // Rhino only creates one instance of each command class defined in a
      // plug-in, so it is safe to store a refence in a static property.
      Instance = this;
    }

    ///<summary>The only instance of this command.</summary>
    public static TestCustomScriptEditorWithSiteCommand Instance { get; private set; }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => "TestCustomScriptEditorWithSite";

    /// <summary>
    /// Storage for one URI. Its Uri and Title are filled in by SetUriAndTitle during construction.
    /// </summary>
    class CustomStorage : Code.Storage.Storage
    {
      public override Url Uri { get; protected set; }
      public override string Title { get; protected set; }

      public CustomStorage(Url uri): base()
      {
        // The URI and title are set first, and InitState then runs with the same URI.
        SetUriAndTitle(uri);
        InitState(uri);
      }

      /// <summary>
      /// Every load yields the same fixed character data, whatever the URI.
      /// </summary>
      protected override Code.Storage.StorageData LoadData()
        => new Code.Storage.StorageCharData("<script contents>");

      /// <summary>
      /// Written data is thrown away, so a later load still returns the placeholder text.
      /// </summary>
      protected override void StoreData(Code.Storage.StorageData data)
      {
      }
    }

    class CustomStorageSiteContext : Code.Storage.StorageSiteContext<Window>
    {
      public CustomStorageSiteContext(CustomStorageSite site, Window parent) : base(parent)
      {
      }

      /// <summary>
      /// Path picker with a single OK button. Uri is fixed at construction, so the chosen path
      /// never depends on the user.
      /// </summary>
      sealed class StorageGetPathDialog : Dialog
      {
        public Url Uri { get; }
        public StorageGetPathDialog(Window owner, string prompt) : base()
        {
          Uri = new Url("rhino://customsite.example/test/customSite/path/");

          Owner = owner;
          Title = prompt;
          Size = new Size(300, 200);
          var okButton = new Button() { Text = "OK" };
          okButton.Click += (s, e) => { Close(); };
          // The empty row with ScaleHeight takes the spare height, which pushes the OK button to
          // the bottom of the dialog.
          Content = new TableLayout()
          {
            Padding = new Padding(10),
            Rows =
            {
              new TableRow { ScaleHeight = true },
              okButton,
            }
          };
          // Making OK the default button lets Enter close the dialog too.
          DefaultButton = okButton;
        }
      }
      /// <summary>
      /// ShowModal blocks until the dialog closes. The fixed folder URI is returned every time.
      /// </summary>
      public override Url GetPath(string prompt)
      {
        var storageDialog = new StorageGetPathDialog(m_parent, prompt);
        storageDialog.ShowModal();
        return storageDialog.Uri;
      }

      /// <summary>
      /// Load dialog whose window title is the prompt. The filter overloads chain to the plain
      /// constructor, so every overload builds the same window.
      /// </summary>
      sealed class StorageLoadDialog : Dialog
      {
        public Code.Storage.IStorage Storage { get; }
        public StorageLoadDialog(Window owner, string prompt) : base()
        {
          Owner = owner;
          Title = prompt;
          Size = new Size(300, 200);
        }
        public StorageLoadDialog(Window owner, Code.Storage.IStorageFilter filter, string prompt) : this(
          owner, prompt)
        {
        }
        public StorageLoadDialog(Window owner, IEnumerable<Code.Storage.IStorageFilter> filters, string prompt) : this(
          owner, prompt)
        {

        }
      }
      /// <summary>
      /// Each Load overload only chooses which dialog constructor receives its filter arguments.
      /// All of them show the dialog modally and return its Storage afterwards.
      /// </summary>
      public override Code.Storage.IStorage Load(string prompt)
      {
        var storageDialog = new StorageLoadDialog(m_parent, prompt);
        storageDialog.ShowModal();
        return storageDialog.Storage;
      }

      public override Code.Storage.IStorage Load(Code.Storage.IStorageFilter filter, string prompt)
      {
        var storageDialog = new StorageLoadDialog(m_parent, filter, prompt);
        storageDialog.ShowModal();
        return storageDialog.Storage;
      }

      public override Code.Storage.IStorage Load(IEnumerable<Code.Storage.IStorageFilter> filters, string prompt)
      {
        var storageDialog = new StorageLoadDialog(m_parent, filters, prompt);
        storageDialog.ShowModal();
        return storageDialog.Storage;
      }

      /// <summary>
      /// Store dialog built like the load dialog. The prompt becomes the window title.
      /// </summary>
      sealed class StorageStoreDialog : Dialog
      {
        public Code.Storage.IStorage Storage { get; }
        public StorageStoreDialog(Window owner, string prompt, string title) : base()
        {
          Owner = owner;
          Title = prompt;
          Size = new Size(300, 200);
        }
        public StorageStoreDialog(Window owner, Code.Storage.IStorageFilter filter, string prompt, string title) :
          this(owner, prompt, title)
        {
        }
        public StorageStoreDialog(Window owner, IEnumerable<Code.Storage.IStorageFilter> filters, string prompt, string title) :
          this(owner, prompt, title)
        {
        }
      }
      /// <summary>
      /// The Store overloads follow the same modal pattern as Load and return the dialog's Storage.
      /// </summary>
      public override Code.Storage.IStorage Store(string prompt, string title)
      {
        var storageDialog = new StorageStoreDialog(m_parent, prompt, title);
        storageDialog.ShowModal();
        return storageDialog.Storage;
      }
      public override Code.Storage.IStorage Store(Code.Storage.IStorageFilter filter, string prompt, string title)
      {
        var storageDialog = new StorageStoreDialog(m_parent, filter, prompt, title);
        storageDialog.ShowModal();
        return storageDialog.Storage;
      }

      public override Code.Storage.IStorage Store(IEnumerable<Code.Storage.IStorageFilter> filters, string prompt, string title)
      {
        var storageDialog = new StorageStoreDialog(m_parent, filters, prompt, title);
        storageDialog.ShowModal();
        return storageDialog.Storage;
      }
    }

    /// <summary>
    /// Site that hands out CustomStorage instances. The base constructor receives the single string
    /// "rhino", the same prefix used by every URL in this class.
    /// </summary>
    class CustomStorageSite : Code.Storage.StorageSite<CustomStorage>
    {
      public CustomStorageSite() : base(new string[] { "rhino" })
      {
      }

      public override Code.Storage.StorageSiteIdentity Id { get; } = new Code.Storage.StorageSiteIdentity(
        "Stuff", "teltera.test.stuff");

      /// <summary>
      /// Has no setter or initializer, so it keeps the default false.
      /// </summary>
      public override bool IsReadOnly { get; }

      /// <summary>
      /// Every call lists the same three entries, a Python script, a C# script and a markdown
      /// README, under the given URI and language spec.
      /// </summary>
      public override ILibrary Query(Url uri, Code.Languages.LanguageSpec languageSpec)
      {
        var library = new Code.Execution.StorageEntryLibrary(uri, languageSpec);

        library.Add(new Code.Storage.StorageEntry(new Url("rhino://customsite.example/test/customSite/templates/Script.py")));
        library.Add(new Code.Storage.StorageEntry(new Url("rhino://customsite.example/test/customSite/templates/Script.cs")));
        library.Add(new Code.Storage.StorageEntry(new Url("rhino://customsite.example/test/customSite/templates/README.md")));

        return library;
      }

      /// <summary>
      /// Fast library in which IsExpanded is always true and Expand and Reduce do nothing, so every
      /// path counts as expanded from the start.
      /// </summary>
      sealed class StorageEntryFastLibrary : Code.Execution.StorageEntryLibrary, Code.IFastLibrary
      {
        public StorageEntryFastLibrary(Url baseUri, Code.Languages.LanguageSpec languageSpec,
          bool isReadOnly = false) :
          base(baseUri, languageSpec, isReadOnly)
        {
        }
        public bool IsExpanded(ILibraryPath path) => true;
        public void Expand(ILibraryPath path)
        {
        }
        public void Expand(ILibraryPath path, ILibraryFilter filter)
        {
        }
        public void Reduce(ILibraryPath path)
        {
        }
      }

      /// <summary>
      /// Fills the fast library with the same three entries as Query. Both lists have to be changed
      /// together to stay in step.
      /// </summary>
      public override Code.IFastLibrary QueryFast(Url uri, Code.Languages.LanguageSpec languageSpec)
      {
        var library = new StorageEntryFastLibrary(uri, languageSpec);

        library.Add(new Code.Storage.StorageEntry(new Url("rhino://customsite.example/test/customSite/templates/Script.py")));
        library.Add(new Code.Storage.StorageEntry(new Url("rhino://customsite.example/test/customSite/templates/Script.cs")));
        library.Add(new Code.Storage.StorageEntry(new Url("rhino://customsite.example/test/customSite/templates/README.md")));

        return library;
      }

      /// <summary>
      /// Every URI counts as existing. Load and Store each build a fresh CustomStorage, so nothing
      /// is shared between calls.
      /// </summary>
      public override bool Exists(Url uri) => true;
      public override CustomStorage Load(Url uri)
      {
        return new CustomStorage(uri);
      }
      public override CustomStorage Store(Url uri)
      {
        return new CustomStorage(uri);
      }
      /// <summary>
      /// Moving and deleting always report failure without touching anything.
      /// </summary>
      public override bool Move(Url uri, Url newUri) => false;
      public override bool Delete(Url uri) => false;

      /// <summary>
      /// CanOpen accepts Window and its subclasses.
      /// </summary>
      public override bool CanOpen<TParent>() => typeof(Window).IsAssignableFrom(typeof(TParent));
      public override Code.Storage.IStorageSiteContext Open<TControl>(TControl parent,
        Code.Storage.StorageSiteTheme theme = Code.Storage.StorageSiteTheme.Automatic)
      {
        // Open repeats the type check and also requires the instance itself to be a Window. Any
        // other parent gets null and no context.
        if (typeof(Window).IsAssignableFrom(typeof(TControl)))
        {
          if (parent is Window win)
            return new CustomStorageSiteContext(this, win);
        }

        return null;
      }
    }

    /// <summary>
    /// One site instance is shared by every run of the command.
    /// </summary>
    static readonly CustomStorageSite s_site = new CustomStorageSite();

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Code.RhinoCode.Platforms.Activate();

      // The site is registered before the editor that references it is built.
      Code.RhinoCode.StorageSites.Register(s_site);

      // The editor gets its own fixed Guid, and the StorageSite option ties it to the registered
      // site.
      var codeEditor = new CodeEditor(options: new CodeEditorOptions() {
          Id = new Guid("C618E209-BDE6-4C1D-AC4B-17244CDCED3F"),
          LanguageSpec = "*.*.*",
          ShowBrowser = true,
          MinimizeOnExecute = true,
          StorageSite = s_site
      }) {
        Title = "Site Script Editor",
      };

      codeEditor.Show();

      return Result.Success;
    }
  }
}
