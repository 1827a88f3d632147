// Stands in for the node editor's Grasshopper.GUI.Script.GH_CodeBlock and GH_CodeBlocks: script text split into read-only and editable runs of lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.GUI.Script
{
  public class GH_CodeBlock : IEnumerable<string>
  {
    public GH_CodeBlock(IEnumerable<string> lines, bool readOnly)
    {
      Lines = new List<string>(lines);
      ReadOnly = readOnly;
    }

    public List<string> Lines { get; }

    public bool ReadOnly { get; }

    public void AddLines(IEnumerable<string> lines) => Lines.AddRange(lines);

    public IEnumerator<string> GetEnumerator() => Lines.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class GH_CodeBlocks : List<GH_CodeBlock>
  {
    public void Add(string line, bool readOnly) => Add(new GH_CodeBlock(new[] { line }, readOnly));

    /// <summary>Joins neighbouring blocks that are both read-only or both editable.</summary>
    public void MergeConsecutiveBlocks()
    {
      for (int i = Count - 1; i > 0; i--)
      {
        if (this[i].ReadOnly != this[i - 1].ReadOnly)
          continue;
        this[i - 1].AddLines(this[i].Lines);
        RemoveAt(i);
      }
    }

    /// <summary>The index-th editable block, or null.</summary>
    public GH_CodeBlock GetMutableCodeBlock(int index) => this.Where(b => !b.ReadOnly).ElementAtOrDefault(index);

    /// <summary>The parts of the text between separators, empty parts kept.</summary>
    public static List<string> StringSplit(string separator, string text) =>
      (text ?? string.Empty).Split(new[] { separator }, StringSplitOptions.None).ToList();
  }
}
