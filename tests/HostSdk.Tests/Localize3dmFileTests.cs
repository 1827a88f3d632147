/*
 * Builds an English .3dm model and an XML translation table in a per-test temp folder, runs
 * Localize3dmFile, and checks the output it writes under "out". The tests cover translation from
 * the table, what a missing table or model does, and when the output is rebuilt. The output's
 * rebuild depends on the last-write times of the two inputs against the output. Dispose deletes
 * the folder together with the output.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace HostSdk.Tests
{
  public class Localize3dmFileTests : IDisposable
  {
    /// <summary>
    /// This same id is written both on the text object and in the table's Object entry, which ties
    /// the translation to that object.
    /// </summary>
    static readonly Guid TextId = new Guid("0f0e0d0c-0b0a-0908-0706-050403020100");
    readonly string m_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public Localize3dmFileTests()
    {
      Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
      Directory.Delete(m_folder, true);
    }

    string English => Path.Combine(m_folder, "Model.3dm");
    string Xml => Path.Combine(m_folder, "Model.xml");
    /// <summary>
    /// The file name comes from the table's Filename Localized value, not from the English model's
    /// name.
    /// </summary>
    string Output => Path.Combine(m_folder, "out", "Modell.3dm");

    void WriteInputs()
    {
      var model = new File3dm();
      model.AllLayers.Add(new Layer { Name = "Walls" });
      model.AllLayers.Add(new Layer { Name = "Architect's" });
      // This layer has no row in the table, so its English name is kept.
      model.AllLayers.Add(new Layer { Name = "Untranslated" });
      // The linetype and the plug-in data give the test something to find removed in the output.
      model.AllLinetypes.Add(new Linetype { Name = "Dashed" });
      model.Views.Add(new ViewInfo { Name = "Top" });
      model.Objects.Add(new File3dmObject(TextId, "", new TextEntity { PlainText = "Hello" }));
      model.PlugInData.Add(new File3dmPlugInData(Guid.NewGuid()));
      model.Notes.Notes = "Notes";
      model.Write(English, new File3dmWriteOptions { Version = 7 });
      // the localizer escapes ' in a name as &apos; in its query, so the table holds that text
      File.WriteAllText(Xml,
        "<RhinoModel><Filename Localized='Modell.3dm'/>" +
        "<Layers><Layer English='Walls' Localized='Wände'/><Layer English='Architect&amp;apos;s' Localized='Architekt'/></Layers>" +
        "<Viewports><Viewport English='Top' Localized='Oben'/></Viewports>" +
        "<Objects><Object ID='" + TextId + "'><Text Localized='Hallo'/></Object></Objects>" +
        "<Notes>Notizen</Notes></RhinoModel>");
    }

    Localize3dmFile Localizer(bool deleteLinetypes = false)
    {
      // Every test writes into the same "out" folder. Linetypes are kept unless the caller asks
      // for them to be deleted.
      return new Localize3dmFile { English3dmFile = English, XmlFile = Xml, OutputDirectory = Path.Combine(m_folder, "out"), SuppressWarnings = true, DeleteLinetypes = deleteLinetypes };
    }

    [Fact]
    public void LocalizesModelFromTable()
    {
      WriteInputs();
      Assert.True(Localizer(deleteLinetypes: true).Execute());

      var localized = File3dm.Read(Output);
      // Layer order is kept. "Architect's" only matches because the table holds its escaped form.
      Assert.Equal(new[] { "Wände", "Architekt", "Untranslated" }, localized.AllLayers.Select(l => l.Name));
      Assert.Equal("Oben", localized.Views.Single().Name);
      Assert.Equal("Hallo", ((TextEntity)localized.Objects.Single().Geometry).PlainText);
      Assert.Equal("Notizen", localized.Notes.Notes);
      Assert.Equal(0, localized.AllLinetypes.Count);
      // The plug-in data written by WriteInputs is absent from the output.
      Assert.Equal(0, localized.PlugInData.Count);
    }

    [Theory]
    [InlineData(false, true, true)]   // missing table: skipped, not a failure
    [InlineData(true, false, false)]  // missing model: failure
    public void MissingInputs(bool haveXml, bool haveModel, bool expected)
    {
      WriteInputs();
      if (!haveXml)
        File.Delete(Xml);
      if (!haveModel)
        File.Delete(English);
      Assert.Equal(expected, Localizer().Execute());
      // Neither case writes an output: a missing table is skipped and reported as success, and a
      // missing model is a failure.
      Assert.False(File.Exists(Output));
    }

    [Theory]
    [InlineData(1, false)]   // output newer than both inputs: left as it is
    [InlineData(-1, true)]   // table changed after the output: written again
    public void OutputRebuiltOnlyWhenAnInputIsNewer(int outputAgeHours, bool rewritten)
    {
      WriteInputs();
      Directory.CreateDirectory(Path.GetDirectoryName(Output));
      // A stale output with known text, so the test can tell whether it was written again.
      File.WriteAllText(Output, "old");
      var now = DateTime.Now;
      File.SetLastWriteTime(English, now.AddHours(-2));
      // With 1, the table is 1 hour old, the model 2 hours old and the output just written, so the
      // output is newest and left alone. With -1, the table is 1 hour in the future, newer than
      // the output, so the output is rebuilt.
      File.SetLastWriteTime(Xml, now.AddHours(-outputAgeHours));
      File.SetLastWriteTime(Output, now);

      Assert.True(Localizer().Execute());
      // A rebuilt output is a real model, so its text is no longer "old".
      Assert.Equal(rewritten, File.ReadAllText(Output) != "old");
    }
  }
}
