// The runtime's Python module types (ProxyPython's bases) sit in its Python language namespace.
global using Rhino.Runtime.Code.Languages.PythonNet;
// Rhino3DProject.cs, Rhino3DProjectIdentity.cs and others use System types without importing System.
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
// Rhino3DProject.cs and the builder read paths and texts as uris (ToUri) and folders (ToDirectoryPath) without importing the runtime's text helpers.
global using Rhino.Runtime.Code.Text;
