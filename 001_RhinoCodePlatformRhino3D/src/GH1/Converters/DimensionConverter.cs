using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Dimension to .NET
/// </summary>
public sealed class DimensionConverter : GenericHintWrapper<Grasshopper.Kernel.Parameters.Hints.GH_DimensionHint, Grasshopper.Rhinoceros.Annotations.Params.Param_LinearDimension, Rhino.Geometry.Dimension>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DimensionConverter"/> class.
	/// </summary>
	public DimensionConverter()
		: base("Rhino.Annotations",             // category
			   default(System.Guid),            // Guid
			   null,                            // sub category
			   "rhino",                         // Package Id
			   "Param_Dimension_16x16")         // Override the 24x24 icon
	{
	}
}
