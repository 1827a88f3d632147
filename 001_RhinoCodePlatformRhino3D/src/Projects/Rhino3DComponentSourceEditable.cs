/*
 * Adds editing to a component source. It expands the source into one editable wrapper per script
 * archive, watches the backing storage for attribute changes to raise a code change, and renders
 * SVG icons to bitmaps just before writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Display;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.Exceptions;
using RhinoCodePlatform.Projects;

namespace RhinoCodePlatform.Rhino3D.Projects;

public sealed class Rhino3DComponentSourceEditable : Rhino3DComponentSource
{
  private IStorage? _storage;

  public Rhino3DComponentSourceEditable(ICode code) : base(code)
  {
  }

  public Rhino3DComponentSourceEditable(Rhino3DComponentSource source) : base(source)
  {
  }

  public override ProjectCode Clone() =>
    new Rhino3DComponentSourceEditable(this);

  public override bool CanEdit<TControl>() => false;

  public void OnEdited() => OnCodeChanged();

  public IEnumerable<Rhino3DComponentEditable> GetEditableComponents()
  {
    IScriptArchive[] scripts;
    try
    {
      // This runs only when the result is enumerated. The two version exceptions become a build
      // error naming the title, and any other exception propagates unchanged.
      scripts = GetScripts(LanguageSpec.Any).ToArray();
    }
    catch (Exception ex) when (ex is InvalidScriptParameterVersion or InvalidScriptComponentVersion)
    {
      throw new ProjectBuildException(
        string.Format(
          Localization.LocalizeString("\"{0}\" is saved on Rhino 8.9 or earlier. Re-save in this Rhino to update", 11),
          Title
         )
       );
    }
    foreach (var script in scripts!)
      yield return new Rhino3DComponentEditable(this, script);
  }

  public void BeginWatch()
  {
    // Calling this again while watching does nothing, and it also does nothing when the Uri has no
    // storage.
    if (_storage is not null)
      return;
    if (Uri.TryGetStorage(out var storage))
    {
      _storage = storage;
      _storage.Events = true;
      _storage.EventsFilter = StorageEventFilter.Attributes;
      _storage.Changed += OnComponentSourceChanged;
    }
  }

  public void EndWatch()
  {
    if (_storage is null)
      return;
    _storage.Events = false;
    _storage = null;
  }

  void OnComponentSourceChanged(IStorage storage, StorageChangedEventArgs args)
  {
    // After raising the change, the watch is restarted so the storage is fetched again from the
    // Uri.
    OnCodeChanged();
    EndWatch();
    BeginWatch();
  }

  public override void Write(IWriter writer)
  {
    foreach (var metadata in m_metadata!)
    {
      ScriptImageSet image = metadata.Image;
      if (image.HasImage)
      {
        // Only the light image is rendered, at the GH1 icon size, and the same bitmap fills both
        // rendered slots. If rendering fails, the metadata is left unchanged.
        if (image.Light is Svg svg &&
          Rhino3DProjectServer.TryRenderSvg(svg, Rhino3DProject.GH1ComponentIconSize, out var bitmap))
        {
          metadata.Image = new ScriptImageSet(image, new RenderedSet(bitmap!, bitmap!));
        }
      }
    }
    base.Write(writer);
  }
}
