using Rhino.Runtime.Code.Languages;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
    /// <summary>
    /// Provides an additional interface to support explicit trigger capabilities.
    /// </summary>
    public interface ICSharpExplicitCompletion
    {
        /// <summary>
        /// Get possible completions collection
        /// </summary>
        /// <param name="code"></param>
        /// <param name="position"></param>
        /// <param name="beforeTyping">
        /// A trigger type as request has been made before user has typed a particular position
        /// This usually means there is
        /// a (.) character inserted after position, or code inclines to members if stopped at the position
        /// such as inside parentheses ().
        /// </param>
        /// <returns></returns>
        Task<IEnumerable<CompletionInfo>> GetCompletionItemsAsync(string code, int position, bool includeSnippets, bool isExplicit, bool beforeTyping = false);
    }
}
