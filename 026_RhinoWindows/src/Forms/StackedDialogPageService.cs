/*
 * Turns Rhino stacked-dialog and properties page controls (WinForms, WPF or Eto) into native
 * window handles, wrapping WPF and Eto content in element hosts, and also reparents, redraws and
 * measures those pages. Eto containers can be themed through ApplyColorStyles, which merges a
 * panel style dictionary and a themed system-color dictionary into the container's native WPF
 * element and installs a lazily built style provider whose per-type handlers read colors from
 * ThemeSettings. The style provider, both dictionaries and two cached border brushes are static,
 * so every styled container shares them. On ThemeChanged the color dictionary is rewritten in
 * place, so panels that already merged it pick up the new colors.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf;
using Eto.Wpf.Forms.Controls;
using Eto.ExtendedRichTextArea;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using RhinoWindows.Controls;
using Color = Eto.Drawing.Color;
using Colors = System.Windows.Media.Colors;
using Control = Eto.Forms.Control;
using DataGridCell = System.Windows.Controls.DataGridCell;
using FrameworkElement = System.Windows.FrameworkElement;
using GroupBox = Eto.Forms.GroupBox;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Keyboard = System.Windows.Input.Keyboard;
using Label = Eto.Forms.Label;
using ResourceDictionary = System.Windows.ResourceDictionary;
using ResourceKeys = Xceed.Wpf.Toolkit.Themes.ResourceKeys;
using SizeF = System.Drawing.SizeF;
using SystemColors = System.Windows.SystemColors;
using Visibility = System.Windows.Visibility;
using EtoGrid = Eto.Forms.Grid;
using SWFGrid = System.Windows.Controls.DataGrid;

namespace RhinoWindows.Forms
{
  class StackedDialogPageService : IStackedDialogPageService
  {
    /// <summary>
    /// Built on the first GetRhinoStyles call and shared by every container styled afterwards.
    /// </summary>
    static Eto.DefaultStyleProvider _rhinoStyles;

    /// <summary>
    /// The one color dictionary merged into every styled panel; UpdateColors rewrites it in place
    /// when the theme changes.
    /// </summary>
    static ResourceDictionary _themedSystemColorDictionary;
    static ResourceDictionary _panelStylesDictionary;
    /// <summary>
    /// Key object in an Eto Properties store; a true value under it marks a container as already
    /// styled.
    /// </summary>
    static readonly object IsStyled = new object();

    [DllImport("user32.dll", SetLastError = true)]
    static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    /// <summary>
    /// Only a Bitmap yields an icon handle; other Image types give zero. With canBeNull false and
    /// no handle, this falls back to the bundled plug-in image, and returns zero only if that
    /// resource is not a Bitmap.
    /// </summary>
    public IntPtr GetImageHandle(System.Drawing.Image image, bool canBeNull)
    {
      var hIcon = (image is System.Drawing.Bitmap bmp) ? bmp.GetHicon() : IntPtr.Zero;
      // Example: a non-Bitmap image with canBeNull true returns IntPtr.Zero; with canBeNull false
      // it takes the fallback branch.
      if (canBeNull || hIcon != IntPtr.Zero)
      {
        return hIcon;
      }
      else
      {
        // fallback to Rhino plug-in.png
        var b = DrawingUtilities.ImageFromResource("RhinoWindows.Resources.plug-in@3x.png") as System.Drawing.Bitmap;
        return b?.GetHicon() ?? IntPtr.Zero;
      }
    }

    public IntPtr GetImageHandle(System.Drawing.Icon icon, bool canBeNull)
    {
      var hicon = icon?.Handle ?? IntPtr.Zero;
      if (canBeNull || hicon != IntPtr.Zero)
      {
        return hicon;
      }
      // A null image with canBeNull false always lands in the fallback branch of the Image
      // overload.
      return GetImageHandle((System.Drawing.Image)null, false);
    }

    static System.Windows.Media.Color ToMediaColor(System.Drawing.Color color) => System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
    static System.Windows.Media.Color ToMediaColor(Eto.Drawing.Color color) => color.ToWpf();

    static SolidColorBrush ToMediaSolidBrush(Color etoColor, ref SolidColorBrush cachedBrush)
    {
      var color = etoColor.ToWpf();
      return ToMediaSolidBrush(color, ref cachedBrush);
    }
    /// <summary>
    /// Keeps the cached brush while its color matches; on a change it builds a new brush and stores
    /// it in the cache rather than recoloring the old instance. Example: two calls with the same
    /// color return the same brush object.
    /// </summary>
    static SolidColorBrush ToMediaSolidBrush(System.Windows.Media.Color color, ref SolidColorBrush cachedBrush)
    {
      if (cachedBrush != null && cachedBrush.Color != color)
      {
        cachedBrush = null;
      }

      return cachedBrush ?? (cachedBrush = new SolidColorBrush(color));
    }

    /// <summary>
    /// Used as the Eto default style for grids: while a cell has keyboard focus and no edit is in
    /// progress, typed text is marked handled so it never reaches the cell. It also removes the
    /// grid border.
    /// </summary>
    internal static void StyleGrid(EtoGrid handler)
    {
      if (handler.ControlObject is SWFGrid swfGrid)
      {
        swfGrid.TextInput += (sender, e) =>
        {
          // During an edit the typed text has to reach the cell editor, so nothing is suppressed.
          if (handler.IsEditing) return;
          if (Keyboard.FocusedElement is DataGridCell)
          {
            e.Handled = true;
          }
        };
        handler.Border = BorderType.None;
      }
    }

    /// <summary>
    /// Applies a custom Rhino style sheet
    /// </summary>
    /// <param name="control"></param>
    /// <returns></returns>
    public static Control ApplyColorStyles(Control control)
    {
      // Only containers receive the merged dictionaries and style provider; any other control is
      // returned unchanged.
      if (control is not Eto.Forms.Container host)
        return control;

      // The All flag opts the whole container out; narrower flags are honored per control through
      // ColorsOverridden.
      if (control.TryGetDisablePanelColorStyling(out var value) && value == Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.All)
        return control;

      // A provider whose Inherit is false is left in place untouched, with no Rhino styling added.
      if (host.StyleProvider?.Inherit == false)
        return control;

      // TrySet reports false when the flag is already true, so a repeat call for the same
      // container returns at this point.
      var setStyle = host.Properties.TrySet(IsStyled, true);
      if (!setStyle)
        return control;

      var native = host.ToNative(false);
      AddWpfPanelStyle(native);
      // Styles are reapplied on each Load, and the theme subscription lives only while the
      // container is loaded, so the static event stops calling an unloaded container.
      host.Load += (sender, e) =>
      {
        host.TriggerStyleChanged();
        ThemeSettings.ThemeChanged += TriggerStyleChange;
      };
      host.UnLoad += (sender, e) => ThemeSettings.ThemeChanged -= TriggerStyleChange;

      // A named local function gives Load and UnLoad the same delegate to add and remove.
      void TriggerStyleChange(object sender, EventArgs e)
      {
        host.TriggerStyleChanged();
      }

      // Caption color is set through a native call that uses the window handle, so it waits for
      // Loaded when the element is not loaded yet; it passes true on GotFocus and false on
      // LostFocus.
      if (host is Window window)
      {
        if (native.IsLoaded)
          UnsafeNativeMethods.RHC_RhSetWindowCaptionColor(host.NativeHandle, true);
        else
          native.Loaded += (sender, e) => UnsafeNativeMethods.RHC_RhSetWindowCaptionColor(host.NativeHandle, true);
        window.GotFocus += (sender, e) =>
        {
          if (host.IsDisposed)
            return;

          UnsafeNativeMethods.RHC_RhSetWindowCaptionColor(host.NativeHandle, true);
        };
        window.LostFocus += (sender, e) =>
        {
          if (host.IsDisposed) return;
          UnsafeNativeMethods.RHC_RhSetWindowCaptionColor(host.NativeHandle, false);
        };
      }

      // An existing provider is wrapped rather than replaced, so its styles still run after the
      // Rhino ones.
      var rhinoStyle = GetRhinoStyles();
      if (host.StyleProvider != null)
      {
        host.StyleProvider = new MergedStyleProvider(rhinoStyle, host.StyleProvider);
      }
      else
      {
        host.StyleProvider = rhinoStyle;
      }
      return host;
    }

    /// <summary>
    /// Set the Rhino styles using custom control with custom handlers
    /// </summary>
    /// <returns></returns>
    static Eto.IStyleProvider GetRhinoStyles()
    {
      // The handlers below read ThemeSettings each time they run, so this one provider serves
      // every theme without being rebuilt.
      if (_rhinoStyles != null)
        return _rhinoStyles;

      _rhinoStyles = new Eto.DefaultStyleProvider();
      // A null style name registers the handler as the default style for every widget of that
      // type.
      _rhinoStyles.Add<Label>(null, c =>
      {
        c.VerticalAlignment = VerticalAlignment.Top;
      });
      _rhinoStyles.Add<CommonControl>(null, c =>
      {
        // The font is swapped only while it still matches the system default family and size.
        // Example: a control left on the default font gets EtoFonts.NormalFont; one given a larger
        // size keeps its font.
        var defaultFont = SystemFonts.Default();
        if (defaultFont.Family.Name.Equals(c.Font?.Family?.Name) &&
            defaultFont.Size == c.Font?.Size)
        {
          c.Font = EtoFonts.NormalFont;
        }
      });

      // Text color follows Enabled at the time the style runs; the disabled color is also recorded
      // for the control through OverrideDisabledTextColor.
      _rhinoStyles.Add<NumericUpDownWithUnitParsing>(null, c =>
      {
        c.BackgroundColor = ThemeSettings.Content.Entry.Enabled.Background;
        c.TextColor = c.Enabled ? ThemeSettings.Content.Entry.Enabled.Text : ThemeSettings.Content.Entry.Disabled.Text;
        c.NumericTextColor = ThemeSettings.Content.Entry.Enabled.Text;
        OverrideDisabledTextColor(c, ThemeSettings.Content.Entry.Disabled.Text);
      });

      _rhinoStyles.Add<Rhino.UI.Controls.Divider>(null, c =>
      {
        // The divider is recolored unless its disable flags include Foreground.
        if (!c.TryGetDisablePanelColorStyling(out var value) || (value & RhinoLayout.DisablePanelColorStylingProperty.Foreground) == 0)
        {
          c.Color = ThemeSettings.Content.Divider;
        }
      });
      _rhinoStyles.Add<LabelSeparator>(null, c =>
      {
        c.Color = ThemeSettings.Content.Divider;
      });

      _rhinoStyles.Add<CollapsibleSectionContainerHandler>(null, c =>
      {
        c.BackgroundColor = ThemeSettings.Content.Background;
        if (c.Header is Label header)
        {
          ApplyStyleToControl(header);
        }
      });
      _rhinoStyles.Add<EtoCollapsibleSection>(null, c =>
      {
        c.BackgroundColor = ThemeSettings.Content.Background;
      });

      // The holder gets the background twice: as an Eto color and, through its interface, as a
      // System.Drawing color.
      _rhinoStyles.Add<EtoCollapsibleSectionHolder>(null, c =>
      {
        c.BackgroundColor = ThemeSettings.Content.Background;
        (c as ICollapsibleSectionHolder).BackgroundColor = ThemeSettings.Content.Background.ToSystemDrawing();
      });

      // List controls get the entry background plus enabled or disabled text color.
      _rhinoStyles.Add<ListControl>(null, c => ApplyStyleToControl(c, ThemeSettings.Content.Entry.Enabled.Background));

      _rhinoStyles.Add<EtoExpanderHandler>(null, expander =>
      {
        expander.Divider.Color = ThemeSettings.Content.Divider;
      });

      _rhinoStyles.Add<ExpanderHeader>(null, c =>
      {
        c.Divider.Color = ThemeSettings.Content.Divider;
      });

      _rhinoStyles.Add<GroupBoxBorder>(null, c =>
      {
        ApplyStyleToControl(c);
      });
      _rhinoStyles.Add<GroupBox>(null, c =>
      {
        ApplyStyleToControl(c);
      });
      _rhinoStyles.Add<HyperLink>(null, c =>
      {
        // Background and text are decided separately, each skipped only when its own disable flag
        // is set.
        var overrideColors = ColorsOverridden(c, out var foreground, out var background);

        if (!overrideColors || !background)
        {
          c.BackColor = ThemeSettings.Content.Link.Enabled.Background;
        }
        if (!overrideColors || !foreground)
        {
          c.TextColor = ThemeSettings.Content.Link.Enabled.Text;
          c.TextColorDisabled = ThemeSettings.Content.Link.Disabled.Text;
        }
      });

      // Style grids
      _rhinoStyles.Add<EtoGrid>(null, StyleGrid);

      // Style RichTextAreas
      _rhinoStyles.Add<RichTextArea>(null, StyleRichTextArea);
      // Style EtoRichTextBoxes
      _rhinoStyles.Add<ExtendedRichTextArea>(null, StyleEtoRichTextArea);
      return _rhinoStyles;
    }

    /// <summary>
    /// Uses the List palette: its background for the area and its text color as the document's
    /// default foreground brush.
    /// </summary>
    static void StyleEtoRichTextArea(ExtendedRichTextArea area)
    {
      area.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
      area.Document.DefaultAttributes.Foreground = new SolidBrush(ThemeSettings.Content.List.Enabled.Text);
    }

    /// <summary>
    /// Only areas backed by the WPF RichTextAreaHandler are touched; their document foreground gets
    /// the entry text color.
    /// </summary>
    static void StyleRichTextArea(RichTextArea control)
    {
      if (control.Handler is RichTextAreaHandler handler)
      {
        handler.Control.Document.Foreground = ThemeSettings.Content.Entry.Enabled.Text.ToWpfBrush();
      }
    }

    /// <summary>
    /// https://developer.mozilla.org/en-US/docs/Web/CSS/system-color
    /// </summary>
    /// <param name="resources"></param>
    static void SetWpfSystemColors(ResourceDictionary resources)
    {
      // WPF templates that look up SystemColors keys resolve them through this dictionary, so
      // inside a styled panel they show theme colors instead of Windows colors.
      var highlightBrush = ThemeSettings.Content.Highlight.ToWpfBrush();
      var enabledTextBrush = ThemeSettings.Content.Text.Enabled.ToWpfBrush();
      var disabledTextBrush = ThemeSettings.Content.Text.Disabled.ToWpfBrush();
      var background = ThemeSettings.Content.Background.ToWpfBrush();
      var entryBackground = ThemeSettings.Content.Entry.Enabled.Background.ToWpfBrush();

      resources[SystemColors.HighlightBrushKey] = highlightBrush;
      resources[SystemColors.HighlightTextBrushKey] = enabledTextBrush;
      resources[SystemColors.InactiveSelectionHighlightBrushKey] = highlightBrush;
      resources[SystemColors.InactiveSelectionHighlightTextBrushKey] = enabledTextBrush;
      resources[SystemColors.WindowBrushKey] = entryBackground;
      resources[SystemColors.WindowTextBrushKey] = enabledTextBrush;
      resources[SystemColors.ControlBrushKey] = background;
      resources[SystemColors.ControlTextBrushKey] = enabledTextBrush;
      resources[SystemColors.GrayTextBrushKey] = disabledTextBrush;

      resources[SystemColors.HighlightColorKey] = ThemeSettings.Content.Highlight.ToWpf();
      resources[SystemColors.HighlightTextColorKey] = ThemeSettings.Content.Text.Enabled.ToWpf();
      resources[SystemColors.WindowColorKey] = ThemeSettings.Content.Entry.Enabled.Background.ToWpf();
      resources[SystemColors.WindowTextColorKey] = ThemeSettings.Content.Text.Enabled.ToWpf();
      resources[SystemColors.ControlColorKey] = ThemeSettings.Content.Background.ToWpf();
      resources[SystemColors.ControlTextColorKey] = ThemeSettings.Content.Text.Enabled.ToWpf();
      resources[SystemColors.GrayTextColorKey] = ThemeSettings.Content.Text.Disabled.ToWpf();


      // A chained assignment stores one brush under two keys; the cached brush is reused while the
      // theme border color stays the same.
      resources[ResourceKeys.ControlNormalBorderKey] = resources[SystemColors.InactiveBorderBrushKey] = ToMediaSolidBrush(ThemeSettings.Content.Entry.Enabled.Border, ref _entryEnabledBorder);
      resources[ResourceKeys.ControlMouseOverBorderKey] = resources[ResourceKeys.ControlSelectedBorderKey] = resources[SystemColors.ActiveBorderBrushKey] = ToMediaSolidBrush(ThemeSettings.Content.Entry.EnabledHover.Border, ref _entryEnabledHoverBorder);

      // Example: an unchecked tree arrow is outlined in text color with a transparent fill, while
      // hovered or checked arrows are filled with that color.
      var toggleArrows = ToMediaColor(ThemeSettings.Content.Text.Enabled);
      resources["TreeToggleButtonStroke"] = toggleArrows;
      resources["TreeToggleButtonFill"] = Colors.Transparent;
      resources["TreeToggleButtonIsMouseOverStroke"] = toggleArrows;
      resources["TreeToggleButtonIsMouseOverFill"] = toggleArrows;
      resources["TreeToggleButtonIsCheckedStroke"] = toggleArrows;
      resources["TreeToggleButtonIsCheckedFill"] = toggleArrows;

      // Stored as a Color, not a brush, unlike most entries above.
      resources["EtoDataGridLineColor"] = ToMediaColor(ThemeSettings.Content.Divider);
    }

    private static SolidColorBrush _entryEnabledHoverBorder;
    private static SolidColorBrush _entryEnabledBorder;

    /// <summary>
    /// Each call merges both shared dictionaries into the element: panel styles first, then the
    /// color dictionary, whose keys win over earlier merged dictionaries under WPF lookup order.
    /// </summary>
    static void AddWpfPanelStyle(FrameworkElement native)
    {
      if (native is null)
        return;

      if (_panelStylesDictionary == null)
      {
        _panelStylesDictionary = new ResourceDictionary
        {
          Source = new Uri("pack://application:,,,/RhinoWindows;component/themes/PanelStyles.xaml", UriKind.RelativeOrAbsolute)
        };
      }
      // Filled and subscribed only when first created; the removal before the addition keeps
      // UpdateColors subscribed at most once.
      if (_themedSystemColorDictionary == null)
      {
        _themedSystemColorDictionary = new ResourceDictionary();
        SetWpfSystemColors(_themedSystemColorDictionary);
        ThemeSettings.ThemeChanged -= UpdateColors;
        ThemeSettings.ThemeChanged += UpdateColors;
      }

      native.Resources.MergedDictionaries.Add(_panelStylesDictionary);
      native.Resources.MergedDictionaries.Add(_themedSystemColorDictionary);
    }

    private static void UpdateColors(object sender, EventArgs e) => SetWpfSystemColors(_themedSystemColorDictionary);

    /// <summary>
    /// Checks if a control has determined use foreground, background colors or not for styling.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <param name="foreground">If foreground color should be used.</param>
    /// <param name="background">If background color should be used</param>
    /// <returns>Returns if the control has determined foreground and background colors that will be used</returns>
    static bool ColorsOverridden(Eto.Forms.Control control, out bool foreground, out bool background)
    {
      var value = Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.None;
      var overriden = control.TryGetDisablePanelColorStyling(out value);
      foreground = overriden && (value & Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.Foreground) != 0;
      background = overriden && (value & Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.Background) != 0;
      return overriden;
    }

    /// <summary>
    /// Applies proper default color for foreground and background if none are determined by the control
    /// </summary>
    /// <param name="control"></param>
    /// <param name="etoControl"></param>
    /// <param name="backgroundBrush"></param>
    /// <param name="foregroundBrush"></param>
    static void ApplyForegroundAndBackgroundColors(System.Windows.Controls.Control control, Eto.Forms.Control etoControl, System.Windows.Media.Brush backgroundBrush, System.Windows.Media.Brush foregroundBrush)
    {
      // Each brush is applied unless that channel is disabled for the Eto control.
      var overriden = ColorsOverridden(etoControl, out var foreground, out var background);

      if (!overriden || !background)
      {
        control.Background = backgroundBrush;
      }
      if (!overriden || !foreground)
      {
        control.Foreground = foregroundBrush;
      }
    }

    /// <summary>
    /// Attempts to apply styles to control via checking their supported methods.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="backgroundColor"></param>
    static void ApplyStyleToControl(Eto.Forms.Control control, System.Nullable<Eto.Drawing.Color> backgroundColor = null)
    {
      // Background is set only when a color is passed and not disabled. TextColor is looked up by
      // reflection, so any control type with a public settable TextColor gets text colors and
      // others are left alone.
      var overriden = ColorsOverridden(control, out var foreground, out var background);

      if (backgroundColor.HasValue && (!overriden || !background))
        control.BackgroundColor = backgroundColor.Value;

      var textColorSetter = overriden && foreground ? null : control.GetType().GetProperty("TextColor")?.GetSetMethod();
      if (textColorSetter != null)
      {
        textColorSetter.Invoke(control, new object[] { control.Enabled ? ThemeSettings.Content.Text.Enabled : ThemeSettings.Content.Text.Disabled });
        // Keeps the text color in step with Enabled after styling, using whatever theme colors are
        // current when the event fires.
        control.EnabledChanged += (s, e) =>
        {
          textColorSetter.Invoke(control, new object[] { control.Enabled ? ThemeSettings.Content.Text.Enabled : ThemeSettings.Content.Text.Disabled });
        };
      }
    }

    /// <summary>
    /// Applies IDisabledColor style to numeric up down
    /// </summary>
    /// <param name="control"></param>
    /// <param name="color"></param>
    static void OverrideDisabledTextColor(Eto.Forms.Control control, Eto.Drawing.Color color)
    {
      if (control == null)
        return;

      // Only records the color in the control's Properties under this string key; nothing here
      // applies it.
      control.Properties.Set("OverrideDisabledTextColor", color);
    }

    /// <summary>
    /// Returns true whenever the host is an IWin32Window, after calling SetParent with its handle.
    /// </summary>
    public bool SetNativeParent(IntPtr hwndParent, object host)
    {
      if (host is IWin32Window win)
      {
        SetParent(win.Handle, hwndParent);
        return true;
      }
      return false;
    }
    public IntPtr NativeHandle(object host)
    {
      if (host == null)
        return IntPtr.Zero;
      if (host is IWin32Window hwnd)
      {
        return hwnd.Handle;
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// WinForms is tested before IWin32Window because a WinForms control also matches that
    /// interface; only WinForms controls get the normal font. WPF and Eto content is wrapped in a
    /// new host returned through host, which stays null for window-backed objects. Null gives zero;
    /// any other type throws.
    /// </summary>
    public IntPtr GetNativePageWindow(object nativeObject, bool isRhinoPanel, bool applyPanelStyles, out object host)
    {
      host = null;
      if (nativeObject == null)
        return IntPtr.Zero;

      if (nativeObject is System.Windows.Forms.Control winformsControl)
      {
        winformsControl.Font = Rhino.UI.Fonts.NormalFont;
        return winformsControl.Handle;
      }

      if (nativeObject is IWin32Window control)
      {
        return control.Handle;
      }

      if (nativeObject is FrameworkElement wpf_control)
      {
        var wpfhost = new Controls.WpfElementHost(wpf_control);
        host = wpfhost;
        // Mirrors the host's Visible onto the WPF element, using Hidden rather than Collapsed when
        // it is not visible.
        wpfhost.VisibleChanged += (sender, args) =>
        {
          var visible = wpfhost.Visible;
          var visibility = visible ? Visibility.Visible : Visibility.Hidden;
          if (wpf_control.Visibility != visibility)
          {
            wpf_control.Visibility = visibility;
          }
        };
        return wpfhost.Handle;
      }
      if (nativeObject is Control eto_control)
      {
        // Styling happens before hosting, and HostObject is set to the raw Eto control.
        var etohost = new Controls.EtoElementHost(applyPanelStyles ? ApplyColorStyles(eto_control) : eto_control)
        {
          HostObject = nativeObject
        };
        host = etohost;
        void UpdateBackgroundColor()
        {
          etohost.BackColor = ThemeSettings.Content.Background.ToSystemDrawing();
        }

        // The host back color tracks the theme only when panel styles are requested; the
        // subscription is dropped when the Eto control unloads.
        if (applyPanelStyles)
        {
          ThemeSettings.ThemeChanged += ThemeChanged;
          eto_control.UnLoad += Eto_control_UnLoad;
          void ThemeChanged(object sender, EventArgs e) => UpdateBackgroundColor();
          void Eto_control_UnLoad(object sender, EventArgs e)
          {
            ThemeSettings.ThemeChanged -= ThemeChanged;
          }
          UpdateBackgroundColor();
        }
        etohost.VisibleChanged += (sender, args) =>
        {
          // The host can outlive the control, so a disposed control is skipped.
          if (eto_control.IsDisposed)
            return;

          if (eto_control.Visible != etohost.Visible)
            eto_control.Visible = etohost.Visible;
        };
        return etohost.Handle;
      }
      throw new Exception($"Page control must either implement IWin32Window or be derived from either {typeof(FrameworkElement).FullName} or {typeof(Control).FullName}");
    }

    /// <summary>
    /// Pulls PageControl from a StackedDialogPage or ObjectPropertiesPage; any other page object
    /// yields null and so a zero handle. If the host derives from WpfElementHostBase, its
    /// HostObject is switched from the control to the page object.
    /// </summary>
    public IntPtr GetNativePageWindow(object pageObject, bool isRhinoPanel, bool applyPanelStyles, out object nativeObject, out object host)
    {
      nativeObject = (pageObject as StackedDialogPage)?.PageControl ?? (pageObject as ObjectPropertiesPage)?.PageControl;
      var handle = GetNativePageWindow(nativeObject, isRhinoPanel, applyPanelStyles, out host);
      if (host is WpfElementHostBase wpfHost)
      {
        wpfHost.HostObject = pageObject;
      }
      return handle;
    }

    public void RedrawPageControl(object pageControl)
    {
      // WinForms is matched before WPF and Eto; any other type is ignored.
      switch (pageControl)
      {
        case System.Windows.Forms.Control wfCntrl:
          wfCntrl.Refresh();
          break;
        case FrameworkElement wpfCntrl:
          RedrawFrameworkElement(wpfCntrl);
          break;
        case Eto.Forms.Control etoCntrl:
          etoCntrl.Invalidate();
          break;
      }
    }

    void RedrawFrameworkElement(System.Windows.UIElement element)
    {
      // Layout is updated first, then measure is invalidated so the next layout pass measures
      // again.
      element?.UpdateLayout();
      element?.InvalidateMeasure();
    }

    /// <summary>
    /// Only Eto panels, WinForms controls and WPF elements report a size; other objects, including
    /// Eto controls that are not panels, give false with SizeF.Empty.
    /// </summary>
    public bool TryGetControlMinimumSize(object controlObject, out SizeF size)
    {
      if (controlObject is Eto.Forms.Panel panel)
      {
        size = new SizeF(panel.MinimumSize.Width, panel.MinimumSize.Height);
        return true;
      }
      if (controlObject is System.Windows.Forms.Control wfCntrl)
      {
        size = new SizeF(wfCntrl.MinimumSize.Width, wfCntrl.MinimumSize.Height);
        return true;
      }
      if (controlObject is FrameworkElement wpfCntrl)
      {
        // WPF MinWidth and MinHeight are doubles, narrowed to float here.
        size = new SizeF((float)wpfCntrl.MinWidth, (float)wpfCntrl.MinHeight);
        return true;
      }
      size = SizeF.Empty;
      return false;
    }

    /// <summary>
    /// Runs the Rhino styles before the caller's provider so the caller's values win, and skips the
    /// Rhino styles whenever that provider's Inherit is false; Inherit itself is passed through.
    /// </summary>
    class MergedStyleProvider : Eto.IStyleProvider
    {
      readonly Eto.IStyleProvider rhinoStyles;
      readonly Eto.IStyleProvider styleProvider;

      public MergedStyleProvider(Eto.IStyleProvider rhinoStyles, Eto.IStyleProvider styleProvider)
      {
        this.rhinoStyles = rhinoStyles;
        this.styleProvider = styleProvider;
      }

      public bool Inherit => styleProvider.Inherit;

      public void ApplyCascadingStyle(object container, object widget, string style)
      {
        if (styleProvider.Inherit)
          rhinoStyles.ApplyCascadingStyle(container, widget, style);
        styleProvider.ApplyCascadingStyle(container, widget, style);
      }

      public void ApplyDefault(object widget)
      {
        if (styleProvider.Inherit)
          rhinoStyles.ApplyDefault(widget);
        styleProvider.ApplyDefault(widget);
      }

      public void ApplyStyle(object widget, string style)
      {
        if (styleProvider.Inherit)
          rhinoStyles.ApplyStyle(widget, style);
        styleProvider.ApplyStyle(widget, style);
      }
    }
  }
}
