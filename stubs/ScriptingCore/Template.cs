// Stands in for the scripting runtime's code templates: a template storage keeps a source code's text in memory under a uri.
using System;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public partial class Template
  {
    /// <summary>Gives the created code the id given (as ProjectCode does for its codes).</summary>
    protected static Code ResetCodeId(Code code, Guid id)
    {
      code.Id = id;
      return code;
    }

    public class Storage : global::Rhino.Runtime.Code.Storage.Storage
    {
      readonly SourceCode m_source;

      public override Uri Uri { get; protected set; }

      public Storage(SourceCode source, Uri uri)
      {
        m_source = source;
        Uri = uri;
        Title = source.Title;
      }

      protected override StorageData LoadData() => new StorageCharData(m_source.Text);

      protected override void StoreData(StorageData data) => m_source.Text = StorageCharData.GetCharacters(data, null);
    }
  }
}
