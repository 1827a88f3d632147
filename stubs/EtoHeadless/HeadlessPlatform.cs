// Stands in for an Eto platform package: a headless platform whose handlers keep property values and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Eto.Drawing;

namespace EtoHeadless
{
	public class HeadlessPlatform : Eto.Platform
	{
		static readonly object s_lock = new object();
		static HeadlessPlatform s_instance;

		public static void Initialize()
		{
			lock (s_lock)
			{
				if (s_instance != null)
					return;
				s_instance = new HeadlessPlatform();
				Eto.Platform.Initialize(s_instance);
				// the CAD host always runs an Eto application; windows register with it when shown
				new Eto.Forms.Application(s_instance) { UIThreadCheckMode = Eto.Forms.UIThreadCheckMode.None };
			}
		}

		public HeadlessPlatform()
		{
			var create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create));
			foreach (var type in typeof(Eto.Platform).Assembly.GetTypes())
			{
				if (!type.IsInterface || !type.IsNested || !type.Name.EndsWith("Handler", StringComparison.Ordinal))
					continue;
				var make = create.MakeGenericMethod(type, typeof(HeadlessHandler));
				Add(type, () => make.Invoke(null, null));
			}
		}

		/// <summary>Reads the answer to a dialog from the command line, trimmed (null once input has ended); the start program points it at the host's one reader.</summary>
		public static Func<string, string> ReadLine { get; set; } = prompt =>
		{
			Console.Write(prompt + ": ");
			var line = Console.ReadLine()?.Trim();
			if (Console.IsInputRedirected)
				Console.WriteLine(line);
			return line;
		};

		public override string ID => "Headless";
		public override bool IsDesktop => true;
	}

	// The handler behind every Eto handler interface: keeps set values, returns defaults.
	public class HeadlessHandler : DispatchProxy
	{
		// the control that has the keyboard focus (the one focused last); its window has the focus too
		static HeadlessHandler s_focused;
		readonly Dictionary<string, object> m_values = new Dictionary<string, object> { ["Visible"] = true, ["Enabled"] = true };
		IntPtr m_pixels;
		// a window shown; a control put into one while it is visible is shown too
		bool m_shown;
		// while Shown is raised on this thread: the controls waiting for it (a Shown handler that shows more adds to it, it does not re-enter)
		[ThreadStatic]
		static Queue<Eto.Forms.Control> s_showing;

		// Shown is raised as Eto raises it when a control becomes visible in a shown window: on a window and its visible
		// controls once it is shown (before a modal one waits), and on a control and its visible controls put into a shown window
		protected override object Invoke(MethodInfo method, object[] args)
		{
			var name = method.Name;
			if (this is Eto.Forms.Window.IHandler && (name == "Show" || name == "ShowModal" || name == "ShowModalAsync") && !m_shown)
			{
				m_shown = true;
				m_values["Visible"] = true;
				RaiseShown((Eto.Forms.Control)m_values["Widget"]);
			}
			var result = Handle(method, args);
			if (this is Eto.Forms.Container.IHandler && (name == "set_Content" || name.StartsWith("Add", StringComparison.Ordinal)
				|| name.StartsWith("Insert", StringComparison.Ordinal) || name.StartsWith("set_Panel", StringComparison.Ordinal))
				&& m_values.TryGetValue("Widget", out var widget) && WindowOf((Eto.Forms.Control)widget) is { } window && window.Visible
				&& ((HeadlessHandler)window.Handler).m_shown)
				foreach (var control in args.OfType<Eto.Forms.Control>())
					RaiseShown(control);
			return result;
		}

		// the window a control sits in, through its logical parents (headless, a table lays out no controls: they have no visual parent)
		static Eto.Forms.Window WindowOf(Eto.Forms.Control control)
		{
			while (control != null && !(control is Eto.Forms.Window))
				control = control.Parent;
			return (Eto.Forms.Window)control;
		}

		static void RaiseShown(Eto.Forms.Control control)
		{
			if (s_showing != null)
			{
				Enqueue(s_showing, control);
				return;
			}
			s_showing = new Queue<Eto.Forms.Control>();
			try
			{
				Enqueue(s_showing, control);
				while (s_showing.Count > 0)
				{
					var shown = s_showing.Dequeue();
					((Eto.Forms.Control.ICallback)((Eto.ICallbackSource)shown).Callback).OnShown(shown, EventArgs.Empty);
				}
			}
			finally
			{
				s_showing = null;
			}
		}

		static void Enqueue(Queue<Eto.Forms.Control> queue, Eto.Forms.Control control)
		{
			if (!control.Visible)
				return;
			queue.Enqueue(control);
			if (control is Eto.Forms.Container container)
				foreach (var child in container.Controls)
					Enqueue(queue, child);
		}

		object Handle(MethodInfo method, object[] args)
		{
			var name = method.Name;
			if ((name == "Invoke" || name == "AsyncInvoke") && args.Length == 1 && args[0] is Action action)
			{
				action();
				return null;
			}
			// the machine's font families, which editors pick their font from
			if (this is Fonts.IHandler && name == "get_AvailableFontFamilies")
				return System.Drawing.FontFamily.Families.Select(f => new FontFamily(f.Name)).ToList();
			// one screen, 1920x1080 at one pixel per unit, which windows are placed on
			if (this is Eto.Forms.Screen.IScreensHandler && (name == "get_Screens" || name == "get_PrimaryScreen"))
			{
				var screen = (Eto.Forms.Screen)(m_values.TryGetValue("Screen", out var made) ? made : m_values["Screen"] = NewScreen());
				return name == "get_Screens" ? new[] { screen } : (object)screen;
			}
			// a file or folder dialog is answered by the next line of standard input: the path picked; an empty line (or none) cancels
			if (name == "ShowDialog" && (this is Eto.Forms.FileDialog.IHandler || this is Eto.Forms.SelectFolderDialog.IHandler))
				return AnswerPathDialog();
			// a message box is answered by the next line: a button shown (Yes, No, Cancel or OK); an empty line (or none) presses the default one
			if (name == "ShowDialog" && this is Eto.Forms.MessageBox.IHandler)
				return AnswerMessageBox();
			// a window closes as a shown one does: it is asked (Closing, which may cancel), then closed and hidden
			if (this is Eto.Forms.Window.IHandler && name == "Close" && args.Length == 0)
			{
				var window = (Eto.Forms.Window)m_values["Widget"];
				var callback = (Eto.Forms.Window.ICallback)((Eto.ICallbackSource)window).Callback;
				var closing = new System.ComponentModel.CancelEventArgs();
				callback.OnClosing(window, closing);
				if (!closing.Cancel)
				{
					m_values["Visible"] = false;
					callback.OnClosed(window, EventArgs.Empty);
				}
				return null;
			}
			if (name == "Focus" && args.Length == 0)
			{
				s_focused = this;
				return null;
			}
			if (name == "get_HasFocus")
				return s_focused != null && (s_focused == this || this is Eto.Forms.Window.IHandler
					&& s_focused.m_values.TryGetValue("Widget", out var focused) && ((Eto.Forms.Window)m_values["Widget"]).Children.Contains(focused));
			// a text area selects all its text, and tells its text changed when it is set to another
			if (this is Eto.Forms.TextArea.IHandler && name == "SelectAll")
			{
				m_values["Selection"] = new Eto.Forms.Range<int>(0, Text.Length - 1);
				return null;
			}
			if (this is Eto.Forms.TextArea.IHandler && name == "set_Text" && Text != ((string)args[0] ?? string.Empty))
			{
				m_values["Text"] = args[0];
				var area = (Eto.Forms.TextArea)m_values["Widget"];
				((Eto.Forms.TextControl.ICallback)((Eto.ICallbackSource)area).Callback).OnTextChanged(area, EventArgs.Empty);
				return null;
			}
			if (this is ILockableImage)
			{
				var ints = args.OfType<int>().ToArray();
				if (name == "Create" && ints.Length == 2)
					m_values["Size"] = new Size(ints[0], ints[1]);
				if (name == "Lock")
				{
					var size = m_values.TryGetValue("Size", out var s) ? (Size)s : Size.Empty;
					if (m_pixels == IntPtr.Zero)
						m_pixels = Marshal.AllocHGlobal(Math.Max(1, size.Width * size.Height * 4));
					return new HeadlessBitmapData(m_values.TryGetValue("Widget", out var image) ? (Image)image : null, m_pixels, size.Width * 4);
				}
				if (name == "Dispose" && m_pixels != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(m_pixels);
					m_pixels = IntPtr.Zero;
				}
			}
			if (name.StartsWith("set_", StringComparison.Ordinal) && args.Length == 1)
			{
				m_values[name.Substring(4)] = args[0];
				return null;
			}
			if (name.StartsWith("get_", StringComparison.Ordinal) && args.Length == 0)
			{
				if (m_values.TryGetValue(name.Substring(4), out var value))
					return value;
				value = DefaultOf(method.ReturnType);
				if (value != null && !method.ReturnType.IsValueType)
					m_values[name.Substring(4)] = value;
				return value;
			}
			return DefaultOf(method.ReturnType);
		}

		string Text => m_values.TryGetValue("Text", out var text) ? text as string ?? string.Empty : string.Empty;

		Eto.Forms.DialogResult AnswerPathDialog()
		{
			var line = HeadlessPlatform.ReadLine(m_values.TryGetValue("Title", out var title) && !string.IsNullOrEmpty((string)title) ? (string)title : "File name");
			if (string.IsNullOrEmpty(line))
				return Eto.Forms.DialogResult.Cancel;
			var path = System.IO.Path.GetFullPath(line);
			m_values[this is Eto.Forms.SelectFolderDialog.IHandler ? "Directory" : "FileName"] = path;
			m_values["Filenames"] = new[] { path };
			return Eto.Forms.DialogResult.Ok;
		}

		Eto.Forms.DialogResult AnswerMessageBox()
		{
			var buttons = m_values.TryGetValue("Buttons", out var shown) ? (Eto.Forms.MessageBoxButtons)shown : Eto.Forms.MessageBoxButtons.OK;
			var ok = Eto.Forms.DialogResult.Ok;
			var yes = Eto.Forms.DialogResult.Yes;
			var no = Eto.Forms.DialogResult.No;
			var cancel = Eto.Forms.DialogResult.Cancel;
			var results = buttons == Eto.Forms.MessageBoxButtons.OK ? new[] { ok } : buttons == Eto.Forms.MessageBoxButtons.OKCancel ? new[] { ok, cancel }
				: buttons == Eto.Forms.MessageBoxButtons.YesNo ? new[] { yes, no } : new[] { yes, no, cancel };
			// the default button is the one asked for, else the negative one: Cancel, then No
			var asked = m_values.TryGetValue("DefaultButton", out var button) ? (Eto.Forms.MessageBoxDefaultButton)button : Eto.Forms.MessageBoxDefaultButton.Default;
			var byDefault = asked != Eto.Forms.MessageBoxDefaultButton.Default ? (Eto.Forms.DialogResult)Enum.Parse(typeof(Eto.Forms.DialogResult), asked.ToString(), true)
				: results.Contains(cancel) ? cancel : results.Contains(no) ? no : ok;
			var caption = m_values.TryGetValue("Caption", out var title) && !string.IsNullOrEmpty((string)title) ? title + ": " : string.Empty;
			var prompt = $"{caption}{Text} ({string.Join(" ", results.Select(r => r == ok ? "OK" : r.ToString()))})";
			while (true)
			{
				var line = HeadlessPlatform.ReadLine(prompt);
				if (string.IsNullOrEmpty(line))
					return byDefault;
				foreach (var result in results)
					if (string.Equals(result.ToString(), line, StringComparison.OrdinalIgnoreCase))
						return result;
			}
		}

		static Eto.Forms.Screen NewScreen()
		{
			var handler = DispatchProxy.Create<Eto.Forms.Screen.IHandler, HeadlessHandler>();
			var values = ((HeadlessHandler)(object)handler).m_values;
			values["Bounds"] = values["WorkingArea"] = new RectangleF(0, 0, 1920, 1080);
			values["Scale"] = values["RealScale"] = values["LogicalPixelSize"] = 1f;
			values["IsPrimary"] = true;
			return new Eto.Forms.Screen(handler);
		}

		static object DefaultOf(Type type)
		{
			if (type == typeof(void))
				return null;
			if (type.IsValueType)
				return Activator.CreateInstance(type);
			if (type == typeof(string))
				return string.Empty;
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsInterface && type.IsGenericType && type.GetGenericArguments().Length == 1)
			{
				var list = typeof(List<>).MakeGenericType(type.GetGenericArguments());
				if (type.IsAssignableFrom(list))
					return Activator.CreateInstance(list);
			}
			return null;
		}
	}

	// Pixels of a headless bitmap: 32-bit ARGB, four bytes a pixel.
	public class HeadlessBitmapData : BitmapData
	{
		public HeadlessBitmapData(Image image, IntPtr data, int scanWidth)
			: base(image, data, scanWidth, 32, null, false)
		{
		}

		public override int TranslateArgbToData(int argb) => argb;
		public override int TranslateDataToArgb(int bitmapData) => bitmapData;
		public override Color GetPixel(int x, int y) => Color.FromArgb(Marshal.ReadInt32(Data, y * ScanWidth + x * 4));
		public override void SetPixel(int x, int y, Color color) => Marshal.WriteInt32(Data, y * ScanWidth + x * 4, color.ToArgb());
	}
}
