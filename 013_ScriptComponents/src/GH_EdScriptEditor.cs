/*
 * Hosts a floating Eto window that edits a Grasshopper script object's code blocks in a
 * code-editor control, above a hand-drawn toolbar strip and below the Cache, Recover and OK row.
 * Initialize must run before the window is shown: it stores the host editor and language, builds
 * the controls, restores the saved size, and subscribes to the owner's document so the strip can
 * follow whether the script object and its document still exist. Code goes in as GH_CodeBlocks
 * split into read-only and editable runs and comes out the same way. Closing captures a snapshot
 * of the code first, so later reads still work after the control is disposed.
 */
using CSharpCompletionProvider;
using Ed.Eto;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GH_IO.Serialization;
using static CSharpCompletionProvider.CompletionProvider;
using StackLayout = Eto.Forms.StackLayout;
using StackLayoutItem = Eto.Forms.StackLayoutItem;
using TableCell = Eto.Forms.TableCell;
using TableLayout = Eto.Forms.TableLayout;
using TableRow = Eto.Forms.TableRow;

namespace ScriptComponents
{
    public partial class GH_EdScriptEditor : Eto.Forms.Form, IGH_ScriptEditor
    {
        #region editor mod
        /// <summary>
        /// Optional sink set through SetLogger; used only to report a content change whose sender
        /// is not the expected editor type.
        /// </summary>
        System.Action<string> logger;
        #endregion

        /// <summary>
        /// Together with m_objectId, lets the editor recognise its object and document when they
        /// are removed and loaded again; both stay Guid.Empty when Initialize receives no owner.
        /// </summary>
        private Guid m_documentId = Guid.Empty;
        private Guid m_objectId = Guid.Empty;
        /// <summary>
        /// Filled through AddButton and laid out right to left in insertion order, so the first
        /// button added sits at the far right.
        /// </summary>
        private readonly List<GH_ScriptEditorButton> Buttons = new List<GH_ScriptEditorButton>();
        /// <summary>
        /// Bounds of the hover-highlighted button; Rectangle.Empty means none. It is compared by
        /// value so the panel repaints only when the hovered button changes.
        /// </summary>
        private Rectangle m_hover = Rectangle.Empty;

        public GH_EdScriptEditor()
        {
            
        }

        private GH_ScriptEditor m_editor;

        /// <summary>
        /// m_editor and m_language are assigned before InitializeComponent because building the
        /// controls reads Language to choose the editor mode and to decide whether to create the C#
        /// completion provider.
        /// </summary>
        public void Initialize(GH_ScriptEditor editor, GH_ScriptLanguage language, IGH_DocumentObject owner)
        {
            m_editor = editor;
            m_language = language;
            InitializeComponent();
            Closing += GH_ScriptEditor_FormClosing;
            Load += GH_ScriptEditor_Load;
            UnLoad += GH_ScriptEditor_UnLoad;
            // Width and Height come from shared settings, defaulting to 700 and 500, and are
            // written back in GH_ScriptEditor_FormClosing.
            Width = Instances.Settings.GetValue("ScriptEditor:Width", 700);
            Height = Instances.Settings.GetValue("ScriptEditor:Height", 500);
            if ((owner != null))
            {
                m_objectId = owner.InstanceGuid;
                m_objectIcon = owner.Icon_24x24;
                m_document = owner.OnPingDocument();
                // An owner that is not in any document throws here, after m_objectId and
                // m_objectIcon have already been assigned.
                if (m_document == null)
                    throw new ArgumentNullException("owner.OnPingDocument()");
                m_documentId = m_document.DocumentID;
                // Document events are subscribed only when there is an owner; without one, State
                // stays at the value InitializeComponent set.
                AddDocumentHandlers();
            }
        }

        
        /// <summary>
        /// Snapshot of the code taken on OK or on the first close attempt; once it is set,
        /// GetSourceCodeAsync returns it instead of reading the control.
        /// </summary>
        GH_CodeBlocks _code;
        /// <summary>
        /// Set in OnClosed so GetSourceCodeAsync never reads from the editor control after it is
        /// gone.
        /// </summary>
        bool isClosed;
        
        
        CompletionProvider _csCompletionProvider;

