// Stands in for Eto's extended rich text area: a panel holding a document whose default attributes give text its brush.
namespace Eto.ExtendedRichTextArea
{
  public class ExtendedRichTextArea : Eto.Forms.Panel
  {
    public Document Document { get; } = new Document();
  }

  public class Document
  {
    public Attributes DefaultAttributes { get; } = new Attributes();
  }

  public class Attributes
  {
    public Eto.Drawing.Brush Foreground { get; set; }
  }
}
