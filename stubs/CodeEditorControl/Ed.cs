// Stands in for the web-view code editor control Ed.Eto.Ed: an Eto control holding the text as runs of read-only and editable lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ed.Eto
{
  public class Ed : global::Eto.Forms.Panel
  {
    List<(bool readOnly, IList<string> lines)> m_parts = new List<(bool readOnly, IList<string> lines)>();
    Func<string, int, char, Task<List<string>>> m_getCompletions;
    Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> m_provideSignatureHelp;

    public Ed(string language, string text, bool showLineNumbers, WrapMode wrapMode, bool readOnly, string theme, string options,
      bool folding, bool matchBrackets, bool minimap, string placeholder, bool debugging)
    {
      Language = language;
      WrapMode = wrapMode;
      m_parts.Add((readOnly, text.Split('\n').ToList()));
    }

    public string Language { get; }
    public WrapMode WrapMode { get; }
    public string FontFamily { get; set; }
    public double FontSize { get; set; }

    public event EventHandler<ContentChangedEventArgs> ContentChanged;

    public void RegisterGetCompletionsAsync(Func<string, int, char, Task<List<string>>> getCompletions) => m_getCompletions = getCompletions;

    public void RegisterProvideSignatureHelpAsync(Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> provideSignatureHelp) =>
      m_provideSignatureHelp = provideSignatureHelp;

    public Task SetLinesPartitionedByReadOnlyPropertyAsync(IEnumerable<(bool, IList<string>)> parts)
    {
      m_parts = parts.Select(p => (p.Item1, (IList<string>)p.Item2.ToList())).ToList();
      ContentChanged?.Invoke(this, new ContentChangedEventArgs());
      return Task.CompletedTask;
    }

    public Task<IList<(bool readOnly, IList<string> lines)>> GetLinesPartitionedByReadOnlyPropertyAsync() =>
      Task.FromResult<IList<(bool readOnly, IList<string> lines)>>(m_parts.Select(p => (p.readOnly, (IList<string>)p.lines.ToList())).ToList());

    /// <summary>Folding only changes what is drawn; nothing is drawn here.</summary>
    public Task FoldAllMarkerRegionsAsync() => Task.CompletedTask;

    string GetText() => string.Join("\n", m_parts.SelectMany(p => p.lines));

    public Task<string> GetTextAsync() => Task.FromResult(GetText());
  }

  public enum WrapMode
  {
    Off,
    Word,
  }

  public class ContentChangedEventArgs : EventArgs
  {
  }
}
