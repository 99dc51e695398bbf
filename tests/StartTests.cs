/*
 * Runs the player's start-up against a temporary copy of the build output. It does so once
 * in-process through LetsYoConfig.loadDefaults, and once as a separate mono process that is found
 * and closed through X11. The settings test swaps the current directory and static config values
 * and restores both in finally. The process test seeds the playlist, saved settings and database,
 * waits for the window, sends the close message and checks the files written back on exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using LetsYo;
using Xunit;

/// <summary>
/// The player's start, each in a temporary copy of the output folder with the runtime files the
/// build puts there: the settings load, and LetsYo.exe run as the README says, then closed.
/// </summary>
public class StartTests
{
	[Fact]
	public void LoadDefaultsReadsTheShippedSettingsAndTheTheme()
	{
		string dir = TestPlayer.CopyOfOutput(), cwd = Directory.GetCurrentDirectory();
		// The theme file mixes the forms the loader must accept: a comment, a colour name, an RGB
		// triple, a font with two styles, yes/true booleans and a line with no '='.
		File.WriteAllText(Path.Combine(dir, "Themes/default/ThemeSettings.ini"), "// test theme\nMessageBackColor = Red\n" +
			"SeekSelectColor = 1, 2, 3\nlistFont = Arial, 12, bold italic\nMessageShowShadow = yes\nno equals sign\ninfoShowShadow = true\n");
		// A default in Settings.ini that the saved file overrides.
		File.AppendAllText(Path.Combine(dir, "Data/Settings.ini"), "Volume = 50\n");
		// The saved file wins over Settings.ini, so 30 replaces 50, and the volume is held as a
		// fraction: 30 becomes 0.3f.
		File.WriteAllText(Path.Combine(dir, "Data/SavedSettings.ini"), "Volume = 30\nPlaylistShuffle = true\n");
		// Static values that the load overwrites are kept so that finally can put them back.
		Color back = LetsYoConfig.MessageBackColor, seek = LetsYoConfig.SeekSelectColor;
		Font font = LetsYoConfig.listFont;
		int startUp = LetsYoConfig.StartUpIndex;
		float volume = LetsYoConfig.Volume;
		try
		{
			TestPlayer.ClearConfigTables();
			Directory.SetCurrentDirectory(dir);
			LetsYoConfig.loadDefaults();

			Assert.Equal(0, LetsYoConfig.StartUpIndex);
			Assert.True(LetsYoConfig.PlaylistLooping);
			Assert.Equal(Color.Red.ToArgb(), LetsYoConfig.MessageBackColor.ToArgb());
			Assert.Equal(Color.FromArgb(1, 2, 3), LetsYoConfig.SeekSelectColor);
			Assert.Equal(12f, LetsYoConfig.listFont.Size);
			Assert.Equal(FontStyle.Bold | FontStyle.Italic, LetsYoConfig.listFont.Style);
			Assert.True(LetsYoConfig.MessageShowShadow);
			Assert.True(LetsYoConfig.infoShowShadow);	// read after the line with no '='
			Assert.True(LetsYoConfig.titleShowShadow);	// not in the theme: keeps its default
			Assert.Equal(0.3f, LetsYoConfig.Volume);
			Assert.True(LetsYoConfig.PlaylistShuffle);
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
			TestPlayer.ClearConfigTables();
			LetsYoConfig.MessageBackColor = back;
			LetsYoConfig.SeekSelectColor = seek;
			LetsYoConfig.listFont = font;
			LetsYoConfig.StartUpIndex = startUp;
			LetsYoConfig.Volume = volume;
			// These settings have no kept copy, so they are reset to fixed values.
			LetsYoConfig.PlaylistShuffle = false;
			LetsYoConfig.MessageShowShadow = false;
			LetsYoConfig.titleShowShadow = LetsYoConfig.infoShowShadow = true;
		}
	}

	[Fact]
	public void LetsYoStartsFromItsFolderPlaysTheNamedFileAndSavesPlaylistAndSettingsWhenClosed()
	{
		string dir = TestPlayer.CopyOfOutput(), media = TestMedia.NewDir();
		string wav = TestMedia.Wav(Path.Combine(media, "a.wav"), 30);	// still playing when closed
		string named = TestMedia.Wav(Path.Combine(media, "named.wav"), 1);
		// The playlist names one existing file and one missing file; after exit, only the existing
		// one is expected back.
		File.WriteAllText(Path.Combine(dir, "Data/Playlist.txt"), wav + "\n" + Path.Combine(media, "gone.wav") + "\n");
		File.WriteAllText(Path.Combine(dir, "Data/SavedSettings.ini"), "Volume = 30\nPlaylistShuffle = true\nrecurse = true\n");
		Directory.CreateDirectory(Path.Combine(dir, "Database"));
		// The database is built from the shipped schema, as TestPlayer does.
		DBUtils.executeNonQuery(Path.Combine(dir, "Database/letsyodb.s3db"), File.ReadAllText(Path.Combine(dir, "letsyodb.sql")));
		StringBuilder output = new StringBuilder();
		// Output arrives on another thread, so appends and reads lock the builder. A "Sending
		// Complete" line for the named file marks it as played through.
		Func<bool> namedPlayed = () => { lock (output) return output.ToString().Contains("Sending Complete " + named); };
		try
		{
			IntPtr x = XOpenDisplay(null);
			// Windows shown before the start are noted, so the new player window can be told apart
			// from any LetsYo window already open.
			List<IntPtr> before = ShownLetsYoWindows(x);
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "LetsYo.exe") + "\" \"" + named + "\"");
			psi.WorkingDirectory = media;	// setCWD moves to the program's folder
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(psi))
			{
				p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
				p.BeginOutputReadLine();
				IntPtr win = IntPtr.Zero;
				// Up to 600 tries 100 ms apart, about a minute, stopping early if the process
				// exits.
				for (int i = 0; i < 600 && win == IntPtr.Zero && !p.HasExited; i++)
				{
					Thread.Sleep(100);
					win = ShownLetsYoWindows(x).Find(w => !before.Contains(w));
				}
				// The file named on the command line plays to its end; then the playlist plays.
				for (int i = 0; i < 200 && !namedPlayed() && !p.HasExited; i++)
					Thread.Sleep(100);
				if (win != IntPtr.Zero)
				{
					// What a window manager sends when the user closes the window.
					XClientMessageEvent ev = new XClientMessageEvent();
					ev.type = 33;	// ClientMessage
					ev.window = win;
					// Format 32 makes the data longs, so l0 carries the WM_DELETE_WINDOW atom that
					// WM_PROTOCOLS expects.
					ev.format = 32;
					ev.message_type = XInternAtom(x, "WM_PROTOCOLS", false);
					ev.l0 = XInternAtom(x, "WM_DELETE_WINDOW", false);
					// With an empty event mask, the event goes only to the client that created the
					// window, the player itself.
					XSendEvent(x, win, false, IntPtr.Zero, ref ev);
					XFlush(x);
				}
				XCloseDisplay(x);
				// The player gets a minute to exit. A hung process is killed, and the failure
				// message carries at most the first 2000 characters of output.
				bool exited = p.WaitForExit(60000);
				if (!exited)
					p.Kill();
				p.WaitForExit();
				string text = output.ToString();
				Assert.True(win != IntPtr.Zero && exited && p.ExitCode == 0 && namedPlayed(), text.Substring(0, Math.Min(text.Length, 2000)));
			}
			// Loaded at the start and written back at exit.
			Assert.Equal(wav + "\n", File.ReadAllText(Path.Combine(dir, "Data/Playlist.txt")));
			string saved = File.ReadAllText(Path.Combine(dir, "Data/SavedSettings.ini"));
			Assert.Contains("Volume = 30", saved);
			// Booleans are written back with .NET's capitalised True.
			Assert.Contains("PlaylistShuffle = True", saved);
			Assert.Contains("recurse = True", saved);
		}
		finally
		{
			Directory.Delete(dir, true);
			Directory.Delete(media, true);
		}
	}

	const string X11 = "libX11.so.6";
	[DllImport(X11)] static extern IntPtr XOpenDisplay(string name);
	[DllImport(X11)] static extern int XCloseDisplay(IntPtr display);
	[DllImport(X11)] static extern IntPtr XDefaultRootWindow(IntPtr display);
	[DllImport(X11)] static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
	[DllImport(X11)] static extern int XFetchName(IntPtr display, IntPtr w, out IntPtr name);
	[DllImport(X11)] static extern int XGetWindowAttributes(IntPtr display, IntPtr w, byte[] attributes);
	[DllImport(X11)] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
	[DllImport(X11)] static extern int XSendEvent(IntPtr display, IntPtr w, bool propagate, IntPtr mask, ref XClientMessageEvent ev);
	[DllImport(X11)] static extern int XFlush(IntPtr display);
	[DllImport(X11)] static extern int XFree(IntPtr data);

	/// <summary>
	/// The struct is sized to Xlib's 192-byte XEvent union on 64-bit, so XSendEvent reads a whole
	/// event laid out as a client message.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 192)]
	struct XClientMessageEvent
	{
		public int type;
		public IntPtr serial;
		public int send_event;
		public IntPtr display, window, message_type;
		public int format;
		public IntPtr l0, l1, l2, l3, l4;
	}

	/// <summary>
	/// Top-level windows titled LetsYo that are mapped and viewable.
	/// </summary>
	static List<IntPtr> ShownLetsYoWindows(IntPtr x)
	{
		List<IntPtr> found = new List<IntPtr>();
		IntPtr root, parent, children, name;
		int count;
		// XWindowAttributes is received as raw bytes, and only map_state is read from it.
		byte[] attributes = new byte[256];
		// XQueryTree fills a window array that Xlib allocates and that is freed at the end; count
		// entries are read one pointer size apart.
		XQueryTree(x, XDefaultRootWindow(x), out root, out parent, out children, out count);
		for (int i = 0; i < count; i++)
		{
			IntPtr w = Marshal.ReadIntPtr(children, i * IntPtr.Size);
			// Windows without a name are skipped. A fetched name is freed once it has been
			// compared.
			if (XFetchName(x, w, out name) == 0)
				continue;
			bool letsYo = Marshal.PtrToStringAnsi(name) == "LetsYo";
			XFree(name);
			XGetWindowAttributes(x, w, attributes);
			if (letsYo && BitConverter.ToInt32(attributes, 92) == 2)	// map_state (x86-64 layout) is IsViewable
				found.Add(w);
		}
		if (children != IntPtr.Zero)
			XFree(children);
		return found;
	}
}
