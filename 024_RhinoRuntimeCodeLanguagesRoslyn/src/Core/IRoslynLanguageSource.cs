/*
 * Declares the editor-support contract for a Roslyn compilation unit: a BeginSupport and
 * EndSupport pair, plus diagnostics and position-based hovers, completions and signatures, each
 * taking a request and its own options type.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;

using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
    /// <summary>
    /// Programmatic support for a Roslyn-based compilation unit.
    /// </summary>
    internal interface IRoslynLanguageSource
    {
        /// <summary>
        /// BeginSupport and EndSupport take no arguments and return nothing, so implementations
        /// keep any support state themselves.
        /// </summary>
        void BeginSupport();

        void EndSupport();
        IEnumerable<Diagnostic> GetDiagnostics();
        IEnumerable<HoverInfo> GetHovers(SupportRequest request, int position, HoverOptions options);
        IEnumerable<CompletionInfo> GetCompletions(SupportRequest request, int position, CompleteOptions options);
        IEnumerable<SignatureInfo> GetSignatures(SupportRequest request, int position, CompleteSignatureOptions options);
    }
}
