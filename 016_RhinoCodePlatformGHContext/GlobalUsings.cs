// The linked files of 001 src/GH/ (namespace RhinoCodePlatform.Rhino3D.GH, the middle generation) name this part's ScriptContext
// and the script contracts of part 021 without using lines; this part's files name the script storage of that namespace (built
// in 021) and the linked reporter and commands; 021's three commands (namespace RhinoCodePlatform.GH.Commands) derive from the
// linked command bases and name the runtime's storage status and the editor's command arguments.
global using System;
global using System.Linq;
global using System.Threading.Tasks;
global using Rhino.Runtime.Code.Storage;
global using RhinoCodeEditor;
global using RhinoCodeEditor.Commands;
global using RhinoCodePlatform.GH;
global using RhinoCodePlatform.GH.Context;
global using RhinoCodePlatform.Rhino3D.GH;
global using RhinoCodePlatform.Rhino3D.GH.Commands;
