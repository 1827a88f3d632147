using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Properties;

/// <summary>
/// <see cref="State"/> captures the state of the code editor, as well as a set of codes 
/// and a parent project URI.  The typical usage of state is to store the code editor state
/// so the code associated with a project is available the next time the 
/// editor opens.
/// </summary>
class State : IEquatable<State>, ISerializable
{
    /// <summary>
    /// Gets or sets the language this state supports. 
    /// </summary>
    public LanguageSpec? LanguageSpec
    {
        get => _languageSpec;
        // Null is stored as LanguageSpec.Any, so the backing field is never null.
        set => _languageSpec = value ?? LanguageSpec.Any;
    }
    LanguageSpec _languageSpec = LanguageSpec.Any;

    /// <summary>
    /// Gets or sets the parent project associated with <see cref="Codes"/>.
    /// </summary>
    public Uri? Project { get; set; }

    /// <summary>
    /// Gets or sets the active code.
    /// </summary>
    public int? ActiveCodeIndex { get; set; }

    /// <summary>
    /// Gets or sets the codes associated with this state.
    /// </summary>
    public IEnumerable<Snapshot> Codes
    {
        // Returns a new list each time, so callers cannot change the internal set.
        get => _codes.ToList();
        // Duplicate snapshots collapse in the set, and the original order is not kept.
        set => _codes = new HashSet<Snapshot>(value);
    }
    HashSet<Snapshot> _codes = new();

    /// <summary>
    /// The last active console tray.
    /// </summary>
    public ConsoleTray? ConsoleTray { get; set; }
    
    /// <summary>
    /// The last active browser tray.
    /// </summary>
    public BrowsersTray BrowserTray { get; set; } = BrowsersTray.Explorer;
    
    /// <summary>
    /// The last active explorer folder.
    /// </summary>
    public Uri? ExplorerFolder { get; set; }

    /// <summary>
    /// The last active template folder.
    /// </summary>
    public Uri? TemplatesFolder { get; set; }

    /// <summary>
    /// The last active examples folder.
    /// </summary>
    public Uri? ExamplesFolder { get; set; }
    
    /// <summary>
    /// Returns whether this state holds a project, codes or an explorer folder.
    /// </summary>
    public bool IsValid => Project is not null || Codes.Any() || ExplorerFolder is not null;

    public State() { }

    public State(IEnumerable<Snapshot> codes) => Codes = codes;

    /// <summary>
    /// Gets an empty state.
    /// </summary>
    public static State Empty { get; } = new();

    public static bool operator !=(State? left, State? right) => !(left == right);

    public static bool operator ==(State? left, State? right)
    {
        if (left is null)
        {
            return right is null;
        }
        return left.Equals(right);
    }

    public static State operator &(State? left, State? right)
    {
        if (left is null || right is null)
        {
            // If one side is null the other is returned as it is, not copied; both null gives
            // null.
            return left ?? right!;
        }

        // The result keeps only the shared codes; project, folders and active index are dropped.
        HashSet<Snapshot> snapshots = new HashSet<Snapshot>(left.Codes);
        snapshots.IntersectWith(right.Codes);
        return new State(snapshots);
    }

    public static State operator |(State? left, State? right)
    {
        if (left is null || right is null)
        {
            return left ?? right!;
        }
        
        // The union keeps only codes; all other state is lost.
        HashSet<Snapshot> snapshots = new HashSet<Snapshot>(left._codes);
        snapshots.UnionWith(right.Codes);
        return new State(snapshots);
    }

