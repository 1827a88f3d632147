// Ignore Spelling: Gh

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;
using Rhino.UI;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePluginGH.Parameters;
using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Components;

public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam> : GH_Component, IScriptObject, IScriptComponent, IScriptAttribute, IScriptCommand, IGH_VariableParameterComponent
	where TScriptParam : BaseScriptParam, new()
	where TLibraryParam : BaseScriptLibraryParam, new()
{
	#region methods

	private void PrepareConverters(Code code, RunContext context)
	{
		foreach (ScriptVariableParam inputParam in Params.Input.OfType<ScriptVariableParam>())
		{
			Grasshopper1Script.PrepareInputConverters(code.Language, inputParam, context, Context.ProxyDocument);
		}

		foreach (ScriptVariableParam outputParam in Params.Output.OfType<ScriptVariableParam>())
		{
			Grasshopper1Script.PrepareOutputConverters(outputParam, context, Context.ProxyDocument, MarshGuids);
		}
	}

	private void SetInputs(IGH_DataAccess da, RunContext context)
	{
		Grasshopper1Script.ResetInputs(context);

		// Inputs from a previous solve are cleared before any new value is set, so a parameter
		// that receives nothing this time does not carry an old value into the script.
		int index = GetFirstInputIndex();
		// Data-access indices count every input, including the script and library slots, so the
		// index starts past them. For example, with both slots on, the first script variable is
		// read from index 2.
		foreach (ScriptVariableParam param in Params.Input.OfType<ScriptVariableParam>())
		{
			Grasshopper1Script.SetInput(da, context, param, index, param.VariableName);
			index++;
		}
	}

	private void SetScriptOutput(IGH_DataAccess da, Code code)
	{
		if (UsingScriptOutputParam)
		{
			// A fresh script wrapper is built from the compiled code and carries the component's
			// current marshalling flags, so the emitted script marshals data the same way this
			// component does.
			var script = new Grasshopper1Script(code) { MarshInputs = MarshInputs, MarshOutputs = MarshOutputs, MarshGuids = MarshGuids };
			// When the script came in through the script input, that script keeps its own title
			// and description. Otherwise the component's nickname and description are copied onto
			// it.
			if (!UsingScriptInputParam)
			{
				script.Title = NickName;
				script.NickName = NickName;
				script.Description = Description;
			}
			// The script output is the first output slot whenever it is enabled, which matches how
			// GetFirstOutputIndex counts it.
			da.SetData(0, new ScriptType(script));
		}
	}

	private void SetStandardOutput(IGH_DataAccess da, string output, bool? graftOutputs = null)
	{
		if (UsingStandardOutputParam)
		{
			// An explicit argument overrides the component setting. A null argument falls back to
			// GraftStandardOutputLines.
			if (graftOutputs ?? GraftStandardOutputLines)
			{
				// In grafted mode each line becomes its own list item. In the else branch the
				// whole text is one item with its trailing newline trimmed.
				da.SetDataList(GetStandardOutputParamIndex(), output.ToLines(false));
			}
			else
			{
				da.SetData(GetStandardOutputParamIndex(), output.TrimEndNewLine());
			}
		}
	}

	private void AppendStandardOutput(string output)
	{
		if (UsingStandardOutputParam)
		{
			// Empty output returns early, so no blank item is appended.
			if (string.IsNullOrEmpty(output))
			{
				return;
			}

			// Text is added to the last branch of the standard-output parameter's volatile data,
			// not to a new branch.
			IGH_Structure trees = Params.Output[GetStandardOutputParamIndex()].VolatileData;
			var path = trees.Paths[trees.PathCount - 1];
			// The branch is handled through the non-generic IList so GH_String items can be added
			// and removed in place.
			var tree = (IList)trees.get_Branch(path);

			if (GraftStandardOutputLines)
			{
				// Graft mode - Add every output line as a separate item in a list.
				foreach (string line in output.ToLines(false))
				{
					tree.Add(new GH_String(line));
				}

				return;
			}
			
			// Not Graft Mode.
			if (tree.Count >= 1)
			{
				// Update last item by appending the output string to it.
				int currentIndex = tree.Count - 1;
				// The last item is replaced rather than edited. It is removed and then re-added
				// with the combined text.
				var current = (GH_String)tree[currentIndex];
				tree.RemoveAt(currentIndex);

				var value = new StringBuilder();
				// An empty current value is skipped so the result does not start with a blank
				// line. For example, "a" followed by output "b\n" becomes "a", a newline, then
				// "b", with the trailing newline trimmed.
				if (!string.IsNullOrEmpty(current.Value))
				{
					value.AppendLine(current.Value.TrimEndNewLine());
				}

				value.Append(output);
				
				tree.Add(new GH_String(value.ToString().TrimEndNewLine()));
			}
			else
			{
				// Add new item from stdOut.
				tree.Add(new GH_String(output.TrimEndNewLine()));
			}
		}
	}

	private void SetOutputs(RunContext context, IGH_DataAccess da)
	{
		// Both the fixed script-output and standard-output slots are skipped. Cast requires every
		// output past them to be a ScriptVariableParam and throws InvalidCastException otherwise.
		int index = GetFirstOutputIndex();
		foreach (ScriptVariableParam param in Params.Output.Skip(GetFirstOutputIndex()).Cast<ScriptVariableParam>())
		{
			Grasshopper1Script.SetOutput(context, da, index, param.VariableName);
			index++;
		}
		// Output values are cleared after being copied to the data access, so the next iteration
		// starts with no leftover results.
		context.Outputs.ResetValues();
	}

	public void AddMessageForWarnings(string warning)
	{
		// Warnings appear as Grasshopper runtime warnings on this component.
		AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, warning);
	}

	#endregion

	#region IScriptCommand methods

	Command IScriptCommand.Command => m_command;

	RhinoDoc IScriptCommand.Document => m_doc ?? OnPingDocument()?.RhinoDocument;

	RunMode IScriptCommand.Mode => m_runMode;
	LanguageSpec IScriptCommand.LanguageSpec => ((IScriptComponent)this).LanguageSpec;

	void IScriptCommand.SetArguments(Command command, RhinoDoc doc, RunMode mode)
	{
		// Records that command arguments were supplied. The Document getter uses the stored
		// document first and falls back to the Rhino document of the component's Grasshopper
		// document.
		m_hasArguments = true;
		m_command = command;
		m_doc = doc;
		m_runMode = mode;
	}

	#endregion

	#region IScriptComponent methods

	Guid IScriptComponent.Id => InstanceGuid;
	Uri IScriptComponent.Base => m_baseUri;
	string IScriptComponent.Name
	{
		// Name and NickName both map to the component's NickName. A null value is stored as an
		// empty string.
		get => NickName;
		set => NickName = value ?? string.Empty;
	}

	string IScriptComponent.NickName
	{
		get => NickName;
		set => NickName = value ?? string.Empty;
	}

	string IScriptComponent.Description
	{
		get => Description;
		set => Description = value ?? string.Empty;
	}

	LanguageSpec IScriptComponent.LanguageSpec
	{
		get => Context.GetLanguageSpec();
		// The language spec lives in the context, and setting null stores LanguageSpec.Any.
		set => Context.SetLanguageSpec(value ?? LanguageSpec.Any);
	}

	string IScriptComponent.Text
	{
		get => Context.Script?.Text;
		// Setting the text replaces the whole script with a new Grasshopper1Script. Null becomes
		// empty text.
		set => Context.SetScript(new Grasshopper1Script(value ?? string.Empty));
	}

	Uri IScriptComponent.Uri => m_baseUri;

	bool IScriptComponent.MarshInputs
	{
		get => MarshInputs;
		set => MarshInputs = value;
	}
	bool IScriptComponent.MarshOutputs
	{
		get => MarshOutputs;
		set => MarshOutputs = value;
	}
	bool IScriptComponent.MarshGuids
	{
		get => MarshGuids;
		set => MarshGuids = value;
	}

	IEnumerable<IScriptParameter> IScriptComponent.Inputs =>
		Params.Input.OfType<ScriptVariableParam>();

	IEnumerable<IScriptParameter> IScriptComponent.Outputs =>
		Params.Output.OfType<ScriptVariableParam>();

	IEnumerable<ILanguageLibrary> IScriptComponent.SharedLibraries
	{
		get
		{
			// Libraries are gathered only when the library input slot is enabled. Otherwise the
			// result is empty.
			if (UsingLibraryInputParam)
			{

				// A HashSet collapses libraries that compare equal, so each one is reported once.
				var libraries = new HashSet<ILanguageLibrary>();

				// Only volatile data of type GH_Structure<ScriptLibraryType> is read. Any other
				// data shape yields an empty set.
				if (Params.Input[GetInputLibraryParamIndex()].VolatileData is GH_Structure<ScriptLibraryType> tree)
				{
					foreach (var lib in tree.OfType<ScriptLibraryType>())
					{
						// The language for each library's spec is initialised against the current
						// document before that library is created.
						Context.InitLanguages(OnPingDocument(), lib.Value.LanguageSpec);
						libraries.Add(lib.Value.CreateLibrary());
					}
				}
				return libraries;
			}

			return Enumerable.Empty<ILanguageLibrary>();
		}
	}

	bool IScriptAttribute.ShowProgress(float progress, string message)
	{
		// Progress is forwarded to the component's attributes, which must implement
		// IScriptAttribute or the cast throws.
		return ((IScriptAttribute)Attributes).ShowProgress(progress, message);
	}

	#endregion

	#region IScriptObject methods

	/// <summary>
	/// Get or set the value for the internal loading script flag.
	/// </summary>
	bool IScriptObject.HasExternScript { get => UsingScriptInputParam; set => UsingScriptInputParam = value; }

	/// <summary>
	/// Get or set the value for the internal using script output flag.
	/// </summary>
	bool IScriptObject.CaptureScript { get => UsingScriptOutputParam; set => UsingScriptOutputParam = value; }
	
	/// <summary>
	/// Get or set the use of the std out parameter flags.
	/// </summary>
	bool IScriptObject.CaptureOutput { get => UsingStandardOutputParam; set => UsingStandardOutputParam = value; }

	/// <summary>
	/// Gets flag that indicates if the component has a script.
	/// </summary>
	bool IScriptObject.HasScript => Context.HasScript;

	/// <summary>
	/// Gets flag that indicates if the component has diagnostic errors.
	/// </summary>
	bool IScriptObject.HasErrors => RuntimeMessages(GH_RuntimeMessageLevel.Error).Any();

	/// <summary>
	/// Gets the component's code script.
	/// </summary>
	bool IScriptObject.TryGetCode(out Code code)
	{
		return Context.TryGetCode(out code);
	}

	void IScriptObject.ParamsApply()
	{
		Context.OnScriptObjectChanged();
	}

	void IScriptObject.ParamsCollect()
	{
		Context.OnScriptChanged();
	}

	/// <summary>
	/// Records the name that the script is using to an undo event.
	/// </summary>
	/// <param name="name"> The undo event name.</param>
	void IScriptObject.RecordScriptState(string name)
	{
		RecordScriptUndoEvent(name);
	}

	/// <summary>
	/// Rebuild the code change.
	/// </summary>
	Task IScriptObject.ReBuild()
	{
		return ((IScriptObject)this).ReBuild(BuildKind.Run);
	}

	/// <summary>
	/// Rebuild the code using the given build kind.
	/// </summary>
	/// <param name="kind"> the building kind detailing the solution</param>
	Task IScriptObject.ReBuild(BuildKind kind)
	{
		// The solution kind is stored before PreBuild runs, so the build sees the requested kind.
		// The returned task is already completed.
		ScriptContext.SolutionKind = kind;
		PreBuild(kind);
		return Task.CompletedTask;
	}

	/// <summary>
	/// Triggers a recompute of the component's solution.
	/// </summary>
	Task IScriptObject.ReCompute()
	{
		return ((IScriptObject)this).ReCompute(BuildKind.Run);
	}

	Task IScriptObject.ReCompute(BuildKind kind)
	{
		ScriptContext.SolutionKind = kind;
		// The kind is set before the solution expires, so it is already in place when Grasshopper
		// recomputes the component.
		ExpireSolution(true);
		return Task.CompletedTask;
	}

	/// <summary>
	/// Expires the cache of the component's code.
	/// </summary>
	void IScriptObject.Expire()
	{
		// When there is no code, there is no cache to expire and nothing happens.
		if (Context.TryGetCode(out Code code))
		{
			code.ExpireCache();
		}
	}

	/// <summary>
	/// Redraws the component.
	/// </summary>
	void IScriptObject.ReDraw()
	{
		OnDisplayExpired(true);
	}

	/// <summary>
	/// Gets the bounds of the component.
	/// </summary>
	Eto.Drawing.Rectangle IScriptObject.GetBounds()
	{
		// Get the position of the component on the canvas.
		RectangleF bounds = Instances.ActiveCanvas.Viewport.ProjectRectangle(Attributes.Bounds);
		// The attribute bounds are projected from canvas space to control space and truncated to
		// integers. They are then mapped to screen coordinates and converted to an Eto rectangle.
		var screenRect = new Rectangle(
			(int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);

		screenRect = Instances.ActiveCanvas.RectangleToScreen(screenRect);
		return screenRect.ToEtoScreen();
	}

	/// <summary>
	/// Adds an error to the component.
	/// </summary>
	void IScriptObject.AddError(Diagnosis diagnosis)
	{
		foreach (var d in diagnosis)
		{
			string message = FormatDiagnosticMessage(d);
			// Two diagnostic ids get a build or execute prefix. All other diagnostics keep their
			// plain message, and each one's severity sets its runtime message level.
			if (d.Id == "RCODE002")
			{
				message = $"Error building script: {message}";
			}
			else if (d.Id == "RCODE007")
			{
				message = $"Error executing script: {message}";
			}
			AddRuntimeMessage(Grasshopper1.GetRuntimeMessageLevel(d.Severity), message);
		}
	}

	/// <summary>
	/// Adds an error to the component, in the context.
	/// </summary>
	void IScriptObject.AddError(BuildContext e, Diagnosis diagnosis)
	{
		((IScriptObject)this).AddError(diagnosis);
	}

	/// <summary>
	/// Adds a code formatted exception to the component's error log.
	/// </summary>
	void IScriptObject.AddError(BuildContext context, Exception exception)
	{
		// The prefix depends on the context type and build kind, for example "Error debugging
		// script" for a debug run.
		string prefix = GetPrefix(context);

		switch (exception)
		{
			case DebugStopException:
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Debug Stopped");
				break;

			case ParamConverterException converterException:
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, converterException.Message);
				break;

			// Only the first diagnostic of a compile exception is shown. A compile exception with
			// no diagnostics falls through to the default case.
			case CompileException compileException when compileException.Diagnosis.FirstOrDefault() is Diagnostic diagnostic:
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, prefix + ": " + FormatDiagnosticMessage(diagnostic));
				break;

			// An execute exception is formatted with its text position only when it has one.
			// Otherwise it reaches the default case.
			case ExecuteException executeException when executeException.Position != TextPosition.None:
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, prefix + ": " + FormatMessage(exception.Message, executeException.Position));
				break;

			default:
				// The default message includes the exception type, for example "Error running
				// script (NullReferenceException): ...".
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"{prefix} ({exception.GetType().Name}): {exception.Message}");
				break;
		}
	}

	/// <summary>
	/// mark the current document modified.
	/// </summary>
	void IScriptObject.Modify()
	{
		OnPingDocument()?.Modified();
	}

	/// <summary>
	/// Saves current document.
	/// </summary>
	void IScriptObject.Save()
	{
		GH_Document document = OnPingDocument();
		// Nothing is written when there is no owning document or it has no unsaved changes.
		if (document is null || !document.IsModified)
		{
			return;
		}
		// A document with a known path is saved in place. One without a path goes through SaveAs.
		if (document.IsFilePathDefined)
		{
			new GH_DocumentIO(document).Save();
		}
		else
		{
			new GH_DocumentIO(document).SaveAs();
		}
	}

	#endregion

	#region utils

	/// <summary>
	/// Add the diagnosis error to the component's error log.
	/// </summary>
	private void AddDiagnosisError(BuildContext e, Diagnosis diagnosis)
	{
		foreach (Diagnostic d in diagnosis)
		{
			string message = FormatDiagnosticMessage(d);
			// Unlike the AddError overload, the build and execute prefixes are not added here, and
			// the build context is not consulted.
			AddRuntimeMessage(Grasshopper1.GetRuntimeMessageLevel(d.Severity), message);
		}
	}

	private static string GetPrefix(BuildContext context)
	{
		// Only a RunContext gets kind-specific text, and any unlisted build kind reads as a run
		// error. Every other context is reported as a build error.
		if (context is RunContext)
		{
			switch (context.BuildKind)
			{
				case BuildKind.Debug:
					return "Error debugging script";

				case BuildKind.Profile:
					return "Error profiling script";

				default:
				case BuildKind.Run:
					return "Error running script";
			}
		}

		return "Error building script";
	}

	private static string FormatDiagnosticMessage(Diagnostic diagnostic)
	{
		string message = diagnostic.Message;
		// The position is appended after a space only when the diagnostic references one.
		if (diagnostic.HasReference)
		{
			message = FormatMessage(diagnostic.Message, diagnostic.Reference.Position);
		}
		return message;
	}

	private static string FormatMessage(string message, TextPosition position)
	{
		return $"{message} {position}";
	}

	#endregion

	#region script component context

	public bool MarshInputs
	{
		get => m_marshInputs;
		set
		{
			// The flag is stored on the component even when there is no script, and it is pushed
			// to the current script if one exists. Either way the context is notified of the
			// change.
			m_marshInputs = value;
			if (Context.HasScript)
			{
				Context.Script.MarshInputs = value;
			}

			Context.OnScriptObjectChanged();
		}
	}

	public bool MarshOutputs
	{
		get => m_marshOutputs;
		set
		{
			m_marshOutputs = value;
			if (Context.HasScript)
			{
				Context.Script.MarshOutputs = value;
			}

			Context.OnScriptObjectChanged();
		}
	}

	public bool MarshGuids
	{
		get => m_marshGuids;
		set
		{
			m_marshGuids = value;
			if (Context.HasScript)
			{
				Context.Script.MarshGuids = value;
			}

			Context.OnScriptObjectChanged();
		}
	}

	#endregion

	#region IGH_VariableParameterComponent

	protected override void RegisterInputParams(GH_InputParamManager pm)
	{
		// Two optional variable inputs are registered by default. Their nicknames are the first
		// unused letters from "xyzuvwst".
		pm.AddParameter(CreateParameter(GH_ParameterSide.Input, pm.ParamCount));
		pm.AddParameter(CreateParameter(GH_ParameterSide.Input, pm.ParamCount));
	}

	protected override void RegisterOutputParams(GH_OutputParamManager pm)
	{
		// One variable output is registered, and then the standard-output slot is switched on with
		// an undo record.
		pm.RegisterParam(CreateParameter(GH_ParameterSide.Output, pm.ParamCount));

		RecordParameterUndoEvent($"Toggle Output Param", ParamUndoAction.Param.StandardOutputParam);
		UsingStandardOutputParam = true;
	}

	public bool CanInsertParameter(GH_ParameterSide side, int index)
	{
		switch (side)
		{
			case GH_ParameterSide.Input:
				// escapeIndex is the index of the last fixed input slot, and insertion is allowed
				// only after it. With both script and library slots on it is 1, so index must be 2
				// or more. With neither on it is -1, so any index is allowed.
				int escapeIndex = UsingScriptInputParam ? 0 : -1;
				escapeIndex = UsingLibraryInputParam ? escapeIndex + 1 : escapeIndex;
				return index > escapeIndex;
			case GH_ParameterSide.Output:
			default:
				// Both the script output and standard-output slots are counted here.
				escapeIndex = UsingScriptOutputParam ? 0 : -1;
				escapeIndex = UsingStandardOutputParam ? escapeIndex + 1 : escapeIndex;
				return index > escapeIndex;
		}
	}

	public bool CanRemoveParameter(GH_ParameterSide side, int index)
	{
		// Every parameter may be removed. DestroyParameter decides how the fixed slots are
		// handled.
		return true;
	}

	public IGH_Param CreateParameter(GH_ParameterSide side, int index)
	{
		switch (side)
		{
			case GH_ParameterSide.Input:
				return new ScriptVariableParam(GH_ComponentParamServer.InventUniqueNickname("xyzuvwst", Params.Input)) { Optional = true };
			case GH_ParameterSide.Output:
				// Outputs are not marked optional. Their nicknames come from the first unused
				// letters of "abcdefghijklmn".
				return new ScriptVariableParam(GH_ComponentParamServer.InventUniqueNickname("abcdefghijklmn", Params.Output));
			default:
				return null;
		}
	}

	public bool DestroyParameter(GH_ParameterSide side, int index)
	{
		switch (side)
		{
			case GH_ParameterSide.Input:
				switch (index)
				{
					// Index 0 holds whichever fixed slot comes first: the script slot if it is on,
					// else the library slot. Its flag is turned off, and returning false tells
					// Grasshopper not to destroy the parameter itself.
					case 0:
						if (UsingScriptInputParam)
						{
							RecordParameterUndoEvent($"Toggle Script Param", ParamUndoAction.Param.ScriptParam);
							UsingScriptInputParam = false;
							ExpireSolution(true);
							return false;
						}
						if (UsingLibraryInputParam)
						{
							RecordParameterUndoEvent($"Toggle Library Param", ParamUndoAction.Param.LibraryParam);
							UsingLibraryInputParam = false;
							ExpireSolution(true);
							return false;
						}
						break;

					// The library slot sits at index 1 only when the script slot is also on.
					case 1 when UsingScriptInputParam && UsingLibraryInputParam:
						RecordParameterUndoEvent($"Toggle Library Param", ParamUndoAction.Param.LibraryParam);
						UsingLibraryInputParam = false;
						ExpireSolution(true);
						return false;
				}

				break;

			case GH_ParameterSide.Output:
				switch (index)
				{
					// On the output side, index 0 is the script-output slot if enabled, else the
					// standard-output slot. It follows the same flag-and-false pattern as the
					// inputs.
					case 0:
						if (UsingScriptOutputParam)
						{
							RecordParameterUndoEvent($"Toggle Script Output Param", ParamUndoAction.Param.ScriptOutputParam);
							UsingScriptOutputParam = false;
							ExpireSolution(true);
							return false;
						}
						if (UsingStandardOutputParam)
						{
							RecordParameterUndoEvent($"Toggle Output Param", ParamUndoAction.Param.StandardOutputParam);
							UsingStandardOutputParam = false;
							ExpireSolution(true);
							return false;
						}
						break;

					case 1 when UsingScriptOutputParam && UsingStandardOutputParam:
						RecordParameterUndoEvent($"Toggle Output Param", ParamUndoAction.Param.StandardOutputParam);
						UsingStandardOutputParam = false;
						ExpireSolution(true);
						return false;
				}

				break;
		}

		// Variable parameters return true, so Grasshopper removes them normally.
		return true;
	}

	public void VariableParameterMaintenance()
	{
		foreach (ScriptVariableParam param in Params.Input.OfType<ScriptVariableParam>())
		{
			// Every variable input is set to allow tree access and show hints on each maintenance
			// pass.
			param.AllowTreeAccess = true;
			param.ShowHints = true;
		}

		// A script supplied through the input slot has no known language here, so converters are
		// set for any language.
		if (UsingScriptInputParam)
		{
			UpdateParamConverters(LanguageSpec.Any);
		}
		else
		{
			// Converters are updated only when the current script reports a language. With no
			// script, nothing changes.
			var langSpec = Context?.Script?.LanguageSpec;
			if (langSpec != null)
			{
				Context.OnScriptObjectChanged();
				UpdateParamConverters(langSpec);
			}
		}

		// The principal parameter is re-evaluated after the parameter layout may have changed.
		ResetPrincipalInputParam();
	}

	private void ResetPrincipalInputParam()
	{
		int firstInputIndex = GetFirstInputIndex();
		var variableInputParams = Params.Input.OfType<ScriptVariableParam>();

		// Check if the Principal parameter index exceeds the first input parameter index.
		if (PrincipalParameterIndex > firstInputIndex)
		{
			return;
		}

		// With no fixed slots, every variable input is cleared of principal status. Otherwise the
		// first variable input becomes the principal.
		if (firstInputIndex == 0)
		{
			// Reset Principal of input parameters.
			foreach (ScriptVariableParam param in variableInputParams)
			{
				param.SetPrincipal(false, false, false);
			}
		}
		else
		{
			// Define the first input parameter as Principal.
			ScriptVariableParam firstParam = variableInputParams.FirstOrDefault();
			// Double check the conditions to set the first input parameter as Principal.
			if (firstParam != null && firstParam.IsPrincipal != GH_PrincipalState.IsPrincipal)
			{
				// Assign the first input parameter as Principal.
				firstParam.SetPrincipal(true, false, false);
			}
		}
	}

	private int GetFirstInputIndex()
	{
		// Each enabled fixed slot shifts the first variable input by one, so the result is 0, 1 or
		// 2.
		int firstInputParameterIndex = UsingScriptInputParam ? 1 : 0;
		return UsingLibraryInputParam ? firstInputParameterIndex + 1 : firstInputParameterIndex;
	}

	private int GetFirstOutputIndex()
	{
		int firstOutputParameterIndex = UsingScriptOutputParam ? 1 : 0;
		// The same counting applies to outputs, using the script-output and standard-output flags.
		return UsingStandardOutputParam ? firstOutputParameterIndex + 1 : firstOutputParameterIndex;
	}

	#endregion
}
