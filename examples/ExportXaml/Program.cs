using System;
using System.Windows.Forms;
using export_xaml;

namespace ExportXaml
{
    /// <summary>
    /// Shows the export options dialog as an exporter would before writing its file, then prints the
    /// options. Arguments: render meshes (0/1), rotation (0 none, 1 scrollbars, 2 animation), axis
    /// (0, 1, 2 for X, Y, Z), origin (0/1); default 1 2 1 0.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            int Arg(int i, int fallback) => args.Length > i && int.TryParse(args[i], out int v) ? v : fallback;
            var dialog = new ExportXamlDlg(Arg(0, 1) != 0, Arg(1, 2), Arg(2, 1), Arg(3, 0) != 0, false);
            var result = dialog.ShowDialog();
            Console.WriteLine("Result: {0}", result);
            Console.WriteLine("Render meshes: {0}", dialog.UseRenderMeshes.Checked);
            Console.WriteLine("Scrollbars: {0}, animation: {1}", dialog.AddRotationScrollbars.Checked, dialog.AddRotationAnimation.Checked);
            Console.WriteLine("Axis: {0}", dialog.XAxis.Checked ? "X" : dialog.YAxis.Checked ? "Y" : dialog.ZAxis.Checked ? "Z" : "none");
            Console.WriteLine("Origin as centre: {0}", dialog.UseOriginForRotationCenter.Checked);
        }
    }
}
