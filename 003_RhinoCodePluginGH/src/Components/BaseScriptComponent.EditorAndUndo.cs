/*
 * Supplies the editor-side and undo pieces of the generic script component. ScriptContext's nested
 * classes create the component-specific editor commands and bind them into the code editor by ID.
 * They also swap in a menu and a dashboard that show preview, solve and script-instance buttons. A
 * status responder sends language-loading progress either to the console or onto the component
 * itself. The two undo actions capture one value of a component when created and exchange it with
 * the live value on each undo or redo, so one object serves both directions.
 */
using System.Threading.Tasks;

using Eto.Forms;
using Eto.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;

using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.Rhino3D.Languages;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodePluginGH.Parameters;

using Grasshopper2ScriptType = RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script;

namespace RhinoCodePluginGH.Components
{
  public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam>
    : GH_Component, IScriptObject, IScriptComponent, IScriptAttribute, IScriptCommand, IGH_VariableParameterComponent
    where TScriptParam : BaseScriptParam, new()
    where TLibraryParam : BaseScriptLibraryParam, new()
  {
    protected partial class ScriptContext : ScriptContext<Grasshopper2ScriptType>
    {
      /// <summary>
      /// Groups the component-specific commands and replaces the base dashboard's menu and
      /// dashboard controllers with versions that can reach those commands.
      /// </summary>
      sealed class EditorControls : CodeEditorDashboard
      {
        public ScriptContextCommand<ScriptContext, Grasshopper2ScriptType> AddScriptInstance { get; }
        public ScriptContextCommand<ScriptContext, Grasshopper2ScriptType> AddSolve { get; }
        public ScriptContextCommand<ScriptContext, Grasshopper2ScriptType> AddPreview { get; }
        public ScriptContextCommand<ScriptContext, Grasshopper2ScriptType> ApplyTemplate { get; }
        public ScriptContextCommand<ScriptContext, Grasshopper2ScriptType> CloseOnSave { get; }
        public ScriptContextCommand<ScriptContext, Grasshopper2ScriptType> OpenConsoleOnEdit { get; }

        protected override Menu MenuController { get; }
        protected override Dashboard DashboardController { get; }

        public EditorControls(ScriptContext context)
          : base()
        {
          // Each command is built over the same context, so each acts on the script of the
          // component that owns this editor.
          AddScriptInstance = new AddScriptInstanceCommand(context);
          AddSolve = new AddSolveCommand(context);
          AddPreview = new AddPreviewCommand(context);
          ApplyTemplate = new ApplyTemplateCommand(context);
          CloseOnSave = new CloseOnSaveCommand(context);
          OpenConsoleOnEdit = new OpenConsoleOnEditCommand(context);

          // Binding by each command's ID lets the code editor invoke it through its own command
          // routing; the bound instance is the same object exposed by the property.
          context.ScriptEditor.CodeEditor.BindCommand(AddScriptInstanceCommand.ID, AddScriptInstance);
          context.ScriptEditor.CodeEditor.BindCommand(AddSolveCommand.ID, AddSolve);
          context.ScriptEditor.CodeEditor.BindCommand(AddPreviewCommand.ID, AddPreview);
          context.ScriptEditor.CodeEditor.BindCommand(ApplyTemplateCommand.ID, ApplyTemplate);
          context.ScriptEditor.CodeEditor.BindCommand(CloseOnSaveCommand.ID, CloseOnSave);
          context.ScriptEditor.CodeEditor.BindCommand(OpenConsoleOnEditCommand.ID, OpenConsoleOnEdit);

          // replace the menu controller with the gh specific menu
          MenuController = new EditorMenu(this);
          // replace the dashboard controller with the gh specific dashboard
          DashboardController = new EditorDashboard(this);
        }
      }

      sealed partial class EditorDashboard : CodeEditorDashboard.Dashboard
      {
        /// <summary>
        /// Rebuilds the dashboard content from scratch on each refresh, placing the preview, solve
        /// and script-instance buttons in a horizontal row separated by 5-unit spacer panels.
        /// </summary>
        public override void Refresh(Theme theme, bool compact)
        {
          var maxPanelHeight = compact
            ? Theme.DashboardCompactHeight
            : Theme.DashboardHeight;
          var buttonHeight = compact ? 16 : 24;
          // Centers the buttons vertically: a panel height of 40 with 24-high buttons gives 8
          // above and 8 below; integer division drops any leftover odd unit.
          var padding = (maxPanelHeight - buttonHeight) / 2;
          Panel.Content = new StackLayout
          {
            Orientation = Orientation.Horizontal,
            Padding = new Padding(0, padding, 0, padding),
            Items =
            {
              _controls.AddPreview.CreateButton(compact),
              new StackLayoutItem(new Panel { Width = 5 }),
              _controls.AddSolve.CreateButton(compact),
              new StackLayoutItem(new Panel { Width = 5 }),
              _controls.AddScriptInstance.CreateButton(compact),
            }
          };
          Panel.Visible = true;
        }
      }

      /// <summary>
      /// Reports language load progress for the script object it was created with.
      /// </summary>
      protected sealed class ScriptContextStatusResponder : StatusResponder
      {
        public ScriptContextStatusResponder(IScriptObject scriptObj)
          : base(scriptObj)
        { }

        public override void LoadProgressChanged(LanguageLoadProgressReport report)
        {
          // When progress is set to go to the console, the base behaviour runs unchanged and
          // nothing is drawn on the component.
          if (RhinoCode.ReportProgressToConsole)
          {
            base.LoadProgressChanged(report);
            return;
          }

          // Otherwise the report becomes a message shown on the component, which requires the
          // script object to also implement IScriptAttribute.
          var msg = RhinoProgressBarLanguageLoadReporter.GetLoadReportMessage(report);
          ((IScriptAttribute)m_scriptObj).ShowProgress(report.Value, msg);
        }
      }

      /// <summary>
      /// Editor command under a fixed ID that applies the template currently selected in the editor
      /// to this context's script.
      /// </summary>
      sealed class ApplyTemplateFromTryCommand : CodeEditorCommand
      {
        readonly ScriptContext _context;

        public static string ID { get; } = "editor.templatesOpenItem";

        public ApplyTemplateFromTryCommand(ScriptContext context, CodeEditor editor)
          : base(ID, editor)
        {
          _context = context;
          Title = "Set Template";
          Description = "Use template code for this component script";
        }

        public override Task OnExecute(CommandArgs args)
        {
          // Nothing happens when no template is selected; the preview is closed only after a
          // template has been applied.
          if (m_editor.TryGetSelectedTemplateCode<Template>(out var template))
          {
            _context.ApplyTemplate(template);
            m_editor.ClosePreview();
          }

          // The work is synchronous, so an already completed task is returned.
          return Task.CompletedTask;
        }
      }
    }

    /// <summary>
    /// Undo record for the component tooltip, holding one stored tooltip string.
    /// </summary>
    sealed class TooltipUndoAction : GH_ObjectUndoAction
    {
      string _tooltipState;

      public TooltipUndoAction(BaseScriptComponent<TScriptParam, TLibraryParam> component)
        : base(component.InstanceGuid)
      {
        // The tooltip is captured here, so the action must be created before the tooltip changes
        // for undo to bring back the old text.
        _tooltipState = component.Tooltip;
      }

      protected override void Object_Redo(GH_Document doc, IGH_DocumentObject obj)
      {
        // Objects of any other type are ignored.
        if (obj is not BaseScriptComponent<TScriptParam, TLibraryParam> component)
          return;

        UpdateTooltip(component);
      }

      protected override void Object_Undo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (obj is not BaseScriptComponent<TScriptParam, TLibraryParam> component)
          return;

        UpdateTooltip(component);
      }

      /// <summary>
      /// Swaps stored and live tooltips so undo and redo share one path: capture "A", set "B", then
      /// undo shows "A" and stores "B", and redo shows "B" and stores "A".
      /// </summary>
      void UpdateTooltip(BaseScriptComponent<TScriptParam, TLibraryParam> component)
      {
        var currentState = component.Tooltip;
        component.Tooltip = _tooltipState;
        _tooltipState = currentState;
      }
    }

