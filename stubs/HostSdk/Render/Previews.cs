// Stands in for the host SDK's content preview types: the appearance of a preview, its job signature and scene; the native renderer that draws previews is not here.
using System;
using System.Threading;
using Rhino.Render.DataSources;

namespace Rhino.Render
{
  /// <summary>How a content's preview looks: the scene parts and the rotation, kept in the preview settings' metadata.</summary>
  public class PreviewAppearance
  {
    readonly PreviewGeometry m_geometry = new PreviewGeometry();
    readonly PreviewBackground m_background = new PreviewBackground();
    readonly PreviewLighting m_lighting = new PreviewLighting();
    double m_rotation_x;
    double m_rotation_y;
    RotationTypes m_rotation_type;

    public enum RotationTypes
    {
      Camera,
      Object
    }

    public PreviewAppearance(IntPtr pRenderContent)
    {
    }

    public MetaData MetaData { get; private set; }

    public PreviewGeometry Geometry() { return m_geometry; }
    public PreviewBackground Background() { return m_background; }
    public PreviewLighting Lighting() { return m_lighting; }
    public double RotationX() { return m_rotation_x; }
    public double RotationY() { return m_rotation_y; }
    public RotationTypes RotationType() { return m_rotation_type; }

    /// <summary>Takes the rotation from the metadata and keeps it as this appearance's metadata.</summary>
    public void FromMetaData(MetaData md)
    {
      MetaData = md;
      m_rotation_x = md.RotationX;
      m_rotation_y = md.RotationY;
      m_rotation_type = md.RotationType;
    }

    /// <summary>Writes the rotation back into this appearance's metadata.</summary>
    public void ToMetaData()
    {
      MetaData.RotationX = m_rotation_x;
      MetaData.RotationY = m_rotation_y;
      MetaData.RotationType = m_rotation_type;
    }
  }

  public class PreviewGeometry { }

  public class PreviewBackground { }

  public class PreviewLighting { }

  /// <summary>Identifies one preview job, so a finished preview can be matched to the request.</summary>
  public class PreviewJobSignature
  {
    static int s_next;
    readonly int m_serial = Interlocked.Increment(ref s_next);

    /// <summary>True when both name the same job.</summary>
    public bool Comapre(PreviewJobSignature other)
    {
      return other != null && other.m_serial == m_serial;
    }
  }

  public enum SceneServerDataUsage
  {
    Synchronous
  }

  public class SceneServerData
  {
    public SceneServerData(PreviewGeometry geometry, PreviewBackground background, PreviewLighting lighting, SceneServerDataUsage usage)
    {
    }
  }

  public class PreviewSceneServer
  {
    public void ApplyRotation(double x, double y, PreviewAppearance.RotationTypes type)
    {
    }
  }

  /// <summary>The document's linear workflow settings, which previews are rendered with.</summary>
  public class LinearWorkflow { }
}
