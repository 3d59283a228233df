using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RennoTra.AddinInterface;
using RennoTra.Controls;
using Xunit;

namespace RennoTra.Tests
{
	/// <summary>
	/// The manager started as the program starts it, in a temporary home whose working folder holds
	/// the built add-ins in Addins/. Settings given to Start are stored before it starts.
	/// </summary>
	public class ManagerHome : TempHome
	{
		public frmManager Manager;

		/// <summary>
		/// The folder the file dialogs show: Mono's dialogs open in the folder its settings (read
		/// once a run) name last, so it is named there before the first dialog and kept for the run.
		/// </summary>
		public static readonly string DialogFolder = Path.Combine(Path.GetTempPath(), "rt-dialogs-" + Guid.NewGuid().ToString("N"));

		static ManagerHome()
		{
			Directory.CreateDirectory(DialogFolder);
			string mono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono");
			Directory.CreateDirectory(mono);
			File.WriteAllText(Path.Combine(mono, "mwf_config"), "<MWFConfig><FileDialog><value name=\"LastFolder\" type=\"string\">"
				+ DialogFolder + "</value></FileDialog></MWFConfig>");
		}

		public frmManager Start(params string[] settings)
		{
			Configuration config = new Configuration();
			config.LoadSettings(ConfigPlace.UserProfile);
			for (int i = 0; i < settings.Length; i += 2)
				config.SetSettingValue(settings[i], settings[i + 1]);
			config.SaveSettings(ConfigPlace.UserProfile);
			string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin", "Addins");
			Directory.CreateDirectory(Path.Combine(home, "app", "Addins"));
			foreach (string dll in Directory.GetFiles(built, "*.dll"))
				File.Copy(dll, Path.Combine(home, "app", "Addins", Path.GetFileName(dll)));
			Manager = new frmManager();
			Manager.Show();
			Application.DoEvents();
			return Manager;
		}

		/// <summary>The sample vocabulary saved under name (.xml or binary) in the dialogs' folder; its path.</summary>
		public static string Saved(string name)
		{
			RennoTra.VocabularyData.Vocabulary voc = Sample.Vocabulary();
			string path = Path.Combine(DialogFolder, name);
			Assert.True(name.EndsWith(".xml") ? voc.SaveXml(path) : voc.SaveBinary(path));
			return path;
		}

		public IAddin Addin(string name)
		{
			return AddinManager.Addins.Cast<IAddin>().Single(a => a.Name == name);
		}

		/// <summary>A setting as the manager holds it now.</summary>
		public string Setting(string name)
		{
			return Manager.Config.GetSettingValue(name, null);
		}

		public override void Dispose()
		{
			foreach (IAddin addin in AddinManager.Addins)
				addin.Detach();
			AddinManager.Addins.Clear();
			if (Manager != null)
				Manager.Dispose();
			base.Dispose();
		}
	}

	public static class UI
	{
		private static string Plain(string text) { return (text ?? "").Replace("&", "").Replace("...", ""); }

		/// <summary>The item reached through the texts, from the top items of the command bars under root.</summary>
		public static CommandBarItem Item(Control root, params string[] path)
		{
			foreach (CommandBar bar in All<CommandBar>(root))
			{
				CommandBarItemCollection items = bar.Items;
				CommandBarItem found = null;
				foreach (string text in path)
				{
					found = items.Cast<CommandBarItem>().FirstOrDefault(i => Plain(i.Text) == text);
					if (found == null)
						break;
					items = found.Items;
				}
				if (found != null)
					return found;
			}
			throw new InvalidOperationException("No item " + string.Join(" > ", path));
		}

		public static void Click(Control root, params string[] path)
		{
			Item(root, path).PerformClick();
			Application.DoEvents();
		}

