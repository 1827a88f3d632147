// The linked files of 001 src/GH/ (the script storage and stream of the middle generation, the copies built) name
// System and this part's Script without using lines; this part's files name the linked ScriptStorage.
global using System;
global using RhinoCodePlatform.GH;
global using RhinoCodePlatform.Rhino3D.GH;
