global using RhinoCodeEditor;
