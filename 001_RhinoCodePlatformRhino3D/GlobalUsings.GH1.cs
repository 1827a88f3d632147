// The node-editor model (src/Languages/GH1/**, src/GH1/**): the using lines its files miss. Left out of the build with those folders (see the project file).
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using Rhino.Runtime.Code.Execution;
// The node-editor language reads paths as uris with the runtime's string helper (Rhino.Runtime.Code.Text); the storage sites, which import Rhino.Runtime.Code.Identity and Rhino.Runtime.InProcess for it, take it from here too.
global using Rhino.Runtime.Code.Text;
// The older GH1/ folder keeps the only copies of most converters and constraints; the current Languages/GH1/ names them without importing their namespaces.
global using RhinoCodePlatform.Rhino3D.GH1;
global using RhinoCodePlatform.Rhino3D.GH1.Converters;
global using RhinoCodePlatform.Rhino3D.GH1.Params;
global using RhinoCodePlatform.Rhino3D.GH1.Legacy;
global using RhinoCodePlatform.Rhino3D.Languages.GH1.Attributes;
global using RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;
global using RhinoCodePlatform.Rhino3D.Languages.GH1.Constraints;
global using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;
global using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;
// GH1/Converters/GeometryConverters.cs holds older copies of these two converters; Languages/GH1/Converters/Wrappers.cs holds the current ones.
global using PlaneConverter = RhinoCodePlatform.Rhino3D.Languages.GH1.Converters.PlaneConverter;
global using Point3dConverter = RhinoCodePlatform.Rhino3D.Languages.GH1.Converters.Point3dConverter;
// The converters name the system complex number; the node editor has a Complex type of its own in Grasshopper.Kernel.Types.
global using Complex = System.Numerics.Complex;
// Files that import System.Numerics (for the complex number) and Rhino.Geometry mean the host's plane.
global using Plane = Rhino.Geometry.Plane;
global using StorableSerializerContext = Rhino.Runtime.Code.Projects.StorableSerializerContext;
// The script model and its contracts live in part 021 (RhinoCodePlatform.GH); files import RhinoCodePlatform.GH.Context (part 016, which references this part) for some of them.
global using ScriptParam = RhinoCodePlatform.GH.ScriptParam;
global using IScriptAttribute = RhinoCodePlatform.GH.IScriptAttribute;
global using IScriptObject = RhinoCodePlatform.GH.IScriptObject;
global using IScriptCommand = RhinoCodePlatform.GH.IScriptCommand;
// The script components' restore reporter (src/GH/ScriptRestoreProgressReporter.cs) sits in the middle generation's namespace.
global using ScriptRestoreProgressReporter = RhinoCodePlatform.Rhino3D.GH.ScriptRestoreProgressReporter;
global using ContextualComponents = Grasshopper.Kernel.ContextualComponents;
// The canvas attributes name the node editor's font server (Grasshopper.GUI) without importing its namespace.
global using GH_FontServer = Grasshopper.GUI.GH_FontServer;
// Imported by the files, holding nothing they use.
namespace Grasshopper.Rhinoceros.Annotations.Params { }
namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Languages { }
namespace RhinoCodePlatform.GH.Context { }
namespace Rhino.Runtime.InProcess { }
