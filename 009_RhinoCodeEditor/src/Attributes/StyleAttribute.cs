/*
 * Marks a class with a style identifier string; one per class, not inherited by subclasses.
 */
namespace RhinoCodeEditor.Attributes
{
  using System;

  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  sealed class StyleAttribute : Attribute
  {
    public StyleAttribute(string styleId) =>
      StyleId = styleId;

    public string StyleId { get; }
  }
}
