using System.IO;
using Eto.Forms;

namespace ScriptComponents
{
    /// <summary>
    /// Asks for the new place of a referenced assembly that is no longer where the script says.
    /// OK answers true, with the chosen file in NewPathBox.
    /// </summary>
    internal class BrokenReferenceForm : Dialog<bool>
    {
        private readonly Label m_message = new Label();

        public BrokenReferenceForm()
        {
            Title = "Missing reference";
            var ok = new Button { Text = "OK" };
            ok.Click += (sender, e) => Close(File.Exists(NewPathBox.Path));
            var cancel = new Button { Text = "Cancel" };
            cancel.Click += (sender, e) => Close(false);
            DefaultButton = ok;
            AbortButton = cancel;
            Content = new TableLayout(m_message, NewPathBox, new TableRow(null, ok, cancel)) { Padding = 8, Spacing = new Eto.Drawing.Size(4, 4) };
        }

        public PathBox NewPathBox { get; } = new PathBox();

        public void SetupReferenceBrowser(string reference)
        {
            m_message.Text = string.Format("The referenced assembly '{0}' could not be found. Where is it now?", reference);
            NewPathBox.Path = reference;
        }

        /// <summary>
        /// A file path typed in or picked with the browse button.
        /// </summary>
        internal class PathBox : TableLayout
        {
            private readonly TextBox m_text = new TextBox();

            public PathBox()
            {
                var browse = new Button { Text = "…" };
                browse.Click += (sender, e) =>
                {
                    var dialog = new OpenFileDialog { FileName = Path };
                    dialog.Filters.Add(new FileFilter("Assemblies", ".dll"));
                    if (dialog.ShowDialog(this) == DialogResult.Ok)
                        Path = dialog.FileName;
                };
                Rows.Add(new TableRow(new TableCell(m_text, true), browse));
            }

            public string Path
            {
                get { return m_text.Text; }
                set { m_text.Text = value; }
            }
        }
    }
}
