/*
 * Checks when a project path to a Grasshopper file produces a diagnosis. A missing absolute file
 * gives exactly one warning, while an existing file, a relative uri and a rhinocode uri give none
 * and leave the diagnosis null.
 */
using System;
using System.IO;
using Rhino.Runtime.Code.Diagnostics;
using RhinoCodePlatform.Projects;
using Xunit;

namespace Projects.Tests
{
  public class ProjectPathTests
  {
    [Fact]
    public void MissingFileIsReportedAsWarning()
    {
      // A random file name in the temp folder, so the file does not exist.
      var path = new Rhino3DProjectPath(Guid.NewGuid(), new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gh")));

      Assert.True(path.TryDiagnose(out Diagnosis diagnosis));
      Diagnostic d = Assert.Single(diagnosis);
      Assert.Equal(DiagnosticSeverity.Warning, d.Severity);
      Assert.Equal("Grasshopper file is missing", d.Message);
    }

    [Theory]
    [InlineData("existing")]
    [InlineData("relative.gh")]
    [InlineData("rhinocode:///commands/a.gh")]
    public void ExistingUnverifiableAndRuntimeUrisGiveNoDiagnosis(string kind)
    {
      // GetTempFileName creates an empty file, so the "existing" case points at a real file. Other
      // kinds are parsed as relative or runtime uris.
      Uri uri = kind == "existing" ? new Uri(Path.GetTempFileName()) : new Uri(kind, UriKind.RelativeOrAbsolute);
      var path = new Rhino3DProjectPath(Guid.NewGuid(), uri);

      Assert.False(path.TryDiagnose(out Diagnosis diagnosis));
      Assert.Null(diagnosis);
    }
  }
}
