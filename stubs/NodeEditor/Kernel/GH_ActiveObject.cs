// Stands in for the node editor's Grasshopper.Kernel.GH_ActiveObject: an object that solves and keeps runtime messages.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
  {
    readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

    protected GH_ActiveObject() { }

    protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    {
    }

    /// <summary>Adds a message once; the same text at the same level is kept only once per solution.</summary>
    public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
    {
      var message = new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text);
      if (!m_messages.Contains(message))
        m_messages.Add(message);
    }

    /// <summary>Whether the object is disabled: a locked object does not solve.</summary>
    public bool Locked { get; set; }

    public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

    public virtual void ClearRuntimeMessages() => m_messages.Clear();

    public override void ClearData() => ClearRuntimeMessages();
  }
}
