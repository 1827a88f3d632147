/*
 * Builds a flat list of thumbnail entries from the current render content selection and raises
 * change notifications for a breadcrumb view. Data-source events for a selection change, a
 * database change or a content removal all trigger DisplayData. DisplayData clears the collection,
 * walks the selection with an iterator, adds one entry per content and records how many it saw.
 * DisplayData detaches its own handlers while it runs and reattaches them in finally, so its own
 * additions to the collection do not call back into DisplayData. Reader and writer properties
 * fetch selection and lookup data from the inherited GetData, and SelectContents replaces the
 * selection and commits it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI.Controls.ThumbnailUI;
using Rhino.Runtime.InteropWrappers;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;

namespace Rhino.UI.Controls.BreadCrumbUI
{
  [Guid("849575EC-C783-4851-976E-B62AADA686D6")]
  internal class RdkBreadCrumbViewModel : InternalRdkViewModel
  {
    private string m_type;
    /// <summary>
    /// Observable list that DisplayData rebuilds; its CollectionChanged event is hooked to
    /// OnCollectionChanged.
    /// </summary>
    private ObservableCollection<InternalThumbData> m_collection;
    private List<Guid> m_selected;
    /// <summary>
    /// Count of contents visited in the last DisplayData pass that completed; it keeps its old
    /// value if a pass throws.
    /// </summary>
    private int m_nmbofselected;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Write-only: stores the list, then passes the same reference to SetSelected.
    /// </summary>
    public List<Guid> Selected
    {
      set { m_selected = value; SetSelected(m_selected); }
    }

    public ObservableCollection<InternalThumbData> Collection
    {
      get { return m_collection; }
    }

    public int NmbOfSelected
    {
      get { return m_nmbofselected; }
    }

    public RdkBreadCrumbViewModel()
    {
      m_collection = new ObservableCollection<InternalThumbData>();
      RegisterControlEvents();
    }

    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      // Reader and writer differ only in the two flags passed to GetData; a result of any other
      // type becomes null through the as cast.
      get { return GetData(DataSource.ProviderIds.ContentSelection, false, false) as RenderContentCollection; }
    }

    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get { return GetData(DataSource.ProviderIds.ContentSelection, true, true) as RenderContentCollection; }
    }

    public RdkContentLookup RenderContentLookupReader
    {
      get { return GetData(DataSource.ProviderIds.ContentLookup, false, false) as RdkContentLookup; }
    }

    public RdkContentLookup RenderContentLookupWriter
    {
      get { return GetData(DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
    }

    /// <summary>
    /// Raises PropertyChanged with the name Type, supplied by CallerMemberName, only when the new
    /// value differs.
    /// </summary>
    public string Type
    {
      get { return m_type; }
      set
      {
        if (value != m_type)
        {
          m_type = value;
          this.OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Only three cases refresh the list: a content parameter event of type Removed, any selection
    /// change and any database change. Other content parameter events are ignored.
    /// </summary>
    private void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      if (args.DataType == DataSource.ProviderIds.ContentParam)
      {
        ContentParamEventInfo e = new ContentParamEventInfo(args.EventInfoPtr);
        RenderContent content = e.Content();

        if (e.Type() == ContentParamEventInfo.Types.Removed)
        {
          DisplayData();
        }
      }

      if (args.DataType == DataSource.ProviderIds.ContentSelection)
      {
        DisplayData();
      }

      if (args.DataType == DataSource.ProviderIds.ContentDatabase)
      {
        DisplayData();
      }
    }

    private void RegisterControlEvents()
    {
      DataChanged += OnDataChanged;
      m_collection.CollectionChanged += OnCollectionChanged;
    }

    private void UnRegisterControlEvents()
    {
      DataChanged -= OnDataChanged;
      m_collection.CollectionChanged -= OnCollectionChanged;
    }

    /// <summary>
    /// Calls DisplayData once for each added item, so a batch of three items rebuilds three times.
    /// Remove, Reset and other actions do nothing.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // check if the item was added
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        foreach (object o in e.NewItems)
        {
          InternalThumbData thumb_data = (InternalThumbData)o;
          DisplayData();

        }
      }
    }

    /// <summary>
    /// Clears the writable selection, adds the given collection, then commits ContentSelection so
    /// the change is stored.
    /// </summary>
    public void SelectContents(RenderContentCollection ui_selectedContent)
    {
      RenderContentCollection selection = RenderContentCollectionSelectionWriter;

      selection.Clear();
      selection.Add(ui_selectedContent);

      Commit(DataSource.ProviderIds.ContentSelection);
    }

    public void SetSelected(List<Guid> list)
    {
    }

    public void SelectInternalThumbData(Guid id)
    {

    }

    int FindThumbByIndex(Guid id)
    {
      return -1;
    }

    public void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        // Handlers are detached at this point, so clearing and the adds below raise no
        // OnCollectionChanged.
        Collection.Clear();

        ContentCollectionIterator it;
        it = RenderContentCollectionSelectionReader.Iterator();

        var content = it.First();
        int nmbofselectedcontent = 0;
        while (content != null)
        {
          nmbofselectedcontent++;
          AddContentData(content);

          content = it.Next();

        }

        it.DeleteThis();
        m_nmbofselected = nmbofselectedcontent;
        // Only the name Collection is announced; the change to NmbOfSelected raises no event of
        // its own.
        OnPropertyChanged("Collection");
      }
      catch
      {

      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Searches the selection for the content to set Selected, takes a 16x16 icon and appends the
    /// entry to the collection. The entry is also returned so callers can link it into a parent.
    /// </summary>
    private InternalThumbData AddContentData(RenderContent content)
    {
      RenderContentCollection selection = RenderContentCollectionSelectionReader;

      InternalThumbData data;
      bool selected = false;
      string name = "";

      name = content.Name;
      if (selection.Find_Sel(content.Id) != null)
        selected = true;


      data = new InternalThumbData();
      data.Name = name;
      data.Id = content.Id;
      data.Selected = selected;

      Bitmap bmp;
      content.Icon(new Size(16, 16), out bmp);

      data.Image = bmp;
      data.Content = content;

      m_collection.Add(data);

      return data;
    }

    private void AddContent(RenderContent content)
    {
      RenderContent child;
      InternalThumbData data = AddContentData(content);

      //now check if the content have any children
      for (child = content.FirstChild; child != null; child = content.NextSibling)
      {
        AddChild(data, child);
      }

    }

    //adds child to parent
    private void AddChild(InternalThumbData parent, RenderContent child)
    {
      // Walks depth first: each sibling in the chain is added, attached to parent, and then its
      // own first-child chain is processed. A null child ends the loop at once. The new list is
      // attached only if parent has no Children yet.
      RenderContent grchild;

      List<InternalThumbData> children = new List<InternalThumbData>();
      InternalThumbData data;


      for(; child != null; child = child.NextSibling)
      {
        data = AddContentData(child);
        if(parent.Children == null)
          parent.Children = children;

        parent.Children.Add(data);

        //assign the parent
        data.Parent = parent;

        grchild = child.FirstChild;
        AddChild(data, grchild);
      }
    }



    /// <summary>
    /// When no argument is given, CallerMemberName fills in the calling member's name.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

  }
}
