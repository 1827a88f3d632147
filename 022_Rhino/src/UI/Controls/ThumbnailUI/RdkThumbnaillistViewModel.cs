/*
 * Mirrors the render contents of a display collection into a tree of InternalThumbData nodes,
 * renders thumbnail bitmaps for them, and syncs selection, names and tags back to the data
 * providers. DisplayData walks the top-level contents recursively and rebuilds the flat
 * m_render_content_collection lookup list. It inserts new top-level nodes into m_collection,
 * prunes nodes whose content is gone, then requests a preview for each top-level node. A preview
 * comes from a signed preview job, or else from a synchronous quick preview; asynchronous results
 * arrive through the ContentPreviewRendered event and are matched by job signature. Methods that
 * commit or react to events detach the DataChanged, collection and node handlers first and
 * reattach them afterwards.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino.Display;
using Rhino.Collections;
using Rhino.Render;
using Rhino.UI.Controls.DataSource;
using System.Drawing;
using Rhino.Render.DataSources;
using static Rhino.Render.DataSources.ContentEditorSettings;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Rhino.UI.Controls.ThumbnailUI
{
	[Guid("8941FBC8-5F5E-4792-9EF5-3E3A3876F255")]
	class RdkThumbnaillistViewModel:
		InternalRdkViewModel
	{
		#region private member

		private String m_type;
		/// <summary>
		/// Top-level thumbnail nodes shown by the UI, in the order they were inserted; descendants
		/// hang off each node's Children list rather than sitting here.
		/// </summary>
		private ObservableCollection<InternalThumbData> m_collection;
		/// <summary>
		/// Flat list of every content, top-level and descendant, reached in the last DisplayData
		/// pass. GetRenderContentCollection and RemoveDeletedContents treat it as the set of
		/// contents that still exist.
		/// </summary>
		private List<RenderContent> m_render_content_collection;
		private List<Guid> m_selected;

		/// <summary>
		/// Number of top-level contents added so far in the current DisplayData pass, used as the
		/// insert index for new nodes. For example, if A already has a node and B is new, A leaves
		/// the counter at 1 and B is inserted at index 1.
		/// </summary>
		private int m_counter;
		private Sizes m_size;
		private Modes m_mode;
		private Shapes m_shape;
		private bool m_show_units;
		private bool m_show_labels;

		/// <summary>
		/// Pixel size of normal thumbnails, derived from Size and Shape in GetPreviewSettings.
		/// </summary>
		private int m_thumb_heigth;
		private int m_thumb_width;

		/// <summary>
		/// Replaces ThumbWidth when Mode is Grid and Kind is Environment; it is only set from
		/// outside, never computed here.
		/// </summary>
		private int m_thumb_width_environment_grid;

		/// <summary>
		/// Hash of the last tree view preview, or null after a failed attempt.
		/// HandleContentPreviewRender matches incoming job signatures against its PJS.
		/// </summary>
		private ContentHash m_tree_view_preview_hash;
		/// <summary>
		/// The next three fields are single-item slots: assigning one raises PropertyChanged with
		/// the property's name, so the UI learns which node changed.
		/// </summary>
		private InternalThumbData m_preview_thumb_data;
		private InternalThumbData m_content_to_update;
		private InternalThumbData m_inuse_marker_state_to_update;

		private ObservableCollection<InternalThumbData> m_selected_contents;
		/// <summary>
		/// True while the handlers are attached; it makes RegisterControlEvents and
		/// UnRegisterControlEvents no-ops when repeated, so handlers are never attached twice.
		/// </summary>
		private bool m_hook;

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		public int ThumbWidthEnvironmentGrid
		{
			get
			{
				return m_thumb_width_environment_grid;
			}
			set
			{
				if (m_thumb_width_environment_grid != value)
				{
					m_thumb_width_environment_grid = value;
				}
			}
		}

		public int ThumbWidth
		{
			get
			{
				return m_thumb_width;
			}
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
			get
			{
				return m_thumb_heigth;
			}
			set
			{
				if (m_thumb_heigth != value)
				{
					m_thumb_heigth = value;
				}
			}
		}

		public Sizes Size
		{
			get
			{
				return m_size;
			}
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
			get
			{
				return m_mode;
			}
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
			get
			{
				return m_show_units;
			}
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
			get
			{
				return m_show_labels;
			}
			set
			{
				if (m_show_labels != value)
				{
					m_show_labels = value;
				}
			}
		}

		/// <summary>
		/// Returns Guid.Empty when the editor settings provider yields nothing.
		/// </summary>
		public Guid EditorId
		{
			get
			{
				ContentEditorSettings settings = ContentEditorSettingsReader;
				if (settings == null)
				{
					return Guid.Empty;
				}

				return settings.EditorId();
			}
		}

		/// <summary>
		/// Reading Kind also sets Shape: Wide for environments, Square for anything else. Code that
		/// reads Kind before sizing a preview therefore also updates Shape.
		/// </summary>
		public RenderContentKind Kind
		{
			get
			{
				ContentEditorSettings settings = ContentEditorSettingsReader;
				if (settings == null)
				{
					return RenderContentKind.None;
				}

				// Only a non-null settings object reaches this point; with no settings, the getter
				// returns None and leaves Shape unchanged.
				RenderContentKind kind = settings.Kind();
				if(kind == RenderContentKind.Environment)
				{
					Shape = Shapes.Wide;
				}
				else
				{
					Shape = Shapes.Square;
				}

				return kind;
			}
		}

		public Shapes Shape
		{
			get
			{
				return m_shape;
			}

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
			}
		}

		public ObservableCollection<InternalThumbData> SelectedCollection
		{
			get
			{
				return m_selected_contents;
			}
		}

		public ObservableCollection<InternalThumbData> Collection
		{
			get
			{
				return m_collection;
			}
		}

		public ContentHash TreeViewPreviewHash
		{
			get
			{
				return m_tree_view_preview_hash;
			}

			set
			{
				m_tree_view_preview_hash = value;
			}
		}

		public InternalThumbData PreivewInternalThumbData
		{
			get
			{
				return m_preview_thumb_data;
			}

			set
			{
				m_preview_thumb_data = value;
				OnPropertyChanged();
			}
		}

		public InternalThumbData UpdateContent
		{
			get
			{
				return m_content_to_update;
			}

			set
			{
				m_content_to_update = value;
				OnPropertyChanged();
			}
		}

		public InternalThumbData InUseMarkerStateContent
		{
			get
			{
				return m_inuse_marker_state_to_update;
			}

			set
			{
				m_inuse_marker_state_to_update = value;
				OnPropertyChanged();
			}
		}

		public RdkThumbnaillistViewModel()
		{
			m_collection = new ObservableCollection<InternalThumbData>();
			m_selected_contents = new ObservableCollection<InternalThumbData>();
			m_render_content_collection = new List<RenderContent>();

			RegisterControlEvents();
		}

		/// <summary>
		/// The Reader properties pass false for the first GetData flag and the Writer properties
		/// pass true for both. Writers are followed by Commit with the same provider id.
		/// </summary>
		public RenderContentCollection RenderContentCollectionReader
		{
			get
			{
				return GetData(ProviderIds.ContentDisplayCollection, false, false) as RenderContentCollection;
			}
		}

		public RenderContentCollection RenderContentCollectionWriter
		{
			get
			{
				return GetData(ProviderIds.ContentDisplayCollection, true, true) as RenderContentCollection;
			}
		}

		public RenderContentCollection RenderContentCollectionSelectionReader
		{
			get
			{
				return GetData(ProviderIds.ContentSelection, false, false) as RenderContentCollection;
			}
		}

		public RenderContentCollection RenderContentCollectionSelectionWriter
		{
			get
			{
				return GetData(ProviderIds.ContentSelection, true, true) as RenderContentCollection;
			}
		}

		public RdkContentLookup RenderContentLookupReader
		{
			get
			{
				return GetData(ProviderIds.ContentLookup, false, false) as RdkContentLookup;
			}
		}

		public RdkContentLookup RenderContentLookupWriter
		{
			get
			{
				return GetData(ProviderIds.ContentLookup, true, true) as RdkContentLookup;
			}
		}

		public LinearWorkflow RenderContentLinearWorkflowReader
		{
			get
			{
				return GetData(ProviderIds.LinearWorkflow, false, true) as LinearWorkflow;
			}

		}

		public PreviewSettings PreviewSettingsReader
		{
			get
			{
				return GetData(ProviderIds.PreviewSettings, false, true) as PreviewSettings;
			}
		}

		public PreviewSettings PreviewSettingsWriter
		{
			get
			{
				return GetData(ProviderIds.PreviewSettings, true, true) as PreviewSettings;
			}
		}

		public ContentPreviewRendered ContentPreviewRenderedReader
		{
			get
			{
				return GetData(ProviderIds.ContentPreviewRendered, false, true) as ContentPreviewRendered;
			}
		}

		public ContentEditorSettings ContentEditorSettingsReader
		{
			get
			{
				return GetData(ProviderIds.ContentEditorSettings, false, true) as ContentEditorSettings;
			}
		}

		public ContentEditorSettings ContentEditorSettingsWriter
		{
			get
			{
				return GetData(ProviderIds.ContentEditorSettings, true, true) as ContentEditorSettings;
			}
		}

		public String Type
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
					OnPropertyChanged();
				}
			}
		}

		public Layouts Layout()
		{
			return ContentEditorSettingsReader.Layout();
		}

		public int SplitterPos(Splitters splitter)
		{
			return ContentEditorSettingsReader.SplitterPos(splitter);
		}

		/// <summary>
		/// The write becomes effective only through the Commit that follows, which names the same
		/// provider id.
		/// </summary>
		public void SetSplitterPos(Splitters splitter, int pos)
		{
			ContentEditorSettingsWriter.SetSplitterPos(splitter, pos);

			Commit(ProviderIds.ContentEditorSettings);
		}

		/// <summary>
		/// A width or height of 0 means the current thumbnail size. For example, with width 0, Mode
		/// Grid and Kind Environment, the width becomes ThumbWidthEnvironmentGrid. The scene is
		/// built from the appearance's geometry, background and lighting. Rotation is applied only
		/// when the content returns a scene server. Callers treat rValue 1 as success.
		/// </summary>
		public Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason, ref uint rValue, int width = 0, int heigth = 0)
		{
			if(width == 0)
			{
				width = ThumbWidth;
				// Reading Kind here also updates Shape as a side effect.
				if(Mode == Modes.Grid && Kind == RenderContentKind.Environment)
				{
					width = ThumbWidthEnvironmentGrid;
				}
			}

			if (heigth == 0)
			{
				heigth = ThumbHeigth;
			}

			SceneServerData serverData = new SceneServerData(pa.Geometry(), pa.Background(), pa.Lighting(), usage);
			PreviewSceneServer ss = c.NewPreviewSceneServer(serverData);

			if (ss != null)
			{
				ss.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
			}

			return InternalUtilities.GenerateQuickContentPreview(c, width, heigth, ss, bSuppressLocalMapping, reason, ref rValue);
		}

		/// <summary>
		/// Serializes the appearance into its MetaData, then stores it in the preview settings and
		/// commits. The handlers are detached around the commit, so a PreviewSettings notification
		/// raised during it is not handled by OnDataChanged here.
		/// </summary>
		public void SaveMetaData(PreviewAppearance pa)
		{
			UnRegisterControlEvents();

			var psWriter = PreviewSettingsWriter;

			pa.ToMetaData();
			PreviewSettingsWriter.AddMetaData(pa.MetaData);

			Commit(ProviderIds.PreviewSettings);

			RegisterControlEvents();
		}

		/// <summary>
		/// Reloads mode, size and label/unit flags from the preview settings and recomputes the
		/// thumbnail size from Size and the current Shape. Any exception is swallowed, so fields
		/// already assigned keep their new values and the rest keep their old ones.
		/// </summary>
		public void GetPreviewSettings()
		{
			UnRegisterControlEvents();

			try
			{
				var rdk_sp = PreviewSettingsReader;
				Mode = rdk_sp.Mode();
				Size = rdk_sp.Size();
				ThumbWidth = InternalThumbData.GetPreviewWidth(Size, Shape);
				ThumbHeigth = InternalThumbData.GetPreviewHeigth(Size, Shape);

				ShowUnits = rdk_sp.ShowUnits();
				ShowLabels = rdk_sp.ShowLabels();

				// With no argument, CallerMemberName makes this raise the name
				// "GetPreviewSettings".
				OnPropertyChanged();
			}
			catch
			{
				// Do nothing
			}
			finally
			{
				RegisterControlEvents();
			}
		}

		/// <summary>
		/// Rebuilds the node tree from the display collection. The lookup list and the counter are
		/// reset first, because AddContentData uses the counter as an insert index and the list
		/// defines which contents still exist. When the collection is missing, the method returns
		/// early, but the finally block still reattaches the handlers.
		/// </summary>
		public void DisplayData(Boolean refresh = false)
		{
			UnRegisterControlEvents();

			try
			{
				m_render_content_collection.Clear();
				m_counter = 0;

				RenderContentCollection rdk_c = RenderContentCollectionReader;

				if (rdk_c == null)
				{
					return;
				}

				foreach (RenderContent rc in rdk_c)
				{
					if (rc.TopLevel)
					{
						AddContentRecursive(rc);
					}
				}

				// Pruning runs after the walk, once the lookup list holds every current content.
				RemoveDeletedContents();

				// when refreshing the main window, then do not set the collection again, set a message
				// to update the UI

				if (refresh)
				{
					OnPropertyChanged("RefreshUI");
				}
				else
				{
					OnPropertyChanged("Collection");
				}

				// Not forced, so only nodes whose render hash changed, or that have no hash yet,
				// get a new preview.
				CreatePreviewImagesAll();
			}

			catch
			{
				// No nothing
			}
			finally
			{
				RegisterControlEvents();
			}
		}

		/// <summary>
		/// Mirrors the provider's selection onto the nodes. Flags on the top-level nodes are
		/// cleared first. Each selected content found at any depth is marked, its top-level
		/// ancestor is flagged as ChildSelected, and its in-use markers are refreshed. When nothing
		/// matched, the first top-level node is selected and pushed back to the provider. Because
		/// m_selected_contents was just replaced with an empty collection, SelectContents sees
		/// counts 1 and 0 and writes the selection.
		/// </summary>
		public void SelectData()
		{
			UnRegisterControlEvents();

			try
			{
				ContentCollectionIterator it = RenderContentCollectionSelectionReader.Iterator();
				RenderContent content = it.First();
				m_selected_contents = new ObservableCollection<InternalThumbData>();

				Boolean select_first = true;

				foreach (InternalThumbData c in m_collection)
				{
					c.Selected = false;
					c.ChildSelected = false;
				}

				while (content != null)
				{
					InternalThumbData thumb_data = GetInternalThumbDataFromCollcetion(content.Id);

					if (thumb_data != null)
					{
						select_first = false;
						thumb_data.Selected = true;
						SetChildSelected(thumb_data);

						List<Color4f> colors = new List<Color4f>();
						Boolean inuse = false;
						GetInUseMarkerState(content, ref colors, ref inuse);
						thumb_data.InUse = inuse;
						thumb_data.InUseColor = colors;

						m_selected_contents.Add(thumb_data);
					}
					content = it.Next();
				}

				// The iterator is released only after the loop has finished with it.
				it.DeleteThis();

				if (select_first && m_collection.Count > 0)
				{
					InternalThumbData thumb_data_ = m_collection[0];
					thumb_data_.Selected = true;

					var c = GetRenderContentCollection(thumb_data_.Id);

					ObservableCollection<InternalThumbData> new_selection = new ObservableCollection<InternalThumbData>();
					new_selection.Add(thumb_data_);

					SelectContents(new_selection);
				}

				OnPropertyChanged("Selection");
			}
			catch
			{
				// No nothing
			}
			finally
			{
				RegisterControlEvents();
			}
		}

		/// <summary>
		/// Clears the job signature, so the next CreatePreviewImage for this node starts a new
		/// PreviewJobSignature. The node must already have a hash.
		/// </summary>
		public void ResetPreviewRequest(InternalThumbData thumb_data)
		{
			thumb_data.Hash.PJS = null;
		}

		/// <summary>
		/// Renders one content at Large size in the current Shape for the tree view. The result is
		/// stored in m_tree_view_preview_hash, so a later asynchronous render with the same
		/// signature can replace the bitmap. Returns null, and clears the stored hash, when both
		/// the job preview and the quick preview fail to return 1.
		/// </summary>
		public Bitmap CreateTreeViewPreview(Guid uuid)
		{
			// create preview...

			PreviewJobSignature pjs = null;
			PreviewSettings rdk_sp = PreviewSettingsReader;
			InternalThumbData data = GetInternalThumbDataFromCollcetion(uuid);

			RenderContent rdk_c = GetRenderContentCollection(uuid);

			MetaData md = rdk_sp.MetaDataForContent(rdk_c);

			ContentHash hash = new ContentHash();
			hash.Hash = rdk_c.RenderHash;
			hash.Id = rdk_c.Id;

			if (hash.PJS == null)
			{
				pjs = new PreviewJobSignature();
			}
			else
			{
				pjs = hash.PJS;
			}

			PreviewAppearance pa;
			Bitmap image = null;

			// here the thumnail data contains the meta data, because one must not read from file (which is potentially not up to date)

			if (data.PreviewAppearance != null)
			{
				pa = data.PreviewAppearance;
			}
			else
			{
				pa = new PreviewAppearance(rdk_c.CppPointer);
				data.PreviewAppearance = pa;
			}

			// The cached appearance is refreshed from the stored metadata on every call.
			pa.FromMetaData(md);

			uint rValue = 0;

			int width = InternalThumbData.GetPreviewWidth(Sizes.Large, Shape);
			int heigth = InternalThumbData.GetPreviewHeigth(Sizes.Large, Shape);

			image = GenerateRendercontentPreview(rdk_c, width, heigth, true, pjs, pa, ref rValue);

			if (rValue != 1)
			{
				// Fallback: a synchronous quick preview at the same size, with reason 99.
				image = GenerateQuickContentPreview(rdk_c, true, pa, SceneServerDataUsage.Synchronous, 99, ref rValue, width, heigth);

				if (rValue != 1)
				{
					m_tree_view_preview_hash = null;
					return null;
				}
			}

			hash.PJS = pjs;
			hash.Bitmap = image;

			m_tree_view_preview_hash = hash;

			return image;
		}

		/// <summary>
		/// Returns without writing when the new selection has the same count and the same content
		/// id at each position as the stored one. Otherwise it keeps the caller's collection
		/// instance, then replaces the provider's selection with those contents and commits. Unlike
		/// most writers here, it does not detach the handlers.
		/// </summary>
		public void SelectContents(ObservableCollection<InternalThumbData> ui_selectedContent)
		{
			Boolean equal = true;
			RenderContentCollection rdk_content_collection;

			if (ui_selectedContent.Count != m_selected_contents.Count)
			{
				equal = false;
			}
			else
			{
				for (int i = 0; i < ui_selectedContent.Count; i++)
				{
					RenderContent c = ui_selectedContent[i].Content;

					for (int j = 0; j < m_selected_contents.Count; j++)
					{
						if (m_selected_contents[i].Content.Id != c.Id)
						{
							equal = false;
							break;
						}
					}

					if (!equal)
					{
						break;
					}
				}
			}

			if (equal)
			{
				return;
			}

			m_selected_contents = ui_selectedContent;

			rdk_content_collection = new RenderContentCollection();

			for (int i = 0; i < ui_selectedContent.Count; i++)
			{
				RenderContent c = ui_selectedContent[i].Content;
				rdk_content_collection.Append(c);
			}

			var rdk_c = RenderContentCollectionSelectionWriter;
			rdk_c.Clear();

			rdk_c.Add(rdk_content_collection);

			Commit(ProviderIds.ContentSelection);
		}

		/// <summary>
		/// Top-level nodes need nothing. For a descendant, the node of its top-level ancestor is
		/// added to m_selected_contents and flagged. The ancestor is added once for each selected
		/// descendant it has.
		/// </summary>
		private void SetChildSelected(InternalThumbData thumb_data)
		{
			if (thumb_data.Content.TopLevel)
			{
				return;
			}

			RenderContent rc = thumb_data.Content.TopLevelParent;
			InternalThumbData td = GetInternalThumbDataFromCollcetion(rc.Id);

			if (td != null)
			{
				m_selected_contents.Add(td);
				td.ChildSelected = true;
			}
		}

		/// <summary>
		/// Ignores marker updates for other kinds. For each top-level node, it recomputes the
		/// in-use state. A change in the InUse flag is stored and announced. Otherwise the first
		/// four colors are compared as system colors, and the node is skipped only when all four
		/// match. With InUse unchanged, both color lists must hold at least four entries.
		/// </summary>
		private void UpdateMarkers(RenderContentKind kind)
		{
			if (kind != Kind)
			{
				return;
			}

			UnRegisterControlEvents();

			foreach (var thumb_data in m_collection)
			{
				List<Color4f> colors = new List<Color4f>();
				Boolean inuse = false;

				GetInUseMarkerState(thumb_data.Content, ref colors, ref inuse);

				if (thumb_data.InUse != inuse)
				{
					thumb_data.InUse = inuse;
					thumb_data.InUseColor = colors;
					// Each changed node is announced on its own by assigning this property, which
					// raises one PropertyChanged per node.
					InUseMarkerStateContent = thumb_data;
				}
				else
				{
					if (colors[0].AsSystemColor().Equals(thumb_data.InUseColor[0].AsSystemColor()))
					{
						if (colors[1].AsSystemColor().Equals(thumb_data.InUseColor[1].AsSystemColor()))
						{
							if (colors[2].AsSystemColor().Equals(thumb_data.InUseColor[2].AsSystemColor()))
							{
								if (colors[3].AsSystemColor().Equals(thumb_data.InUseColor[3].AsSystemColor())) { continue; }
							}
						}
					}

					thumb_data.InUse = inuse;
					thumb_data.InUseColor = colors;
					InUseMarkerStateContent = thumb_data; // we must talk to the viewmodel via events
				}
			}

			RegisterControlEvents();
		}

		/// <summary>
		/// Replaces the content on the node with the same id, at any depth, and announces the node
		/// through UpdateContent. Ids without a node are ignored.
		/// </summary>
		private void UpdateThumbnailData(RenderContent content)
		{
			InternalThumbData thumb_data = GetInternalThumbDataFromCollcetion(content.Id);

			if (thumb_data == null)
			{
				return;
			}

			thumb_data.Content = content;

			UpdateContent = thumb_data;
		}

		/// <summary>
		/// Resolves the node at any depth and renders it with the handlers detached.
		/// </summary>
		private void CreatePreviewImage(RenderContent content)
		{
			UnRegisterControlEvents();

			InternalThumbData td = GetInternalThumbDataFromCollcetion(content.Id);
			if (td != null)
			{
				CreatePreviewImage(td);
			}

			RegisterControlEvents();
		}

		/// <summary>
		/// Renders a preview only when forced, when the node has no hash yet, or when the stored
		/// render hash differs from the content's. For example, a stored 42 against a current
		/// RenderHash of 57 regenerates the preview and stores 57. The hash is updated before
		/// rendering, so a failed render is not retried until the hash changes again or force is
		/// set. Contents absent from the last DisplayData pass are skipped.
		/// </summary>
		public void CreatePreviewImage(InternalThumbData td, Boolean force = false)
		{
			RenderContent rdk_c;
			ContentHash hash = td.Hash;
			Bitmap bmp = null;
			Boolean new_hash = false;

			int t_width = ThumbWidth;
			int t_heigth = ThumbHeigth;

			rdk_c = GetRenderContentCollection(td.Id);

			if(rdk_c == null) { return; }

			if(Mode == Modes.Grid && Kind == RenderContentKind.Environment)
			{
				t_width = ThumbWidthEnvironmentGrid;
			}

			if (hash == null)
			{
				hash = new ContentHash();

				rdk_c = GetRenderContentCollection(td.Id);

				hash.Hash = rdk_c.RenderHash;
				hash.Id = td.Id;
				new_hash = true;
				td.Hash = hash;
			}

			// new_hash covers a node seen for the first time, whose hash was just set to the
			// current value and would otherwise compare equal.
			if (force || new_hash || (hash.Hash != rdk_c.RenderHash))
			{
				hash.Hash = rdk_c.RenderHash;

				PreviewJobSignature pjs = null;

				// An existing signature is reused, so an asynchronous result for this node keeps
				// matching it.
				if (hash.PJS == null)
				{
					pjs = new PreviewJobSignature();
				}
				else
				{
					pjs = hash.PJS;
				}

				PreviewSettings rdk_sp = PreviewSettingsReader;
				MetaData md = rdk_sp.MetaDataForContent(rdk_c);

				PreviewAppearance pa;

				if (td.PreviewAppearance != null)
				{
					pa = td.PreviewAppearance;
				}
				else
				{
					pa = new PreviewAppearance(rdk_c.CppPointer);
					td.PreviewAppearance = pa;
				}

				pa.FromMetaData(md);

				uint rValue = 0;

				bmp = GenerateRendercontentPreview(rdk_c, t_width, t_heigth, true, pjs, pa, ref rValue);

				// If a preview command is present, we are done
				// otherwise we need to generate our own dummy... except the render content is a texture
				// for texture we do not want the quick preview... too slow...
				if (rValue == 1)
				{
					td.Image = bmp;
				}
				else
				{
					// Textures get no quick-preview fallback; their image stays as it was.
					if(Kind != RenderContentKind.Texture)
					{
						bmp = GenerateQuickContentPreview(rdk_c, true, pa, SceneServerDataUsage.Synchronous, 99, ref rValue, t_width, t_heigth);

						if (rValue == 1)
						{
							td.Image = bmp;
						}
					}
				}
		

				hash.PJS = pjs;
				// The stored bitmap is the last attempt's result and may be null.
				hash.Bitmap = bmp;

				if (bmp != null)
				{
					PreivewInternalThumbData = td; // must be called after PJS gets updated, because the callback relies on it.
				}
			}
		}

		/// <summary>
		/// Forced only by the PreviewSettings event path; DisplayData calls it unforced.
		/// </summary>
		private void CreatePreviewImagesAll(Boolean force = false)
		{
			foreach (InternalThumbData td in m_collection)
			{
				CreatePreviewImage(td, force);
			}
		}

		private Bitmap GenerateRendercontentPreview(RenderContent c,
												    int width, 
												    int heigth, 
												    Boolean bSuppressLocalMapping, 
												    PreviewJobSignature pjs, 
												    PreviewAppearance pa,
													ref uint rValue)
		{
			// Passes the current linear workflow from its provider into every job preview.
			return InternalUtilities.GenerateRendercontentPreview(RenderContentLinearWorkflowReader, c, width, heigth, bSuppressLocalMapping, pjs, pa, ref rValue);
		}

		private void GetInUseMarkerState(RenderContent c, ref List<Color4f> colors, ref Boolean bInUse)
		{
			InternalUtilities.GetInUseMarkerState(c, ref colors, ref bInUse);
		}

		/// <summary>
		/// Dispatches provider notifications by DataType. Preview updates are acted on only for
		/// contents of this view's Kind. Database attach, detach and replace events, and display
		/// collection changes, rebuild the tree. NullGuid rebuilds with RefreshUI. Parameter
		/// changes of All_Changed, GroupId, Notes or Tags refresh a single node. Preview settings
		/// reload the sizes and force every preview. Marker events are filtered by kind. Editor
		/// settings changes are passed on as a property name.
		/// </summary>
		private void OnDataChanged(object sender, EventInfoArgs args)
		{
			if (args.DataType == ProviderIds.ContentUpdatePreview)
			{
				ContentUpdatePreviewEventInfo ei = new ContentUpdatePreviewEventInfo(args.EventInfoPtr);

				RenderContent rdk_c = ei.Content();

				if (Kind == GetKindFromContent(rdk_c))
				{
					CreatePreviewImage(rdk_c);
				}
			}

			if (args.DataType == ProviderIds.ContentPreviewRendered)
			{
				HandleContentPreviewRender();
			}

			if (args.DataType == ProviderIds.ContentSelection)
			{
				SelectData();
			}

			if (args.DataType == ProviderIds.ContentDatabase)
			{
				ContentDatabaseEventInfo ei = new ContentDatabaseEventInfo(args.EventInfoPtr);

				RenderContent content = ei.Content();

				if (ei.Type() == ContentDatabaseEventInfo.Types.Attached) { DisplayData(); }
				if (ei.Type() == ContentDatabaseEventInfo.Types.Detached) { DisplayData(); }

				if (ei.Type() == ContentDatabaseEventInfo.Types.Replaced)
				{
					DisplayData();
				}
			}

			if (args.DataType == ProviderIds.ContentDisplayCollection)
			{
				DisplayData();
			}

			if (args.DataType == ProviderIds.ContentParam)
			{
				ContentParamEventInfo ei = new ContentParamEventInfo(args.EventInfoPtr);

				RenderContent rdk_c = ei.Content();

				if (ei.Type() == ContentParamEventInfo.Types.All_Changed
				|| ei.Type() == ContentParamEventInfo.Types.GroupId)
				{
					UpdateThumbnailData(rdk_c);
				}

				if (ei.Type() == ContentParamEventInfo.Types.Notes
				|| ei.Type() == ContentParamEventInfo.Types.Tags)
				{
					UpdateThumbnailData(rdk_c);
				}
			}

			if (args.DataType == ProviderIds.NullGuid)
			{
				DisplayData(true);
			}

			if (args.DataType == ProviderIds.PreviewSettings)
			{
				GetPreviewSettings();

				CreatePreviewImagesAll(true);
			}

			if (args.DataType == ProviderIds.ContentUpdatePreviewMarkersEventInfo)
			{
				ContentUpdatePreviewMarkersEventInfo ei = new ContentUpdatePreviewMarkersEventInfo(args.EventInfoPtr);

				RenderContentKind k = ei.Kind();
				UpdateMarkers(k);
			}

			if (args.DataType == ProviderIds.ContentEditorSettings)
			{
				OnPropertyChanged("ContentEditorSettings");
			}
		}

		#region Event-Hooking

		/// <summary>
		/// Attaches the data handler, the collection handler, and the property handler of every
		/// node at every depth, once per detached period.
		/// </summary>
		public void RegisterControlEvents()
		{
			if (!m_hook)
			{
				DataChanged += OnDataChanged;

				m_collection.CollectionChanged += OnCollectionChanged;

				foreach (InternalThumbData td in m_collection)
				{
					RegisterChildren(td, true);
				}

				m_hook = true;
			}
		}

		public void UnRegisterControlEvents()
		{
			if (m_hook)
			{
				DataChanged -= OnDataChanged;

				m_collection.CollectionChanged -= OnCollectionChanged;

				foreach (InternalThumbData td in m_collection)
				{
					RegisterChildren(td, false);
				}

				m_hook = false;
			}
		}

		/// <summary>
		/// Attaches or detaches the node-property handler on the node and all its descendants,
		/// depth-first.
		/// </summary>
		private InternalThumbData RegisterChildren(InternalThumbData node, Boolean register)
		{
			if (register)
			{
				node.PropertyChanged += InternalThumbDataElementViewModelPropertyChanged;
			}
			else
			{
				node.PropertyChanged -= InternalThumbDataElementViewModelPropertyChanged;
			}

			if (node.Children == null)
			{
				return null;
			}

			foreach (var child in node.Children)
			{
				InternalThumbData ret = RegisterChildren(child, register);

				if (ret != null)
				{
					return ret;
				}
			}

			return null;
		}

		/// <summary>
		/// Removed items lose their property handler. New items get theirs at the next
		/// RegisterControlEvents, which walks the whole tree. DisplayData detaches this handler
		/// before editing m_collection, so its own inserts and removals do not re-enter here.
		/// </summary>
		private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				foreach (InternalThumbData td in e.OldItems)
				{
					td.PropertyChanged -= this.InternalThumbDataElementViewModelPropertyChanged;
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (var item in e.NewItems)
				{
					// added elements will be hooked with the next update call
					InternalThumbData td = (InternalThumbData)item;
				}
			}

			// we need to call this function anyway, because for example
			// if a texture is added....
			DisplayData();
		}

		/// <summary>
		/// Writes Name and Tags edits from a node back to its content, each inside its own undo
		/// record, and commits. Other property names are ignored. The handlers are detached
		/// meanwhile, so the commit and any node updates it causes do not loop back here.
		/// </summary>
		private void InternalThumbDataElementViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			InternalThumbData ifc_thumb_data = (InternalThumbData)sender;

			String name = ifc_thumb_data.Name;
			Guid id = ifc_thumb_data.Id;
			RenderContent content = null;

			UnRegisterControlEvents();


			if (e.PropertyName.CompareTo("Name") == 0)
			{
				using (NewUndoHelper("Content name changed"))
				{
					content = RenderContentLookupWriter.LookUpContent(id);
					content.Name = name;

					Commit(ProviderIds.ContentLookup);
				}
			}

			if (e.PropertyName.CompareTo("Tags") == 0)
			{
				using (NewUndoHelper("Content tags changed"))
				{
					content = RenderContentLookupWriter.LookUpContent(id);
					// Tags are joined with a trailing separator, skipping empties. For example,
					// wood, an empty entry and oak become "wood;oak;", which GetContentData splits
					// back into the same two tags.
					String tags = "";

					foreach (String tag in ifc_thumb_data.Tags)
					{
						if (!tag.Equals(String.Empty))
						{
							tags += (tag + ";");
						}
					}

					content.Tags = tags;
					Commit(ProviderIds.ContentLookup);
				}
			}

			RegisterControlEvents();
		}

		#endregion

		#region Helper

		/// <summary>
		/// Checked in the order texture, material, environment; any other content maps to None.
		/// </summary>
		private RenderContentKind GetKindFromContent(RenderContent content)
		{
			if (content as RenderTexture != null) { return RenderContentKind.Texture; }
			if (content as RenderMaterial != null) { return RenderContentKind.Material; }
			if (content as RenderEnvironment != null) { return RenderContentKind.Environment; }

			return RenderContentKind.None;
		}

		/// <summary>
		/// Linear search of the last pass's lookup list; returns null when the id is absent.
		/// </summary>
		private RenderContent FindContentById(Guid content_uuid)
		{
			RenderContent content = null;

			foreach (RenderContent c in m_render_content_collection)
			{
				if (c.Id == content_uuid)
				{
					content = c;
					break;
				}
			}

			return content;
		}

		/// <summary>
		/// Replaces the provider's selection with this one content and commits, with the handlers
		/// detached.
		/// </summary>
		private void SelectContent(RenderContent content)
		{
			UnRegisterControlEvents();

			var selectionWriter = RenderContentCollectionSelectionWriter;
			selectionWriter.Clear();

			RenderContentCollection rdk_c = new RenderContentCollection();

			rdk_c.Append(content);
			selectionWriter.Add(rdk_c);

			Commit(ProviderIds.ContentSelection);

			RegisterControlEvents();
		}

		/// <summary>
		/// Assigns the rendered image to each top-level node whose stored signature matches the
		/// finished job. It also assigns the image to the tree view hash when that signature
		/// matches. TreeViewPreviewFound is raised only when the tree view bitmap was set. A null
		/// image changes nothing.
		/// </summary>
		private void HandleContentPreviewRender()
		{
			UnRegisterControlEvents();

			ContentPreviewRendered ei = ContentPreviewRenderedReader;

			PreviewJobSignature pjs = ei.JobSignature();

			Boolean tree_view_preview_hash_exists = false;

			foreach (InternalThumbData thumb_data in m_collection)
			{
				ContentHash hash = thumb_data.Hash;

				if(hash == null)
				{
					continue;
				}

				if (hash.PJS != null && pjs.Comapre(hash.PJS))
				{
					InternalThumbData td = GetInternalThumbDataFromCollcetion(hash.Id);

					if (td != null)
					{
						Bitmap bmp = ei.Dib();

						if (bmp != null)
						{
							td.Image = bmp;
							PreivewInternalThumbData = td; // must be called after PJS gets updated, because the callback relies on it.
						}
					}
				}
			}

			if(m_tree_view_preview_hash != null && m_tree_view_preview_hash.PJS != null && pjs.Comapre(m_tree_view_preview_hash.PJS))
			{
				Bitmap bmp = ei.Dib();
				if (bmp != null)
				{
					m_tree_view_preview_hash.Bitmap = bmp;
					tree_view_preview_hash_exists = true;
				}
			}

			if (tree_view_preview_hash_exists)
			{
				OnPropertyChanged("TreeViewPreviewFound");
			}

			RegisterControlEvents();
		}

		/// <summary>
		/// Returns a single content by id from the last pass's lookup list, or null.
		/// </summary>
		private RenderContent GetRenderContentCollection(Guid uuid)
		{
			foreach (RenderContent c in m_render_content_collection)
			{
				if (c.Id == uuid)
				{
					return c;
				}
			}

			return null;
		}

		/// <summary>
		/// Works in two phases, because removing items from m_collection while enumerating it would
		/// throw. Surviving top-level nodes have their descendants pruned in place. Each vanished
		/// node is then removed through Remove. Since DisplayData has detached the handlers, these
		/// removals do not trigger OnCollectionChanged.
		/// </summary>
		private void RemoveDeletedContents()
		{
			List<InternalThumbData> deleted_thumb_data = new List<InternalThumbData>();

			foreach (InternalThumbData thumb_data in m_collection)
			{
				if (GetRenderContentCollection(thumb_data.Id) == null) { deleted_thumb_data.Add(thumb_data); }
				else { RemoveDeletedChildren(thumb_data); }
			}

			foreach (InternalThumbData thumb_data in deleted_thumb_data)
			{
				foreach (InternalThumbData td in m_collection)
				{
					if (Remove(td, thumb_data.Id))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes the descendants of node whose Id is no longer in m_render_content_collection.
		/// </summary>
		private void RemoveDeletedChildren(InternalThumbData node)
		{
			if (node.Children == null)
			{
				return;
			}

			// Pruning happens before recursing, so the recursion visits only surviving children;
			// the subtrees of removed children go with them.
			node.Children.RemoveAll(child => GetRenderContentCollection(child.Id) == null);

			foreach (InternalThumbData child in node.Children)
			{
				RemoveDeletedChildren(child);
			}
		}

		/// <summary>
		/// Depth-first search that removes the first node with the id. Parentless nodes are removed
		/// from m_collection, others from their parent's Children. Returns false when the id is not
		/// in this subtree.
		/// </summary>
		private Boolean Remove(InternalThumbData node, Guid uuid)
		{
			if (node.Id == uuid)
			{
				if (node.Parent == null)
				{
					m_collection.Remove(node);
					return true;
				}

				node.Parent.Children.Remove(node);
				return true;
			}

			if (node.Children == null)
			{
				return false;
			}

			foreach (InternalThumbData child in node.Children)
			{
				if (Remove(child, uuid))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Depth-first search across all top-level nodes; returns the first node with the id at any
		/// depth, or null.
		/// </summary>
		private InternalThumbData GetInternalThumbDataFromCollcetion(Guid uuid)
		{
			foreach (InternalThumbData td in m_collection)
			{
				InternalThumbData it = Find(td, uuid);

				if (it != null)
				{
					return it;
				}
			}

			return null;
		}

		private InternalThumbData Find(InternalThumbData node, Guid uuid)
		{
			if (node.Id == uuid)
			{
				return node;
			}

			if(node.Children == null)
			{
				return null;
			}

			foreach (InternalThumbData child in node.Children)
			{
				InternalThumbData it = Find(child, uuid);

				if (it != null)
				{
					return it;
				}
			}

			return null;
		}

		/// <summary>
		/// Reuses the node for this id when one exists, or creates one and sets exists to false.
		/// Callers pass true in. It refreshes the name (null becomes empty), the selected flag from
		/// the provider, the tags and the in-use markers. For example, tags "wood;;oak;" become
		/// [wood, oak]. When Tags is null, the previous tag list is kept.
		/// </summary>
		private InternalThumbData GetContentData(RenderContent content, ref Boolean exists)
		{
			RenderContentCollection rdk_c = RenderContentCollectionSelectionReader;
			InternalThumbData td;
			Boolean selected = false;

			String name = "";

			if (content.Name != null)
			{
				name = content.Name;
			}

			if (rdk_c.Find_Sel(content.Id) != null)
			{
				selected = true;
			}

			td = GetInternalThumbDataFromCollcetion(content.Id);

			if (td == null)
			{
				exists = false;
				td = new InternalThumbData();
			}

			td.Name = name;
			td.Id = content.Id;
			td.Selected = selected;
			td.Content = content;

			if (content.Tags != null)
			{
				String[] tags = content.Tags.Split(';');

				td.Tags = new List<String>();

				foreach (String t in tags)
				{
					if (!t.Equals(String.Empty))
					{
						td.Tags.Add(t);
					}
				}
			}

			List<Color4f> colors = new List<Color4f>();
			Boolean inuse = false;
			GetInUseMarkerState(content, ref colors, ref inuse);
			td.InUse = inuse;
			td.InUseColor = colors;

			return td;
		}

		/// <summary>
		/// Default instances get no node and return null. A new node is inserted at index
		/// m_counter, while an existing node keeps its place. In both cases the content joins the
		/// lookup list and the counter advances.
		/// </summary>
		private InternalThumbData AddContentData(RenderContent content)
		{
			if (content.IsDefaultInstance)
			{
				// filter out the default environment
				return null;
			}

			Boolean exists = true;
			InternalThumbData thumb_data = GetContentData(content, ref exists);

			if (!exists)
			{
				m_collection.Insert(m_counter, thumb_data);
			}

			m_render_content_collection.Add(content);
			m_counter++;

			return thumb_data;
		}

		/// <summary>
		/// Adds the top-level content, then hands its children to AddChild under the returned node.
		/// </summary>
		private void AddContentRecursive(RenderContent content)
		{
			RenderContent rc;

			InternalThumbData td = AddContentData(content);

			for (rc = content.FirstChild; rc != null; rc = content.NextSibling)
			{
				AddChild(td, rc);
			}
		}

		/// <summary>
		/// Walks the sibling chain from child onward. Each sibling's node is created or reused and
		/// recorded in the lookup list, then appended to the parent's Children unless a node with
		/// the same id is already there. The method recurses into that sibling's own children.
		/// Descendants never enter m_collection or advance m_counter.
		/// </summary>
		private void AddChild(InternalThumbData parent, RenderContent child)
		{
			while (child != null)
			{
				Boolean exists = true;
				List<InternalThumbData> elements = new List<InternalThumbData>();

				InternalThumbData child_ifc = GetContentData(child, ref exists);

				m_render_content_collection.Add(child);

				if (parent.Children == null)
				{
					parent.Children = elements;
				}

				if (!CheckIfContains(parent.Children, child_ifc))
				{
					parent.Children.Add(child_ifc);
				}

				RenderContent rc = child.FirstChild;
				AddChild(child_ifc, rc);

				child = child.NextSibling;
			}
		}

		/// <summary>
		/// Membership is by Id, not by reference.
		/// </summary>
		private Boolean CheckIfContains(List<InternalThumbData> children, InternalThumbData child)
		{
			foreach (InternalThumbData c in children)
			{
				if (c.Id == child.Id)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// When no name is passed, CallerMemberName supplies the caller's name; for example, the
		/// UpdateContent setter raises "UpdateContent".
		/// </summary>
		private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));

		}
		#endregion
	}
}
