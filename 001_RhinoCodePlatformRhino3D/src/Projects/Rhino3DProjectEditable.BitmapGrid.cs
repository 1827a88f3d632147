namespace RhinoCodePlatform.Rhino3D.Projects;

public sealed partial class Rhino3DProjectEditable
{
    abstract partial class BitmapGrid
    {
        /// <summary>
        /// Draws the image into the tile of the index, counting tiles row by row.
        /// </summary>
        protected void AddImage(Eto.Drawing.Bitmap image, int index)
        {
            using var graphics = new Eto.Drawing.Graphics(this);
            var x = index % m_columns * m_tileSize.Width;
            var y = index / m_columns * m_tileSize.Height;
            graphics.DrawImage(image, x, y, m_tileSize.Width, m_tileSize.Height);
        }
    }
}