    /// <summary>
    /// Undo record for one of eight boolean switches on the component, chosen by the Param value
    /// and toggled by the same swap as the tooltip action.
    /// </summary>
    sealed class ParamUndoAction : GH_ObjectUndoAction
    {
      public enum Param
      {
        ScriptParam,
        LibraryParam,
        ScriptOutputParam,
        StandardOutputParam,
        GraftOutputLines,
        MarshInputs,
        MarshOutputs,
        MarshGuid,
      }
      readonly Param _targetParam;
      bool _paramState;

      /// <summary>
      /// Tells the undo system that applying this action expires the solution.
      /// </summary>
      public override bool ExpiresSolution => true;

      public ParamUndoAction(BaseScriptComponent<TScriptParam, TLibraryParam> component, Param param)
        : base(component.InstanceGuid)
      {
        _targetParam = param;
        // Reads the switch named by param; each enum member has a case, and the stored state stays
        // false for any other value.
        switch (param)
        {
          case Param.ScriptParam:
            _paramState = component.UsingScriptInputParam;
            break;
          case Param.LibraryParam:
            _paramState = component.UsingLibraryInputParam;
            break;

          case Param.StandardOutputParam:
            _paramState = component.UsingStandardOutputParam;
            break;
          case Param.GraftOutputLines:
            _paramState = component.GraftStandardOutputLines;
            break;
          case Param.ScriptOutputParam:
            _paramState = component.UsingScriptOutputParam;
            break;

          case Param.MarshInputs:
            _paramState = component.MarshInputs;
            break;
          case Param.MarshOutputs:
            _paramState = component.MarshOutputs;
            break;
          case Param.MarshGuid:
            _paramState = component.MarshGuids;
            break;
        }
      }

