// Stands in for the node editor assembly's attributes: the script component library overrides its protected internal members.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ScriptComponents")]
