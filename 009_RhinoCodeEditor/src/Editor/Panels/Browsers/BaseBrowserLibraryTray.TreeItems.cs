using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

abstract partial class BaseBrowserLibraryTray
{
    /// <summary>
    /// A row that can be expanded, known by its location.
    /// </summary>
    protected interface ILibraryExpandable : ITreeGridItem, IEquatable<ILibraryExpandable>
    {
        Uri Uri { get; }

        IEnumerable<ILibraryExpandable> Expandables { get; }
    }

    /// <summary>
    /// Whether each row was expanded, rows of the same location sharing one entry.
    /// </summary>
    protected sealed class ExpandStates : Dictionary<ILibraryExpandable, bool>
    {
        private sealed class Comparer : IEqualityComparer<ILibraryExpandable>
        {
            public bool Equals(ILibraryExpandable x, ILibraryExpandable y) => x is not null && x.Equals(y);

            public int GetHashCode(ILibraryExpandable obj) => obj.Uri?.GetHashCode() ?? 0;
        }

        public ExpandStates() : base(new Comparer()) { }
    }

    /// <summary>
    /// A row of a location whose children are loaded when it is expanded; until then it holds one
    /// message row ("Expanding"), so the tree shows it can be expanded.
    /// </summary>
    protected class LibraryUriItem : BrowserTreeItem, ILibraryExpandable
    {
        public LibraryUriItem(Uri uri, bool expanded)
        {
            Uri = uri;
            Title = uri.GetEndpointTitle();
            Expanded = expanded;

            if (!expanded)
                Reset();
        }

        /// <summary>
        /// True while the row holds a message row instead of its content.
        /// </summary>
        public bool IsEmpty => Children.OfType<MessageItem>().Any();

        public IEnumerable<ILibraryExpandable> Expandables => Children.OfType<ILibraryExpandable>();

        /// <summary>
        /// The expand states of this row's descendants.
        /// </summary>
        public ExpandStates GetExpandStates()
        {
            var states = new ExpandStates();
            GetStates(states, this);
            return states;
        }

        public override void Reset() => Reset(LOC.STR("Expanding"));

        public void Reset(string message)
        {
            base.Reset();
            Children.Add(new MessageItem(message));
        }

        private static void GetStates(ExpandStates states, ILibraryExpandable item)
        {
            foreach (var child in item.Expandables)
            {
                // A location is recorded once, so a row reached again is not walked twice.
                if (!states.ContainsKey(child))
                {
                    states.Add(child, child.Expanded);
                    GetStates(states, child);
                }
            }
        }

        public virtual bool Equals(ILibraryExpandable other) => other is not null && Equals(Uri, other.Uri);

        private sealed class MessageItem : BrowserTreeItem
        {
            public MessageItem(string message)
            {
                Values = new object[] { null, message };
            }
        }
    }

    /// <summary>
    /// A folder of the library.
    /// </summary>
    protected class LibraryPathItem : LibraryUriItem
    {
        public LibraryPathItem(ILibraryPath path, bool expanded) : base(path.Uri, expanded)
        {
            Path = path;

            if (ThemeRegistry.ActiveTheme.TryGetIcon("rhinocode.editor.panels.browsers.trays.folder", out var icon, IconStyle.Default, IconSize.Compact))
                Image = icon;
        }

        public ILibraryPath Path { get; }
    }

    protected class LibraryPathItem<TPath> : LibraryPathItem where TPath : ILibraryPath
    {
        public LibraryPathItem(TPath path) : this(path, false) { }

        public LibraryPathItem(TPath path, bool expanded) : base(path, expanded) { }

        public new TPath Path => (TPath)base.Path;
    }

    /// <summary>
    /// The library's first path, shown expanded.
    /// </summary>
    protected class LibraryRootItem : LibraryPathItem
    {
        public LibraryRootItem(ILibrary library) : base(library.GetPaths().First(), true) { }
    }

    /// <summary>
    /// A code of the library.
    /// </summary>
    protected class LibraryScriptItem : BrowserTreeItem
    {
        public LibraryScriptItem(ICode code)
        {
            Code = code;
            Uri = code.Uri;
            Title = code.Title;
            Image = GetScriptImage();
        }

        public ICode Code { get; }

        /// <summary>
        /// The icon of the code's location, else of its language, else the any-file icon; null when
        /// the theme has none of them.
        /// </summary>
        protected Image GetScriptImage()
        {
            var theme = ThemeRegistry.ActiveTheme;
            if (Uri is not null && theme.TryGetIcon(Uri, out var icon, IconStyle.Default, IconSize.Compact))
                return icon;
            if (theme.TryGetIcon(Code.LanguageSpec, out icon, IconStyle.Default, IconSize.Compact))
                return icon;
            if (theme.TryGetIcon("files.any", out icon, IconStyle.Default, IconSize.Compact))
                return icon;
            return null;
        }
    }

    protected class LibraryScriptItem<TCode> : LibraryScriptItem where TCode : ICode
    {
        public LibraryScriptItem(TCode code) : base(code) { }

        public new TCode Code => (TCode)base.Code;
    }
}
