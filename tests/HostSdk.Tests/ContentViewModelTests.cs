using System;
using System.Drawing;
using System.Linq;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI.Controls;
using Rhino.UI.Controls.BreadCrumbUI;
using Rhino.UI.Controls.DataSource;
using Rhino.UI.Controls.NewContentControlUI;
using Rhino.UI.Controls.ThumbnailUI;
using Xunit;

namespace HostSdk.Tests
{
  public class ContentViewModelTests
  {
    class Material : RenderMaterial { }
    class Texture : RenderTexture { }

    // The document's contents: Wood with the texture Grain in a slot, and Steel.
    readonly Material m_wood = new Material { Name = "Wood" };
    readonly Texture m_grain = new Texture { Name = "Grain" };
    readonly Material m_steel = new Material { Name = "Steel" };
    readonly RenderContentCollection m_all = new RenderContentCollection();
    readonly RenderContentCollection m_selection = new RenderContentCollection();

    public ContentViewModelTests()
    {
      m_wood.SetChild(m_grain, "bitmap");
      foreach (var c in new RenderContent[] { m_wood, m_grain, m_steel })
        m_all.Append(c);
    }

    // What the host does when it shows a content control: attaches the document's data providers.
    T Attach<T>(T vm) where T : InternalRdkViewModel
    {
      vm.SetData(ProviderIds.ContentDisplayCollection, m_all);
      vm.SetData(ProviderIds.ContentDatabase, m_all);
      vm.SetData(ProviderIds.ContentSelection, m_selection);
      vm.SetData(ProviderIds.ContentLookup, new RdkContentLookup(m_all));
      vm.SetData(ProviderIds.PreviewSettings, new PreviewSettings(Modes.List, Sizes.Medium, false, true));
      vm.SetData(ProviderIds.ContentEditorSettings, new ContentEditorSettings(Guid.NewGuid(), RenderContentKind.Material, ContentEditorSettings.Layouts.Grid));
      vm.SetData(ProviderIds.NewContentControlAssignBy, new NewContentControlAssignBy());
      return vm;
    }

    [Fact]
    public void ThumbnailListBuildsTreeAndDropsDeletedContents()
    {
      var vm = Attach(new RdkThumbnaillistViewModel());
      vm.DisplayData();
      Assert.Equal(new[] { "Wood", "Steel" }, vm.Collection.Select(t => t.Name));
      var grain = vm.Collection[0].Children.Single();
      Assert.Equal("Grain", grain.Name);

      // Steel is deleted from the document
      m_all.Clear();
      m_all.Append(m_wood);
      m_all.Append(m_grain);
      vm.DisplayData();
      Assert.Equal(new[] { "Wood" }, vm.Collection.Select(t => t.Name));

      // Grain is taken out of Wood's slot and deleted
      m_wood.SetChild(null, "bitmap");
      m_all.Clear();
      m_all.Append(m_wood);
      vm.DisplayData();
      Assert.Empty(vm.Collection[0].Children);
    }

    [Fact]
    public void ThumbnailEditsGoBackToTheDocument()
    {
      var vm = Attach(new RdkThumbnaillistViewModel());
      vm.DisplayData();
      vm.Collection[1].Name = "Stainless";
      vm.Collection[1].Tags = new[] { "metal", "", "shiny" }.ToList();
      Assert.Equal(("Stainless", "metal;shiny;"), (m_steel.Name, m_steel.Tags));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ThumbnailListMirrorsSelection(bool grainSelected)
    {
      var vm = Attach(new RdkThumbnaillistViewModel());
      vm.DisplayData();
      if (grainSelected)
        m_selection.Append(m_grain);
      vm.SelectData();

      var wood = vm.Collection[0];
      if (grainSelected)
      {
        // a selected child marks its top-level parent
        Assert.True(wood.Children[0].Selected);
        Assert.True(wood.ChildSelected);
        Assert.Equal(new[] { "Wood", "Grain" }, vm.SelectedCollection.Select(t => t.Name));
      }
      else
      {
        // nothing shown is selected: the first thumbnail is selected in the document
        Assert.True(wood.Selected);
        Assert.Equal(new[] { m_wood }, m_selection);
      }
    }

    [Fact]
    public void ThumbnailPreviewCacheFollowsRenderHashAndFinishedJobs()
    {
      var vm = Attach(new RdkThumbnaillistViewModel());
      vm.DisplayData();
      var wood = vm.Collection[0];
      var job = wood.Hash.PJS;
      Assert.Equal(m_wood.RenderHash, wood.Hash.Hash);

      // the renderer finishes the job: its image goes to the thumbnail that asked for it
      var image = new Bitmap(4, 4);
      vm.SetData(ProviderIds.ContentPreviewRendered, new ContentPreviewRendered(job, image));
      vm.Commit(ProviderIds.ContentPreviewRendered);
      Assert.Same(image, wood.Image);
      Assert.Same(wood, vm.PreivewInternalThumbData);

      // a render-relevant change asks again under the same job; no change asks nothing
      m_wood.SetParameter("color", "brown");
      vm.CreatePreviewImage(wood);
      Assert.Equal(m_wood.RenderHash, wood.Hash.Hash);
      Assert.Same(job, wood.Hash.PJS);
    }

    [Fact]
    public void BreadCrumbShowsSelectionAfterSelecting()
    {
      var vm = Attach(new RdkBreadCrumbViewModel());
      var contents = new RenderContentCollection();
      contents.Append(m_steel);
      contents.Append(m_grain);
      vm.SelectContents(contents);
      Assert.Equal(new[] { "Steel", "Grain" }, vm.Collection.Select(t => t.Name));
      Assert.Equal(2, vm.NmbOfSelected);
    }

    [Fact]
    public void NewContentControlListsSelectionAndDropDown()
    {
      var vm = Attach(new RdkNewContentCtrlViewModel());
      m_selection.Append(m_wood);
      vm.DisplayData();
      Assert.Equal(new[] { "Wood", "Grain" }, vm.Collection.Select(t => t.Name));
      Assert.Same(vm.Collection[0], vm.Collection[1].Parent);

      vm.DropDownChanged += (s, e) => { };
      vm.DisplayDropDownContents();
      Assert.Equal(new[] { "Wood", "Steel" }, vm.DropDownCollection.Select(t => t.Name));

      // a rebuild keeps one entry per child and leaves the selected list as it was
      vm.DisplayDropDownContents();
      Assert.Equal("Grain", vm.DropDownCollection[0].Children.Single().Name);
      Assert.Equal(new[] { "Wood", "Grain" }, vm.Collection.Select(t => t.Name));

      // picking a content in the drop-down assigns it by object and selects it
      vm.DropDownCollection[1].Selected = true;
      Assert.Equal(new[] { m_steel }, m_selection);
    }
  }
}
