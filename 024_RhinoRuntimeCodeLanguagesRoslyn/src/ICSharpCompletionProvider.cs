using Rhino.Runtime.Code.Languages;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
    /// <summary>
    /// Provide C# Completion API to outside
    /// </summary>
    public interface ICSharpCompletionProvider
    {
        /// <summary>
        /// Add an assembly name as cross-assembly namespace import.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool AddAssembly(string name);

        /// <summary>
        /// Remove an assembly name as cross-assembly namespace import.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool RemoveAssembly(string name);

        /// <summary>
        /// Get possible completions collection
        /// </summary>
        /// <param name="code"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        Task<IEnumerable<CompletionInfo>> GetCompletionItemsAsync(string code, int position, bool includeSnippets);

        /// <summary>
        /// Get signature hint
        /// </summary>
        /// <param name="code"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        Task<IEnumerable<SignatureInfo>> GetSignatureItems(string code, int position);

        /// <summary>
        /// Get hover information.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        Task<IEnumerable<HoverInfo>> GetHoverInfosAsync(string code, int position);
    }
}
