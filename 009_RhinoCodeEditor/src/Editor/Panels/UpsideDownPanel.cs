/*
 * Drawable panel that lists languages with their load progress, opens dropped projects or code,
 * and raises Dismissed on any mouse release. ShowLanguages gathers matching languages into
 * _progress entries. When tracking, it also subscribes to each language's status and starts a
 * Caret tween handed to PictureProcessor. Status callbacks update the entries on the UI thread and
 * repaint. UpdateStyle caches theme colors, which GetRColor and GetLColor hand out per block
 * category. HideLanguages and disposal drop the tween, which ends HasFrames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Extensions;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;

namespace RhinoCodeEditor.Editor.Panels;

internal sealed class UpsideDownPanel : EditorPanelDrawable, IPicture
{
    #region Overrides

    /// <summary>
    /// Dropping the tween makes HasFrames false, so no more frames are reported after disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _tween = null;
            Content = null;
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Constructors

    public UpsideDownPanel(RCE rce)
    {
        _rce = rce;
        _totalBocksWidth = s_blocks.Sum(b => b.R.Width);
        // Lets the panel receive the drag events that open dropped items.
        AllowDrop = true;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Entries are appended, not replaced, so repeated calls without HideLanguages accumulate. With
    /// trackProgress false, no handlers are attached and _tween is left as it was.
    /// </summary>
    public void ShowLanguages(IEnumerable<LanguageSpec> specs, bool trackProgress)
    {
        var languages = GetLanguages(specs, trackProgress);

        foreach (var language in languages)
        {
            // S holds the live progress state and is refreshed by LanguageStatusChanged. E is a
            // snapshot of the errored flag taken here and never updated afterwards.
            var progress = new P
            {
                L = language,
                S = language.Status.Progress,
                T = language.Id.GetTitle(),
                E = language.Status.IsErrored
            };

            if (trackProgress)
                language.Status.StatusChanged += LanguageStatusChanged;

            _progress.Add(progress);
        }

        // The tween and drawing start only when tracking found at least one language that is not
        // ready yet.
        if (trackProgress && _progress.Any())
        {
            RhinoCode.Languages.WaitStatusCompleteAsync(specs);

            _tween = new Caret();
            PictureProcessor.Instance.Draw(this);
        }
    }

    /// <summary>
    /// Status handlers stay attached. A later status change finds no entry, skips the update and
    /// just repaints, until completion unsubscribes the handler.
    /// </summary>
    public void HideLanguages()
    {
        _progress.Clear();
        _tween = null;
    }

    #endregion

    #region Event Handlers

    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);

        var theme = ThemeRegistry.ActiveTheme;

        _bdark = theme.LogoDark;
        _bmedium = theme.LogoMedium;
        _blight = theme.LogoLight;
        // Dark themes use the dark shade for the line and busy-progress base colors, and light
        // themes use the light shade.
        _bline = theme.IsDark ? _bdark : _blight;
        _caret = theme.LogoAccent;
        _text = theme.TextColor;
        _busyProgressBase = theme.IsDark ? _bdark : _blight;
        _busyProgress = theme.MessageBusyColor;
        _sucess = theme.MessageOkColor;
        _error = theme.MessageErrorColor;
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
        base.OnDragEnter(e);

        // Project URIs go to the project-open command and everything else to the code-open
        // command. Entering only updates the drag args; the drop performs the open.
        if (ProjectOpenCommand.IsProjectUri(e))
            ProjectOpenCommand.UpdateFromDragArgs(_rce, e);

        else
            CodeOpenTargetCodeCommand.UpdateFromDragArgs(_rce, e);
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
        base.OnDragDrop(e);

        if (ProjectOpenCommand.IsProjectUri(e))
            ProjectOpenCommand.OpenFromDragArgs(_rce, e);

        else
            CodeOpenTargetCodeCommand.OpenFromDragArgs(_rce, e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // Fires on any mouse release over the panel, with no check of button or position.
        Dismissed?.Invoke(this, new EventArgs());
    }

    #endregion

    #region Utilities

    /// <summary>
    /// D gives the dark shade here and in GetLColor, but M and L swap: here M is medium and L is
    /// light, while GetLColor maps M to light and L to medium. E always matches L, and any other
    /// value is transparent.
    /// </summary>
    private Color GetRColor(BlockColor blockColor)
    {
        switch (blockColor)
        {
            case BlockColor.D:
                return _bdark;
            case BlockColor.M:
                return _bmedium;
            case BlockColor.L:
            case BlockColor.E:
                return _blight;
            default:
                return Colors.Transparent;
        }
    }

    private Color GetLColor(BlockColor blockColor)
    {
        switch (blockColor)
        {
            case BlockColor.D:
                return _bdark;
            case BlockColor.M:
                return _blight;
            case BlockColor.L:
            case BlockColor.E:
                return _bmedium;
            default:
                return Colors.Transparent;
        }
    }

    private void LanguageStatusChanged(ILanguage i, ProgressChangedEventArgs b)
    {
        // Runs through Application.Instance.Invoke so the _progress update and the repaint happen
        // on the UI thread.
        Application.Instance.Invoke(() =>
        {
            // Matched by Equals on the language. A miss leaves every entry untouched but still
            // repaints.
            var progress = _progress.FirstOrDefault(p => p.L.Equals(i));

            if (progress is not null)
                progress.S = i.Status.Progress;

            // Once complete, the handler detaches itself, so each language stops reporting after
            // its final state.
            if (i.Status.IsComplete)
                i.Status.StatusChanged -= LanguageStatusChanged;

            Invalidate();
        });
    }

    private static IEnumerable<ILanguage> GetLanguages(IEnumerable<LanguageSpec> specs, bool trackProgress)
    {
        // A set, so a language matched by several specs appears only once. When tracking,
        // languages that are already ready are filtered out.
        var languages = new HashSet<ILanguage>();

        foreach (var spec in specs)
        {
            if (trackProgress)
                languages.UnionWith(RhinoCode.Languages.WherePasses(spec).WherePasses(l => !l.Status.IsReady));

            else
                languages.UnionWith(RhinoCode.Languages.WherePasses(spec));
        }

        return languages.OrderBy(l => l.Id, new LanguageIdentityComparer());
    }

    #endregion

    #region Fields

    private static readonly int s_caretWidth = 6;
    private static readonly Padding s_padding = new Padding(0, 50, 0, 50);
    private static readonly Size s_blockSize = new Size(384, 300);

    /// <summary>
    /// One entry per listed language, in GetLanguages order, cleared only by HideLanguages.
    /// </summary>
    private readonly List<P> _progress = new List<P>();
    private readonly int _totalBocksWidth = 1;

    private Color _bdark = Colors.Black;
    private Color _bmedium = Colors.Black;
    private Color _blight = Colors.Black;
    private Color _bline = Colors.Black;
    private Color _caret = Colors.Red;
    private Color _text = Colors.White;
    private Color _busyProgressBase = Colors.White;
    private Color _busyProgress = Colors.Black;
    private Color _sucess = Colors.Red;
    private Color _error = Colors.Red;

    private readonly RCE _rce;

    private Caret _tween;

    /// <summary>
    /// Fixed rectangles, each tagged with a BlockColor category that GetRColor or GetLColor turns
    /// into a theme color.
    /// </summary>
    private static readonly B[] s_blocks = new B[]
    {
        new B { R = new Rectangle(66, 0, 66, 12), C = BlockColor.M },
        new B { R = new Rectangle(42, 18, 90, 12), C = BlockColor.D },
        new B { R = new Rectangle(60, 36, 72, 12), C = BlockColor.D },
        new B { R = new Rectangle(72, 54, 54, 12), C = BlockColor.D },
        new B { R = new Rectangle(72, 72, 48, 12), C = BlockColor.D },
        new B { R = new Rectangle(60, 90, 54, 12), C = BlockColor.D },

        new B { R = new Rectangle(6, 108, 96, 12), C = BlockColor.M },

        new B { R = new Rectangle(0, 126, 174, 12), C = BlockColor.M },
        new B { R = new Rectangle(0, 144, 30, 12), C = BlockColor.D },
        new B { R = new Rectangle(42, 144, 90, 12), C = BlockColor.M },
        new B { R = new Rectangle(90, 162, 48, 12), C = BlockColor.D },
        new B { R = new Rectangle(108, 180, 30, 12), C = BlockColor.D },
        new B { R = new Rectangle(126, 198, 18, 12), C = BlockColor.D },
        new B { R = new Rectangle(138, 216, 12, 12), C = BlockColor.D },

        new B { R = new Rectangle(156, 18, 18, 12), C = BlockColor.M },
        new B { R = new Rectangle(156, 36, 30, 12), C = BlockColor.M },
        new B { R = new Rectangle(150, 54, 48, 12), C = BlockColor.M },
        new B { R = new Rectangle(144, 72, 66, 12), C = BlockColor.M },
        new B { R = new Rectangle(138, 90, 78, 12), C = BlockColor.M },
        new B { R = new Rectangle(126, 108, 72, 12), C = BlockColor.L },

        new B { R = new Rectangle(192, 126, 36, 12), C = BlockColor.L },

        new B { R = new Rectangle(150, 144, 84, 12), C = BlockColor.M },
        new B { R = new Rectangle(156, 162, 132, 12), C = BlockColor.M },
        new B { R = new Rectangle(156, 180, 6, 12), C = BlockColor.L },
        new B { R = new Rectangle(156, 198, 12, 12), C = BlockColor.L },
        new B { R = new Rectangle(156, 216, 36, 12), C = BlockColor.L },

        new B { R = new Rectangle(180, 234, 120, 12), C = BlockColor.M },
        new B { R = new Rectangle(210, 252, 48, 12), C = BlockColor.M },
        new B { R = new Rectangle(228, 270, 54, 12), C = BlockColor.M },
        new B { R = new Rectangle(246, 288, 12, 12), C = BlockColor.L },

        new B { R = new Rectangle(174, 180, 18, 12), C = BlockColor.E },
        new B { R = new Rectangle(198, 180, 78, 12), C = BlockColor.M },
        new B { R = new Rectangle(210, 198, 126, 12), C = BlockColor.M },
        new B { R = new Rectangle(204, 216, 108, 12), C = BlockColor.M },

        new B { R = new Rectangle(270, 252, 24, 12), C = BlockColor.L },

        new B { R = new Rectangle(282, 144, 12, 12), C = BlockColor.L },
        new B { R = new Rectangle(300, 180, 48, 12), C = BlockColor.L },
        new B { R = new Rectangle(324, 162, 36, 12), C = BlockColor.L },
        new B { R = new Rectangle(348, 144, 30, 12), C = BlockColor.L },
        new B { R = new Rectangle(372, 126, 12, 12), C = BlockColor.L }
    };

    #endregion

    #region Types, Events, and Enumerations

    public event EventHandler Dismissed;

    /// <summary>
    /// True only while a tween exists and reports steps.
    /// </summary>
    public bool HasFrames => _tween?.HasSteps ?? false;

    public void NextFrame()
    {
        Invalidate();
    }

    private sealed class LanguageIdentityComparer : IComparer<LanguageIdentity>
    {
        public int Compare(LanguageIdentity x, LanguageIdentity y)
        {
            // Ids in the same family sort by version. Across families, x ranks after y only when
            // x's family is "python", otherwise before.
            return x.Taxon.Family == y.Taxon.Family
                ? x.Version.CompareTo(y.Version)
                : x.Taxon.Family == "python"
                    ? 1
                    : -1;
        }
    }

    private enum BlockColor
    {
        D,
        M,
        L,
        E
    }

    private sealed class B
    {
        public Rectangle R;
        public BlockColor C;
    }

    /// <summary>
    /// One listed language: L is the language, S its progress state, T its title and E its errored
    /// flag at listing time.
    /// </summary>
    private sealed class P
    {
        public Rectangle R;
        public Rectangle H;
        public ILanguage L;
        public IProgressState S;
        public string T;
        public bool E;
    }

    #endregion
}
