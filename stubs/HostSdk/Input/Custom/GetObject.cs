// Stands in for the host SDK's Rhino.Input.Custom.GetObject: picks document objects, the selected ones or those typed on the command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Input.Custom
{
  public class GetObject : GetBaseClass
  {
    readonly List<ObjRef> m_picked = new List<ObjRef>();
    bool m_enable_preselect = true;
    bool m_press_enter_when_done;

    /// <summary>The kinds of geometry that may be picked; None takes any.</summary>
    public ObjectType GeometryFilter { get; set; }

    public bool SubObjectSelect { get; set; } = true;

    public bool GroupSelect { get; set; }

    public bool DeselectAllBeforePostSelect { get; set; } = true;

    public bool ObjectsWerePreselected { get; private set; }

    public int ObjectCount { get { return m_picked.Count; } }

    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects)
    {
      m_enable_preselect = enable;
    }

    public void EnablePressEnterWhenDonePrompt(bool enable)
    {
      m_press_enter_when_done = enable;
    }

    public ObjRef Object(int index)
    {
      return m_picked[index];
    }

    public ObjRef[] Objects()
    {
      return m_picked.ToArray();
    }

    public GetResult Get()
    {
      return GetMultiple(1, 1);
    }

    bool Accepts(RhinoObject obj)
    {
      return obj.AttributesInPlace.Visible && (GeometryFilter == ObjectType.None || (GeometryFilter & obj.ObjectType) != 0);
    }

    /// <summary>
    /// Takes the selected objects when they fit the filter and the count; otherwise reads lines of
    /// object serial numbers or ids (spaces or commas between them) until the maximum (0: none) is
    /// reached or Enter is pressed with at least the minimum picked.
    /// </summary>
    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      RhinoDoc doc = RhinoDoc.ActiveDoc;
      m_picked.Clear();
      m_result = Commands.Result.Cancel;
      ObjectsWerePreselected = false;
      if (m_enable_preselect)
      {
        var selected = doc.Objects.Where(o => o.Selected).ToList();
        if (selected.Count > 0 && selected.All(Accepts) && selected.Count >= minimumNumber && (maximumNumber <= 0 || selected.Count <= maximumNumber))
        {
          m_picked.AddRange(selected.Select(o => new ObjRef(o)));
          ObjectsWerePreselected = true;
          m_result = Commands.Result.Success;
          return GetResult.Object;
        }
      }
      if (DeselectAllBeforePostSelect)
        doc.Objects.UnselectAll(false);
      while (maximumNumber <= 0 || m_picked.Count < maximumNumber)
      {
        bool canFinish = m_picked.Count >= Math.Max(1, minimumNumber);
        string line = CommandLineInput.ReadLine(PromptText(canFinish && m_press_enter_when_done ? ". Press Enter when done" : null));
        if (line == null)
          return GetResult.Cancel;
        if (line.Length == 0)
        {
          if (canFinish)
            break;
          return GetResult.Cancel;
        }
        foreach (string token in line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        {
          RhinoObject obj = null;
          if (uint.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out uint serialNumber))
            obj = doc.Objects.FindSerialNumber(serialNumber);
          else if (Guid.TryParse(token, out Guid id))
            obj = doc.Objects.FindId(id);
          // An object already selected (a pick of an earlier get left selected) can't be picked again.
          if (obj == null || !Accepts(obj) || obj.Selected)
            RhinoApp.WriteLine($"{token} is not an object that can be picked here.");
          else if (maximumNumber <= 0 || m_picked.Count < maximumNumber)
          {
            obj.Select(true);
            m_picked.Add(new ObjRef(obj));
          }
        }
      }
      m_result = Commands.Result.Success;
      return GetResult.Object;
    }
  }
}
