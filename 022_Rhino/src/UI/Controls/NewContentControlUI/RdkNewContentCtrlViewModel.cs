/*
 * Backs a new-content control with two thumbnail views. One view is built from the current content
 * selection, and only its first entry gets a rendered preview. The other is a drop-down built from
 * the top-level contents in the content database, with their child contents nested beneath them.
 * Data is read through GetData with provider ids and written back with Commit, and OnDataChanged
 * routes incoming selection, preview-setting and rendered-preview notifications to DisplayData,
 * the drop-down refresh methods and HandleContentPreviewRender. Each preview request stores a
 * PreviewJobSignature in a ContentHash, so a rendered result that arrives later is matched back to
 * its thumbnail by comparing signatures. Methods that rebuild collections detach all event
 * handlers first and reattach them afterwards, so their own edits neither commit a selection nor
 * trigger another rebuild.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using Rhino.Render.DataSources;
using Rhino.Render;
using Rhino.UI.Controls.DataSource;
using Rhino.UI.Controls.ThumbnailUI;
using Rhino.Display;
using  System.Drawing;


namespace Rhino.UI.Controls.NewContentControlUI
{
    /// <summary>
    /// The Guid attribute gives this type a fixed GUID through Type.GUID. Display options such as
    /// sizes, mode and labels are plain stored values, while the two thumbnail collections are
    /// rebuilt from the data sources.
    /// </summary>
    [Guid("9AC560F5-DBBE-47DE-8F5D-6C92BD79C945")]
    class RdkNewContentCtrlViewModel: InternalRdkViewModel, INewContentControlViewModel
    {
        #region Members
        /// <summary>
        /// Exposed through Type; a change raises PropertyChanged with the name "Type".
        /// </summary>
        string m_type;

        /// <summary>
        /// Flat list of selection thumbnails. AddContentData appends every selected content, and
        /// AddChild appends each of its descendants, so a child appears here as well as in its
        /// parent's Children list. Only entry 0 gets a rendered preview.
        /// </summary>
        ObservableCollection<InternalThumbData> m_collection;
        /// <summary>
        /// Holds drop-down thumbnails for top-level contents only; descendants hang off each
        /// entry's Children tree and are not in this list itself.
        /// </summary>
        ObservableCollection<InternalThumbData> m_dropdown_content_collection;
        /// <summary>
        /// Top-level RenderContents met during the last DisplayDropDownContents pass, which clears
        /// it at its start. It is used to look up content by Id and to find top-level thumbnails
        /// whose content is gone.
        /// </summary>
        List<RenderContent> m_dropdown_render_content_collection;
        /// <summary>
        /// One ContentHash per top-level drop-down thumbnail, matched by Id, holding the last
        /// render hash and the signature of the pending preview job. CreateDropDownPreviewImagesAll
        /// prunes entries whose Id is no longer in the drop-down tree.
        /// </summary>
        List<ContentHash> m_dropdown_content_hash_collection;

        List<Guid> m_selected;
        /// <summary>
        /// Number of contents the selection iterator returned on the last DisplayData pass;
        /// descendants added by AddChild are not counted.
        /// </summary>
        int m_nmbofselected;
        
        /// <summary>
        /// The constructor defaults these to Medium, List and Square. Size and shape together pick
        /// the drop-down thumbnail dimensions in GetDropDownPreviewSettings.
        /// </summary>
        Sizes m_size;
        Modes m_mode;
        Shapes m_shape;

        bool m_show_units;
        bool m_show_labels;

        /// <summary>
        /// Recomputed from the preview settings in GetDropDownPreviewSettings;
        /// GenerateQuickContentPreview falls back to these when passed a width or height of zero.
        /// </summary>
        int m_dropdown_thumb_heigth;
        int m_dropdown_thumb_width;

        /// <summary>
        /// Main thumbnail size, assigned only through the property setters; while either value is
        /// zero, CreatePreviewImagesAll does nothing.
        /// </summary>
        int m_thumb_width;
        int m_thumb_heigth;

        /// <summary>
        /// Render state for m_collection[0]: its render hash, Id and the signature of the last
        /// preview request. It stays null until the first preview, and CreatePreviewImagesAll
        /// treats null as "no preview made yet".
        /// </summary>
        ContentHash m_content_hash;

        /// <summary>
        /// The last thumbnail whose rendered image arrived, so a view can redraw just that item.
        /// </summary>
        InternalThumbData m_preview_thumb_data;
        InternalThumbData m_dropdown_preview_thumb_data;

        /// <summary>
        /// Insertion index for new top-level drop-down thumbnails during one
        /// DisplayDropDownContents pass; see AddDropdDownContentData.
        /// </summary>
        int m_counter;

        /// <summary>
        /// Having handlers doubles as a signal. Drop-down work in OnDataChanged and
        /// DisplayDropDownContents is skipped when DropDownChanged has no handlers, and main
        /// previews are rebuilt on a settings change only when PropertyChanged has handlers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangedEventHandler DropDownChanged;

        /// <summary>
        /// This setter and the size, mode and option setters below only store the value and raise
        /// no change event, so setting them does not by itself notify bound views.
        /// </summary>
        public int ThumbWidth
        {
            get { return m_thumb_width; }
            set
            {
                if (m_thumb_width != value)
                {
                    m_thumb_width = value;
                }
            }

        }

        public int ThumbHeigth
        {
            get { return m_thumb_heigth; }
            set
            {
                if (m_thumb_heigth != value)
                {
                    m_thumb_heigth = value;
                }
            }
        }

        public int DropDownThumbWidth
        {
            get { return m_dropdown_thumb_width; }
            set
            {
                if (m_dropdown_thumb_width != value)
                {
                    m_dropdown_thumb_width = value;
                }
            }

        }
        public int DropDownThumbHeigth
        {
            get { return m_dropdown_thumb_heigth; }
            set
            {
                if (m_dropdown_thumb_heigth != value)
                {
                    m_dropdown_thumb_heigth = value;
                }
            }
        }

        public Sizes Size
        {
            get { return m_size; }
            set
            {
                if (m_size != value)
                {
                    m_size = value;
                }
            }
        }

        public Modes Mode
        {
            get { return m_mode; }
            set
            {
                if (m_mode != value)
                {
                    m_mode = value;
                }
            }
        }

        public bool ShowUnits
        {
            get { return m_show_units; }
            set
            {
                if (m_show_units != value)
                {
                    m_show_units = value;
                }
            }
        }

        public bool ShowLabels
        {
            get { return m_show_labels; }
            set
            {
                if (m_show_labels != value)
                {
                    m_show_labels = value;
                }
            }
        }

        /// <summary>
        /// Stores without an equality check; the shape takes effect the next time
        /// GetDropDownPreviewSettings computes drop-down sizes.
        /// </summary>
        public Shapes Shape
        {
            get { return m_shape; }
            set
            {
                m_shape = value;
            }
        }

        public List<Guid> Selected
        {
            set
            {
                m_selected = value;
                SetSelected(m_selected);
            }
       }

       public ObservableCollection<InternalThumbData> Collection
       {
            get { return m_collection; }
       }

        public ObservableCollection<InternalThumbData> DropDownCollection
        {
            get { return m_dropdown_content_collection; }
        }
        /// <summary>
        /// Read-only; only DisplayData sets it.
        /// </summary>
        public int NmbOfSelected
        {
            get { return m_nmbofselected; }
        }

        /// <summary>
        /// The setter raises PropertyChanged even when the same thumbnail is assigned again. This
        /// lets HandleContentPreviewRender announce a new image on an object that is already
        /// current.
        /// </summary>
        public InternalThumbData PreviewInternalThumbData
        {
            get 
            { 
                return m_preview_thumb_data; 
            }
            set
            {
                m_preview_thumb_data = value;
                OnPropertyChanged("PreviewInternalThumbData");
            }
        }
        /// <summary>
        /// Same pattern for the drop-down, announced through DropDownChanged instead.
        /// </summary>
        public InternalThumbData DropDownPreviewInternalThumbData
        {
            get
            {
                return m_dropdown_preview_thumb_data; 
            }
            set
            {
                m_dropdown_preview_thumb_data = value;
                OnDropDownChanged("DropDownPreviewInternalThumbData");
            }
        }

        #endregion Members End

        #region ctors
        /// <summary>
        /// The collections are created before RegisterControlEvents so the handlers have lists to
        /// attach to; at this point the per-item loops there run over empty lists.
        /// </summary>
        public RdkNewContentCtrlViewModel()
        {

            m_collection = new ObservableCollection<InternalThumbData>();

            m_dropdown_content_collection = new ObservableCollection<InternalThumbData>();
            m_dropdown_render_content_collection = new List<RenderContent>();

            m_dropdown_content_hash_collection = new List<ContentHash>();

            m_shape = Shapes.Square;
            m_mode = Modes.List;
            m_size = Sizes.Medium;


            RegisterControlEvents();
        }

        #endregion ctors End

        #region Functionality

        #region DataReader/Writer
        /// <summary>
        /// Typed accessors over GetData for each provider id; the "as" cast yields null if GetData
        /// returns another type. Readers pass false as the second argument and writers pass true.
        /// The selection, assign-by and preview-settings writers are followed by Commit with the
        /// same provider id.
        /// </summary>
        public RenderContentCollection RenderContentCollectionSelectionReader
        {
            get { return GetData(ProviderIds.ContentSelection, false, false) as RenderContentCollection; }
        }

        public RenderContentCollection RenderContentCollectionSelectionWriter
        {
            get { return GetData(ProviderIds.ContentSelection, true, true) as RenderContentCollection; }
        }

        public RdkContentLookup RenderContentLookupReader
        {
            get { return GetData(ProviderIds.ContentLookup, false, false) as RdkContentLookup; }
        }

        public RdkContentLookup RenderContentLookupWriter
        {
            get { return GetData(ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
        }

        public PreviewSettings PreviewSettingsReader
        {
            get { return GetData(ProviderIds.PreviewSettings, false, true) as PreviewSettings; }
        }
        public LinearWorkflow RenderContentLinearWorkflowReader
        {
            get { return GetData(ProviderIds.LinearWorkflow, false, true) as LinearWorkflow; }
        }

        public ContentPreviewRendered ContentPreviewRenderedReader
        {
            get { return GetData(ProviderIds.ContentPreviewRendered, false, true) as ContentPreviewRendered; }
        }

        /// <summary>
        /// The whole content database, used only by DisplayDropDownContents; the selection
        /// accessors above return just the selected contents.
        /// </summary>
        public RenderContentCollection RenderContentCollectionReader
        {
            get { return GetData(ProviderIds.ContentDatabase, false, false) as RenderContentCollection; }
        }

        public PreviewSettings PreviewSettingsWriter
        {
            get { return GetData(ProviderIds.PreviewSettings, true, true) as PreviewSettings; }
        }
        public NewContentControlAssignBy NewContentControlAssignByWriter
        {
            get { return GetData(ProviderIds.NewContentControlAssignBy, true, true) as NewContentControlAssignBy; }
        }

        #endregion End of DataReader/Writer

        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {


                if (value != m_type)
                {
                    m_type = value;
                    OnPropertyChanged("Type");
                }

            }

        }

        /// <summary>
        /// Each test compares the same DataType, so at most one branch runs per notification.
        /// </summary>
        private void OnDataChanged(object sender, EventInfoArgs args)
        {
            if (args.DataType == ProviderIds.ContentSelection)
            {
                DisplayData();
            }
            if (args.DataType == ProviderIds.ContentPreviewRendered)
            {
                HandleContentPreviewRender();
            }
            if (args.DataType == ProviderIds.PreviewSettings)
            {
                // A settings change passes force true, so previews pick up the new appearance even
                // though the content render hashes are unchanged.
                if (DropDownChanged != null)
                {
                    // Settings are read before re-rendering so the new drop-down thumbnail size is
                    // already in effect.
                    GetDropDownPreviewSettings();
                    CreateDropDownPreviewImagesAll(true);
                }
                // The count check protects CreatePreviewImagesAll, which reads m_collection[0].
                if (PropertyChanged != null && m_collection.Count > 0)
                { 
                    CreatePreviewImagesAll(true);
                }
            }
        }
 
        /// <summary>
        /// Attaches the data-source handler, both collection handlers and a PropertyChanged handler
        /// on each item currently in the two lists. The drop-down list holds top-level items only,
        /// so nested drop-down thumbnails get no handler. Calling this twice without
        /// UnRegisterControlEvents in between would attach each handler twice, so calls must stay
        /// paired.
        /// </summary>
        private void RegisterControlEvents()
        {
            DataChanged += OnDataChanged;

            m_collection.CollectionChanged += OnCollectionChanged;
            InternalThumbData element;
            for (int i = 0; i < m_collection.Count; i++ )
            {
                element = m_collection[i];
                element.PropertyChanged += InternalThumbDataElementViewModelPropertyChanged;             
            }

            m_dropdown_content_collection.CollectionChanged += OnDropDownCollectionChanged;
            for (int i = 0; i < m_dropdown_content_collection.Count; i++)
            {
                element = m_dropdown_content_collection[i];
                element.PropertyChanged += DropDownInternalThumbDataElementViewModelPropertyChanged;
            }

        }
        
        /// <summary>
        /// Mirror of RegisterControlEvents. Refresh methods call it before editing collections so
        /// that additions do not re-enter DisplayData and changes to Selected do not commit a new
        /// selection.
        /// </summary>
        private void UnRegisterControlEvents()
        {
            DataChanged -= OnDataChanged;

            m_collection.CollectionChanged -= OnCollectionChanged;
            m_dropdown_content_collection.CollectionChanged -= OnDropDownCollectionChanged;

            InternalThumbData element;
            for (int i = 0; i < m_collection.Count; i++)
            {
                element = m_collection[i];
                element.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
            }

            for (int i = 0; i < m_dropdown_content_collection.Count; i++)
            {
                element = m_dropdown_content_collection[i];
                element.PropertyChanged -= DropDownInternalThumbDataElementViewModelPropertyChanged;
            }
        
        }

        /// <summary>
        /// Removing an item detaches its handler. Adding items rebuilds the whole view through
        /// DisplayData, once per added item. This handler is detached while a rebuild runs, so
        /// DisplayData's own additions do not come back here.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        InternalThumbData element = (InternalThumbData)item;
                        element.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        InternalThumbData element_i = (InternalThumbData)item;
                        DisplayData();
                    }
                    break;
            }

        }
        /// <summary>
        /// Additions to the drop-down list also call DisplayData, which rebuilds the selection
        /// view, not the drop-down.
        /// </summary>
        private void OnDropDownCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        InternalThumbData element = (InternalThumbData)item;
                        element.PropertyChanged -= DropDownInternalThumbDataElementViewModelPropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        InternalThumbData element_i = (InternalThumbData)item;

                        DisplayData();
                    }
                    break;
            }

        }


        /// <summary>
        /// Runs for any property change on a selection thumbnail, and the content is looked up by
        /// the thumbnail's Id every time. Only a change of Selected to true acts, replacing the
        /// whole selection with that single content through SelectContent; setting Selected to
        /// false does nothing here.
        /// </summary>
        public void InternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RdkContentLookup crl = RenderContentLookupWriter;
            InternalThumbData elem = (InternalThumbData) sender;
            string str = elem.Name;
            Guid uuid = elem.Id;
            RenderContent content = crl.LookUpContent(uuid);

            if (e.PropertyName.CompareTo("Selected")== 0 && elem.Selected)
            {
                SelectContent(content);
            }
        }

        /// <summary>
        /// Same behaviour for top-level drop-down thumbnails.
        /// </summary>
        public void DropDownInternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RdkContentLookup crl = RenderContentLookupWriter;
            InternalThumbData elem = (InternalThumbData)sender;
            string str = elem.Name;
            Guid uuid = elem.Id;
            RenderContent content = crl.LookUpContent(uuid);

            if (e.PropertyName.CompareTo("Selected") == 0 && elem.Selected)
            {
                SelectContent(content);
            }

        }

        /// <summary>
        /// Clear runs before Add so the committed selection holds exactly the given contents.
        /// </summary>
        public void SelectContents(RenderContentCollection contents)
        {
            RenderContentCollection rca = RenderContentCollectionSelectionWriter;
            rca.Clear();
            rca.Add(contents);
            Commit(ProviderIds.ContentSelection);
        }

        /// <summary>
        /// Makes two commits in order. First the assign-by mode is set to Object and committed;
        /// then the selection is replaced by a one-item collection holding the content and
        /// committed.
        /// </summary>
        private void SelectContent(RenderContent content)
        {
            NewContentControlAssignByWriter.Set(AssignBys.Object);
            Commit(ProviderIds.NewContentControlAssignBy);

            RenderContentCollection rca = RenderContentCollectionSelectionWriter;
            rca.Clear();
            RenderContentCollection rc = new RenderContentCollection();
            rc.Append(content);
            rca.Add(rc);
            Commit(ProviderIds.ContentSelection);
        }

        public void SetSelected(List<Guid> list)
        {
        }

        /// <summary>
        /// Copies mode, size, units and labels from the preview settings into the fields, then
        /// derives drop-down thumbnail width and height from the new size and the current shape.
        /// Any exception skips the notification and is swallowed, and the finally block still
        /// reattaches the handlers.
        /// </summary>
        public void GetDropDownPreviewSettings()
        {
            UnRegisterControlEvents();
            try
            {
                PreviewSettings pds = PreviewSettingsReader;
                m_mode = pds.Mode();
                m_size = pds.Size();

                m_dropdown_thumb_width = InternalThumbData.GetPreviewWidth(m_size, m_shape);
                m_dropdown_thumb_heigth = InternalThumbData.GetPreviewHeigth(m_size, m_shape);

                m_show_units = pds.ShowUnits();
                m_show_labels = pds.ShowLabels();

                OnDropDownChanged("DropDownPreviewSettings");
                return;
            }
            catch
            { return; }
            finally
            {
                RegisterControlEvents();
            }

        }

        /// <summary>
        /// Runs when a preview render finishes, comparing the finished job's signature with the one
        /// stored for m_collection[0] and with each drop-down hash. On a match, the bitmap from Dib
        /// becomes that thumbnail's image and the matching preview property announces it. The main
        /// item and one drop-down item can both take the same result, but the drop-down search
        /// stops at its first match. A hash whose PJS was cleared by a Reset method never matches.
        /// </summary>
        private void HandleContentPreviewRender()
        {
            UnRegisterControlEvents();
            ContentPreviewRendered cpred = ContentPreviewRenderedReader;

            PreviewJobSignature  pjsi = cpred.JobSignature();

            if (m_content_hash != null && m_collection.Count > 0)
            {
                if (m_content_hash.PJS!= null && pjsi.Comapre(m_content_hash.PJS))
                {
                    if (m_collection.Count > 0)
                    {
                        InternalThumbData thumb_data = m_collection[0];
                        // The stored hash may belong to an earlier first item, so the image is
                        // applied only when the Ids still agree.
                        if (thumb_data.Id == m_content_hash.Id)
                        {
                            Bitmap bm = cpred.Dib();
                            thumb_data.Image = bm;
                            PreviewInternalThumbData = thumb_data;
                        }
                    }
                }
            }

            foreach (ContentHash ch in m_dropdown_content_hash_collection)
            {
                if (ch.PJS != null && pjsi.Comapre(ch.PJS))
                {
                    // Hashes exist per top-level Id, but this lookup searches the whole tree.
                    InternalThumbData dat = GetDropDownInternalThumbDataFromCollcetion(ch.Id);
                    if (dat != null)
                    {
                        Bitmap bm = cpred.Dib();
                        dat.Image = bm;
                        DropDownPreviewInternalThumbData = dat;
                        break;
                    }

                }


            }

            RegisterControlEvents();
        }
  
        /// <summary>
        /// Searches each top-level drop-down thumbnail and its descendants depth first, returning
        /// the first node with the Id, or null.
        /// </summary>
        private InternalThumbData GetDropDownInternalThumbDataFromCollcetion(Guid uuid)
        {
            foreach (InternalThumbData thumb_data in m_dropdown_content_collection)
            {
                InternalThumbData found = Find(thumb_data, uuid);
                if (found != null)
                    return found;
            }
            return null;
        }
        
        /// <summary>
        /// Checks the node itself before its children, which are visited in list order; a null
        /// Children list ends that branch.
        /// </summary>
        private InternalThumbData Find(InternalThumbData node, Guid uuid)
        {
            if (node.Id == uuid)
                return node;

            if (node.Children == null)
                return null;

            foreach( InternalThumbData td in node.Children)
            {
                InternalThumbData found = Find(td, uuid);
                if (found != null)
                    return found;
            }

            return null;

        }

        public void SelectInternalThumbData(Guid id)
        {
        }

        private int FindThumbByIndex(Guid id)
        {
            return -1;
        }

        /// <summary>
        /// Rebuilds the drop-down tree from the top-level contents in the database, reusing
        /// existing thumbnails by Id. It then removes top-level thumbnails whose content is gone,
        /// renders previews only where needed and raises DropDownChanged. It does nothing when
        /// DropDownChanged has no handlers, and it swallows exceptions while the finally block
        /// reattaches the handlers.
        /// </summary>
        public void DisplayDropDownContents()
        {
            UnRegisterControlEvents();
            try
            {
                if (DropDownChanged == null)
                    return;

                m_dropdown_render_content_collection.Clear();

                // Reset so new top-level items are inserted at positions that follow their order
                // in this database pass.
                m_counter = 0;             

                ContentCollectionIterator rcci = RenderContentCollectionReader.Iterator();
                RenderContent rc = rcci.First();
                while (rc != null)
                {
                    // Only for top level render contents.
                    if (rc.TopLevel)
                    {
                        AddDropDownContent(rc);
                    }
                    rc = rcci.Next();
                }
                rcci.DeleteThis();

                // Must follow the loop, because any top-level thumbnail whose Id was not recorded
                // in m_dropdown_render_content_collection during this pass is treated as deleted.
                // CreateDropDownPreviewImagesAll then relies on every remaining top-level Id
                // having a content in that list.
                this.RemoveDeletedDropDownContents();

                // Not forced, so only new thumbnails and those whose render hash changed are
                // re-rendered.
                CreateDropDownPreviewImagesAll(false);
                
                OnDropDownChanged("DropDownCollection");

                return;
            }
            catch
            { return; }
            finally
            {
                RegisterControlEvents();
            }
        }

        /// <summary>
        /// Rebuilds the selection view from scratch rather than patching it. It clears
        /// m_collection, adds each selected content with its descendants and records the count.
        /// When at least one content was found, it also updates the preview of the first entry. It
        /// swallows exceptions, and the finally block reattaches the handlers.
        /// </summary>
        public void DisplayData()
        {
            UnRegisterControlEvents();
            try
            {
                m_collection.Clear();

                ContentCollectionIterator rcci = RenderContentCollectionSelectionReader.Iterator();
                RenderContent rc = rcci.First();
                int count = 0;
               
                while (rc != null)
                {
                    ++count;
                    AddContent(rc);

                    rc = rcci.Next();
                }

                rcci.DeleteThis();

          
                // For example, if the iterator returns two contents and one of them has three
                // children, NmbOfSelected is 2 while m_collection holds five entries.
                m_nmbofselected = count; 

                // The count check keeps CreatePreviewImagesAll from reading m_collection[0] of an
                // empty list.
                if (m_nmbofselected > 0)
                    CreatePreviewImagesAll();


                OnPropertyChanged("Collection");
                return;
            }
            catch
            { return; }
            finally
            {
                RegisterControlEvents();
            }

        }
        
        /// <summary>
        /// Builds a scene server from the appearance's geometry, background and lighting for the
        /// given usage. It applies the appearance's rotation only when a server was created, then
        /// hands everything to InternalUtilities, which fills rValue. A width or height of 0 is
        /// replaced by the drop-down thumbnail size.
        /// </summary>
        public Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason,ref uint rValue, int width = 0, int heigth = 0)
        {
            if (width == 0)
                width = DropDownThumbWidth;
            if (heigth == 0)
                heigth = DropDownThumbHeigth;

            SceneServerData sd = new SceneServerData(pa.Geometry(), pa.Background(), pa.Lighting(), usage);
            PreviewSceneServer pss = c.NewPreviewSceneServer(sd);

            if (pss != null)
            {
                pss.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
            }
            return InternalUtilities.GenerateQuickContentPreview(c, width, heigth, pss, bSuppressLocalMapping, reason, ref rValue);
            
        }
        
        /// <summary>
        /// Writes the appearance into its MetaData, adds that to the preview settings and commits.
        /// Handlers are detached around the commit, so OnDataChanged is not subscribed while it
        /// runs.
        /// </summary>
        public void SaveMetaData(PreviewAppearance pa)
        {
            UnRegisterControlEvents();

            PreviewSettings prvs = PreviewSettingsWriter;
            pa.ToMetaData();
            PreviewSettingsWriter.AddMetaData(pa.MetaData);
            Commit(ProviderIds.PreviewSettings);

            RegisterControlEvents();

        }

        /// <summary>
        /// Only m_collection[0] ever gets a preview here, and callers must ensure the list is not
        /// empty. The first call, with no stored hash, always renders: the full renderer is tried
        /// first, then a synchronous quick preview if the full one does not report 1. In each case
        /// the image is set only when the call reports 1.
        /// </summary>
        public void CreatePreviewImagesAll(bool force = false)
        {
            if (ThumbWidth == 0 || ThumbHeigth == 0)
                return;

            bool bContentChange = m_content_hash == null;

            if (bContentChange)
            {


                ContentHash ch = new ContentHash();
                InternalThumbData thumb_data = m_collection[0];
                RenderContent rc = thumb_data.Content;
                ch.Hash = rc.RenderHash;
                ch.Id = m_collection[0].Id;
                PreviewJobSignature pjs = new PreviewJobSignature();




                Rhino.Render.DataSources.MetaData mdc = PreviewSettingsReader.MetaDataForContent(rc);

                PreviewAppearance pa;
                // The thumbnail keeps its PreviewAppearance between calls. It is created from the
                // content's native pointer only the first time, and is refreshed from the
                // content's stored metadata on every render.
                if (thumb_data.PreviewAppearance != null)
                {
                    pa = thumb_data.PreviewAppearance;
                }
                else
                {
                    pa = new PreviewAppearance(rc.CppPointer);
                    thumb_data.PreviewAppearance = pa;
                }

                Bitmap bm;
                pa.FromMetaData(mdc);
                uint rValue = 0;
                bm = GenerateRendercontentPreview(rc, ThumbWidth, ThumbHeigth, true, pjs, pa, ref rValue);
                if (rValue == 1)  // esPending
                {
                    thumb_data.Image = bm;
                }
                else
                {
                    // Fallback at the main thumbnail size, built synchronously.
                    bm = GenerateQuickContentPreview(rc, true, pa, SceneServerDataUsage.Synchronous, 99, ref rValue, ThumbWidth, ThumbHeigth);

                    if (rValue == 1)  // esPending
                    {

                        thumb_data.Image = bm;
                    }
                }

                // The signature is stored even when no image was set, so a later rendered result
                // carrying it can still fill the thumbnail through HandleContentPreviewRender.
                ch.PJS = pjs;
                ch.Bitmap = bm;

                m_content_hash = ch;

            }
            else
            {
                InternalThumbData thumb_data = m_collection[0];
                RenderContent rc = thumb_data.Content;
                uint rHash = rc.RenderHash;

                // Later calls re-render only when forced, when the first item has changed, or when
                // the content's render hash has changed. For example, a stored hash and Id matching
                // the first item with force false does nothing.
                if (force || m_content_hash.Hash != rHash || m_content_hash.Id != thumb_data.Id)
                {
                    // The stored hash and Id are moved to the current first item before rendering,
                    // so the next call compares against this state; this path tries only the full
                    // renderer.
                    m_content_hash.Hash = rHash;
                    m_content_hash.Id = thumb_data.Id;
                    PreviewJobSignature pjs = new PreviewJobSignature();
                    Rhino.Render.DataSources.MetaData mdc = PreviewSettingsReader.MetaDataForContent(rc);

                    PreviewAppearance pa;
                    if (thumb_data.PreviewAppearance != null)
                    {
                        pa = thumb_data.PreviewAppearance;
                    }
                    else
                    {
                        pa = new PreviewAppearance(rc.CppPointer);
                        thumb_data.PreviewAppearance = pa;
                    }
                    pa.FromMetaData(mdc);
                    uint rValue = 0;
                    Bitmap bm = GenerateRendercontentPreview(rc, ThumbWidth, ThumbHeigth, true, pjs, pa, ref rValue);
                    if (rValue == 1)
                    {
                        thumb_data.Image = bm;
                    }

                    m_content_hash.PJS = pjs;
                    m_content_hash.Bitmap = bm;

                }
            }
            return;
        }

        /// <summary>
        /// Adds or refreshes a top-level drop-down thumbnail, then walks its child contents into
        /// that thumbnail's Children tree.
        /// </summary>
        private void AddDropDownContent(RenderContent content)
        {
            InternalThumbData thumb_data = AddDropdDownContentData(content);


            AddDropDownChild(thumb_data, content.FirstChild);
        }

        /// <summary>
        /// Walks siblings through NextSibling and recurses into each child's FirstChild. Only newly
        /// created thumbnails are attached to the parent; an existing thumbnail found anywhere in
        /// the tree is updated in place and keeps its current parent.
        /// </summary>
        private void AddDropDownChild(InternalThumbData parent, RenderContent child)
        {
            for ( ; child != null; child = child.NextSibling)
            {
                bool exists = true;
                InternalThumbData thumb_data = GetDropDownContentData(child, ref exists);
                if (!exists)
                {
                    if (parent.Children == null)
                        parent.Children = new List<InternalThumbData>();
                    parent.Children.Add(thumb_data);
                    thumb_data.Parent = parent;
                }
                AddDropDownChild(thumb_data, child.FirstChild);
            }
        }

        /// <summary>
        /// New top-level thumbnails are inserted at m_counter, and the counter advances for every
        /// top-level content, new or reused. Example: with [A, B] present and a database order of
        /// A, C, B, reusing A moves the counter to 1. C is then inserted at index 1, giving [A, C,
        /// B] with the counter at 2, and B is reused, leaving the counter at 3.
        /// </summary>
        private InternalThumbData AddDropdDownContentData(RenderContent content)
        {
            bool exists = true;
            InternalThumbData thumb_data = GetDropDownContentData(content, ref exists);
            if (!exists)
            {
                m_dropdown_content_collection.Insert(m_counter, thumb_data);
            }

            // Every top-level content is recorded, new or not, and this is the list
            // RemoveDeletedDropDownContents checks against.
            m_dropdown_render_content_collection.Add(content);
            ++m_counter;

            return thumb_data;
        }

        /// <summary>
        /// Finds an existing drop-down thumbnail by Id anywhere in the tree, or creates one and
        /// sets exists to false; callers start exists at true because this method only ever writes
        /// false. It then refreshes the name, Id, content, selection state and in-use marker.
        /// Selected is true when the current selection contains the Id, and since handlers are
        /// detached during the rebuild, setting it does not commit a selection.
        /// </summary>
        private InternalThumbData GetDropDownContentData(RenderContent content, ref bool exists)
        {
            RenderContentCollection rca = RenderContentCollectionSelectionReader;
            InternalThumbData thumb_data;
            bool bSelected = false;
            string str= "";


            str = content.Name;


            // Is it select by Guid manualy in the Material Library?
            if (rca.Find_Sel(content.Id) != null)
            {
                bSelected = true;
            }

            thumb_data = GetDropDownInternalThumbDataFromCollcetion(content.Id);
            if (thumb_data == null)
            {
                exists = false;
                thumb_data = new InternalThumbData();
            }

            thumb_data.Name = str;
            thumb_data.Id = content.Id;
            thumb_data.Selected = bSelected;
            thumb_data.Content = content;
            List<Color4f> colors = new List<Color4f>();
            bool InUseState = false;
            GetInUseMarkerState(content, ref colors, ref InUseState);
            thumb_data.InUse = InUseState;
            thumb_data.InUseColor = colors;

            return thumb_data;

        }

        /// <summary>
        /// Fills the in-use flag and the marker colours through InternalUtilities.
        /// </summary>
        private void GetInUseMarkerState(RenderContent c, ref List<Color4f> colors, ref bool bInUse)
        {
            InternalUtilities.GetInUseMarkerState(c, ref colors, ref bInUse);
        }



        private InternalThumbData GetDropDownDataFromCollcetion(Guid uuid)
        {
            foreach (InternalThumbData thumb_data in m_dropdown_content_collection)
            {
                InternalThumbData found = Find(thumb_data, uuid);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Linear search of the top-level contents from the last drop-down pass; returns null when
        /// the Id was not seen.
        /// </summary>
        private RenderContent GetDropDownRenderContentCollection(Guid uuid)
        {
            foreach (RenderContent rc in m_dropdown_render_content_collection)
            {
                if (rc.Id == uuid)
                    return rc;
            }

            return null;
        }

        /// <summary>
        /// Only top-level thumbnails are checked, since m_dropdown_render_content_collection holds
        /// only top-level contents. Stale thumbnails are collected first and removed afterwards,
        /// because changing the collection while enumerating it makes the enumerator throw.
        /// </summary>
        private void RemoveDeletedDropDownContents()
        {
            List<InternalThumbData> removeDataList = new List<InternalThumbData>();
            foreach (InternalThumbData thumb_data in m_dropdown_content_collection)
            {
                RenderContent rc = GetDropDownRenderContentCollection(thumb_data.Id);
                if (rc == null)
                {
                    removeDataList.Add(thumb_data);
                }
            }

            foreach (InternalThumbData remove_thumb_data in removeDataList)
            {
                foreach (InternalThumbData thumb_data in m_dropdown_content_collection)
                {
                    // The loop breaks right after a successful removal, before the enumerator
                    // advances over the changed list.
                    if (RemoveDropDownThumb(thumb_data, remove_thumb_data.Id))
                    {
                        break;
                    }
                }
 
            }
        }

        /// <summary>
        /// Removes the node with the Id from wherever it sits: a top-level node leaves
        /// m_dropdown_content_collection, while a nested one leaves its parent's Children. Returns
        /// true once a node is removed so callers stop searching.
        /// </summary>
        private bool RemoveDropDownThumb(InternalThumbData node, Guid uuid)
        {
            if (node.Id == uuid)
            {
                if (node.Parent == null)
                    m_dropdown_content_collection.Remove(node);
                else
                    node.Parent.Children.Remove(node);
                return true;
            }

            if (node.Children == null)
                return false;

            foreach (InternalThumbData td in node.Children)
            {
                if ( RemoveDropDownThumb(td, uuid))
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Clearing the signature makes HandleContentPreviewRender ignore any result still on its
        /// way for this thumbnail. A hash must already exist for the Id.
        /// </summary>
        public void ResetDropDownPreviewRequest(InternalThumbData thumb_data)
        {
            ContentHash ch = GetDropDownContentHashFromCollection(thumb_data.Id);

                ch.PJS = null;
        }

        /// <summary>
        /// Same for the main preview; an earlier preview call must already have set m_content_hash.
        /// </summary>
        public void ResetPreviewRequest(InternalThumbData thumb_data)
        {
            m_content_hash.PJS = null;


        }

        private ContentHash GetDropDownContentHashFromCollection(Guid uuid)
        {
            foreach (ContentHash ch in m_dropdown_content_hash_collection)
            {
                if (ch.Id == uuid)
                    return ch;
            }
            return null;
        }
 
        /// <summary>
        /// Visits each top-level drop-down thumbnail. With no hash yet, it renders a preview and
        /// stores a new hash, trying the full renderer first and then a synchronous quick preview
        /// if the full one does not report 1. With a hash, it re-renders only when forced or when
        /// the content's render hash differs. Every thumbnail Id must be in
        /// m_dropdown_render_content_collection, which DisplayDropDownContents ensures.
        /// </summary>
        private void CreateDropDownPreviewImagesAll(bool force = false)
        {
            foreach (InternalThumbData thumb_data in m_dropdown_content_collection)
            {
                ContentHash ch = GetDropDownContentHashFromCollection(thumb_data.Id);

                if (ch == null) // New
                {
                    ch = new ContentHash();
                    RenderContent rc = GetDropDownRenderContentCollection(thumb_data.Id);
                    ch.Hash = rc.RenderHash;
                    ch.Id = thumb_data.Id;
                    PreviewJobSignature pjs = new PreviewJobSignature();

                    Rhino.Render.DataSources.MetaData mdc = PreviewSettingsReader.MetaDataForContent(rc);

                    PreviewAppearance pa;
                    if (thumb_data.PreviewAppearance != null)
                    {
                        pa = thumb_data.PreviewAppearance;
                    }
                    else
                    {
                        pa = new PreviewAppearance(rc.CppPointer);
                        thumb_data.PreviewAppearance = pa;
                    }
                    pa.FromMetaData(mdc);
                    uint rValue = 0;
                    Bitmap bm = GenerateRendercontentPreview(rc, DropDownThumbWidth, DropDownThumbHeigth, true, pjs, pa, ref rValue);

                    if (rValue == 1)  // esPending
                    {

                        thumb_data.Image = bm;
                    }
                    else
                    {
                        bm = GenerateQuickContentPreview(rc, true, pa, SceneServerDataUsage.Synchronous, 99, ref rValue, this.DropDownThumbWidth, this.DropDownThumbHeigth);

                        if (rValue == 1)  // esPending
                        {

                            thumb_data.Image = bm;
                        }

                    }

                    ch.PJS = pjs;
                    ch.Bitmap = bm;

                    m_dropdown_content_hash_collection.Add(ch);

                }
                else
                {
                    RenderContent rc = GetDropDownRenderContentCollection(thumb_data.Id);
                    uint rHash = rc.RenderHash;

                    if (force || ch.Hash != rHash)
                    {
                        ch.Hash = rHash;
                        PreviewJobSignature pjs = new PreviewJobSignature();
                        Rhino.Render.DataSources.MetaData mdc = PreviewSettingsReader.MetaDataForContent(rc);
                        PreviewAppearance pa;
                        if (thumb_data.PreviewAppearance != null)
                        {
                            pa = thumb_data.PreviewAppearance;
                        }
                        else
                        {
                            pa = new PreviewAppearance(rc.CppPointer);
                            thumb_data.PreviewAppearance = pa;
                        }
                        pa.FromMetaData(mdc);
                        uint rValue = 0;

                        Bitmap bm = GenerateRendercontentPreview(rc, DropDownThumbWidth, DropDownThumbHeigth, true, pjs, pa, ref rValue);
                        if (rValue == 1)  // esPending
                        {

                            thumb_data.Image = bm;
                        }

                        ch.PJS = pjs;
                        ch.Bitmap = bm;

                    }
                }
            }

            // Hashes whose Id is gone from the drop-down tree are dropped in two passes, so the
            // hash list is not modified while it is being enumerated.
            List<ContentHash> removeDataList = new List<ContentHash>();
            foreach (ContentHash ch in m_dropdown_content_hash_collection)
            {
                if (GetDropDownInternalThumbDataFromCollcetion(ch.Id) == null)
                {
                    removeDataList.Add(ch);
                }
            }

            foreach ( ContentHash ch in removeDataList)
            {
                m_dropdown_content_hash_collection.Remove(ch);
            }
 
        }

        /// <summary>
        /// Always creates a new thumbnail and appends it to m_collection; Selected reflects whether
        /// the current selection contains the content's Id.
        /// </summary>
        private InternalThumbData AddContentData(RenderContent content)
        {
            RenderContentCollection rca = RenderContentCollectionSelectionReader;
            InternalThumbData thumb_data;
            bool bSelected = false;
            string str = "";

            str = content.Name;


            // Is it select by Guid manualy in the Material Library?
            if (rca.Find_Sel(content.Id) != null)
            {
                bSelected = true;
            }
            thumb_data = new InternalThumbData();
            thumb_data.Name = str;
            thumb_data.Id = content.Id;
            thumb_data.Selected = bSelected;
            thumb_data.Content = content;

            m_collection.Add(thumb_data);
            return thumb_data;

        }

        /// <summary>
        /// Re-renders one drop-down thumbnail at drop-down size with a new signature and clears the
        /// bitmap stored on its hash. If its Id equals that of m_collection[0], the main preview is
        /// re-rendered as well. A newly created appearance is used for this render only and is not
        /// stored on the thumbnail. Expects a hash for the Id and a non-empty m_collection.
        /// </summary>
        public void CreateDropDownPreviewImage(InternalThumbData thumb_data)
        {
            ContentHash ch = GetDropDownContentHashFromCollection(thumb_data.Id);
            RenderContent rc = thumb_data.Content;

            PreviewJobSignature pjs = new PreviewJobSignature();
            Rhino.Render.DataSources.MetaData mdc = PreviewSettingsReader.MetaDataForContent(rc);

            PreviewAppearance pa;
            if (thumb_data.PreviewAppearance != null)
            {
                pa = thumb_data.PreviewAppearance;
            }
            else
            {
                pa = new PreviewAppearance(rc.CppPointer);
            }
            pa.FromMetaData(mdc);

            uint rValue = 0;

            Bitmap bm = GenerateRendercontentPreview(rc, DropDownThumbWidth, DropDownThumbHeigth, true, pjs, pa, ref rValue);
            if (rValue == 1)
            {
                thumb_data.Image = bm;
            }

            ch.PJS = pjs;
            ch.Bitmap = null;

            if (thumb_data.Id == m_collection[0].Id)
                this.CreatePreviewImage(m_collection[0]);

        }

        /// <summary>
        /// Replaces m_content_hash with a new hash holding the content Id and the new signature,
        /// then renders at the main thumbnail size. The image is set only when the renderer reports
        /// 1.
        /// </summary>
        public void CreatePreviewImage(InternalThumbData thumb_data)
        {
            m_content_hash = new ContentHash();
            ContentHash ch = m_content_hash;


            RenderContent rc = thumb_data.Content;

            PreviewJobSignature pjs = new PreviewJobSignature();
            Rhino.Render.DataSources.MetaData mdc = PreviewSettingsReader.MetaDataForContent(rc);

            PreviewAppearance pa;
            if (thumb_data.PreviewAppearance != null)
            {
                pa = thumb_data.PreviewAppearance;
            }
            else
            {
                pa = new PreviewAppearance(rc.CppPointer);
            }
            pa.FromMetaData(mdc);

            uint rValue = 0;

            Bitmap bm = GenerateRendercontentPreview(rc, ThumbWidth, ThumbHeigth, true, pjs, pa, ref rValue);
            if (rValue == 1)
            {
                thumb_data.Image = bm;
            }

            ch.Id = rc.Id;
            ch.PJS = pjs;
            ch.Bitmap = null;

        }

        /// <summary>
        /// Every full render in this class goes through here, using the current linear-workflow
        /// settings.
        /// </summary>
        private Bitmap GenerateRendercontentPreview(RenderContent c, int width, int heigth, bool bSuppressLocalMapping, PreviewJobSignature pjs, PreviewAppearance pa, ref uint rValue)
        {
            return InternalUtilities.GenerateRendercontentPreview(RenderContentLinearWorkflowReader, c, width, heigth, bSuppressLocalMapping, pjs, pa, ref rValue);
        }

        /// <summary>
        /// Adds the content to m_collection, then its descendants.
        /// </summary>
        private void AddContent(RenderContent content)
        {
            InternalThumbData thumb_data = AddContentData(content);

            AddChild(thumb_data, content.FirstChild);
        }

        /// <summary>
        /// Each child goes into m_collection through AddContentData as well as into
        /// parent.Children, and its own children are handled recursively. The list created at the
        /// top is attached only when the parent has no Children yet.
        /// </summary>
        private void AddChild(InternalThumbData parent, RenderContent child)
        {
            List<InternalThumbData> new_render_content_collection = new List<InternalThumbData>();

            RenderContent rcc;
            for ( ; child != null; child = child.NextSibling )
            {
               InternalThumbData thumb_data = AddContentData(child);

               if (parent.Children == null)
                    parent.Children = new_render_content_collection;

               parent.Children.Add(thumb_data);
               thumb_data.Parent = parent;

               rcc = child.FirstChild;
               AddChild(thumb_data, rcc);
            }

        }

        #endregion Functionality End

        #region System.INotifyPropertyChanged implementation

        /// <summary>
        /// Invokes the PropertyChanged event with the supplied property
        /// </summary>
        /// <param name="memberName">Supply this parameter to specify the property.</param>
        void OnPropertyChanged([CallerMemberName]  string memberName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// Both raisers check for handlers first. Every caller here passes the name explicitly, and
        /// some names, such as DropDownPreviewSettings, match no property of this class.
        /// </summary>
        void OnDropDownChanged([CallerMemberName]  string memberName = null)
        {
            if (DropDownChanged != null)
                DropDownChanged(this, new PropertyChangedEventArgs(memberName));
        }

        #endregion
    }
}