        /// <summary>
        /// These two delegates are handed to the code editor for completion and signature help.
        /// They are assigned only for C#, so for VB they are still null when registered.
        /// </summary>
        Func<string, int, char, Task<List<string>>> GetCompletions;
        Func<string, int, Task<(int, int,  IList<(int, string,string, IList<(string,string)> )>)>> ProvideSignatureHelp;

        public event Action EditorClosed;

        /// <summary>
        /// Marks the window closed before raising EditorClosed, so listeners that ask for the code
        /// get the snapshot rather than a read from the control.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            isClosed = true;
            EditorClosed?.Invoke();
        }

        /// <summary>
        /// After this disposal, code can only be obtained through _code, which is why OnClosing
        /// takes the snapshot before the window closes.
        /// </summary>
        private void GH_ScriptEditor_UnLoad(object sender, EventArgs e)
        {
            CodeEditor.Dispose();
        }

        /// <summary>
        /// Subscribes to server-wide document add and remove, which GH_ScriptEditor_FormClosing
        /// undoes. It then notifies each button and lays out the toolbar now that the panel has a
        /// size.
        /// </summary>
        private void GH_ScriptEditor_Load(object sender, EventArgs e)
        {
            Instances.DocumentServer.DocumentRemoved += ServerDocumentRemoved;
            Instances.DocumentServer.DocumentAdded += ServerDocumentAdded;
            foreach (var b in Buttons)
            {
                b.FormHandleCreated(m_editor);
            }

            LayoutToolbar();
        }

