using System;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Projects;

/// <summary>
/// Delegate used to propagate the code changes to the UI.
/// </summary>
public delegate void Rhino3DProjectCodeChangedHandler(Guid id);
