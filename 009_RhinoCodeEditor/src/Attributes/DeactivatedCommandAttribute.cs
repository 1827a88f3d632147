/*
 * Marker attribute: a command class carrying it starts locked and disabled.
 */
namespace RhinoCodeEditor.Attributes;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
sealed class DeactivatedCommandAttribute : Attribute 
{

  public DeactivatedCommandAttribute()
  {  
  }

}
