// The using lines the part's files leave to the project.
global using ScriptComponents.Properties;
// The editor's wrap mode: the files also import System.Drawing.Drawing2D, whose WrapMode has no Word.
global using WrapMode = Ed.Eto.WrapMode;

// Namespaces the files import but use nothing of: the node editor's Kernel.Special and Documentation.
namespace Grasshopper.Kernel.Special { }
namespace Grasshopper.Documentation { }
