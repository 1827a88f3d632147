// Stands in for the node editor's GH_IO.Serialization.GH_IWriter and GH_IReader: named, indexed items and child chunks.
using System.Drawing;

namespace GH_IO.Serialization
{
  /// <summary>
  /// Declares the item setters and chunk creation a writer offers, and the getters, existence
  /// checks, Try reads and chunk lookups a reader offers; GH_Chunk implements both.
  /// </summary>
  public interface GH_IWriter
  {
    void SetString(string itemName, string itemValue);
    void SetString(string itemName, int itemIndex, string itemValue);
    void SetInt32(string itemName, int itemValue);
    void SetBoolean(string itemName, bool itemValue);
    void SetDrawingPoint(string itemName, Point itemValue);
    void SetDrawingRectangle(string itemName, Rectangle itemValue);
    void SetGuid(string itemName, System.Guid itemValue);
    void SetGuid(string itemName, int itemIndex, System.Guid itemValue);
    GH_IWriter CreateChunk(string chunkName);
    GH_IWriter CreateChunk(string chunkName, int chunkIndex);
  }

  public interface GH_IReader
  {
    GH_Archive Archive { get; }
    bool ItemExists(string itemName);
    bool ItemExists(string itemName, int itemIndex);
    string GetString(string itemName);
    string GetString(string itemName, int itemIndex);
    int GetInt32(string itemName);
    bool TryGetInt32(string itemName, ref int value);
    System.Guid GetGuid(string itemName);
    System.Guid GetGuid(string itemName, int itemIndex);
    Rectangle GetDrawingRectangle(string itemName);
    bool GetBoolean(string itemName);
    Point GetDrawingPoint(string itemName);
    bool TryGetString(string itemName, ref string value);
    bool TryGetBoolean(string itemName, ref bool value);
    bool ChunkExists(string chunkName);
    int ChunkCount { get; }
    GH_IReader FindChunk(string chunkName);
    GH_IReader FindChunk(string chunkName, int chunkIndex);
  }
}
