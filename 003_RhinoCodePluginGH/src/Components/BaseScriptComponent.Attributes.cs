/*
 * Adds the canvas attributes, script editor, script context, per-solve state and document wiring
 * to the generic script component. ComponentAttributes draws the component and, while the editor
 * window is visible, a translucent box joining the editor's screen rectangle to the component
 * bounds; a double-click opens the script. ScriptContext owns the script: it builds or rebuilds it
 * for a language, opens the editor, copies marshalling flags into the owner when a script is set,
 * and prepares run contexts with ghdoc and ghenv inputs. The component forwards its document's
 * solution start and end events to the context and unsubscribes when removed or when its document
 * closes.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using RhinoCodePlatform;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Projects;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Attributes;
using RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;
using RhinoCodePlatform.GH.Context;
using RhinoCodeEditor;
using Rhino.Runtime.Code.Text;

namespace RhinoCodePluginGH.Components
{
    public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam>
        : GH_Component, IScriptObject, IScriptComponent, IScriptAttribute, IScriptCommand, IGH_VariableParameterComponent
        where TScriptParam : RhinoCodePluginGH.Parameters.BaseScriptParam, new()
        where TLibraryParam : RhinoCodePluginGH.Parameters.BaseScriptLibraryParam, new()
    {
        /// <summary>
        /// Canvas attributes that add a tooltip override, a double-click that opens the editor, and
        /// the editor-to-component box drawing.
        /// </summary>
        protected class ComponentAttributes : GH_ScriptComponentAttributes<BaseScriptComponent<TScriptParam, TLibraryParam>>
        {
            /// <summary>
            /// Negated 3D border size, so passing it to Rectangle.Inflate shrinks a rectangle by
            /// the border thickness instead of growing it.
            /// </summary>
            private static readonly Size s_border_deflate = new Size(
                -SystemInformation.Border3DSize.Width,
                -SystemInformation.Border3DSize.Height
            );
            public ComponentAttributes(BaseScriptComponent<TScriptParam, TLibraryParam> owner) : base(owner) { }
            /// <summary>
            /// Keeps the base tooltip unless the owner's Tooltip is non-empty, in which case only
            /// the text is replaced.
            /// </summary>
            public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
            {
                base.SetupTooltip(canvasPoint, e);
                if (!string.IsNullOrEmpty(m_owner.Tooltip))
                {
                    e.Text = m_owner.Tooltip;
                }
            }
            /// <summary>
            /// The box is drawn after the base render, so it paints over the component. It is drawn
            /// only when a script exists, no script input parameter is in use, and the editor
            /// window is visible.
            /// </summary>
            protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
            {
                base.Render(canvas, graphics, channel);
                if (m_owner.Context.HasScript && !m_owner.UsingScriptInputParam && m_owner.Context.HasVisibleEditor)
                {
                    DrawEditorCone(canvas, graphics, channel);
                }
            }
            /// <summary>
            /// Always reports the click as handled, even when OpenScript returns early because a
            /// script input parameter is in use.
            /// </summary>
            public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                m_owner.Context.OpenScript();
                return GH_ObjectResponse.Handled;
            }
            /// <summary>
            /// Maps the editor window's screen bounds into canvas space, then fills a gradient face
            /// on each side where the component reaches past the editor rectangle, and draws four
            /// corner edges joining matching corners.
            /// </summary>
            protected virtual void DrawEditorCone(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
            {
                var screen = m_owner.Context.ScriptEditor.GetScreen();
                var rect = m_owner.Context.ScriptEditor.GetBounds();
                var bounds = Bounds;
                {
                    // Shrinks the editor rectangle by 5 units on every side before converting it
                    // to screen coordinates.
                    rect.Inset(new Eto.Drawing.Padding(5));
                    var screenRect = rect.ToSystemDrawingScreen(screen);
                    // With a 2 by 2 border this becomes Inflate(-6, -4), which trims 6 pixels from
                    // the left and right and 4 from the top and bottom.
                    screenRect.Inflate(s_border_deflate.Width - 4, s_border_deflate.Height - 2);
                    screenRect.Offset(-2, 0);
                    // Drawing happens only on the Objects channel and only in Interactive or
                    // Undefined canvas modes; other modes skip the box.
                    if (channel == GH_CanvasChannel.Objects)
                    {
                        if (canvas.DrawingMode == GH_CanvasMode.Interactive || canvas.DrawingMode == GH_CanvasMode.Undefined)
                        {
                            // Screen to canvas-client pixels first, then unprojected through the
                            // viewport into canvas units, so the editor and the component bounds
                            // share one coordinate space.
                            var clientRect = canvas.RectangleToClient(screenRect);
                            var unprojected = canvas.Viewport.UnprojectRectangle(clientRect);
                            var transparent = Color.Transparent;
                            var TL_editor = new PointF(unprojected.Left, unprojected.Top);
                            var TR_editor = new PointF(unprojected.Right, unprojected.Top);
                            var BL_editor = new PointF(unprojected.Left, unprojected.Bottom);
                            var BR_editor = new PointF(unprojected.Right, unprojected.Bottom);
                            var TL_component = new PointF(bounds.Left, bounds.Top);
                            var TR_component = new PointF(bounds.Right, bounds.Top);
                            var BL_component = new PointF(bounds.Left, bounds.Bottom);
                            var BR_component = new PointF(bounds.Right, bounds.Bottom);
                            // A side face is filled only when the component sticks out past the
                            // editor on that side. Canvas Y grows downward, so a component top of
                            // 40 against an editor top of 100 fills the top face. The top face is
                            // lightest and the bottom face darkest.
                            if (bounds.Top < unprojected.Top)
                                BoxSide(graphics, Color.FromArgb(155, 255, 255, 255), transparent, TL_editor, TR_editor, TL_component, TR_component);
                            if (bounds.Right > unprojected.Right)
                                BoxSide(graphics, Color.FromArgb(155, 240, 240, 240), transparent, TR_editor, BR_editor, TR_component, BR_component);
                            if (bounds.Bottom > unprojected.Bottom)
                                BoxSide(graphics, Color.FromArgb(155, 120, 120, 120), transparent, BL_editor, BR_editor, BL_component, BR_component);
                            if (bounds.Left < unprojected.Left)
                                BoxSide(graphics, Color.FromArgb(155, 240, 240, 240), transparent, TL_editor, BL_editor, TL_component, BL_component);
                            // All four corner edges are drawn every time; BoxEdge decides whether
                            // each is solid or dashed.
                            BoxEdge(graphics, Color.Black, Color.Transparent, 1.0f, TL_editor, TL_component, AnchorStyles.Top | AnchorStyles.Left);
                            BoxEdge(graphics, Color.Black, Color.Transparent, 1.0f, TR_editor, TR_component, AnchorStyles.Top | AnchorStyles.Right);
                            BoxEdge(graphics, Color.Black, Color.Transparent, 1.0f, BR_editor, BR_component, AnchorStyles.Bottom | AnchorStyles.Right);
                            BoxEdge(graphics, Color.Black, Color.Transparent, 1.0f, BL_editor, BL_component, AnchorStyles.Bottom | AnchorStyles.Left);
                        }
                    }
                }
                // A and B are the editor-side edge and C and D the matching component-side edge.
                // For a horizontal edge (A.X differs from B.X) the gradient runs vertically from
                // (0, mid-Y of AB) to (0, mid-Y of CD). For a vertical edge it runs horizontally
                // between the mid-X values. Example: editor top at y=100 and component top at y=40
                // give a gradient from (0,100) to (0,40), opaque at the editor and transparent at
                // the component.
                static void BoxSide(Graphics graphics, Color from, Color to, PointF A, PointF B, PointF C, PointF D)
                {
                    var origin = new PointF(A.X != B.X ? 0.0f : (A.X + B.X) * 0.5f, A.X == B.X ? 0.0f : (A.Y + B.Y) * 0.5f);
                    var term = new PointF(A.X != B.X ? 0.0f : (C.X + D.X) * 0.5f, A.X == B.X ? 0.0f : (C.Y + D.Y) * 0.5f);
                    using (var brush = new LinearGradientBrush(origin, term, from, to))
                    {
                        using (var path = new GraphicsPath())
                        {
                            // TileFlipXY mirrors the gradient outside the origin-to-term span, so
                            // the parts of the quad beyond the gradient line ends are still
                            // filled.
                            brush.WrapMode = WrapMode.TileFlipXY;
                            // Traces the quad A→B→D→C so the path runs around the face without
                            // crossing itself.
                            path.AddLine(A, B);
                            path.AddLine(B, D);
                            path.AddLine(D, C);
                            path.CloseFigure();
                            graphics.FillPath(brush, path);
                        }
                    }
                }
                // Draws a line from editor corner A to component corner B, fading from black to
                // transparent. The line is dashed, 5 on and 5 off, when IsVisibleExtrusionEdge
                // judges the corner hidden.
                static void BoxEdge(Graphics graphics, Color from, Color to, float size, PointF A, PointF B, AnchorStyles side)
                {
                    using (var brush = new LinearGradientBrush(A, B, from, to))
                    {
                        using (var pen = new Pen(brush, size))
                        {
                            if (!IsVisibleExtrusionEdge(B, A, side))
                            {
                                pen.DashStyle = DashStyle.Dash;
                                pen.DashPattern = new float[] { 5, 5 };
                                pen.DashCap = DashCap.Triangle;
                            }
                            graphics.DrawLine(pen, A, B);
                        }
                    }
                }
                // back is the component corner and front is the editor corner. The vertical flag
                // checks whether the component corner lies beyond the editor corner in that
                // direction, the horizontal flag does the same on X, and the results are OR-ed.
                // Example: a top-left component corner at (40,30) and editor corner at (60,50)
                // give 30 < 50, so the edge is visible and drawn solid.
                static bool IsVisibleExtrusionEdge(PointF back, PointF front, AnchorStyles sides)
                {
                    var state = false;
                    if (sides.HasFlag(AnchorStyles.Top)) state |= back.Y < front.Y;
                    else if (sides.HasFlag(AnchorStyles.Bottom)) state |= back.Y > front.Y;
                    if (sides.HasFlag(AnchorStyles.Right)) state |= back.X > front.X;
                    else if (sides.HasFlag(AnchorStyles.Left)) state |= back.X < front.X;
                    return state;
                }
            }
        }
        /// <summary>
        /// Editor wrapper bound to the shared run group id and to the template and example
        /// libraries. It reports the Rhino3D platform id for its debug controls.
        /// </summary>
        protected class ScriptEditor : RhinoCodePlatform.GH.Context.ScriptEditor
        {
            public ScriptEditor(BaseScriptComponent<TScriptParam, TLibraryParam> owner)
                : base(s_runGroupId, owner, TemplatesLibrary, ExamplesLibrary) { }

            protected override Rhino.Runtime.Code.Platform.PlatformIdentity GetDebugControlsPlatform()
            {
                return RhinoCodePlatform.Rhino3D.Rhino3DPlatform.Instance.Id;
            }
        }
        protected partial class ScriptContext : ScriptContext<Grasshopper1Script>
        {
            protected readonly BaseScriptComponent<TScriptParam, TLibraryParam> m_owner;

            /// <summary>
            /// These are static, so one value is shared by every context of the same closed generic
            /// component type. EndSolution resets both.
            /// </summary>
            public static BuildKind SolutionKind { get; set; }
            public static bool IsDebugStopped { get; private set; }

            public bool EnforceParamsOnCreate { get; set; } = true;
            /// <summary>
            /// Created once per context and shared by the run, debug and profile groups and by the
            /// ghdoc and ghenv inputs.
            /// </summary>
            public readonly ProxyDocument ProxyDocument;

            public ScriptContext(BaseScriptComponent<TScriptParam, TLibraryParam> owner)
                : base
                    (
                        owner,
                        new ScriptEditor(owner)
                    )
            {
                m_owner = owner;
                ProxyDocument = new ProxyDocument(owner);
            }
            /// <summary>
            /// Returns false only when a script input parameter is in use. Otherwise it makes sure
            /// a script exists in the given language, rebuilding when none exists or the language
            /// differs. A script that already matches is kept unchanged.
            /// </summary>
            public bool TryPrepareScript(ILanguage language)
            {
                if (m_owner.UsingScriptInputParam)
                {
                    return false;
                }
                if (HasScript)
                {
                    if (!Script.LanguageSpec.Matches(language.Id))
                    {
                        ReBuildScript(language);
                    }
                }
                else
                {
                    ReBuildScript(language);
                }
                return true;
            }
            /// <summary>
            /// Does nothing when a script input parameter drives the component. If an editor
            /// already exists it reopens straight away. If there is no editor and the script's
            /// language cannot be resolved, it reports an error and opens nothing. If there is no
            /// script, one is built from the default.
            /// </summary>
            public void OpenScript()
            {
                if (m_owner.UsingScriptInputParam)
                {
                    return;
                }
                var defaultCulture = Rhino3DPlatform.GetDefaultCulture();
                var culture = Rhino3DPlatform.GetCurrentCulture();
                if (HasScript)
                {
                    if (ScriptEditor.HasEditor)
                    {
                        BeginEdit(Instances.EtoDocumentEditor, culture, defaultCulture);
                        return;
                    }
                    else if (RhinoCode.Languages.QueryLatest(Script.LanguageSpec) is null)
                    {
                        m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to determine language for script");
                        return;
                    }
                }
                else
                {
                    ReBuildScriptFromDefault();
                }
                // When the component is locked or document solutions are disabled, ReBuild runs
                // here before the editor opens; on the other paths it is not called by this
                // method.
                if (m_owner.Locked || !GH_Document.EnableSolutions)
                {
                    ReBuild();
                }
                BeginEdit(Instances.EtoDocumentEditor, culture, defaultCulture);
            }
            public virtual void InitLanguages(GH_Document document)
            {
                base.InitLanguages(CreateProgressReporter(document));
            }
            /// <summary>
            /// Acts only while some registered language is still awaiting initialisation. After
            /// initialising, it reports an error if no language matches the spec. When nothing is
            /// awaiting, it returns without any check or message.
            /// </summary>
            public virtual void InitLanguages(GH_Document document, LanguageSpec languageSpec)
            {
                if (RhinoCode.Languages.QueryRegistered().QueryAwaiting().Any())
                {
                    base.InitLanguages(languageSpec, CreateProgressReporter(document));
                    if (RhinoCode.Languages.QueryLatest(languageSpec) is not null)
                    {
                        return;
                    }
                    m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Language {languageSpec} is not registered");
                }
            }
            /// <summary>
            /// Without a script this is a no-op, so the spec is not stored anywhere.
            /// </summary>
            public virtual void SetLanguageSpec(LanguageSpec languageSpec)
            {
                if (HasScript)
                {
                    Script.LanguageSpec = languageSpec;
                }
            }
            /// <summary>
            /// Closes any open edit, then builds a new script titled with the component nickname.
            /// Python uses the Python 2 text when the spec matches Python2 and the Python 3 text
            /// otherwise. C# and Visual Basic use their instance templates, and any other family
            /// gets empty text.
            /// </summary>
            public virtual void SetScript(ILanguage language)
            {
                EndEdit();
                var script = new Grasshopper1Script(language.Id)
                {
                    Title = m_owner.NickName,
                    Text = language.Id.Taxon.Family switch
                    {
                        "python" => LanguageSpec.Python2.Matches(language.Id) ? Grasshopper1Script.PY2Script.Text : Grasshopper1Script.PY3Script.Text,
                        "csharp" => Grasshopper1Script.CSScriptInstance.Text,
                        "visualbasic" => Grasshopper1Script.VBScriptInstance.Text,
                        _ => string.Empty
                    },
                };
                SetScript(script);
            }
            /// <summary>
            /// EndEdit runs before the old script is disposed, so the editor is detached first. The
            /// script's marshal flags are copied into the owner and the converters are updated
            /// before the new script is installed.
            /// </summary>
            public virtual void SetScript(Grasshopper1Script script)
            {
                EndEdit();
                m_owner.m_marshInputs = script.MarshInputs;
                m_owner.m_marshOutputs = script.MarshOutputs;
                m_owner.m_marshGuids = script.MarshGuids;
                m_owner.UpdateParamConverters(script.LanguageSpec);
                Script?.Dispose();
                Script = script;
            }

            /// <summary>
            /// Applies only when code exists. With a visible editor the user must answer Yes, or
            /// nothing changes; with no visible editor there is no prompt. If the existing code's
            /// RunScript signature can be carried into the template, the updated text replaces the
            /// plain template text.
            /// </summary>
            public void ApplyTemplate(Template template)
            {
                if (TryGetCode(out var code))
                {
                    var templateMessageText = "Are you sure you want to replace existing code with template?";
                    if (HasVisibleEditor && ScriptEditor.CodeEditor.PromptQuestion(templateMessageText, Eto.Forms.MessageBoxType.Question, false, false) is not Eto.Forms.DialogResult.Yes)
                    {
                        return;
                    }
                    var templateText = template.Text;
                    if (Grasshopper1Script.UpdateRunScriptSignature(code, template.Text, out var updated, m_owner.MarshInputs))
                    {
                        templateText = updated;
                    }
                    code.Text.Set(templateText);
                }
            }

            /// <summary>
            /// Only a successful base BeginEdit installs the dashboard, the template command and
            /// the location handler. Without code, the template command id is bound to a disabled
            /// command so it cannot run.
            /// </summary>
            public override bool BeginEdit(Eto.Forms.Window window, CultureInfo culture, CultureInfo defaultCulture)
            {
                if (base.BeginEdit(window, culture, defaultCulture))
                {
                    ScriptEditor.Dashboard = new EditorControls(this);
                    {
                        if (TryGetCode(out _))
                        {
                            ScriptEditor.CodeEditor.BindCommand(new ApplyTemplateFromTryCommand(this, ScriptEditor.CodeEditor));
                        }
                        else
                        {
                            ScriptEditor.CodeEditor.BindCommand(ApplyTemplateFromTryCommand.ID, new CodeEditorDisabledCommand(ScriptEditor.CodeEditor));
                        }
                        Instances.DocumentEditor.LocationChanged += Document_LocationChanged;
                    }
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Undoes what BeginEdit installed, but only while an editor exists, and expires the
            /// script cache. base.EndEdit runs in every case.
            /// </summary>
            public override bool EndEdit()
            {
                if (ScriptEditor.HasEditor)
                {
                    ScriptEditor.Dashboard = null;
                    ScriptEditor.CodeEditor.UnbindCommand(ApplyTemplateFromTryCommand.ID);
                    Instances.DocumentEditor.LocationChanged -= Document_LocationChanged;
                    Script?.ExpireCache();
                }
                return base.EndEdit();
            }
            /// <summary>
            /// Resets the shared static solve flags after each solution ends.
            /// </summary>
            public override void EndSolution()
            {
                base.EndSolution();
                SolutionKind = default;
                IsDebugStopped = false;
            }

            /// <summary>
            /// ghdoc and ghenv are read-only and use replace: false, so inputs already set under
            /// those names stay as they are. Marshalled inputs and outputs map to the Structs
            /// conversion policy and unmarshalled ones to Objects. Output streams are prepared only
            /// for the standard output parameter or a visible editor.
            /// </summary>
            public override RunContext PrepareContext(RunContext context)
            {
                context = base.PrepareContext(context);
                context.Options["python.keepScope"] = true;
                context.Options["grasshopper.inputs.marshaller.asStructs"] = false;
                context.Options["grasshopper.outputs.marshaller.asStructs"] = false;
                context.Inputs.Set("ghdoc", ProxyDocument, allowWrite: false, replace: false);
                context.Inputs.Set("ghenv", new ProxyScriptEnv(ProxyDocument), allowWrite: false, replace: false);
#pragma warning disable CS0612
                context.Inputs.ConvertPolicy = m_owner.MarshInputs ? ConvertPolicy.Structs : ConvertPolicy.Objects;
                context.Outputs.ConvertPolicy = m_owner.MarshOutputs ? ConvertPolicy.Structs : ConvertPolicy.Objects;
#pragma warning restore CS0612
                if (m_owner.UsingStandardOutputParam || HasVisibleEditor)
                {
                    PrepareStreams(context);
                }
                Rhino3DProjectServer.Instance?.PrepareContext(context, m_owner);
                return context;
            }
            /// <summary>
            /// Runs the base preparation for the given code, then lets the owner add its parameter
            /// converters to the same context.
            /// </summary>
            public override RunContext PrepareContext(Code code, RunContext context)
            {
                context = base.PrepareContext(code, context);
                m_owner.PrepareConverters(code, context);
                return context;
            }

            /// <summary>
            /// The run, debug and profile groups all receive the same ProxyDocument as the
            /// context's inputs.
            /// </summary>
            protected override RunGroup CreateRunGroup(Code code)
            {
                return new Grasshopper1RunGroup(code, ProxyDocument);
            }
            protected override DebugGroup CreateDebugGroup(Code code)
            {
                return new Grasshopper1DebugGroup(code, ProxyDocument);
            }
            protected override ProfileGroup CreateProfileGroup(Code code)
            {
                return new Grasshopper1ProfileGroup(code, ProxyDocument);
            }
        }

        /// <summary>
        /// Per-solve bookkeeping. IterGuess is -1 outside a solve. End clears the iteration, the
        /// solving flag and the execution group, but leaves ErrorFlags and the instance fields as
        /// they are.
        /// </summary>
        private sealed class SolveState
        {
            /// <summary>
            /// Shared instance for the not-solving state; _state starts out pointing at it.
            /// </summary>
            public static SolveState Empty = new SolveState(false);

            public int IterGuess;
            public bool IsSolving;
            public ErrorFlags ErrorFlags;

            public bool HasExecGroup;
            public RunGroup ExecGroup;
            public RunContext ExecCtx;

            public bool HasInstance;
            public Code InstanceCode;
            public dynamic InstanceObj;

            public SolveState(bool isSolving)
            {
                IterGuess = -1;
                IsSolving = isSolving;
                ErrorFlags = ErrorFlags.None;

                HasExecGroup = false;
                ExecGroup = null;
                ExecCtx = null;

                HasInstance = false;
                InstanceCode = null;
                InstanceObj = null;
            }

            public void End()
            {
                IterGuess = -1;
                IsSolving = false;

                HasExecGroup = false;
                ExecGroup = null;
                ExecCtx = null;
            }
        }
        private SolveState _state = SolveState.Empty;

        /// <summary>
        /// Controls whether inputs are marshalled with the legacy marshaller or pass data directly. 
        /// When true, inputs are marshalled; when false, data passes without marshalling.
        /// </summary>
        protected bool m_marshInputs = true;

        /// <summary>
        /// Controls whether outputs are marshalled with the legacy marshaller or pass data directly. 
        /// When true, outputs are marshalled; when false, data passes without marshalling.
        /// </summary>
        protected bool m_marshOutputs = true;

        /// <summary>
        /// Controls whether GUIDs are marshalled with the legacy marshaller or pass data directly. 
        /// When true, GUIDs are marshalled; when false, data passes without marshalling.
        /// </summary>
        protected bool m_marshGuids = true;

        /// <summary>
        /// Controls whether standard output lines are grafted. 
        /// When true, each line of standard output is grafted as an individual value.
        /// </summary>
        protected bool m_graftStandardOutputLines = true;

        protected BaseScriptComponent() { }
        /// <summary>
        /// Icons are loaded from the concrete type's assembly, so a derived component in another
        /// assembly finds its own resources. The base URI is derived from InstanceGuid.
        /// </summary>
        protected BaseScriptComponent(Guid guid, string icon, string defaultIcon,
            string name, string nickname, string description,
            string category, string subCategory) 
            : base(name, nickname, description, category, subCategory)
        {
            ComponentGuid = guid;
            m_icon = AssemblyResources.GetBitmap(this.GetType().Assembly, icon);
            m_defaultIcon = AssemblyResources.GetBitmap(this.GetType().Assembly, defaultIcon);
            m_baseUri = CreateBaseUri(this.InstanceGuid);
        }

        /// <summary>
        /// An empty value keeps the base tooltip, as SetupTooltip checks.
        /// </summary>
        public string Tooltip
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Languages are initialised before the solution handlers are attached.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            Context.InitLanguages(document);
            // The document-removed handler is removed in DocumentServer_DocumentRemoved or in
            // RemovedFromDocument, together with the solution handlers.
            Instances.DocumentServer.DocumentRemoved += DocumentServer_DocumentRemoved;
            document.SolutionStart += Document_SolutionStart;
            document.SolutionEnd += Document_SolutionEnd;
        }
        /// <summary>
        /// Detaches the handlers that AddedToDocument attached and closes any open editing session.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            Instances.DocumentServer.DocumentRemoved -= DocumentServer_DocumentRemoved;
            document.SolutionStart -= Document_SolutionStart;
            document.SolutionEnd -= Document_SolutionEnd;
            Context.EndEdit();
        }

        static readonly ArchiveVersion s_archiveVersion = ArchiveVersion.ReleaseEightPointEight;
        /// <summary>
        /// Lower-cases the GUID and ends with a slash, giving the form
        /// "&lt;base&gt;grasshopper/1/&lt;guid&gt;/", so relative URIs resolve beneath it.
        /// </summary>
        static Uri CreateBaseUri(Guid id)
        {
            return new Uri($"{RhinoCode.Base}grasshopper/1/{id.ToString().ToLower()}/");
        }
        /// <summary>
        /// Reacts only when the removed document has the same DocumentID as the one this component
        /// belongs to.
        /// </summary>
        void DocumentServer_DocumentRemoved(GH_DocumentServer sender, GH_Document doc)
        {
            if (doc?.DocumentID == OnPingDocument()?.DocumentID)
            {
                Instances.DocumentServer.DocumentRemoved -= DocumentServer_DocumentRemoved;
                doc.SolutionStart -= Document_SolutionStart;
                doc.SolutionEnd -= Document_SolutionEnd;
            }
        }
        /// <summary>
        /// Forwards the document's solution start to the context. Its pair below triggers
        /// EndSolution, which resets the static flags.
        /// </summary>
        void Document_SolutionStart(object _1, GH_SolutionEventArgs _2)
        {
            Context.BeginSolution();
        }
        void Document_SolutionEnd(object _1, GH_SolutionEventArgs _2)
        {
            Context.EndSolution();
        }
        /// <summary>
        /// Fixed run group id passed to every ScriptEditor of this component type.
        /// </summary>
        static readonly Guid s_runGroupId = new Guid("f9fbc2c0-b44b-47ef-8ae6-c816516923d4");
        static readonly ContextIdentity s_scopeContext = new ContextIdentity("<scope>");

        /// <summary>
        /// Read-only library with eleven entries: four Python 3, three Python 2 and four C#
        /// templates. It contains no Visual Basic template.
        /// </summary>
        public static SourceLibrary TemplatesLibrary { get; } = new SourceLibrary(new Uri(RhinoCode.Base, "ghTemplates"), isReadOnly: true)
        {
            Grasshopper1Script.PY3Script,
            Grasshopper1Script.PY3ScriptWithPackage,
            Grasshopper1Script.PY3ScriptInstance,
            Grasshopper1Script.PY3ScriptInstanceWithDraw,
            Grasshopper1Script.PY2Script,
            Grasshopper1Script.PY2ScriptInstance,
            Grasshopper1Script.PY2ScriptInstanceWithDraw,
            Grasshopper1Script.CSScript,
            Grasshopper1Script.CSScriptWithPackage,
            Grasshopper1Script.CSScriptInstance,
            Grasshopper1Script.CSScriptInstanceWithDraw,
        };

        /// <summary>
        /// Read-only examples library created with no entries.
        /// </summary>
        public static SourceLibrary ExamplesLibrary { get; } = new SourceLibrary(new Uri(RhinoCode.Base, "ghExamples"), isReadOnly: true) { };
    }
}
