/*
 * Supplies the fixed metadata Grasshopper reads to describe this component library; each property
 * returns a constant or an embedded resource rather than computing anything.
 */
using System;
using Grasshopper.Kernel;

public class XFormComponentsInfo : GH_AssemblyInfo
{
  public override string Description => "Provides components for transformation and deformation operations";
  public override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.TransformComponentsLibrary;
  public override GH_LibraryLicense License => GH_LibraryLicense.supplied;
  public override string Name => "Transform Components";
  public override string Version => "1.0.0.0";
  /// <summary>
  /// Each read builds a new Guid, but always from the same literal, so the library's identity stays
  /// constant.
  /// </summary>
  public override Guid Id => new Guid("{AC1AF2EC-B5E5-4188-92C2-7ECCCE783090}");
  public override string AuthorName => "Example Design Software";
  public override string AuthorContact => "http://www.transform-tools.example";
}
