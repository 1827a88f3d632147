/*
 * Defines the node types of the library browser tree: path and URI nodes that can expand, a root
 * node for a library's first path, script leaves with icons, and a store of expand states.
 * Unexpanded nodes hold a single message child in place of their real children, and a reset puts a
 * message back as the only added child. Expand states are keyed by URI, so states captured from
 * one tree can be reapplied to freshly built items for the same locations.
 */
using System.Diagnostics.CodeAnalysis;

using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

abstract partial class BaseBrowserLibraryTray<TTargetLibrary, TPath, TCode>
{
    protected class ExpandStates : Dictionary<IExpandable, bool>
    {
        class IExpandableComparer : IEqualityComparer<IExpandable>
        {
            /// <summary>
            /// Equality defers to the first item's Equals, which for LibraryUriItem compares URIs;
            /// hashing by URI keeps the two consistent.
            /// </summary>
            public bool Equals(IExpandable x, IExpandable y){
                if (x is null) return false;
                return x.Equals(y);
            }

            public int GetHashCode(IExpandable obj) => obj.Uri.GetHashCode();
        }

        public ExpandStates() : base(new IExpandableComparer())
        {
        }
    }

    protected interface IExpandable : ITreeGridItem,
        IEquatable<IExpandable>
    {
        Uri Uri { get; }

        IEnumerable<IExpandable> Expandables { get; }
    }

    protected class LibraryUriItem : BrowserTreeItem,
        IExpandable
    {
        /// <summary>
        /// True whenever a message child is present, whether it is the expanding placeholder or an
        /// error message.
        /// </summary>
        public bool IsEmpty => Children.OfType<MessageItem>().Any();

        public IEnumerable<IExpandable> Expandables => Children.OfType<IExpandable>();

        public LibraryUriItem(Uri uri, bool expanded)
        {
            Uri = uri;
            Title = uri.GetEndpointTitle();

            Expanded = expanded;

            if (!expanded)
                Reset();
        }

        /// <summary>
        /// Get the expand states for this item and all its children.
        /// </summary>
        public ExpandStates GetExpandStates()
        {
            var states = new ExpandStates();

            GetStates(states, this);

            return states;
        }

        /// <inheritdoc/>
        public override void Reset() => Reset(Rhino.UI.Localization.LocalizeString("Expanding", 0x20A /*522*/));

        public void Reset(string message)
        {
            base.Reset();

            Children.Add(new MessageItem(message));
        }

        protected virtual void GetStates(ExpandStates states, IExpandable item)
        {
            foreach (var child in item.Expandables)
            {
                // Each URI is recorded once, and the walk descends only into newly recorded items,
                // so a repeated node is not walked twice.
                if (!states.ContainsKey(child))
                {
                    states.Add(child, child.Expanded);
                    GetStates(states, child);
                }
            }
        }

        /// <inheritdoc />
        public virtual bool Equals(IExpandable other)
        {
            if (other is null)
                return false;

            return Uri.Equals(other.Uri);
        }

        class MessageItem : BrowserTreeItem
        {
            public MessageItem(string error)
            {
                // Every message item shares the empty URI and is not expandable, so it never
                // enters the expand states.
                Uri = StorageExtensions.EmptyUri;

                // No icon in the first value and the message as text, matching how the row
                // drawable reads Values.
                Values = new object[] { null, error };
            }
        }
    }

    protected class LibraryPathItem<TLibraryPath> : LibraryUriItem
        where TLibraryPath : ILibraryPath
    {
        public TLibraryPath Path { get; protected set; }

        public LibraryPathItem(TLibraryPath path, bool expanded)
            : base(path.Uri, expanded)
        {
            Path = path;
        }
    }

    protected class LibraryPathItem : LibraryPathItem<TPath>
    {
        public LibraryPathItem(TPath path, bool expanded) : base(path, expanded)
        {
        }
    }

    protected class LibraryRootItem : LibraryPathItem
    {
        /// <summary>
        /// Uses the library's first path of type TPath as the root and always starts expanded;
        /// First throws if the library has none.
        /// </summary>
        public LibraryRootItem(TTargetLibrary library) : base(library.GetPaths().OfType<TPath>().First(), true) { }
    }

    protected class LibraryScriptItem : BrowserTreeItem
    {
        public ICode Code { get; }

        public LibraryScriptItem(ICode code)
        {
            Code = code;
            Title = code.Title;
            Uri = code.Uri;

            SetImage(code);
        }

        protected virtual void SetImage(ICode code)
        {
            // Icons are tried by the script's URI, then by its language, then the generic file
            // icon; if none match, Image is left unchanged.
            if (ThemeRegistry.ActiveTheme.TryGetIcon(Uri, out var icon))
            {
                Image = icon;
                return;
            }

            if (ThemeRegistry.ActiveTheme.TryGetIcon(code.LanguageSpec, out icon))
            {
                Image = icon;
                return;
            }

            if (ThemeRegistry.ActiveTheme.TryGetIcon("files.any", out icon))
                Image = icon;
        }
    }
}
