using Eto.Drawing;

namespace RhinoCodeEditor
{
    /// <summary>
    /// How a host opens the code editor. A copy starts from another options object, so a shared
    /// set of defaults is never changed by one editor.
    /// </summary>
    public sealed class CodeEditorOptions
    {
        /// <summary>
        /// The application the editor runs in: its process, its host and version.
        /// </summary>
        public sealed class Host
        {
            public string ProcessName { get; }
            public string HostName { get; }
            public Version Version { get; }

            public Host(string processName, string hostName, Version version)
            {
                ProcessName = processName;
                HostName = hostName;
                Version = version;
            }

            /// <summary>
            /// The application projects are built and published for: the editor's process.
            /// </summary>
            public static implicit operator Rhino.Runtime.Code.Host(Host host) =>
                new Rhino.Runtime.Code.Host(host.ProcessName, host.Version);
        }

        public Guid Id { get; set; }
        public string Title { get; set; }
        public Host EditorHost { get; set; }
        public LanguageSpec LanguageSpec { get; set; } = LanguageSpec.Any;
        public IStorageSite StorageSite { get; set; }
        public Rhino.Runtime.Code.Platform.PlatformIdentity DebugControlsPlatform { get; set; }
        public bool Embedded { get; set; }
        public bool PlatformWriteOutputs { get; set; } = true;
        public bool PlatformWriteErrors { get; set; } = true;
        public Size? StartSize { get; set; }
        public Point? StartLocation { get; set; }
        /// <summary>
        /// The group the editor's runs are known by; editors given one group run as one (unset, each
        /// editor has a group of its own).
        /// </summary>
        public Guid RunGroup { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public bool ShowConsole { get; set; } = true;
        public bool ShowTerminal { get; set; }
        public bool ShowBrowser { get; set; } = true;
        public bool ShowSave { get; set; } = true;
        public bool ShowSaveAs { get; set; } = true;
        public bool ShowSaveAll { get; set; } = true;
        public bool MinimizeOnExecute { get; set; }

        public CodeEditorOptions()
        {
        }

        public CodeEditorOptions(CodeEditorOptions other)
        {
            Id = other.Id;
            Title = other.Title;
            EditorHost = other.EditorHost;
            LanguageSpec = other.LanguageSpec;
            StorageSite = other.StorageSite;
            DebugControlsPlatform = other.DebugControlsPlatform;
            Embedded = other.Embedded;
            PlatformWriteOutputs = other.PlatformWriteOutputs;
            PlatformWriteErrors = other.PlatformWriteErrors;
            StartSize = other.StartSize;
            StartLocation = other.StartLocation;
            RunGroup = other.RunGroup;
            Width = other.Width;
            Height = other.Height;
            ShowConsole = other.ShowConsole;
            ShowTerminal = other.ShowTerminal;
            ShowBrowser = other.ShowBrowser;
            ShowSave = other.ShowSave;
            ShowSaveAs = other.ShowSaveAs;
            ShowSaveAll = other.ShowSaveAll;
            MinimizeOnExecute = other.MinimizeOnExecute;
        }
    }
}
