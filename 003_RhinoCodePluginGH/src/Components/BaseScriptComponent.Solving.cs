/*
 * Runs a Grasshopper script component through one solve and handles its context-menu actions.
 * BeforeSolveInstance checks the inputs for errors, then works in one of two modes. Scripts that
 * arrive as data on the script input parameter are built here. Otherwise an execution group is
 * opened on the component's own script and its instance's BeforeRunScript is run. SolveInstance
 * executes code for each iteration, and AfterSolveInstance runs AfterRunScript and closes the
 * group. All three share the SolveState in _state, which carries error flags, the exec group, the
 * run context and the script instance between calls until _state.End clears it; the undo helpers
 * write and read parameter lists as numbered chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI;

using Rhino.UI;

using ScriptTemplate = RhinoCodePlatform.GH1.ScriptTemplate;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Diagnostics;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;

using RhinoCodePluginGH.Parameters;
using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Components
{
  public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam> :
    GH_Component,
    IScriptObject,
    IScriptComponent,
    IScriptAttribute,
    IScriptCommand,
    IGH_VariableParameterComponent
    where TScriptParam : BaseScriptParam, new( )
    where TLibraryParam : BaseScriptLibraryParam, new( )
  {
    #region Menu

    void Menu_SaveScriptClicked( object sender, EventArgs e )
    {
      // Without a local storage site there is nowhere to export to, so the click does nothing.
      IStorageSite site = RhinoCode.StorageSites.LocalSite<Eto.Forms.Form>( );
      if ( site is null )
        return;

      Code code = ( ( RhinoCodePlatform.GH.Script ) Context.Script ).GetCode( );
      if ( code is null )
        return;

      try
      {
        // The storage context is disposed once the copy is written; if Store does not return an
        // IStorage, no copy is made.
        using ( IStorageSiteContext context = site.Open( RhinoEtoApp.MainWindow, StorageSiteTheme.Empty ) )
        {
          if ( context.Store( code.Language.Specifiers, "Export Code As", code.Title ) is IStorage storage )
            code.StoreCopy( storage );
        }
      }
      catch ( Exception ex )
      {
        // Failures while opening or storing become an error on the component instead of escaping
        // into the menu handler.
        AddRuntimeMessage( GH_RuntimeMessageLevel.Error, ex.Message );
      }
    }

    /// <summary>
    /// Expiring the cache before recomputing makes the recompute rebuild instead of reusing cached
    /// assemblies; with no Context both calls are skipped.
    /// </summary>
    void Menu_DestroyAssemblyCaches( object sender, EventArgs e )
    {
      Context?.ExpireCache( );
      Context?.ReCompute( );
    }

    void Menu_TooltipKeyDown( GH_MenuTextBox sender, KeyEventArgs e )
    {
      if ( e.KeyCode != Keys.Enter )
        return;

      // Null text counts as empty and whitespace is trimmed, so an unchanged tooltip returns
      // before an undo record is made.
      var newTooltip = sender.Text?.Trim( ) ?? string.Empty;
      if ( newTooltip == Tooltip )
        return;

      // The undo record is taken before the assignment so it holds the previous tooltip.
      RecordTooltipUndoEvent( "Script Tooltip Changed" );
      Tooltip = newTooltip;

      // The script template's Description follows the tooltip only when a script is attached.
      if ( Context.HasScript )
        ( ( ScriptTemplate ) Context.Script ).Description = newTooltip;
    }

    void Menu_MarshalInputs( object sender, EventArgs e )
    {
      // Undo is recorded, the flag flipped, then the solution expired so the next solve uses the
      // new marshalling setting.
      RecordParameterUndoEvent( "Toggle Marshalling Inputs", ParamUndoAction.Param.MarshInputs );
      MarshInputs = !MarshInputs;
      ExpireSolution( true );
    }

    void Menu_MarshalOutputs( object sender, EventArgs e )
    {
      RecordParameterUndoEvent( "Toggle Marshalling Outputs", ParamUndoAction.Param.MarshOutputs );
      MarshOutputs = !MarshOutputs;
      ExpireSolution( true );
    }
    #endregion

    #region Hints

    void Menu_SelectGooConverter( object sender, EventArgs e )
    {
      // Changes the default Python hint in the shared ScriptConfigs and saves it at once; nothing
      // on this component changes.
      ScriptConfigs.Current.DefaultPythonHint = RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1.GooConverter.Id.Id;
      ScriptConfigs.Save( );
    }

    void Menu_SelectPythonDynamicConverter( object sender, EventArgs e )
    {
      ScriptConfigs.Current.DefaultPythonHint = RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1.PythonDynamicConverter.Id.Id;
      ScriptConfigs.Save( );
    }
    #endregion

    #region Copying

    void Menu_CopyParams( object sender, EventArgs e ) => CopyParameters( );
    void Menu_CopyInputs( object sender, EventArgs e ) => CopyInputs( );
    void Menu_CopyOutputs( object sender, EventArgs e ) => CopyOutputs( );
    #endregion

    #region Pasting

    void Menu_PasteParams( object sender, EventArgs e ) => PasteParameters( );
    void Menu_PasteInputs( object sender, EventArgs e ) => PasteInputs( );
    void Menu_PasteOutputs( object sender, EventArgs e ) => PasteOutputs( );
    #endregion

    #region Undo

    /// <summary>
    /// Lazy: the reader is only read while the result is enumerated, and an absent chunk at index
    /// yields no parameters.
    /// </summary>
    static IEnumerable<ScriptVariableParam> ReadParameters( GH_IReader reader, int index )
    {
      if ( reader.FindChunk( PARAMS_CHUNK, index ) is GH_IReader chunk )
      {
        int count = chunk.GetInt32( COUNT_ENTRY );

        for ( int i = 0; i < count; i++ )
        {
          var param = new ScriptVariableParam( );
          GH_IReader paramChunk = chunk.FindChunk( PARAM_CHUNK, i );
          param.Read( paramChunk );

          // Each restored parameter loses its proxy sources and gets a new instance guid, so it
          // does not carry the identity it was written with.
          param.ClearProxySources( );
          param.NewInstanceGuid( );

          yield return param;
        }
      }
    }

    static void WriteParameters( GH_IWriter writer, int index, IEnumerable<IGH_Param> parameters )
    {
      // Layout mirrors ReadParameters: a count entry, then one PARAM_CHUNK per parameter numbered
      // from 0 in sequence order.
      GH_IWriter chunk = writer.CreateChunk( PARAMS_CHUNK, index );
      int count = parameters.Count( );

      chunk.SetInt32( COUNT_ENTRY, count );

      for ( int i = 0; i < count; i++ )
      {
        IGH_Param param = parameters.ElementAt( i );
        GH_IWriter paramChunk = chunk.CreateChunk( PARAM_CHUNK, i );
        param.Write( paramChunk );
      }
    }
    #endregion

    #region Solving and compute states

    protected override void BeforeSolveInstance( )
    {
      // A fresh state with isSolving set also makes ResetSolveState a no-op until _state.End runs.
      _state = new SolveState( isSolving: true );

      // Any (non-script) parameter errors?
      bool hasInputError = default;
      // Script variable parameters report through HasErrors and any other parameter through its
      // error-level runtime messages; one error sets ParamError, which makes SolveInstance skip
      // every iteration.
      foreach ( IGH_Param param in Params.Input )
      {
        switch ( param )
        {
          case ScriptVariableParam p:
            hasInputError |= p.HasErrors;
            break;

          default:
            hasInputError |= ( param as IGH_ActiveObject ).RuntimeMessages( GH_RuntimeMessageLevel.Error ).Any( );
            break;
        }
      }

      if ( hasInputError )
        _state.ErrorFlags |= ErrorFlags.ParamError;

      // Input params
      if ( UsingScriptInputParam )
      {
        UpdateParamConverters( LanguageSpec.Any );

        var context = Context.PrepareContext( new RunContext( false, false ) );

        ScriptParamSet inputs, outputs;
        // inputs holds the component's inputs plus the document and environment parameters, so
        // built scripts see those too.
        PrepareParams( out inputs, out outputs );

        foreach ( RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script script in GetInputScripts( ) )
        {
          // A script that already has code is only checked against the component's parameters; one
          // without code is cached from m_baseUri, given the parameter sets, and built, and a
          // failed build sets BeforeSolve, which stops all iterations.
          if ( script.HasCode )
            EnsureParamTypes( script.GetCode( ), inputs, outputs );

          else if ( script.TryCacheCode( m_baseUri, out var code, out var diagnosis ) )
          {
            code.Inputs.Set( inputs );
            code.Outputs.Set( outputs );

            if ( !script.TryBuild( context, out diagnosis ) )
            {
              AddDiagnosisError( context, diagnosis );
              _state.ErrorFlags |= ErrorFlags.BeforeSolve;
            }
          }

          else
            AddDiagnosisError( context, diagnosis );
        }
      }

      // Self container
      else if ( Context.HasScript )
      {
        // If no execution group can be opened, HasExecGroup stays false, so AfterSolveInstance
        // will not try to end one.
        if ( !Context.TryBeginExec( new RhinoCodePlatform.Rhino3D.Languages.GH1.Contexts.Grasshopper1ContextIdentity( ), out RunGroup group, out RunContext context, out _ ) )
        {
          _state.ErrorFlags |= ErrorFlags.BeforeSolve;
          return;
        }

        context.CachePolicy = CachePolicy.Never;

        _state.HasExecGroup = true;
        _state.ExecGroup = group;
        _state.ExecCtx = context;

        // Execute BeforeRunScript, if code and instance available
        if ( Context.TryGetCode( out Code code ) && GetInstanceInfo( code, context ).HasInstance )
        {
          if ( Context.Script.TryGetInstance( out object instance ) )
          {
            _state.HasInstance = true;
            _state.InstanceCode = code;
            _state.InstanceObj = instance;

            // Renaming to "Before Run" with -1 separates this call from the per-iteration names,
            // which start at 0, and from "After Run" at int.MaxValue.
            if ( _state.ExecCtx.BuildKind != 0 )
              _state.ExecCtx.Rename( new RhinoCodePlatform.Rhino3D.Languages.GH1.Contexts.Grasshopper1ContextIdentity( "Before Run", -1 ) );

            // BeforeRunScript is bound at run time through dynamic; its success flag and output
            // are discarded.
            Context.TryExecCode( ( ) => ( ( dynamic ) _state.InstanceObj ).BeforeRunScript( ), _state.InstanceCode, _state.ExecCtx, out _, out _ );
          }

          // Instance is not available, probably error building?
          else
          {
            _state.ErrorFlags |= ErrorFlags.BeforeSolve;
            AddRuntimeMessage( GH_RuntimeMessageLevel.Error, "Error getting GH_ScriptInstance instance" );
          }
        }
      }

      // No available container
      else
      {
        _state.ErrorFlags |= ErrorFlags.BeforeSolve;
        // Neither a script input nor an own script exists, so BeforeSolve blocks every iteration.
        AddRuntimeMessage( GH_RuntimeMessageLevel.Warning, "No script to execute. Choose a language from component menu." );
      }
    }

    protected override void SolveInstance( IGH_DataAccess da )
    {
      // When skipping, iteration 0 still receives the before-solve error text as output so the
      // failure is visible.
      if ( ScriptContext.IsDebugStopped || _state.ErrorFlags.HasFlag( ErrorFlags.ParamError ) || _state.ErrorFlags.HasFlag( ErrorFlags.BeforeSolve ) )
      {
        ResetStreams( da );
        ReportBeforeSolveErrors( da );
        return;
      }

      // Using param inputs. configure context param and don't use BeforeRun/AfterRun
      if ( UsingScriptInputParam )
      {
        var param = new ScriptType( );

        int index = GetInputScriptParamIndex( );
        // An iteration with no script item or no code on it produces nothing and reports nothing.
        if ( da.GetData( index, ref param ) && param.Value.TryGetCode( out Code code ) )
        {
          ExecCode( da, code, Context.PrepareContext( code, new RunContext( false, false ) ) );
          return;
        }

        return;
      }

      // Using self container

      // Update iteration guess for incremental names
      if ( _state.ExecCtx.BuildKind != 0 )
      {
        // The iteration count is estimated once at iteration 0 and reused; each iteration is then
        // named by its index and that estimate.
        if ( da.Iteration == 0 ) _state.IterGuess = RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Extensions_Component.IterationGuesstimate( this );
        _state.ExecCtx.Rename( new RhinoCodePlatform.Rhino3D.Languages.GH1.Contexts.Grasshopper1ContextIdentity( da.Iteration, _state.IterGuess ) );
      }

      if ( _state.HasInstance )
      {
        // Execute RunScript
        SetInputs( da, _state.ExecCtx );
        // ResetStreams leaves iteration 0 alone, so its output also holds whatever BeforeRunScript
        // printed.
        ResetStreams( da );

        bool success = Context.TryExecCode(
            ( ) => RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.RunScript( _state.ExecCtx, _state.InstanceCode, ( dynamic ) _state.InstanceObj, this, da ),
            _state.InstanceCode, _state.ExecCtx, out string output, out _ );

        PostSolve( success, da, _state.ExecCtx, output, _state.InstanceCode );
      }

      // No instance? Irrecoverable error, don't execute
      else
      {
        // Without an instance the whole code runs once per iteration through ExecCode, with no
        // BeforeRunScript or AfterRunScript.
        if ( Context.TryGetCode( out Code code ) )
          ExecCode( da, code, _state.ExecCtx );

      }
    }

    protected override void AfterSolveInstance( )
    {
      // Error Handling
      if ( !UsingScriptInputParam )
      {
        // Before solving error
        if ( _state.ErrorFlags.HasFlag( ErrorFlags.BeforeSolve ) )
        {
          if ( _state.HasExecGroup ) Context.EndExec( _state.ExecGroup, _state.ExecCtx );
        }

        // Solved
        else if ( _state.HasInstance )
        {
          // Execute AfterRunScript
          if ( _state.ExecCtx.BuildKind != 0 )
            _state.ExecCtx.Rename( new RhinoCodePlatform.Rhino3D.Languages.GH1.Contexts.Grasshopper1ContextIdentity( "After Run", int.MaxValue ) );

          // The streams are cleared first so the appended output holds only what AfterRunScript
          // printed.
          ResetStreams( );
          // Even when debugging has stopped and AfterRunScript is skipped, the group is still
          // ended below.
          if ( !ScriptContext.IsDebugStopped )
          {
            Context.TryExecCode(
                ( ) => ( ( dynamic ) _state.InstanceObj ).AfterRunScript( ),
                _state.InstanceCode, _state.ExecCtx, out string output, out _ );

            AppendStandardOutput( output );
          }

          Context.EndExec( _state.ExecGroup, _state.ExecCtx );
        }

        else Context.EndExec( _state.ExecGroup, _state.ExecCtx );
      }

      _state.End( );
    }

    RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.ScriptInstanceInfo GetInstanceInfo( Code code, RunContext context )
    {
      // A storage state on the context supplies the text to inspect; otherwise the code's own text
      // is used.
      string text = context.StorageState is null ? ( string ) code.Text : code.Serializer.Read( context.StorageState, code ).Text;

      return RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.GetInstanceInfo( code, text, RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.ScriptInstanceInfo.Empty );
    }

    /// <summary>
    /// Same order as the instance path: set inputs, clear streams after iteration 0, run, then
    /// publish results.
    /// </summary>
    void ExecCode( IGH_DataAccess da, Code code, RunContext context )
    {
      SetInputs( da, context );
      ResetStreams( da );

      bool success = Context.TryExecCode( code, context, out string codeOut, out _ );

      PostSolve( success, da, context, codeOut, code );
    }

    void ResetSolveState( )
    {
      // Clearing is refused during a solve, because Before, Solve and AfterSolveInstance depend on
      // _state.
      if ( _state.IsSolving )
        return;
      _state = SolveState.Empty;
    }

    void ResetStreams( IGH_DataAccess da )
    {
      // Only later iterations clear the streams; at iteration 0 earlier output is kept. A null
      // ExecCtx, as in script-input mode, makes this a no-op.
      if ( da.Iteration > 0 )
        ResetStreams( _state.ExecCtx );
    }

    void ResetStreams( )
    {
      ResetStreams( _state.ExecCtx );
    }

    void ResetStreams( RunContext context )
    {
      // Only streams that are RunContextStream instances are reset; others are left as they are.
      if ( context is null )
        return;

      ( context.OutputStream as RunContextStream )?.Reset( );
      ( context.ErrorStream as RunContextStream )?.Reset( );
    }

    void ReportBeforeSolveErrors( IGH_DataAccess da )
    {
      // Only BeforeSolve errors are echoed, not ParamError, and only once; the messages are joined
      // without separators.
      if ( da.Iteration == 0 && _state.ErrorFlags.HasFlag( ErrorFlags.BeforeSolve ) )
      {
        var builder = new StringBuilder( );
        foreach ( string message in RuntimeMessages( GH_RuntimeMessageLevel.Error ) )
          builder.Append( message );
        SetStandardOutput( da, builder.ToString( ), false );
      }
    }

    void PreBuild( BuildKind kind )
    {
      // Like the script-input branch of BeforeSolveInstance, but every script is re-cached and
      // built with the given kind, and failures set no state flags.
      RunContext context = Context.PrepareContext( kind );

      // Param input set
      if ( UsingScriptInputParam )
      {
        PrepareParams( out ScriptParamSet inputs, out ScriptParamSet outputs );

        foreach ( RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script script in GetInputScripts( ) )
        {
          if ( script.TryCacheCode( m_baseUri, out Code code, out var diagnosis ) )
          {
            code.Inputs.Set( inputs );
            code.Outputs.Set( outputs );

            if ( !script.TryBuild( context, out diagnosis ) )
              AddDiagnosisError( context, diagnosis );
          }
          else
            AddDiagnosisError( context, diagnosis );
        }
      }

      // self container
      else if ( Context.HasScript )
        Context.TryBuildCode( context, out _ );
    }

    /// <summary>
    /// Outputs are written only on success; a failure sets the Solve flag and passes false to
    /// SetStandardOutput, while success passes null.
    /// </summary>
    void PostSolve( bool success, IGH_DataAccess da, RunContext context, string codeOut, Code code )
    {
      // Success?
      if ( !success ) _state.ErrorFlags |= ErrorFlags.Solve;

      // Sets view for params table
      SetScriptOutput( da, code );

      // Puts standard and error output
      SetStandardOutput( da, codeOut, success ? null : false );

      // Sets script output
      if ( success ) SetOutputs( context, da );
    }

    IEnumerable<RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script> GetInputScripts( )
    {
      // Items in the script input that are not ScriptType values are dropped; other data
      // structures yield no scripts.
      if ( Params.Input[ GetInputScriptParamIndex( ) ].VolatileData is GH_Structure<ScriptType> data )
      {
        foreach ( var script in data.OfType<ScriptType>( ).Select( st => st.Value ) )
          yield return script;
      }
    }

    void PrepareParams( out ScriptParamSet inputs, out ScriptParamSet outputs )
    {
      inputs = GetInputParams( );
      inputs.Add( RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.DocumentParam );
      inputs.Add( RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.EnvironParam );

      outputs = GetOutputParams( );
    }

    /// <summary>
    /// Only warnings are raised; nothing stops the build. Example: a script input typed as object
    /// accepts a component input of any type, but a component input typed as object does not match
    /// a script input typed as a narrower type.
    /// </summary>
    void EnsureParamTypes( Code code, ScriptParamSet inputs, ScriptParamSet outputs )
    {
      if ( code.Inputs.Any( ) )
      {
        var inPNames = inputs.Select( p => p.Name );
        foreach ( var p in code.Inputs.OfType<RhinoCodePlatform.GH.ScriptParam>( ) )
        {
          if ( p.IsHidden )
            continue;

          if ( inPNames.Contains( p.Name ) )
          {
            // The result of TryGet can be ignored because the name was just found in inputs.
            inputs.TryGet( p.Name, out var par );
            if ( !p.ValueType.Type.IsAssignableFrom( par.ValueType.Type ) )
            {
              AddRuntimeMessage( GH_RuntimeMessageLevel.Warning,
                $"Input parameter \"{p.Name}\" (\"{par.ValueType.Name}\") is not compatible with input \"{p.Name}\" (\"{p.ValueType.Name}\") of script \"{code.Title}\"" );
            }
          }
          else AddRuntimeMessage( GH_RuntimeMessageLevel.Warning, $"Script \"{code.Title}\" requires input \"{p.Name}\" (\"{p.ValueType.Name}\") that is not defined on this component" );
        }
      }
      if ( code.Outputs.Any( ) )
      {
        var outPNames = outputs.Select( p => p.Name );
        foreach ( var p in code.Outputs.OfType<RhinoCodePlatform.GH.ScriptParam>( ) )
        {
          if ( p.IsHidden )
            continue;

          // Component outputs that the script does not provide are not reported; only script
          // outputs missing on the component are.
          if ( !outPNames.Contains( p.Name ) )
          {
            AddRuntimeMessage( GH_RuntimeMessageLevel.Warning,
              $"Script \"{code.Title}\" provides output \"{p.Name}\" (\"{p.ValueType.Name}\") that is not defined on this component" );
          }
        }
      }
    }


    #endregion
  }
}
