/*
 * Checks ExportXamlDlg's constructor arguments and the links between its rotation check boxes. The
 * second and third arguments choose the rotation mode and the axis, and the tests read the
 * dialog's public controls. Each dialog is disposed by using.
 */
using export_xaml;
using Xunit;

namespace WindowsLayer.Tests
{
  public class ExportXamlDlgTests
  {
    [Fact]
    public void ShowsWithItsOptions()
    {
      // Render meshes on, rotation 2 (animation) and axis 1, so Y is checked.
      using (var dialog = new ExportXamlDlg(true, 2, 1, false, false))
      {
        dialog.Show();
        Assert.True(dialog.Visible);
        Assert.Equal("XAML Export Options", dialog.Text);
        Assert.True(dialog.UseRenderMeshes.Checked);
        Assert.True(dialog.YAxis.Checked);
      }
    }

    // addRotation 1 is scrollbars, 2 animation; rotationAxis 0, 1, 2 picks X, Y, Z, others none.
    [Theory]
    [InlineData(0, 0, false, false, "X", false, false)]
    [InlineData(1, 1, true, false, "Y", false, true)]
    [InlineData(2, 2, false, true, "Z", true, true)]
    [InlineData(2, 5, false, true, "", true, true)]
    public void ConstructorSetsRotationAndAxis(int addRotation, int axis, bool scrollbars, bool animation, string checkedAxis, bool axesEnabled, bool originEnabled)
    {
      using (var dialog = new ExportXamlDlg(false, addRotation, axis, false, false))
      {
        Assert.Equal(scrollbars, dialog.AddRotationScrollbars.Checked);
        Assert.Equal(animation, dialog.AddRotationAnimation.Checked);
        Assert.Equal(checkedAxis, dialog.XAxis.Checked ? "X" : dialog.YAxis.Checked ? "Y" : dialog.ZAxis.Checked ? "Z" : "");
        // Axis buttons are enabled only with animation, and the origin option with either mode. An
        // axis outside 0..2 checks no button but still leaves them enabled.
        Assert.Equal(axesEnabled, dialog.XAxis.Enabled && dialog.YAxis.Enabled && dialog.ZAxis.Enabled);
        Assert.Equal(originEnabled, dialog.UseOriginForRotationCenter.Enabled);
      }
    }

    [Fact]
    public void ScrollbarsAndAnimationExcludeEachOther()
    {
      using (var dialog = new ExportXamlDlg(false, 0, 0, false, false))
      {
        dialog.AddRotationAnimation.Checked = true;
        Assert.True(dialog.XAxis.Enabled);
        Assert.True(dialog.UseOriginForRotationCenter.Enabled);

        // Checking scrollbars unchecks animation and disables the axes, while the origin option
        // stays enabled.
        dialog.AddRotationScrollbars.Checked = true;
        Assert.False(dialog.AddRotationAnimation.Checked);
        Assert.False(dialog.XAxis.Enabled);
        Assert.True(dialog.UseOriginForRotationCenter.Enabled);

        dialog.AddRotationAnimation.Checked = true;
        Assert.False(dialog.AddRotationScrollbars.Checked);
        Assert.True(dialog.ZAxis.Enabled);

        // With neither mode checked, both the axes and the origin option are disabled.
        dialog.AddRotationAnimation.Checked = false;
        Assert.False(dialog.YAxis.Enabled);
        Assert.False(dialog.UseOriginForRotationCenter.Enabled);
      }
    }
  }
}
