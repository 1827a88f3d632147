// Stands in for the node editor's Grasshopper.Kernel.Special.GH_Group: a named group of document objects, kept by their ids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel.Special
{
  public class GH_Group : GH_DocumentObject
  {
    public GH_Group() : base("Group", "Group", "A group of objects", "Params", "Util") { }

    public override Guid ComponentGuid => new Guid("{c552a431-af5b-46a9-a8a4-0fcbc27ef596}");

    public List<Guid> ObjectIDs { get; } = new List<Guid>();

    public void AddObject(Guid id)
    {
      if (!ObjectIDs.Contains(id))
        ObjectIDs.Add(id);
    }

    /// <summary>The grouped objects found in the group's document, in the order they were added.</summary>
    public List<IGH_DocumentObject> Objects()
    {
      var doc = OnPingDocument();
      if (doc is null)
        return new List<IGH_DocumentObject>();
      return ObjectIDs.Select(id => doc.Objects.FirstOrDefault(o => o.InstanceGuid == id)).Where(o => o is not null).ToList();
    }

    public override void CreateAttributes() => m_attributes = new GH_Attributes<GH_Group>(this);

    /// <summary>
    /// Only the base data and the member ids are written here. The real group also keeps its colour
    /// and border in the archive, and this stub has no fields for them.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      base.Write(writer);
      writer.SetInt32("ID_Count", ObjectIDs.Count);
      for (var i = 0; i < ObjectIDs.Count; i++)
        writer.SetString("ID", i, ObjectIDs[i].ToString());
      return true;
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      base.Read(reader);
      ObjectIDs.Clear();
      var count = reader.ItemExists("ID_Count") ? reader.GetInt32("ID_Count") : 0;
      for (var i = 0; i < count; i++)
        ObjectIDs.Add(new Guid(reader.GetString("ID", i)));
      return true;
    }
  }
}
