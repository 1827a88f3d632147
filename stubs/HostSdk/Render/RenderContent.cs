// Stands in for the host SDK's render contents (materials, textures, environments): named contents with parameters and child slots, held in memory.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Render
{
  public enum RenderContentKind
  {
    None,
    Material,
    Environment,
    Texture
  }

  public abstract class RenderContent
  {
    readonly SortedDictionary<string, object> m_parameters = new SortedDictionary<string, object>(StringComparer.Ordinal);
    readonly List<KeyValuePair<string, RenderContent>> m_children = new List<KeyValuePair<string, RenderContent>>();
    RenderContent m_parent;

    public Guid Id { get; } = Guid.NewGuid();

    public string Name { get; set; }

    public string Tags { get; set; }

    /// <summary>True for the document's built-in default content, which content lists leave out.</summary>
    public bool IsDefaultInstance { get; internal set; }

    internal IntPtr CppPointer { get { return IntPtr.Zero; } }

    public bool TopLevel { get { return m_parent == null; } }

    public RenderContent TopLevelParent { get { return m_parent == null ? this : m_parent.TopLevelParent; } }

    public RenderContent FirstChild { get { return m_children.Count == 0 ? null : m_children[0].Value; } }

    public RenderContent NextSibling
    {
      get
      {
        if (m_parent == null)
          return null;
        var siblings = m_parent.m_children;
        int index = siblings.FindIndex(c => c.Value == this);
        return index + 1 < siblings.Count ? siblings[index + 1].Value : null;
      }
    }

    public bool SetParameter(string parameterName, object value)
    {
      m_parameters[parameterName] = value;
      return true;
    }

    /// <summary>Puts a child content in the named slot, replacing the slot's former child.</summary>
    public bool SetChild(RenderContent renderContent, string childSlotName)
    {
      int index = m_children.FindIndex(c => c.Key == childSlotName);
      if (index >= 0)
      {
        m_children[index].Value.m_parent = null;
        m_children.RemoveAt(index);
      }
      if (renderContent != null)
      {
        renderContent.m_parent = this;
        m_children.Insert(index >= 0 ? index : m_children.Count, new KeyValuePair<string, RenderContent>(childSlotName, renderContent));
      }
      return true;
    }

    /// <summary>A hash of what rendering depends on: the parameters and the children; a change of either changes it.</summary>
    public uint RenderHash
    {
      get
      {
        var text = string.Join("\n", m_parameters.Select(p => p.Key + "=" + p.Value))
          + string.Concat(m_children.Select(c => "\n" + c.Key + ":" + c.Value.RenderHash));
        uint hash = 2166136261;
        foreach (char ch in text)
          hash = (hash ^ ch) * 16777619;
        return hash;
      }
    }

    /// <summary>The content's icon, drawn by the native core; there is none here.</summary>
    public bool Icon(Size size, out Bitmap bitmap)
    {
      bitmap = null;
      return false;
    }

    /// <summary>The scene server of a preview, which the native renderer provides; there is none here.</summary>
    public PreviewSceneServer NewPreviewSceneServer(SceneServerData data)
    {
      return null;
    }
  }

  public abstract class RenderMaterial : RenderContent { }

  public abstract class RenderTexture : RenderContent { }

  public abstract class RenderEnvironment : RenderContent { }
}
