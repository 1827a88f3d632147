/*
 * Runs IronPython 2 code so that Grasshopper runs see scriptcontext pointed at the Grasshopper
 * document and get the earlier state back afterwards. Two snippets compiled in the constructor
 * make the switch. The begin snippet saves scriptcontext.id and doc, then sets id to 2 and doc to
 * ghdoc, and the end snippet restores the saved pair. A run group applies them once around all its
 * runs, and a lone run applies them only when ghdoc is among its inputs.
 */
using System;

using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Languages.IronPython2;

using RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

namespace RhinoCodePlatform.Rhino3D.Languages.Python2
{
    internal sealed class TelteRaPython2Code : IronPythonCode
    {
        public TelteRaPython2Code(TelteRaPython2 lang) : base(lang, "#! python 2\n", false)
        {
            try
            {
                string beginGHContext = "\nimport scriptcontext\nscriptcontext._ghprev = (scriptcontext.id, scriptcontext.doc)\nscriptcontext.id = 2\n" +
                    "scriptcontext.doc = ghdoc\n";
                ScriptSource source = Runtime.ScriptEngine.CreateScriptSourceFromString(beginGHContext, SourceCodeKind.Statements);
                _beginGHContext = source.Compile();

                var endGHContext = "\nimport scriptcontext\nscriptcontext.id, scriptcontext.doc = scriptcontext._ghprev\n";
                source = Runtime.ScriptEngine.CreateScriptSourceFromString(endGHContext, SourceCodeKind.Statements);
                _endGHContext = source.Compile();
            }
            catch (Exception x)
            {
                // A failure compiling either snippet is rethrown as a CompileException with
                // diagnostic IPYC02 and the original message.
                throw new CompileException(new Rhino.Runtime.Code.Diagnostics.Diagnostic(
                    "IPYC02", Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity.Error, x.Message
                    ), x
                );
            }
        }

        public bool ResetEscapeOnBegin { get; set; } = true;

        private readonly CompiledCode _beginGHContext;
        private readonly CompiledCode _endGHContext;

        protected override void BeginRunGroup(RunGroup runGroup)
        {
            base.BeginRunGroup(runGroup);

            if (runGroup is IGrasshopperRunGroup ighrg)
            {
                if (_beginGHContext is not null && GetScope() is ScriptScope scope)
                {
                    // ghdoc is set in the scope before the begin snippet runs, because the snippet
                    // reads it.
                    scope.SetVariable("ghdoc", ighrg.ProxyDocument);
                    _beginGHContext.Execute(scope);
                }
            }


            if (ResetEscapeOnBegin)
                TelteRaPythonHost.ResetEscape();
        }

        protected override void EndRunGroup(RunGroup runGroup)
        {
            // Restores before base.EndRunGroup, the reverse of the order in BeginRunGroup.
            if (runGroup is IGrasshopperRunGroup)
            {
                if (_endGHContext is not null && GetScope() is ScriptScope scope)
                    _endGHContext.Execute(scope);
            }

            base.EndRunGroup(runGroup);
        }

        protected override void BeginRun(RunContext context, ScriptScope scope)
        {
            base.BeginRun(context, scope);

            // Skipped inside a group, which has already made the switch. Running it again would
            // save the Grasshopper values over the earlier ones in _ghprev.
            if (!m_inRunGroup)
            {
                if (context.Inputs.Contains("ghdoc") && _beginGHContext is not null)
                    _beginGHContext.Execute(scope);
            }

            if (ResetEscapeOnBegin)
                TelteRaPythonHost.ResetEscape();
        }

        protected override void EndRun(RunContext context, ScriptScope scope)
        {
            if (!m_inRunGroup)
            {
                if (context.Inputs.Contains("ghdoc") && _endGHContext is not null)
                    _endGHContext.Execute(scope);
            }

            base.EndRun(context, scope);
        }
    }
}