    public bool Equals(State? other)
    {
        if (other is null)
        {
            return false;
        }

        // Language spec and browser tray are not compared, so states that differ only in those
        // count as equal.
        if (ActiveCodeIndex != other.ActiveCodeIndex)
        {
            return false;
        }

        if (Project is null)
        {
            if (other.Project != null)
            {
                return false;
            }
        }
        else if (other.Project is null || Project != other.Project)
        {
            return false;
        }

        // The code sets must match exactly, in both directions.
        if (!_codes.SetEquals(other._codes))
        {
            return false;
        }

        if (ExplorerFolder.TryEquals(other.ExplorerFolder) is false)
        {
            return false;
        }

        if (TemplatesFolder.TryEquals(other.TemplatesFolder) is false)
        {
            return false;
        }

        if (ExamplesFolder.TryEquals(other.ExamplesFolder) is false)
        {
            return false;
        }

        return true;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as State);
    }

    public override int GetHashCode()
    {
        // Uses only LanguageSpec, which Equals ignores, so equal states can still hash
        // differently.
        return LanguageSpec.GetHashCode();
    }

    #region --- ISerializable ---

    /// <inheritdoc />
    public void Read(IReader reader)
    {
        if (reader.TryRead<LanguageSpec>("languageSpec", out var spec))
        {
            LanguageSpec = spec;
        }

        if (reader.TryReadString("project", out var projectStr))
        {
            var project = projectStr.ToUri();
            if (project is not null)
            {
                Project = project;
            }
        }

        // The active index is read only when codes exist, matching Write.
        if (reader.TryReadArray("codes", out Snapshot[]? codes))
        {
            // A null array would make the HashSet constructor throw.
            Codes = codes;
            
            if (reader.TryReadInt32("active", out var activeCodeIndex))
            {
                ActiveCodeIndex = activeCodeIndex;
            }
        }

        if (reader.TryReadEnum<BrowsersTray>("browserTray", out var browser))
        {
            BrowserTray = browser;
        }

        if (reader.TryReadString("explorer", out var explorerStr))
        {
            var explorer = explorerStr.ToUri();
            if (explorer is not null)
            {
                ExplorerFolder = explorer;
            }
        }

        if (reader.TryReadString("templates", out var templateStr))
        {
            var template = templateStr.ToUri();
            if (template is not null)
            {
                TemplatesFolder = template;
            }
        }

        if (reader.TryReadString("examples", out var examplesStr))
        {
            var examples = examplesStr.ToUri();
            if (examples is not null)
            {
                ExamplesFolder = examples;
            }
        }
    }

    /// <inheritdoc />
    public void Write(IWriter writer)
    {
        // Any is the default, so it is left out and restored on Read.
        if (LanguageSpec is not null && LanguageSpec != LanguageSpec.Any)
        {
            writer.Write("languageSpec", LanguageSpec);
        }

        // Relative URIs are dropped, because AbsoluteUri would throw on them.
        if (Project is not null && Project.IsAbsoluteUri)
        {
            writer.WriteString("project", Project.AbsoluteUri);
        }

        if (Codes.Any())
        {
            writer.WriteArray("codes", Codes);

            // The index is written only alongside codes, so Read never sees an orphan index.
            if (ActiveCodeIndex != null)
            {
                writer.WriteInt32("active", ActiveCodeIndex.Value);
            }
        }

        if (BrowserTray != BrowsersTray.Explorer)
        {
            writer.WriteEnum("browserTray", BrowserTray);
        }

        if (ExplorerFolder is not null && ExplorerFolder.IsAbsoluteUri)
        {
            writer.WriteString("explorer", ExplorerFolder.AbsoluteUri);
        }

        if (TemplatesFolder is not null && TemplatesFolder.IsAbsoluteUri)
        {
            writer.WriteString("templates", TemplatesFolder.AbsoluteUri);
        }

        if (ExamplesFolder is not null && ExamplesFolder.IsAbsoluteUri)
        {
            writer.WriteString("examples", ExamplesFolder.AbsoluteUri);
        }
    }
    #endregion
}

/// <summary>
/// Defines the editor state in the RhinoCode user interface
/// independant of underlying user interface framework used.
/// </summary>
class EditorWindow : ISerializable
{
    /// <summary>
    /// Gets the window location.
    /// </summary>
    public Point Location { get; private set; } = Point.Empty;

    /// <summary>
    /// Gets the window size.
    /// </summary>
    public Size Size { get; private set; } = Size.Empty;

    [DataConstructor]
    public EditorWindow() { }

    /// <summary>
    /// Create a new editor window with the given parameters.
    /// </summary>
    public EditorWindow(Point location, Size size)
    {
        // A zero size means no saved window, so the location is reset as well.
        Location = size.IsZero ? Point.Empty : Verify(location);
        Size = size;
    }

    /// <summary>
    /// Create a new editor window from the given form.
    /// </summary>
    public EditorWindow(Form form)
    {
        Location = form.ClientSize.IsZero ? Point.Empty : Verify(form.Location);
        Size = form.ClientSize;
    }

    /// <summary>
    /// Gets the bounded window given the current screen.
    /// </summary>
    public EditorWindow GetBoundedWindow(Screen screen)
    {
        return new EditorWindow(Verify(Location, screen), Verify(Size, screen));
    }

    /// <summary>
    /// Verifies the given parameters are within bounds.
    /// </summary>
    Point Verify(Point point, Screen screen)
    {
        // A coordinate off the working area resets to 0, for example x=2500 on a 1920-wide area
        // becomes 0. Only the top-left corner is checked, so the window can still overhang the
        // edge.
        int x = point.X < 0 || point.X > screen.WorkingArea.Width ? 0 : point.X;
        int y = point.Y < 0 || point.Y > screen.WorkingArea.Height ? 0 : point.Y;

        return new Point(x, y);
    }

