using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Annotation Base to .NET
/// </summary>
public sealed class AnnotationBaseConverter : GenericHintWrapper<Grasshopper.Kernel.Parameters.Hints.GH_AnnotationBaseHint, Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow, Rhino.Geometry.AnnotationBase>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="AnnotationBaseConverter"/> class.
	/// </summary>
	public AnnotationBaseConverter()
		: base("Rhino.Annotations",                // category
			   default(System.Guid),               // Guid
			   null,                               // sub category
			   "rhino")                            // Package Id
	{
	}
}
