/*
 * Builds the options panel for one language. Each toggle the language supports shows the shared
 * options for that language, with its default taken from the global defaults. Toggles for
 * unsupported features are disabled. Python languages with an environment also get a module search
 * path list. UpdateOptions reads the toggles back into a new LanguageOptions object and stores it
 * in the shared options. For Python it also sends the search paths to each matching language
 * environment and to the stored config. ResetOptions sets every toggle back to null.
 */
using Eto.Forms;
using RhinoCodeEditor.Editor.Controls;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Dialogs;

internal class LanguageOptionsPanel : EditorPanel
{
    /// <summary>
    /// Text shown by any toggle that is disabled because the language lacks that feature.
    /// </summary>
    private static readonly string s_notSupported = Rhino.UI.Localization.LocalizeString("Not Supported", 329);
    public LanguageSpec LanguageSpec { get; }

    public OptionSelector WhiteSpaces { get; } = new(Rhino.UI.Localization.LocalizeString("Show White Spaces", 328))
    {
        DisabledText = s_notSupported
    };

    /// <summary>
    /// The checkbox means the opposite of the stored EditorOptions.WhiteSpaceIndent flag, because
    /// the value is inverted both on load and on save.
    /// </summary>
    public OptionSelector WhiteSpaceIndent { get; } = new(Rhino.UI.Localization.LocalizeString("Use Tab Indents", 681), Rhino.UI.Localization.LocalizeString("New files use tab indentation instead of spaces", 682))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector IndentationGuides { get; } = new(Rhino.UI.Localization.LocalizeString("Show Indentation Guides", 686))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector Minimap { get; } = new(Rhino.UI.Localization.LocalizeString("Show Minimap", 330))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector Diagnostics { get; } = new(Rhino.UI.Localization.LocalizeString("Diagnostics (Linting)", 332))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector Completion { get; } = new(Rhino.UI.Localization.LocalizeString("Autocomplete", 334))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector WordBasedCompletion { get; } = new(Rhino.UI.Localization.LocalizeString("Word-based Autocomplete", 637), Rhino.UI.Localization.LocalizeString("Enable or disable autocompletion of words used in the script", 638))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector NestedCompletion { get; } = new(Rhino.UI.Localization.LocalizeString("Autocomplete in Function Help", 639), Rhino.UI.Localization.LocalizeString("Enable or disable autocompletion during function signature completion", 640))
    {
        DisabledText = s_notSupported
    };

    public OptionSelector SnippetCompletion { get; } = new(Rhino.UI.Localization.LocalizeString("Snippets in Autocomplete", 722), Rhino.UI.Localization.LocalizeString("Enable or disable suggesting snippets during autocompletion", 723))
    {
        DisabledText = s_notSupported
    };

    public sealed class ModuleSearchPaths() : PathListBox(Rhino.UI.Localization.LocalizeString("Module Search Paths", 374));

    public ModuleSearchPaths SearchPaths { get; } = new();

    public LanguageOptionsPanel(Rhino.Runtime.Code.Languages.LanguageIdentity identity)
    {
        // The panel uses the family-major spec of the identity, not the identity itself, and
        // UpdateOptions and the search paths are keyed by this spec.
        LanguageSpec = identity.LanguageFamilyMajorSpec;
        // The latest registered entry for the identity; its capabilities decide which toggles
        // below are enabled.
        var entry = RhinoCode.Languages.QueryRegistered().QueryLatest(identity);
        // The Set calls below show these current shared values, while each DefaultValue receives
        // the matching global default.
        var options = RCE.SharedOptions.GetLanguageOptions(identity).EditorOptions;

        WhiteSpaces.DefaultValue = RCE.DefaultOptions.EditorOptions.WhiteSpaces;
        WhiteSpaces.Set(options.WhiteSpaces);

        // Inverted for display: a stored false shows as true and a stored true as false, while
        // null stays null. UpdateOptions applies the same inversion again.
        WhiteSpaceIndent.DefaultValue = RCE.DefaultOptions.EditorOptions.WhiteSpaceIndent is {} wspind ? !wspind : null;
        WhiteSpaceIndent.Set(options.WhiteSpaceIndent is { } o ? !o : null);

        IndentationGuides.DefaultValue = RCE.DefaultOptions.EditorOptions.IndentationGuides;
        IndentationGuides.Set(options.IndentationGuides);

        Minimap.DefaultValue = RCE.DefaultOptions.EditorOptions.MiniMap;
        Minimap.Set(options.MiniMap);

        // Without diagnose support the toggle is disabled and gets neither a default nor a value.
        if (entry.Capabilities.Support.CanDiagnose)
        {
            Diagnostics.DefaultValue = RCE.DefaultOptions.EditorOptions.Diagnostics;
            Diagnostics.Set(options.Diagnostics);
        }
        else
        {
            Diagnostics.Disable();
        }

        // C# enables the completion toggles even when its registered entry reports no completion
        // support. The three sub-options always share the main toggle's branch.
        if (LanguageSpec.CSharp.Matches(LanguageSpec) || entry.Capabilities.Support.CanComplete)
        {
            Completion.DefaultValue = RCE.DefaultOptions.EditorOptions.Completion;
            Completion.Set(options.Completion);

            WordBasedCompletion.DefaultValue = RCE.DefaultOptions.EditorOptions.CompleteOptions.WordBased;
            WordBasedCompletion.Set(options.CompleteOptions.WordBased);

            NestedCompletion.DefaultValue = RCE.DefaultOptions.EditorOptions.CompleteOptions.Nested;
            NestedCompletion.Set(options.CompleteOptions.Nested);

            SnippetCompletion.DefaultValue = RCE.DefaultOptions.EditorOptions.CompleteOptions.Snippets;
            SnippetCompletion.Set(options.CompleteOptions.Snippets);
        }
        else
        {
            Completion.Disable();
            WordBasedCompletion.Disable();
            NestedCompletion.Disable();
            SnippetCompletion.Disable();
        }

        // Row indices matter: 0 and 1 are the group boxes, 2 is the five-pixel spacer, and 3 is
        // the trailing null entry, which the Python branch replaces.
        var content = new TableLayout
        {
            Style = "dialogs.tableLayout",
            Rows =
            {
                new GroupBox
                {
                    Text = Rhino.UI.Localization.LocalizeString("Source Editor Options", 503),
                    Content = new TableLayout
                    {
                        Style = "dialogs.tableContent",
                        Rows =
                        {
                            WhiteSpaces,
                            WhiteSpaceIndent,
                            IndentationGuides,
                            Minimap,
                        }
                    }
                },

                new GroupBox
                {
                    Text = Rhino.UI.Localization.LocalizeString("Language Support Options", 504),
                    Content = new TableLayout
                    {
                        Style = "dialogs.tableContent",
                        Rows =
                        {
                            Diagnostics,
                            Completion,
                            WordBasedCompletion,
                            NestedCompletion,
                            SnippetCompletion,
                        }
                    }
                },

                new Panel { Height = 5 },

                null,
            }
        };

        // Only Python languages with an environment get the search path list in the layout.
        if (entry.Capabilities.HasEnviron && LanguageSpec.Python.Matches(LanguageSpec))
        {
            // This removes the trailing null entry and puts the search path list in its place,
            // leaving the spacer above it.
            content.Rows.RemoveAt(3);
            content.Rows.Insert(3, SearchPaths);

            List<Uri> userSearchPaths = [];
            foreach (var stored in CodeEditor.Configs.GetSearchPaths(LanguageSpec))
            {
                // A stored path is kept only if its file's spec matches this panel's spec and its
                // path converts to a URI. Paths that fail to convert are skipped without error.
                if (LanguageSpec.Matches(stored.File.LanguageSpec) && stored.Path.ToUri() is { } uri)
                {
                    userSearchPaths.Add(uri);
                }
            }

            // The list shows only the paths that pass the filter above.
            SearchPaths.SetSearchPaths(userSearchPaths);
        }

        Content = content;
    }

