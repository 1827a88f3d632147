// Stands in for the host SDK's Rhino.DocObjects.Tables.LayerTable: the document's layers, one of them current.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class LayerTable
  {
    readonly List<Layer> m_layers = new List<Layer> { new Layer { Name = "Default" } };

    public int CurrentLayerIndex { get; set; }

    public Layer CurrentLayer { get { return m_layers[CurrentLayerIndex]; } }
  }
}
