/*
 * Defines the exception for a Python script that asks Grasshopper for an object type it cannot
 * create, with a message suggesting the Rhino document instead.
 */
namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;

public sealed class NotSupportedInGHException : NotSupportedException
{
  public NotSupportedInGHException()
    : base("This type of object is not supported in Grasshopper, so this Python script cannot create it. You might want to use 'scriptcontext.doc = Rhino.RhinoDoc.ActiveDoc' to use the Rhino doc, instead? If you do, remember to restore it: 'scriptcontext.doc = ghdoc'.")
  { }
}
