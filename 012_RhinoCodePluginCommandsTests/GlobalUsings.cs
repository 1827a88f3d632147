// Project-level names the part's files use without declaring: `Code.` for the scripting runtime's root namespace, `Url` for System.Uri, the runtime's library types, and `Command` for the host's command (not Eto's).
global using System;
global using Code = Rhino.Runtime.Code;
global using Url = System.Uri;
global using ILibrary = Rhino.Runtime.Code.ILibrary;
global using ILibraryPath = Rhino.Runtime.Code.ILibraryPath;
global using ILibraryFilter = Rhino.Runtime.Code.ILibraryFilter;
global using Command = Rhino.Commands.Command;