    /// <summary>
    /// Verifies the given parameters are within bounds.
    /// </summary>
    Size Verify(Size size, Screen screen)
    {
        // Each dimension is clamped to the working area; negative sizes pass through unchanged.
        return new Size
        (
            size.Width > screen.WorkingArea.Width ? (int)screen.WorkingArea.Width : size.Width,
            size.Height > screen.WorkingArea.Height ? (int)screen.WorkingArea.Height : size.Height
        );
    }

    /// <summary>
    /// Verifies the given parameters are within bounds.
    /// </summary>
    Point Verify(Point point)
    {
        // Only negative coordinates are clamped; the upper bound needs a screen.
        return new Point(point.X < 0 ? 0 : point.X, point.Y < 0 ? 0 : point.Y);
    }

    #region ---EQUALITY METHODS ---
    /// <summary>
    /// Gets an empty window state.
    /// </summary>
    public static EditorWindow Empty { get; } = new();

    public static bool operator !=(EditorWindow? left, EditorWindow? right) => !(left == right);

    public static bool operator ==(EditorWindow? left, EditorWindow? right)
    {
        if (left is null)
        {
            return right is null;
        }
        return left.Equals(right);
    }

    public static EditorWindow operator &(EditorWindow? left, EditorWindow? right)
    {
        if (left is null || right is null)
        {
            return left ?? right!;
        }

        // Combining two windows gives an empty window rather than merging their values.
        return new EditorWindow();
    }

    public static EditorWindow operator |(EditorWindow? left, EditorWindow? right)
    {
        if (left is null || right is null)
        {
            return left ?? right!;
        }

        return new EditorWindow();
    }

    public bool Equals(EditorWindow? other)
    {
        if (other is null)
        {
            return false;
        }

        // Equality compares the location and size values directly.
        return Location == other.Location && Size == other.Size;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as EditorWindow);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 17;
            // For example Location hash a and Size hash b give (17*23+a)*23+b, wrapping on
            // overflow.
            hash = hash * 23 + Location.GetHashCode();
            hash = hash * 23 + Size.GetHashCode();
            return hash;
        }
    }
    #endregion

    #region --- ISERIALIZABLE Methods ---

    /// <inheritdoc />
    public void Read(IReader reader)
    {
        // Missing keys read as 0, so an absent entry gives an empty point or size.
        reader.TryReadInt32("x", out var x);
        reader.TryReadInt32("y", out var y);
        Location = new Point(x, y);

        reader.TryReadInt32("width", out var w);
        reader.TryReadInt32("height", out var h);
        Size = new Size(w, h);
    }

    /// <inheritdoc />
    public void Write(IWriter writer)
    {
        // Empty values are not written; Read turns their absence back into zero.
        if (Location != Eto.Drawing.Point.Empty)
        {
            writer.WriteInt32("x", Location.X);
            writer.WriteInt32("y", Location.Y);
        }

        if (Size != Eto.Drawing.Size.Empty)
        {
            writer.WriteInt32("width", Size.Width);
            writer.WriteInt32("height", Size.Height);
        }
    }
    #endregion
}

class Style : IEquatable<Style>, ISerializable
{
    public WorkspaceEditorWindow Window { get; set; } = WorkspaceEditorWindow.Empty;

    public Style() { }

    public static Style Empty { get; } = new();

    public static bool operator !=(Style? left, Style? right) => !(left == right);

    public static bool operator ==(Style? left, Style? right)
    {
        if (left is null)
        {
            return right is null;
        }
        return left.Equals(right);
    }

    public static Style operator &(Style? left, Style? right)
    {
        if (left is null || right is null)
        {
            return left ?? right!;
        }

        // Combining two non-null styles gives a default style.
        return new Style();
    }

    public static Style operator |(Style? left, Style? right)
    {
        if (left is null || right is null)
        {
            return left ?? right!;
        }

        return new Style();
    }

    public bool Equals(Style? other)
    {
        if (other is null)
        {
            return false;
        }

        // Equality compares the windows by value.
        return Window == other.Window;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as Style);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 17;
            hash = hash * 23 + Window.GetHashCode();
            return hash;
        }
    }

    #region --- ISERIALIZABLE Methods ---

    /// <inheritdoc />
    public void Read(IReader reader)
    {
        if (reader.TryRead<WorkspaceEditorWindow>("window", out var state))
        {
            Window = state;
        }
    }

    /// <inheritdoc />
    public void Write(IWriter writer)
    {
        // Compared by value through EditorWindow equality, so a window with all-zero values is not
        // written either.
        if (Window != WorkspaceEditorWindow.Empty)
        {
            writer.Write("window", Window);
        }
    }
    #endregion
}
