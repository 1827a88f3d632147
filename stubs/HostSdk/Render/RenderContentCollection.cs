// Stands in for the host SDK's Rhino.Render.RenderContentCollection and its iterator: an ordered list of contents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderContentCollection : IEnumerable<RenderContent>
  {
    readonly List<RenderContent> m_contents = new List<RenderContent>();

    public void Append(RenderContent content)
    {
      m_contents.Add(content);
    }

    public void Add(RenderContentCollection collection)
    {
      m_contents.AddRange(collection.m_contents);
    }

    public void Clear()
    {
      m_contents.Clear();
    }

    /// <summary>The content with the id, or null.</summary>
    public RenderContent Find_Sel(Guid id)
    {
      return m_contents.Find(c => c.Id == id);
    }

    public ContentCollectionIterator Iterator()
    {
      return new ContentCollectionIterator(m_contents.ToArray());
    }

    public IEnumerator<RenderContent> GetEnumerator() { return m_contents.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class ContentCollectionIterator
  {
    readonly RenderContent[] m_contents;
    int m_index;

    internal ContentCollectionIterator(RenderContent[] contents)
    {
      m_contents = contents;
    }

    public RenderContent First()
    {
      m_index = 0;
      return Next();
    }

    public RenderContent Next()
    {
      return m_index < m_contents.Length ? m_contents[m_index++] : null;
    }

    /// <summary>Releases the iterator (native in the host).</summary>
    public void DeleteThis()
    {
    }
  }
}
