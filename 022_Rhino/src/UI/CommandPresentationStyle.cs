/*
 * Internal enum with three mutually exclusive values, used singly.
 */
using System.Diagnostics.CodeAnalysis;

namespace Rhino.UI
{
    /// <summary>
    /// Silences the analyzer's suggestion to mark this as a Flags enum.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    internal enum CommandPresentationStyle
    {
        Search,

        SideBar,

        History,
    }
}
