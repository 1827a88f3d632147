using Rhino.Runtime.Code.Languages;

using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
    /// <summary>
    /// C# specific on-demand completion service.
    /// </summary>
    public interface ICSharpCompletionResolver
    {
        /// <summary>
        /// Resolve a completion from a given position. The original completion must be retrieved by calling GetCompletionItemsAsync method.
        /// Resolved completion will add descriptions, insert text etc. completion details.
        /// This is an performance optimized behavior for LSP Protocol.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="position"></param>
        /// <param name="completion"></param>
        /// <returns></returns>
        Task<CompletionInfo> ResolveCompletionAsync(string code, int position, CompletionInfo completion);
    }
}
