// Stands in for the host SDK's document undo records and file path: a record opened is numbered and closed by its number.
using System.Collections.Generic;

namespace Rhino
{
  public partial class RhinoDoc
  {
    readonly List<string> m_undo_records = new List<string>();
    uint m_open_undo_record;

    /// <summary>The file the document was read from or saved to; none until then.</summary>
    public string Path { get; set; }

    /// <summary>Opens an undo record of the description; its serial number closes it.</summary>
    public uint BeginUndoRecord(string description)
    {
      m_undo_records.Add(description);
      m_open_undo_record = (uint)m_undo_records.Count;
      return m_open_undo_record;
    }

    /// <summary>Closes the open record of the serial number; false when that is not the one open.</summary>
    public bool EndUndoRecord(uint undoRecordSerialNumber)
    {
      if (undoRecordSerialNumber == 0 || undoRecordSerialNumber != m_open_undo_record)
        return false;
      m_open_undo_record = 0;
      return true;
    }
  }
}