        /// <summary>
        /// Mirrors Load: detaches the per-document handlers and tells each button that the form
        /// handle is gone.
        /// </summary>
        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);
            RemoveDocumentHandlers();
            foreach (var b in Buttons)
            {
                b.FormHandleDestroyed(m_editor);
            }
        }

        /// <summary>
        /// Persists the window size for the next editor and detaches the server-wide handlers added
        /// in Load.
        /// </summary>
        void GH_ScriptEditor_FormClosing(object sender, CancelEventArgs e)
        {
            Instances.Settings.SetValue("ScriptEditor:Width", Width);
            Instances.Settings.SetValue("ScriptEditor:Height", Height);
            Instances.DocumentServer.DocumentRemoved -= ServerDocumentRemoved;
            Instances.DocumentServer.DocumentAdded -= ServerDocumentAdded;
        }

        /// <summary>
        /// Transitions: Valid becomes MissingScriptComponent when the object is deleted or cannot
        /// be found while painting; it returns to Valid when the same InstanceGuid is added back. A
        /// removed document sets MissingGrasshopperDocument, and a reload with the same DocumentID
        /// that contains the object sets Valid again.
        /// </summary>
        EditorState m_editorState = EditorState.None;
        GH_Document m_document = null;
        Bitmap m_objectIcon = null;

        /// <summary>
        /// Every assignment invalidates the tool panel, so the owner icon and status message
        /// repaint on each state change.
        /// </summary>
        EditorState State {
            get => m_editorState;
            set {
                m_editorState = value;
                ToolPanel.Invalidate();
            }
        }

        /// <summary>
        /// Removing first means a second call does not subscribe the same handlers twice.
        /// </summary>
        void AddDocumentHandlers()
        {
            RemoveDocumentHandlers();
            if (m_document == null)
                return;
            m_document.ObjectsDeleted += DocumentObjectsDeleted;
            m_document.ObjectsAdded += DocumentObjectsAdded;
        }

        void RemoveDocumentHandlers()
        {
            if (m_document == null)
                return;
            m_document.ObjectsDeleted -= DocumentObjectsDeleted;
            m_document.ObjectsAdded -= DocumentObjectsAdded;
        }

        /// <summary>
        /// Reacts only while the object is missing, for example when an undo restores a deleted
        /// object with its original InstanceGuid.
        /// </summary>
        void DocumentObjectsAdded(object sender, GH_DocObjectEventArgs e)
        {
            if (State == EditorState.MissingScriptComponent)
            {
                foreach (var obj in e.Objects)
                {
                    if (obj.InstanceGuid == m_objectId)
                    {
                        State = EditorState.Valid;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only from Valid, so a missing-document state is never replaced by
        /// missing-component.
        /// </summary>
        void DocumentObjectsDeleted(object sender, GH_DocObjectEventArgs e)
        {
            if (State == EditorState.Valid)
            {
                foreach (var obj in e.Objects)
                {
                    if (obj.InstanceGuid == m_objectId)
                    {
                        State = EditorState.MissingScriptComponent;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches the reloaded document by DocumentID because it can be a new instance, then
        /// requires the object to be present before rebinding m_document to it.
        /// </summary>
        void ServerDocumentAdded(GH_DocumentServer sender, GH_Document doc)
        {
            if (State == EditorState.MissingGrasshopperDocument && doc.DocumentID == m_documentId)
            {
                foreach (var obj in doc.Objects)
                {
                    if (obj.InstanceGuid == m_objectId)
                    {
                        m_document = doc;
                        State = EditorState.Valid;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Compares by reference with the tracked instance. Clearing m_document stops the tooltip
        /// and the status message from querying a document that is no longer loaded.
        /// </summary>
        void ServerDocumentRemoved(GH_DocumentServer sender, GH_Document doc)
        {
            if (m_document == null)
                return;

            if (ReferenceEquals(doc, m_document))
            {
                m_document = null;
                State = EditorState.MissingGrasshopperDocument;
            }
        }

        GH_ScriptLanguage m_language;
        public GH_ScriptLanguage Language => m_language;

        public Point CurrentPosition => Point.Empty;

        public void SetCurrentPosition(Point position)
        {
        }

        public void RegisterAssemblies(List<GH_CustomReference> customReferences = null)
        {
        }

        public event Action TextChanged;

        public void SetLogger(Action<string> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Turns each block into a (ReadOnly, lines) pair in order. Neither editor call is awaited,
        /// so the text and the folding may be applied after this method returns.
        /// </summary>
        public void SetSourceCode(GH_CodeBlocks code)

        {
            
          
            var linesPartitionedByReadOnlyProperty = code.Select(b=>(b.ReadOnly, (IList<string>)b.Lines.ToList())).ToList();
            
            CodeEditor.SetLinesPartitionedByReadOnlyPropertyAsync(linesPartitionedByReadOnlyProperty);
            

            CodeEditor.FoldAllMarkerRegionsAsync();
            
            FocusOnSource();
        }

        /// <summary>
        /// Returns the snapshot when one exists, or an empty set when the window closed without
        /// one. Otherwise it makes one block per partition read from the editor, leaving the set
        /// empty if the read returns null, and then calls MergeConsecutiveBlocks.
        /// </summary>
        public async Task<GH_CodeBlocks> GetSourceCodeAsync()
        {
            if (_code != null || isClosed)
            {
                return _code ?? new GH_CodeBlocks();
            }

            var blocks = new GH_CodeBlocks();
            var partitionedLines= await CodeEditor.GetLinesPartitionedByReadOnlyPropertyAsync();
            if (partitionedLines != null)
            {
                foreach (var (readOnly, lines) in partitionedLines)
                {
                    blocks.Add(new GH_CodeBlock(lines, readOnly));
                }
            }

            blocks.MergeConsecutiveBlocks();
            return blocks;
        }

        /// <summary>
        /// Reads straight from the control; unlike GetSourceCodeAsync it does not consult _code or
        /// isClosed.
        /// </summary>
        public async Task<string> GetSourceCodeAsTextAsync()
        {
            return await CodeEditor.GetTextAsync();
        }

        public event Action SourceCodeChanged;

        public void FocusOnSource()
        {
        }

        /// <summary>
        /// Marker substrings that codeAlreadyInsertedInBlock uses to detect an override snippet
        /// that is already present.
        /// </summary>
        private const string solveInstanceOverridesSubText = "public override void BeforeRunScript";
        private const string previewOverrideSubText = "public override BoundingBox ClippingBox";

        /// <summary>
        /// Returns true if any of the lines contain the target text.
        /// </summary>
        private bool anyLineContainsText(IEnumerable<string> lines, string text)
        {
            return lines.Any(line => line.Contains(text));
        }


        /// <summary>
        /// True only when the new code and the block share the same marker. Example: code that
        /// holds ClippingBox, and a block that holds only BeforeRunScript, gives false, so the code
        /// is appended.
        /// </summary>
        private bool codeAlreadyInsertedInBlock(List<string> code, GH_CodeBlock block)
        {
            return (anyLineContainsText(code, solveInstanceOverridesSubText) && anyLineContainsText(block.Lines, solveInstanceOverridesSubText))
                || (anyLineContainsText(code, previewOverrideSubText) && anyLineContainsText(block.Lines, previewOverrideSubText));
        }
        
        /// <summary>
        /// async void, so callers cannot await it. Index 5 requires at least six blocks: the lines
        /// go into the sixth block, and the whole editor is then rewritten through SetSourceCode.
        /// </summary>
        public async void AppendSourceCode(List<string> code)
        {
            var blocks = await GetSourceCodeAsync();
            var block = blocks[5];
            if (!codeAlreadyInsertedInBlock(code, block))
            {
                //the code should already have the try and catch embedded
                blocks[5].AddLines(code);
                this.SetSourceCode(blocks);

            }
        }

        /// <summary>
        /// The first close attempt is cancelled while the snapshot is read from the still-living
        /// control, and Close is called again. On that second pass _code is set, so the close goes
        /// ahead.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_code == null)
            {
                e.Cancel = true;
                _code = await GetSourceCodeAsync();
                Close();
            }
        }


        /// <summary>
        /// Handlers are detached first so the strip stops tracking. SourceCodeChanged fires after
        /// _code is set, so listeners read the snapshot. The final Close is not cancelled by
        /// OnClosing because _code is no longer null.
        /// </summary>
        async void OKButton_Click(object sender, EventArgs e)
        {
            RemoveDocumentHandlers();
            _code = await GetSourceCodeAsync();
            await m_editor.CacheCurrentScriptAsync();
            SourceCodeChanged?.Invoke();
            Close();
        }

        /// <summary>
        /// Starts caching through the host editor without awaiting it, so the window stays
        /// responsive.
        /// </summary>
        void CacheButton_Click(object sender, EventArgs e)
        {
            m_editor.CacheCurrentScriptAsync();
        }



        /// <summary>
        /// Passes the chosen cache path to the host editor, which restores that script.
        /// </summary>
        void CacheMenuItemClicked(object sender, string path)
        {
            m_editor.RestoreScriptCache(path);
        }

        /// <summary>
        /// Button squares and padding are scaled by UiAdjust so the strip keeps its proportions on
        /// high-DPI screens.
        /// </summary>
        int ButtonSize => Global_Proc.UiAdjust(32);
        int ButtonPadding => Global_Proc.UiAdjust(2);

        

        /// <summary>
        /// Null is rejected. Only buttons present when Load runs receive FormHandleCreated.
        /// </summary>
        public void AddButton(GH_ScriptEditorButton button)
        {
            if (button == null)
                throw new ArgumentNullException(nameof(button));
            Buttons.Add(button);
        }

        void ToolPanel_SizeChanged(object sender, EventArgs e)
        {
            LayoutToolbar();
            ToolPanel.Invalidate();
        }

        /// <summary>
        /// Packs ButtonSize squares leftward from the right edge, each inset by the padding and one
        /// pixel smaller. Example with size 32, padding 2 and right edge 800: the first square
        /// 768..800 becomes X 770, Y 2, 27 by 27, and the next starts at 736.
        /// </summary>
        void LayoutToolbar()
        {
            int x = ToolPanel.ClientRectangle.Right;
            int l = x - ButtonSize;
            int y = ToolPanel.ClientRectangle.Top;
            int t = y + ButtonSize;
            foreach (var button in Buttons)
            {
                Rectangle bounds = Rectangle.FromLTRB(l, y, x, t);
                bounds.Inflate(-ButtonPadding, -ButtonPadding);
                bounds.Width -= 1;
                bounds.Height -= 1;
                button.Bounds = bounds;
                l -= ButtonSize;
                x -= ButtonSize;
            }
        }

        /// <summary>
        /// Leftmost ButtonSize square at full panel height, inset like the buttons, where the owner
        /// icon is drawn.
        /// </summary>
        Rectangle OwnerBounds {
            get {
                Rectangle bounds = ToolPanel.ClientRectangle;
                bounds.Width = ButtonSize;
                bounds.Inflate(-ButtonPadding, -ButtonPadding);
                bounds.Height -= 1;
                bounds.Width -= 1;
                return bounds;
            }
        }

        /// <summary>
        /// Space between the owner square and the buttons, inset 5 pixels horizontally. Example
        /// with width 829, size 32 and two buttons: X is 32 and width 733, which become X 37 and
        /// width 723.
        /// </summary>
        Rectangle MessageBounds {
            get {
                Rectangle bounds = ToolPanel.ClientRectangle;
                bounds.X += ButtonSize;
                bounds.Width -= ButtonSize;
                bounds.Width -= ButtonSize * Buttons.Count;
                bounds.Inflate(-5, -ButtonPadding);
                return bounds;
            }
        }

        /// <summary>
        /// Tried in order: owner square, message area, then buttons. The owner tooltip needs both
        /// an object id and a live document; if the object is not found it returns with no text.
        /// The message area fills text only for the two missing states.
        /// </summary>
        void GH_Tooltip_PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
        {
            if (m_objectId != Guid.Empty && m_document != null)
            {
                if (OwnerBounds.Contains(e.Point))
                {
                    IGH_DocumentObject target = m_document.FindObject(m_objectId, true);
                    if (target != null)
                    {
                        e.Icon = target.Icon_24x24;
                        e.Title = "Script owner: " + target.NickName;
                        e.Text = string.Format("This Script window is associated with the {0} object called {1}", target.Name, target.NickName);
                    }
                    return;
                }
            }
            if (MessageBounds.Contains(e.Point))
            {
                switch (State)
                {
                    case EditorState.MissingScriptComponent:
                        e.Title = "Missing Object";
                        e.Text = "The target script object no longer exists." + Environment.NewLine +
                                 "The script cannot be written back to the document.";
                        break;
                    case EditorState.MissingGrasshopperDocument:
                        e.Title = "Missing Document";
                        e.Text = "The document which contains the target script object" + Environment.NewLine +
                                 "is no longer loaded in Grasshopper.";
                        break;
                }
                return;
            }
            foreach (GH_ScriptEditorButton button in Buttons)
            {
                if (button.Bounds.Contains(e.Point))
                {
                    button.PopulateTooltip(sender, e);
                    return;
                }
            }
        }

        /// <summary>
        /// Only left clicks count, and only the first button whose bounds contain the point
        /// responds.
        /// </summary>
        void ToolPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                foreach (var button in Buttons)
                {
                    if (button.Bounds.Contains(e.Location))
                    {
                        button.RespondToMouseDown(m_editor, e);
                        ToolPanel.Invalidate();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only buttons with HighlightOnHover set m_hover. Over any other button the method returns
        /// and leaves the current highlight as it is; away from every button it clears the
        /// highlight.
        /// </summary>
        void ToolPanel_MouseMove(object sender, MouseEventArgs e)
        {
            foreach (var button in Buttons)
            {
                if (button.Bounds.Contains(e.Location))
                {
                    if (button.HighlightOnHover)
                    {
                        if (m_hover == button.Bounds)
                            return;
                        m_hover = button.Bounds;
                        ToolPanel.Invalidate();
                    }
                    return;
                }
            }
            if (!m_hover.IsEmpty)
            {
                m_hover = Rectangle.Empty;
                ToolPanel.Invalidate();
            }
        }

        /// <summary>
        /// Clears any hover highlight when the pointer leaves the panel, and repaints only if one
        /// was showing.
        /// </summary>
        void ToolPanel_MouseLeave(object sender, EventArgs e)
        {
            if (!m_hover.IsEmpty)
            {
                m_hover = Rectangle.Empty;
                ToolPanel.Invalidate();
            }
        }

        /// <summary>
        /// Draws in layers: the background, the owner icon and the message, then the hover and
        /// active highlights, then every button icon on top.
        /// </summary>
        void ToolPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(ToolPanel.BackColor);
            RenderOwnerIcon(e.Graphics);
            RenderMessage(e.Graphics);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            if (!m_hover.IsEmpty)
            {
                GH_GraphicsUtil.RenderHighlightBox(e.Graphics, m_hover, 2);
            }
            foreach (GH_ScriptEditorButton button in Buttons)
            {
                if (button.Highlight)
                {
                    GH_GraphicsUtil.RenderHighlightBox(e.Graphics, button.Bounds, 2);
                }
            }
            foreach (GH_ScriptEditorButton button in Buttons)
            {
                GH_GraphicsUtil.RenderIcon(e.Graphics, button.Bounds, button.Icon);
            }
        }

        /// <summary>
        /// In both missing states, the delete overlay is drawn in the same bounds over the object
        /// icon; in None nothing is drawn.
        /// </summary>
        void RenderOwnerIcon(Graphics graphics)
        {
            switch (State)
            {
                case EditorState.None:
                    break;
                case EditorState.Valid:
                    if (m_objectIcon != null)
                    {
                        GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, m_objectIcon);
                    }
                    break;
                case EditorState.MissingScriptComponent:
                    if (m_objectIcon != null)
                    {
                        GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, m_objectIcon);
                    }
                    GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, global::Grasshopper.My.Resources.Res_GUI.LayoutDeleteActive_20x20);
                    break;
                case EditorState.MissingGrasshopperDocument:
                    if (m_objectIcon != null)
                    {
                        GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, m_objectIcon);
                    }
                    GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, global::Grasshopper.My.Resources.Res_GUI.LayoutDeleteActive_20x20);
                    break;
            }
        }

        /// <summary>
        /// In Valid it looks the object up again and can switch State to MissingScriptComponent
        /// during painting, which queues another repaint. Valid with a null document draws an empty
        /// message.
        /// </summary>
        void RenderMessage(Graphics graphics)
        {
            if (State == EditorState.None) return;
            string message = string.Empty;
            switch (State)
            {
                case EditorState.Valid:
                    if (m_document != null)
                    {
                        IGH_DocumentObject target = m_document.FindObject(m_objectId, true);
                        if (target == null)
                        {
                            State = EditorState.MissingScriptComponent;
                            message = "Script is no longer part of the document";
                        }
                        else
                        {
                            message = "Script component: " + target.NickName;
                        }
                    }
                    break;
                case EditorState.MissingScriptComponent:
                    message = "Script is no longer part of the document";
                    break;
                case EditorState.MissingGrasshopperDocument:
                    message = "The relevant document is no longer loaded";
                    break;
            }
            graphics.TextRenderingHint = GH_TextRenderingConstants.GH_CrispText;
            graphics.DrawString(message, ToolPanel.Font, SystemBrushes.ControlText, MessageBounds, GH_TextRenderingConstants.NearCenter);
        }

 #region editor mod 
        /// <summary>
        /// Created in InitializeComponent and disposed on UnLoad.
        /// </summary>
        private Ed.Eto.Ed CodeEditor;

        public Font EditorFont {
            set => value.ToEto();
            get => null;
        }

        /// <summary>
        /// True only while TextChanged handlers run from a content change, so they can tell that
        /// the edit came from the editor.
        /// </summary>
        public bool InCharAdded { set; get; }

        /// <summary>
        /// Events whose sender is not an Ed.Eto.Ed are logged and dropped without raising
        /// TextChanged.
        /// </summary>
        void CodeEditor_ContentChanged(object sender, ContentChangedEventArgs e)
        {
            if(!(sender is Ed.Eto.Ed editor))
            {
                logger?.Invoke("editor is null. Cancel CharAdded");
                return;
            }

            InCharAdded = true;
            TextChanged?.Invoke();
            InCharAdded = false;
        }
#endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// InitializeComponent
        /// </summary>
        public void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Grasshopper.GUI.Script.GH_ScriptEditor));
            RestoreCacheLabel = new Eto.Forms.LinkButton();
            CacheButton = new Eto.Forms.Button();
            OKButton = new Eto.Forms.Button();
            ToolTip = new ToolTip();
            ToolPanel = new GH_DoubleBufferedPanel();
            GH_Tooltip = new GH_TooltipComponent();

            

            if (Language == GH_ScriptLanguage.CSharp)
            {
                CompletionProvider.Init();
                
                var assmeblyNames = new []
                {
                    "System",
                    "System.Collections",
                    "System.Collections.Generic",
                    "Rhino",
                    "Rhino.Geometry",
                    "Grasshopper",
                    "Grasshopper.Kernel",
                    "Grasshopper.Kernel.Data",
                    "Grasshopper.Kernel.Types",
                };


                var dlls = GH_ScriptEditor.DefaultAssemblyLocations();
                _csCompletionProvider = CompletionProvider.Create(assmeblyNames, dlls);
                GetCompletions = _csCompletionProvider.GetCompletion;
                ProvideSignatureHelp = _csCompletionProvider.ProvideSignatureHelp;

            }
            
            CodeEditor = new Ed.Eto.Ed(
                m_language == GH_ScriptLanguage.CSharp ? "csharp" : "vb",
                "",
                true,
                WrapMode.Word,
                false,
                null,
                null,
                true,
                true,
                false,
                "",
                false);
            CodeEditor.RegisterGetCompletionsAsync(GetCompletions);
            CodeEditor.RegisterProvideSignatureHelpAsync(ProvideSignatureHelp);

            string famName = HostUtils.RunningOnWindows ? "Consolas" : "Menlo";
            var size = HostUtils.RunningOnWindows ? 11 : 14;
            var ff = Eto.Drawing.Fonts.AvailableFontFamilies.FirstOrDefault(ff => ff.Name == famName) ?? Eto.Drawing.Fonts.AvailableFontFamilies.First();
            CodeEditor.FontFamily = ff.Name;
            CodeEditor.FontSize = size;

            CodeEditor.ContentChanged += this.CodeEditor_ContentChanged;
            

            //
            // RestoreCacheLabel
            //
            RestoreCacheLabel.Text = "Recover from cache";
            RestoreCacheLabel.ToolTip = "Recover a script from the cache";

            //
            // CacheButton
            //
            CacheButton.Text = "Cache";
            CacheButton.ToolTip = "Store the current script in the cache";

            //
            // OKButton
            //
            
            OKButton.Text = "OK";
            
            OKButton.ToolTip = "Assign the current script to the component";

            //
            // ToolTip
            //
            ToolTip.AutoPopDelay = 32000;
            ToolTip.InitialDelay = 500;
            ToolTip.ReshowDelay = 100;
            
            
            
            //
            // ToolPanel
            //
            ToolPanel.Dock = DockStyle.Top;
            ToolPanel.Location = new Point(0, 0);
            ToolPanel.Name = "ToolPanel";
            ToolPanel.Size = new Size(829, 32);
            ToolPanel.TabIndex = 3;
            
            //
            // GH_Tooltip
            //
            GH_Tooltip.Tag = null;
            GH_Tooltip.Target = ToolPanel;
            
            MinimumSize = new Eto.Drawing.Size(320, 200);
            ClientSize = new Eto.Drawing.Size(829, 598);



            
            

            var tp= new ContainerControl();
            ToolPanel.Dock = DockStyle.Top;
            tp.SuspendLayout();
            tp.Size = ToolPanel.Size;
            tp.AutoScaleDimensions = new SizeF(96F, 96F);
            tp.AutoScaleMode = AutoScaleMode.Dpi;

            

            tp.Controls.Add(ToolPanel);
            tp.ResumeLayout(false);


            var theTP = tp.ToEto();
            var rootSL = new StackLayout();
            rootSL.HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch;
            rootSL.Items.Add(theTP);
            rootSL.Items.Add(new StackLayoutItem(CodeEditor,true));



            rootSL.Items.Add(
                new TableLayout(
                    new TableRow(
                        CacheButton,
                        RestoreCacheLabel,
                        null,
                        OKButton
                        ))
            {Spacing = new Eto.Drawing.Size(4,4)}
            );

            
            
            Content = rootSL;

            Title = "Script Editor";
            this.ClearOwnerWhenFullScreen();
            State = EditorState.Valid;
        }

        /// <summary>
        /// Hands the centring to Grasshopper's Eto helper, which can keep the window on screen when
        /// limitToScreen is set.
        /// </summary>
        public void CenterFormOnCursor(bool limitToScreen)
        {
            Grasshopper.GUI.GH_EtoUtil.CenterFormOnCursor(this, limitToScreen);
        }
        /// <summary>
        /// Accepts an Eto window or a WinForms Form, which is converted to an Eto window; any other
        /// owner leaves Owner null.
        /// </summary>
        public void Show(object owner)
        {
            
            Eto.Forms.Window parent = null;
            if (owner is Eto.Forms.Window)
            {
                parent = (Eto.Forms.Window)owner;
            }
            else
            {
                Form form = owner as Form;
                if (form != null)
                    parent = form.ToEtoWindow();
            }
            Owner = parent;
            Show();
        }



        /// <summary>
        /// Backing field for OKButton. The property setter moves the Click handler from the old
        /// button to the new one, so the handler always follows the assigned control.
        /// </summary>
        Eto.Forms.Button withEventsField_OKButton;
        internal Eto.Forms.Button OKButton {
            get { return withEventsField_OKButton; }
            set {
                if (withEventsField_OKButton != null) {
                    withEventsField_OKButton.Click -= OKButton_Click;
                }
                withEventsField_OKButton = value;
                if (withEventsField_OKButton != null) {
                    withEventsField_OKButton.Click += OKButton_Click;
                }
            }
        }

        internal ToolTip ToolTip;
        GH_DoubleBufferedPanel withEventsField_ToolPanel;

        /// <summary>
        /// Assigning a panel moves all five handlers (size, mouse down, move, leave, paint) from
        /// the previous panel to the new one.
        /// </summary>
        internal GH_DoubleBufferedPanel ToolPanel {
            get { return withEventsField_ToolPanel; }
            set {
                if (withEventsField_ToolPanel != null) {
                    withEventsField_ToolPanel.SizeChanged -= ToolPanel_SizeChanged;
                    withEventsField_ToolPanel.MouseDown -= ToolPanel_MouseDown;
                    withEventsField_ToolPanel.MouseMove -= ToolPanel_MouseMove;
                    withEventsField_ToolPanel.MouseLeave -= ToolPanel_MouseLeave;
                    withEventsField_ToolPanel.Paint -= ToolPanel_Paint;
                }
                withEventsField_ToolPanel = value;
                if (withEventsField_ToolPanel != null) {
                    withEventsField_ToolPanel.SizeChanged += ToolPanel_SizeChanged;
                    withEventsField_ToolPanel.MouseDown += ToolPanel_MouseDown;
                    withEventsField_ToolPanel.MouseMove += ToolPanel_MouseMove;
                    withEventsField_ToolPanel.MouseLeave += ToolPanel_MouseLeave;
                    withEventsField_ToolPanel.Paint += ToolPanel_Paint;
                }
            }
        }

        Eto.Forms.Button withEventsField_CacheButton;
        /// <summary>
        /// Like OKButton, assigning a button moves the CacheButton_Click handler along with it.
        /// </summary>
        internal Eto.Forms.Button CacheButton {
            get { return withEventsField_CacheButton; }
            set {
                if (withEventsField_CacheButton != null) {
                    withEventsField_CacheButton.Click -= CacheButton_Click;
                }
                withEventsField_CacheButton = value;
                if (withEventsField_CacheButton != null) {
                    withEventsField_CacheButton.Click += CacheButton_Click;
                }
            }
        }
        Eto.Forms.LinkButton withEventsField_RestoreCacheLabel;

        /// <summary>
        /// Assigning a link button moves the RestoreCacheLabel_LinkClicked handler along with it.
        /// </summary>
        internal Eto.Forms.LinkButton RestoreCacheLabel {
            get { return withEventsField_RestoreCacheLabel; }
            set {
                if (withEventsField_RestoreCacheLabel != null) {
                    withEventsField_RestoreCacheLabel.Click -= RestoreCacheLabel_LinkClicked;
                }
                withEventsField_RestoreCacheLabel = value;
                if (withEventsField_RestoreCacheLabel != null) {
                    withEventsField_RestoreCacheLabel.Click += RestoreCacheLabel_LinkClicked;
                }
            }
        }

        GH_TooltipComponent withEventsField_GH_Tooltip;
        /// <summary>
        /// Assigning a tooltip component moves the PopulateTooltip handler, which decides the
        /// tooltip text for each part of the strip.
        /// </summary>
        internal GH_TooltipComponent GH_Tooltip {
            get { return withEventsField_GH_Tooltip; }
            set {
                if (withEventsField_GH_Tooltip != null) {
                    withEventsField_GH_Tooltip.PopulateTooltip -= GH_Tooltip_PopulateTooltip;
                }
                withEventsField_GH_Tooltip = value;
                if (withEventsField_GH_Tooltip != null) {
                    withEventsField_GH_Tooltip.PopulateTooltip += GH_Tooltip_PopulateTooltip;
                }
            }
        }
        #endregion Windows Form Designer generated code

        /// <summary>
        /// Status shown in the strip. InitializeComponent sets Valid, and None draws neither icon
        /// nor message.
        /// </summary>
        private enum EditorState
        {
            None = 0,
            Valid = 1,
            MissingScriptComponent = 2,
            MissingGrasshopperDocument = 3,
        }
    }
}
