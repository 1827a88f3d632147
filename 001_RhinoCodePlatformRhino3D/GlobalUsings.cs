// The runtime's target runtime, not Mono.Cecil's enum of the same name (EditorLibraryLoader imports both namespaces).
global using TargetRuntime = Rhino.Runtime.Code.TargetRuntime;
// Python3Script sets a language's search paths through the runtime's environments.
global using Rhino.Runtime.Code.Environments;
// The runtime stand-in keeps its file storage site out of Storage.Local, which the editor part (with a FileStorageSite of its own) imports everywhere.
global using FileStorageSite = Rhino.Runtime.Code.Storage.FileSites.FileStorageSite;
// TelteRaPython2Code throws the runtime's CompileException, which the runtime keeps in Rhino.Runtime.Code.Diagnostics.
global using CompileException = Rhino.Runtime.Code.Diagnostics.CompileException;
// The project server imports Rhino.Runtime.Code and Rhino.Commands: its Result is the command result.
global using Result = Rhino.Commands.Result;
// Rhino3DPlatform names the host's Rhino.ApplicationSettings namespace as ApplicationSettings (importing only Rhino).
global using ApplicationSettings = Rhino.ApplicationSettings;
// The editable component source hears its storage's changes; the runtime keeps their arguments in Rhino.Runtime.Code.Storage.Local.
global using StorageChangedEventArgs = Rhino.Runtime.Code.Storage.Local.StorageChangedEventArgs;
// Storages/EtoFileStorageSite.cs (and Markdown) import the runtime's Rhino.Runtime.Code.Extensions, from which they use nothing; the runtime stand-in has no type there.
namespace Rhino.Runtime.Code.Extensions { }
