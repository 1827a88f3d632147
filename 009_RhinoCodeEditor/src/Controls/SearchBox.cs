/*
 * Handler type raised by a SearchBox; it receives the box and its search term.
 */
using Eto.GameDevelopment;
using Rhino.Runtime.Code.Editing.Search;
using RhinoCodeEditor.Editor.Actions;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

delegate void SearchBoxHandler(SearchBox box, string term);
