using Eto.Drawing;

namespace RhinoCodeEditor
{
    /// <summary>
    /// What the editor window reads of the options it was opened with. A missing size or location
    /// is left to the saved window and the theme.
    /// </summary>
    sealed class CodeEditorLaunchOptions
    {
        public Guid Id { get; }
        public string Title { get; }
        public CodeEditorOptions.Host EditorHost { get; }
        public LanguageSpec LanguageSpec { get; }
        public IStorageSite StorageSite { get; }
        public Rhino.Runtime.Code.Platform.PlatformIdentity DebugControlsPlatform { get; }
        public bool Embedded { get; }
        public bool MinimizeOnExecute { get; }
        public bool RecordUndoOnExecute { get; } = true;
        public bool SaveonExecute { get; } = true;
        public bool PreLoadLanguages { get; } = true;
        public Size? StartSize { get; }
        public Size? MinimumSize { get; }
        public Point? StartLocation { get; }
        public bool? CenterOnParent { get; }
        public LanguageQueryResponder LanguageLoadReporter { get; }

        /// <summary>
        /// Codes of one editor run in one group.
        /// </summary>
        public Guid RunGroup { get; }

        /// <summary>
        /// The name runs of this editor are known by.
        /// </summary>
        public string EditorContextName => string.IsNullOrEmpty(Title) ? "Script Editor" : Title;

        public CodeEditorLaunchOptions(CodeEditorOptions options)
        {
            Id = options.Id;
            Title = options.Title ?? string.Empty;
            // Unset, the editor's host is the running host, known by the name projects give it.
            EditorHost = options.EditorHost ?? new CodeEditorOptions.Host(
                "Rhino3D", "Rhino3D", Rhino.RhinoApp.Version);
            LanguageSpec = options.LanguageSpec ?? LanguageSpec.Any;
            StorageSite = options.StorageSite;
            DebugControlsPlatform = options.DebugControlsPlatform;
            Embedded = options.Embedded;
            MinimizeOnExecute = options.MinimizeOnExecute;
            StartLocation = options.StartLocation;
            RunGroup = options.RunGroup == Guid.Empty ? Guid.NewGuid() : options.RunGroup;
            StartSize = options.StartSize ??
                (options.Width is int w && options.Height is int h ? new Size(w, h) : null);
        }
    }
}
