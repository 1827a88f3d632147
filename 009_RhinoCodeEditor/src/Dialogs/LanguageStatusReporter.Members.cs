using System;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Dialogs
{
  /// <summary>
  /// Defines an dialog that reports the status of tool queries
  /// registered under a language spec.
  /// </summary>
  partial class LanguageStatusReporter : BaseDialog
  {
    #region Factory Methods

    /// <summary>
    /// Factory method for creating language status reporter form.
    /// </summary>
    /// <param name="window">Window spawning the Reporter.</param>
    /// <param name="filter">The query filter applied to scope queries queries.</param>
    /// <param name="autoRespond">Whether to immediately display the form after construction.</param>
    public static void PromptQueries(Window window,
                                     LanguageStatusPanelFilter filter = LanguageStatusPanelFilter.Any,
                                     bool autoRespond = false)
    {
      // With autoRespond set, one reporter covers every language, and it is shown only if it has
      // content.
      if (autoRespond)
      {
        // Constructing the reporter runs the filtered queries, and HasContent is computed from
        // those results.
        var reporter = new LanguageStatusReporter(filter);
        if (!reporter.HasContent)
          return;

        reporter.ShowModal(owner: window);
        return;
      }

      // Without autoRespond, the per-language overload is called for each registered language,
      // with autoRespond still false.
      LanguageRepository
        .GetLanguages()
        .ForEach(s => PromptQueries(window, s, filter, autoRespond));
    }

    /// <summary>
    /// Factory method for creating language status reporter form for a
    /// specific language spec.
    /// </summary>
    /// <param name="window">Window spawning the Reporter.</param>
    /// <param name="languageSpec">The language spec being scoped.</param>
    /// <param name="filter">The query filter applied to scope queries queries.</param>
    /// <param name="autoRespond">Whether to immediately display the form after construction.</param>
    public static void PromptQueries(Window window,
                                     LanguageSpec languageSpec,
                                     LanguageStatusPanelFilter filter = LanguageStatusPanelFilter.Any,
                                     bool autoRespond = false)
    {
      // A reporter is constructed for this language whether or not it ends up being shown.
      var reporter = new LanguageStatusReporter(languageSpec, filter);
      if (autoRespond)
      {
        // An empty reporter is never shown, so the user gets no blank dialog.
        if (!reporter.HasContent)
          return;

        reporter.ShowModal(owner: window);
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the filter applied to the displayed language queries.
    /// </summary>
    public LanguageStatusPanelFilter Filter { get; }

    /// <summary>
    /// Gets whether this form has any content to show based on
    /// filter and query results.
    /// </summary>
    public bool HasContent { get; }

    #endregion

    #region IThemedControl Interface

    /// <inheritdoc/>
    public override void UpdateTheme()
    {

    }

    #endregion

    #region EventHandlers

    #endregion
  }
}
