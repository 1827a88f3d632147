// Stands in for the node editor's Grasshopper.GUI.HTML.GH_HtmlFormatter: the help page of a component.
using System.Collections.Generic;
using System.Text;

namespace Grasshopper.GUI.HTML
{
  /// <summary>
  /// Builds a bare HTML page with the title, the description, one paragraph per remark, and a
  /// contact link when one is set.
  /// </summary>
  public class GH_HtmlFormatter
  {
    readonly List<string> m_remarks = new List<string>();

    public GH_HtmlFormatter() { }

    /// <summary>A page titled and described after the object.</summary>
    public GH_HtmlFormatter(Kernel.IGH_InstanceDescription obj)
    {
      Title = obj.Name;
      Description = obj.Description;
    }

    public string Title { get; set; }
    public string Description { get; set; }
    public string ContactURI { get; set; }

    public void AddRemark(string remark) => m_remarks.Add(remark);

    public string HtmlFormat()
    {
      var html = new StringBuilder("<html><body>");
      html.Append("<h1>").Append(Title).Append("</h1><p>").Append(Description).Append("</p>");
      foreach (var remark in m_remarks)
        html.Append("<p>").Append(remark).Append("</p>");
      if (!string.IsNullOrEmpty(ContactURI))
        html.Append("<p><a href=\"").Append(ContactURI).Append("\">").Append(ContactURI).Append("</a></p>");
      return html.Append("</body></html>").ToString();
    }
  }
}
