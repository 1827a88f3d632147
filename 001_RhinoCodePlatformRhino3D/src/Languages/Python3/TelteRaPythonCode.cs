/*
 * Runs CPython 3 code with a Grasshopper switch of scriptcontext. Around a Grasshopper run group,
 * or around a lone run that has a ghdoc input, scriptcontext.id is set to 2 and doc to ghdoc. The
 * end step does not restore earlier values; it sets id to 0 and doc to None. Unless
 * ResetEscapeOnBegin is cleared, each begin also resets the host's escape state.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.PythonNet;

using RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;


namespace RhinoCodePlatform.Rhino3D.Languages.Python3
{
    internal sealed class TelteRaPythonCode : CPythonCode
    {
        public TelteRaPythonCode(ILanguage lang) : base(lang, "#! python 3\n", false) { }

        public bool ResetEscapeOnBegin { get; set; } = true;

        private static readonly string s_beginGHContext =
            "\nimport scriptcontext\nscriptcontext.id = 2\nscriptcontext.doc = ghdoc\n";
        private static readonly string s_endGHContext =
            "\nscriptcontext.id = 0\nscriptcontext.doc = None\n";

        protected override void BeginRunGroup(RunGroup runGroup)
        {
            base.BeginRunGroup(runGroup);

            if (runGroup is IGrasshopperRunGroup ighrg)
            {
                if (GetScope() is object scope)
                {
                    // The scope is used only while the GIL is held. ghdoc is stored first because
                    // the begin snippet reads it.
                    using (GIL())
                    {
                        ((dynamic)scope).Set("ghdoc", ighrg.ProxyDocument);
                        RunInScope(scope, s_beginGHContext);
                    }
                }
            }

            if (ResetEscapeOnBegin)
                TelteRaPythonHost.ResetEscape();
        }

        protected override void EndRunGroup(RunGroup runGroup)
        {
            if (runGroup is IGrasshopperRunGroup)
            {
                if (GetScope() is object scope)
                {
                    using (GIL())
                    {
                        RunInScope(scope, s_endGHContext);
                    }
                }
            }

            base.EndRunGroup(runGroup);
        }

        protected override void BeginRun(RunContext context, object scope)
        {
            base.BeginRun(context, scope);

            // Skipped inside a group, where BeginRunGroup has already made the switch and
            // EndRunGroup will undo it.
            if (!m_inRunGroup && context.Inputs.Contains("ghdoc"))
                RunInScope(scope, s_beginGHContext);

            if (ResetEscapeOnBegin)
                TelteRaPythonHost.ResetEscape();
        }

        protected override void EndRun(RunContext context, object scope)
        {
            if (!m_inRunGroup && context.Inputs.Contains("ghdoc"))
                RunInScope(scope, s_endGHContext);

            base.EndRun(context, scope);
        }
    }
}