      protected override void Object_Redo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (obj is not BaseScriptComponent<TScriptParam, TLibraryParam> component)
          return;

        UpdateParamState(component);
      }

      protected override void Object_Undo(GH_Document doc, IGH_DocumentObject obj)
      {
        if (obj is not BaseScriptComponent<TScriptParam, TLibraryParam> component)
          return;

        UpdateParamState(component);
      }

      /// <summary>
      /// Exchanges the stored flag with the component's current one, then expires the component
      /// without recomputing immediately, so outputs refresh on the next solution with the restored
      /// setting.
      /// </summary>
      void UpdateParamState(BaseScriptComponent<TScriptParam, TLibraryParam> component)
      {
        bool currentState;
        switch (_targetParam)
        {
          case Param.ScriptParam:
            currentState = component.UsingScriptInputParam;
            component.UsingScriptInputParam = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.LibraryParam:
            currentState = component.UsingLibraryInputParam;
            component.UsingLibraryInputParam = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.ScriptOutputParam:
            currentState = component.UsingScriptOutputParam;
            component.UsingScriptOutputParam = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.StandardOutputParam:
            currentState = component.UsingStandardOutputParam;
            component.UsingStandardOutputParam = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.GraftOutputLines:
            currentState = component.GraftStandardOutputLines;
            component.GraftStandardOutputLines = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.MarshInputs:
            currentState = component.MarshInputs;
            component.MarshInputs = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.MarshOutputs:
            currentState = component.MarshOutputs;
            component.MarshOutputs = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
          case Param.MarshGuid:
            currentState = component.MarshGuids;
            component.MarshGuids = _paramState;
            _paramState = currentState;
            component.ExpireSolution(false);
            break;
        }
      }
    }

    /// <summary>
    /// Ordered archive format levels, numbered 0 to 3.
    /// </summary>
    enum ArchiveVersion
    {
      ReleaseEight = 0,
      ReleaseEightPointSix = 1,
      ReleaseEightPointSeven = 2,
      ReleaseEightPointEight = 3,
    }

    /// <summary>
    /// Each non-None member includes the Errored bit: ParamError 3 is 1|2, BeforeSolve 5 is 1|4 and
    /// Solve 17 is 1|16, so a test for Errored matches any of them.
    /// </summary>
    [System.Flags]
    enum ErrorFlags
    {
      None = 0,
      Errored = 1,
      ParamError = 3,
      BeforeSolve = 5,
      Solve = 17,
    }
  }
}
