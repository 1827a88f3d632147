using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Resources;

namespace RhinoCodeEditor.Dialogs
{
  internal sealed partial class LanguageStatusReporter
  {
    static LanguageStatusReporter projStatusDialog;

    LanguageSpec languageSpec;
    TextBoxLogger logger;
    readonly TextArea textBox = new TextArea { ReadOnly = true, Wrap = false };
    readonly List<string> listItems = new List<string>();
    readonly StackLayout queries = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = 4 };

    /// <summary>
    /// A report over the window: the questions languages wait on, each with Yes and No, above the
    /// status lines of the languages it covers. It is reused for each language asked about.
    /// </summary>
    LanguageStatusReporter(Window window) : base(window)
    {
      Title = Strings.RCESolutionViewDialogTitle;
      Size = new Size(500, 300);
      Resizable = true;
      Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(0, 6),
        Rows = { queries, new TableRow(textBox) { ScaleHeight = true } }
      };
    }

    /// <summary>
    /// The report of every language's queries the filter passes.
    /// </summary>
    LanguageStatusReporter(LanguageStatusPanelFilter filter) : this(LanguageSpec.Any, filter)
    {
    }

    /// <summary>
    /// The report of the queries of the languages under the spec; it has content when any of them
    /// waits on an answer. Answering one tells the language and takes the question away.
    /// </summary>
    LanguageStatusReporter(LanguageSpec spec, LanguageStatusPanelFilter filter) : this((Window)null)
    {
      Filter = filter;
      languageSpec = spec;
      logger = new TextBoxLogger(textBox);

      foreach (var language in RhinoCode.Languages.WherePasses(spec))
      {
        if (language.Status.Query is not { } query)
          continue;

        var row = new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center, Spacing = 4 };
        var yes = new Button { Text = "Yes".Localize() };
        var no = new Button { Text = "No".Localize() };
        yes.Click += (s, e) => { query.Answer(true); queries.Items.Remove(row); };
        no.Click += (s, e) => { query.Answer(false); queries.Items.Remove(row); };
        row.Items.Add(new StackLayoutItem(new Label { Text = $"{language.Id.GetTitle()}: {query.Message}" }, true));
        row.Items.Add(yes);
        row.Items.Add(no);
        queries.Items.Add(row);
      }

      HasContent = queries.Items.Count > 0;
    }

    /// <summary>
    /// Shows the report without holding up the caller while it is open.
    /// </summary>
    void Show() => _ = ShowModalAsync();
  }
}