    /// <summary>
    /// Refreshes each toggle's theme after the base panel styles itself. SearchPaths is styled
    /// whether or not it was added to the layout.
    /// </summary>
    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);
        WhiteSpaces.UpdateTheme();
        WhiteSpaceIndent.UpdateTheme();
        Minimap.UpdateTheme();
        Diagnostics.UpdateTheme();
        Completion.UpdateTheme();
        WordBasedCompletion.UpdateTheme();
        NestedCompletion.UpdateTheme();
        SnippetCompletion.UpdateTheme();
        SearchPaths.UpdateStyle(rce);
    }

    public void UpdateOptions()
    {
        // The editor options for this language are replaced as a whole from the toggle states, not
        // edited one by one.
        var o = new LanguageOptions(LanguageSpec);

        o.EditorOptions = new EditorOptions
        {
            WhiteSpaces = WhiteSpaces.Get(),
            WhiteSpaceIndent = WhiteSpaceIndent.Get() is { } wspind ? !wspind : null,
            IndentationGuides = IndentationGuides.Get(),
            MiniMap = Minimap.Get(),
            Diagnostics = Diagnostics.Get(),
            Completion = Completion.Get(),
            CompleteOptions = new CompleteOptions
            {
                WordBased = WordBasedCompletion.Get(),
                Nested = NestedCompletion.Get(),
                Snippets = SnippetCompletion.Get(),
            }
        };

        RCE.SharedOptions.SetLanguageOptions(o);

        // Unlike the constructor, this does not check HasEnviron; the loop only visits languages
        // whose Environs is an IEnvirons.
        if (LanguageSpec.Python.Matches(LanguageSpec))
        {
            var splist = SearchPaths.GetSearchPaths();
            // The URIs are converted back to paths once, and every matching language gets the same
            // array.
            var paths = splist.Select(u => u.ToPath()).ToArray();
            foreach (var lang in RhinoCode.Languages.WherePasses(LanguageSpec).Where(l => l.Environs is IEnvirons))
            {
                try
                {
                    // For each matching language, the config is written only after its environment
                    // accepts the paths. A throw from either call is logged and the loop moves on
                    // to the next language.
                    lang.Environs!.SetSearchPaths(paths);
                    CodeEditor.Configs.SetSearchPaths(LanguageSpec, paths);
                }
                catch (Exception ex)
                {
                    RhinoCode.Logger.Error($"Error setting search paths on {lang} | {ex}");
                }
            }
        }
    }

    /// <summary>
    /// Clears all nine toggles to null and leaves the search path list unchanged.
    /// </summary>
    public void ResetOptions()
    {
        WhiteSpaces.Set(null);
        WhiteSpaceIndent.Set(null);
        IndentationGuides.Set(null);
        Minimap.Set(null);
        Diagnostics.Set(null);
        Completion.Set(null);
        WordBasedCompletion.Set(null);
        NestedCompletion.Set(null);
        SnippetCompletion.Set(null);
    }
}
