/*
 * Defines the base for script components tied to one language: a static factory builds a component
 * preloaded with titled source, and each instance owns a context whose language spec is fixed at
 * construction. The context stamps that spec onto every script it receives, supplies a default
 * script when none exists, and throws on any language change. Layout then swaps the component icon
 * for the language's small editor icon.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

using RhinoCodePluginGH.Parameters;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Themes;

using RhinoCodePlatform.Rhino3D.Languages.GH1;

namespace RhinoCodePluginGH.Components
{

/// <summary>
/// Provides the GUI and interface for all official Rhino language components.
/// </summary>
public abstract class BaseLanguageComponent : BaseScriptComponent<ScriptParam, ScriptLibraryParam>
{
  /// <summary>
  /// Falls back to the instance's own icon when none is passed; the enforcement flag is cleared
  /// before SetScript, so it is already off when the script is assigned.
  /// </summary>
  protected static IGH_Component Create<TLanguageComponent>(string title, string source, Bitmap icon = null)
    where TLanguageComponent : BaseLanguageComponent, new()
  {
    var component = new TLanguageComponent();
    component.m_icon = icon ?? component.m_icon;
    
    component.Context.EnforceParamsOnCreate = false;
    component.Context.SetScript(new Grasshopper1Script(source) { Title = title });

    return component;
  }

  public override GH_Exposure Exposure { get; } = GH_Exposure.secondary;

  protected BaseLanguageComponent(LanguageSpec languageSpec, Guid guid, string icon, 
    string name, string nickname, string description) 
    : base(guid, icon, "ScriptComponent", name, nickname, description, "Maths", "Script")
  {
    Context = new LanguageScriptContext(languageSpec, this);
  }

  public override void CreateAttributes() => 
    Attributes = new LanguageComponentAttributes(this);

  // Local Classes

  sealed class LanguageComponentAttributes : ComponentAttributes
  {
    public LanguageComponentAttributes(BaseLanguageComponent owner) : base(owner)
    { }

    protected override void Layout()
    {
      base.Layout();

      // Runs after the base layout. The icon is replaced only when an installed language matches
      // the spec, the component is not flagged as a user object, and an editor bitmap exists.
      var component = (BaseLanguageComponent)m_owner;
      var langSpec = component.Context.GetLanguageSpec();

      var lang = RhinoCode.Languages.QueryLatest(langSpec);
      if (lang is not null && !component.m_isUserObject)
      {
        var icon = AssemblyResources.GetEditorLanguageBitmap(lang.Id, IconSize.Small);
        if(icon is not null)
          component.SetIcon(new Bitmap(icon));
      }
    }
  }

  sealed class LanguageScriptContext : ScriptContext
  {
    private readonly LanguageSpec _langSpec = LanguageSpec.Any;

    public LanguageScriptContext(LanguageSpec languageSpec, BaseScriptComponent<ScriptParam, ScriptLibraryParam> owner) 
      : base(owner)
    {
      _langSpec = languageSpec;
    }

    public override void InitLanguages(GH_Document document)
    {
      // A script already present keeps its content; only an empty context gets a new script from
      // the latest installed language matching the fixed spec.
      base.InitLanguages(_langSpec, CreateProgressReporter(document));

      if(!HasScript)
      {
        var lang = RhinoCode.Languages.QueryLatest(_langSpec);
        if(lang is not null)
          SetScript(lang);
      }
    }

    public override void SetLanguageSpec(LanguageSpec languageSpec)
    {
      // The language is fixed per component type, so every change request fails with the spec
      // named in the message.
      throw new LanguageReadonlyException(_langSpec);
    }

    public override void SetScript(Grasshopper1Script script)
    {
      // Overwrites whatever spec the incoming script carried, so any script assigned here ends up
      // on this component's language.
      script.LanguageSpec = _langSpec;
      base.SetScript(script);
    }

    /// <summary>
    /// Once a script is set, SetScript has already made its spec equal to the fixed one.
    /// </summary>
    public override LanguageSpec GetLanguageSpec() => Script?.LanguageSpec ?? _langSpec;
  }
}

public sealed class LanguageReadonlyException : LanguageException
{
  public LanguageReadonlyException(LanguageSpec languageSpec) : 
    base($"Component language \"{languageSpec}\" is readonly")
  { }
}
}