		public static IEnumerable<T> All<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T)
					yield return (T)child;
				foreach (T inner in All<T>(child))
					yield return inner;
			}
		}

		public static T Find<T>(Control root, string name) where T : Control
		{
			return All<T>(root).First(c => c.Name == name);
		}

		public static Button Button(Control root, string text)
		{
			return All<Button>(root).First(b => Plain(b.Text) == text);
		}

		/// <summary>
		/// Runs act while each modal dialog it opens, in turn, is handed to the next handler (run
		/// inside that dialog's own loop); a dialog beyond the handlers, or whose handler fails, is
		/// cancelled. Returns, for each dialog handled, whether the program disposed it or the dialog
		/// that owned it.
		/// </summary>
		public static bool[] Dialogs(Action act, params Action<Form>[] handlers)
		{
			HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			List<Form> handled = new List<Form>(), owners = new List<Form>();
			int next = 0;
			bool[] disposed = null;
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (seen.Contains(form) || !form.Visible || !form.Modal)
						continue;
					seen.Add(form);
					handled.Add(form);
					owners.Add(form.Owner);
					Action<Form> handler = next < handlers.Length ? handlers[next] : f => f.DialogResult = DialogResult.Cancel;
					next++;
					form.BeginInvoke((Action)(() =>
					{
						try
						{
							handler(form);
						}
						catch (Exception e)
						{
							failure = failure ?? e;
							form.DialogResult = DialogResult.Cancel;
						}
					}));
					break;
				}
			};
			timer.Start();
			try
			{
				act();
				Application.DoEvents();
				disposed = handled.Select((f, i) => f.IsDisposed || owners[i] != null && owners[i].IsDisposed).ToArray();
			}
			finally
			{
				timer.Dispose();
				// A message box's finalizer lays out its owner, whose fonts may be finalized
				// already: dialogs the program leaves undisposed are disposed here, message boxes
				// first.
				foreach (Form form in handled.Where(f => f.Owner != null).Concat(handled.Where(f => f.Owner == null)).ToArray())
					if (!form.Visible && !form.IsDisposed)
						form.Dispose();
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			Assert.Equal(handlers.Length, next);
			return disposed;
		}

		/// <summary>A handler that enters a file name of ManagerHome.DialogFolder in a file dialog and accepts it.</summary>
		public static Action<Form> FileName(string path)
		{
			return form =>
			{
				All<ComboBox>(form).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.GetFileName(path);
				All<Button>(form).First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			};
		}

		/// <summary>A handler that closes a message box (or any dialog) with the given answer, keeping its caption.</summary>
		public static Action<Form> Answer(DialogResult result, List<string> captions = null)
		{
			return form =>
			{
				if (captions != null)
					captions.Add(form.Text);
				form.DialogResult = result;
			};
		}
	}

	/// <summary>
	/// Xlib, to do a window manager's part in minimizing a form (the tests run with none) and to
	/// ask the X server whether a form can be seen.
	/// </summary>
	public static class X
	{
		[DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
		[DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
		[DllImport("libX11.so.6")] private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, IntPtr[] data, int count);
		[DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
		[DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
		[DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, out WindowAttributes attributes);

		[StructLayout(LayoutKind.Sequential)]
		private struct WindowAttributes
		{
			public int x, y, width, height, border_width, depth;
			public IntPtr visual, root;
			public int window_class, bit_gravity, win_gravity, backing_store;
			public IntPtr backing_planes, backing_pixel;
			public int save_under;
			public IntPtr colormap;
			public int map_installed, map_state;
			public IntPtr all_event_masks, your_event_mask, do_not_propagate_mask;
			public int override_redirect;
			public IntPtr screen;
		}

		/// <summary>Marks the form's frame hidden, as a window manager does on minimizing, and waits until the form sees it.</summary>
		public static void Minimize(Form form)
		{
			IntPtr display = XOpenDisplay(null), root, frame, children;
			int count;
			XQueryTree(display, form.Handle, out root, out frame, out children, out count);
			XFree(children);
			IntPtr[] hidden = { XInternAtom(display, "_NET_WM_STATE_HIDDEN", false) };
			XChangeProperty(display, frame, XInternAtom(display, "_NET_WM_STATE", false), (IntPtr)4, 32, 0, hidden, 1);
			XCloseDisplay(display);
			for (int i = 0; i < 100 && form.WindowState != FormWindowState.Minimized; i++)
			{
				System.Threading.Thread.Sleep(20);
				Application.DoEvents();
			}
		}

		/// <summary>Whether the form's window and all its parents are mapped on the screen.</summary>
		public static bool Viewable(Form form)
		{
			IntPtr display = XOpenDisplay(null);
			WindowAttributes attributes;
			XGetWindowAttributes(display, form.Handle, out attributes);
			XCloseDisplay(display);
			return attributes.map_state == 2;
		}
	}
}
