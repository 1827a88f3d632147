/*
 * Declares the theme contract: an id and title, the colors, font and icon sizes used by the
 * editor, console, prompt and profiler views, and icon lookups. Icons can be looked up by language
 * spec, editor library kind or string id, and animated icons by sequence. Each lookup returns a
 * bool with an out value and takes optional style and size arguments. Themes are compared through
 * IEquatable.
 */
using Eto.Drawing;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace RhinoCodeEditor.Themes
{
    public interface ITheme : IEquatable<ITheme>
    {
        string Id { get; }
        string Title { get; }
        Color FieldColor { get; }
        Color TrayColor { get; }
        Color BorderColor { get; }
        Color PromptFieldColor { get; }
        Color PromptInputColor { get; }
        Color TabColor { get; }
        Color ActiveTabColor { get; }
        Color TextColor { get; }
        Color ActiveTextColor { get; }
        Color TrayTextColor { get; }
        Color MessageTextColor { get; }
        Color MessageOkColor { get; }
        Color MessageErrorColor { get; }
        Color MessageWarningColor { get; }
        Color MessageInfoColor { get; }
        Color MessageRestoreColor { get; }
        Color MessagePlayColor { get; }
        Color MessageDebugColor { get; }
        Color MessageProfileColor { get; }
        Color TerminalBackgroundColor { get; }

        // Profiler ruler
        Font ProfilerRulerFont { get; }
        Color ProfilerRulerTextColor { get; }
        Color ProfilerRulerTickColor { get; }
        Color ProfilerRulerBorderColor { get; }
        Color ProfilerRulerBackgroundColor { get; }
        Color ProfilerTimeSpanMeasureColor { get; }

        // Performance metrics graph(s)
        Color ProfilerGraphCanvasColor { get; }
        Color ProfilerGraphTextColor { get; }
        Color ProfilerGraphGridColor { get; }

        /// <summary>
        /// Pixel dimensions for the three icon presentations.
        /// </summary>
        Size DefaultIconSize { get; }
        Size CompactIconSize { get; }
        Size MenuIconSize { get; }


        /// <summary>
        /// The language and library-kind lookups default to compact size, while the string-id
        /// lookups default to the default size.
        /// </summary>
        bool TryGetIcon(LanguageSpec langSpec, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact);
        bool TryGetIcon(EditorLibraryKind kind, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact);
        bool TryGetIcon(string id, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Default);

        /// <summary>
        /// Returns an ordered frame list for an animated icon. CommandAnimatedButton requests both
        /// the Default and Hover sequences for its IconId.
        /// </summary>
        bool TryGetIconSequence(string id, out List<Icon> sequence,
                                IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Default);
    }
}
