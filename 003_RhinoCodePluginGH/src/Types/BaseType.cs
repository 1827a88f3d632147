/*
 * Gives Grasshopper goo types a two-step cast from text. CastFrom only records a string and raises
 * AwaitingDelayedCast. The caller must then pick CastFromSourceAsPath or CastFromSourceAsText,
 * which build Value through the derived type's factory and clear the pending state. Other sources
 * go straight to the base GH_Goo cast.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using GH_IO.Serialization;

using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH.IO;

namespace RhinoCodePluginGH.Types
{
  /// <summary>
  /// Base type for script like types used by Grasshopper Script and Library types.
  /// </summary>
  /// <typeparam name="TValue">Type that derives from IScriptType.</typeparam>
  public abstract class BaseType<TValue> : GH_Goo<TValue>
    where TValue : RhinoCodePlatform.GH.IScriptType
  {
    /// <summary>
    /// True between a string cast and the call that resolves it.
    /// </summary>
    public bool                           AwaitingDelayedCast { get; private set; }
    private string                        CastSource { get; set; }

    protected abstract TValue             CreateFromUri(Uri storageUri);
    protected abstract TValue             CreateFromText(string text);

    public void CastFromSourceAsPath(Uri documentUri = null)
    {
      // A source that cannot be turned into a Uri ends in the final exception.
      if (CastSource.ToUri(UriKind.RelativeOrAbsolute, null) is Uri storageUri)
      {
        if (storageUri.IsAbsoluteUri)
        {
          Value = CreateFromUri(storageUri);
          ClearDelayedCast();
          return;
        }
        else if (documentUri is not null)
        {
          Value = CreateFromUri(new Uri(documentUri, storageUri));
          ClearDelayedCast();
          return;
        }
        else throw new Exception("Provided path is relative, but this Grasshopper document is not yet saved to disk.");
      }
      else throw new Exception($"Can not read from \"{CastSource}\"");
    }

    public void CastFromSourceAsText()
    {
      Value = CreateFromText(CastSource);
      ClearDelayedCast();
    }

    private void ClearDelayedCast()
    {
      AwaitingDelayedCast = false;
      CastSource = string.Empty;
    }

    /// <summary>
    /// Both GH_String and plain string are accepted but not interpreted yet. An invalid GH_String
    /// falls through to the base cast.
    /// </summary>
    public override bool CastFrom(object source)
    {
      if (source is GH_String ghString
          && ghString.IsValid)
      {
        CastSource = ghString.Value;
        AwaitingDelayedCast = true;
        return true;
      }

      if (source is string text)
      {
        CastSource = text;
        AwaitingDelayedCast = true;
        return true;
      }

      return base.CastFrom(source);
    }
  }
}
