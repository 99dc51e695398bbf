using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LetsYo;
using LetsYoControls;
using Xunit;

/// <summary>
/// The Open File and Playlist screens driven as a person does, from the player's start: keys go to
/// the focused control (a button's Enter acts on key down, and its key up lands where the focus
/// went), and buttons are pressed.
/// </summary>
public class BrowserPlaylistTests
{
	internal static Control Focused(Control c)
	{
		foreach (Control k in c.Controls)
		{
			if (k.Focused)
				return k;
			Control f = Focused(k);
			if (f != null)
				return f;
		}
		return null;
	}

	static void Send(Control c, int msg, Keys key)
	{
		Message m = Message.Create(c.Handle, msg, (IntPtr)key, IntPtr.Zero);
		if (!c.PreProcessMessage(ref m))
			TestPlayer.Call(c, "WndProc", m);
	}

	internal static void Press(TestPlayer p, params Keys[] keys)
	{
		foreach (Keys key in keys)
		{
			Send(Focused(p.Form), 0x100, key);
			Send(Focused(p.Form), 0x101, key);
		}
	}

	/// <summary>
	/// A folder of media with a text file and a subfolder tree: Music\a.wav (tagged), b.wav,
	/// notes.txt, Sub\c.wav, Sub\Deeper\d.wav.
	/// </summary>
	static string Music()
	{
		string m = Path.Combine(TestMedia.NewDir(), "Music");
		Directory.CreateDirectory(Path.Combine(m, "Sub", "Deeper"));
		TestMedia.TaggedWav(Path.Combine(m, "a.wav"), 30, "Alpha", "Al", new string[] { "Ann", "Bob" }, new string[] { "Pop" });
		TestMedia.Wav(Path.Combine(m, "b.wav"), 30);
		File.WriteAllText(Path.Combine(m, "notes.txt"), "x");
		TestMedia.Wav(Path.Combine(m, "Sub", "c.wav"), 30);
		TestMedia.Wav(Path.Combine(m, "Sub", "Deeper", "d.wav"), 30);
		return m;
	}

	static void Select(YoList list, string item)
	{
		for (int i = 0; i < list.Items.Count; i++)
			if (list.Items[i].ToString() == item)
				list.SelectedIndex = i;
		Assert.Equal(item, list.SelectedItem);
	}

	/// <summary>
	/// From the drive list, Enter on the root, then on each folder of the path.
	/// </summary>
	static void Browse(TestPlayer p, YoList list, string dir)
	{
		Select(list, "/");
		Press(p, Keys.Return);
		foreach (string part in dir.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
		{
			Select(list, part + "\\");
			Press(p, Keys.Return);
		}
		Assert.Equal(dir + "/", list.Items[0]);
	}

	static string[] Items(YoList list)
	{
		return Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i].ToString()).ToArray();
	}

	[Fact]
	public void OpenFileBrowsesListsPreviewsAndGoesBackByKeyboard()
	{
		string music = Music();
		using (TestPlayer p = new TestPlayer())
		{
			FileBrowserPanel fb = TestPlayer.Get<FileBrowserPanel>(p.Form, "fileBrowserPanel");
			YoList list = TestPlayer.Get<YoList>(fb, "list");
			YoButton openFile = TestPlayer.Get<YoButton>(p.Form, "openFileBtn");
			Assert.True(openFile.Focused);
			Press(p, Keys.Return);
			// The key up of the Enter that opened the screen does not open the first drive.
			Assert.True(list.Focused);
			Assert.Equal("/", list.SelectedItem);

			Browse(p, list, music);
			Assert.Equal(new string[] { music + "/", "Sub\\", "a.wav", "b.wav" }, Items(list).OrderBy(o => o, StringComparer.Ordinal).ToArray());

			Select(list, "b.wav");
			Press(p, Keys.Return);
			Assert.True(p.Engine.Playing);
			Assert.Equal(Path.Combine(music, "b.wav"), p.Engine.getCurrentFile());
			Assert.Equal(0, p.Engine.getPlaylist().Count());
			// Playing changes the info lines; the keys stay with the list.
			TestPlayer.Pump(() => false, 300);
			Assert.True(list.Focused);

			// Up a level reselects the folder left.
			Press(p, Keys.Back);
			Assert.Equal("Music\\", list.SelectedItem);

			// Left goes to the panel's last button, Up climbs to Back.
			Press(p, Keys.Left);
			Assert.True(TestPlayer.Button(fb.disp, "Add To Playlist").Focused);
			Press(p, Keys.Up, Keys.Up, Keys.Up);
			Assert.True(TestPlayer.Button(fb.disp, "Back").Focused);
			Press(p, Keys.Return);
			Assert.Null(fb.disp.Parent);
			Assert.True(openFile.Focused);
		}
	}

	[Fact]
	public void OpenFileAddsFileFolderWithRecurseOffAndOnAndAddsAndPlays()
	{
		string music = Music();
		using (TestPlayer p = new TestPlayer())
		{
			try
			{
				p.KeyUp(Keys.Control | Keys.O);
				FileBrowserPanel fb = TestPlayer.Get<FileBrowserPanel>(p.Form, "fileBrowserPanel");
				YoList list = TestPlayer.Get<YoList>(fb, "list");
				Browse(p, list, music);
				LetsYoMedia.Playlist pl = p.Engine.getPlaylist();
				Action addSub = () =>
				{
					Select(list, "Sub\\");
					TestPlayer.Button(fb.disp, "Add To Playlist").PerformClick();
					TestPlayer.Get<Thread>(TestPlayer.Get<object>(fb, "listAdder"), "th").Join();
				};

				// The button shows the stored setting, and adding follows it.
				YoButton recurse = TestPlayer.Button(fb.disp, "Recurse");
				Assert.Equal("Recurse OFF", recurse.Text);
				addSub();
				Assert.Equal(new string[] { "Sub/c.wav" }, Tracks(pl, music));
				recurse.PerformClick();
				Assert.Equal("Recurse ON", recurse.Text);
				Assert.True(LetsYoConfig.Recurse);
				addSub();
				Assert.Equal(new string[] { "Sub/c.wav", "Sub/c.wav", "Sub/Deeper/d.wav" }, Tracks(pl, music));

				// Rows 2 and 3 are the two files, in the folder's order; adding one selects the next.
				string first = Items(list)[2], second = Items(list)[3];
				list.SelectedIndex = 2;
				TestPlayer.Button(fb.disp, "Add To Playlist").PerformClick();
				Assert.Equal(4, pl.Count());
				Assert.False(p.Engine.Playing);
				Assert.Equal(3, list.SelectedIndex);

				TestPlayer.Button(fb.disp, "Add And Play").PerformClick();
				Assert.Equal(new string[] { "Sub/c.wav", "Sub/c.wav", "Sub/Deeper/d.wav", first, second }, Tracks(pl, music));
				Assert.True(p.Engine.Playing);
				Assert.Equal(4, pl.getPlayID());
				Assert.Equal(Path.Combine(music, second), p.Engine.getCurrentFile());

				// Adding row 0 adds the listed folder itself; the listing's rows still open.
				list.SelectedIndex = 0;
				TestPlayer.Button(fb.disp, "Add To Playlist").PerformClick();
				TestPlayer.Get<Thread>(TestPlayer.Get<object>(fb, "listAdder"), "th").Join();
				Assert.Equal(9, pl.Count());
				Select(list, "Sub\\");
				Press(p, Keys.Return);
				Assert.Equal(music + "/Sub/", list.Items[0]);
			}
			finally
			{
				LetsYoConfig.Recurse = false;
			}
		}
	}

	static string[] Tracks(LetsYoMedia.Playlist pl, string music)
	{
		return Enumerable.Range(0, pl.Count()).Select(i => pl.getFileNameForID(i).Substring(music.Length + 1)).ToArray();
	}

	[Fact]
	public void PlaylistFollowsPlaylistPlaysOnEnterRemovesAndClears()
	{
		string music = Music();
		using (TestPlayer p = new TestPlayer())
		{
			LetsYoMedia.Playlist pl = p.Engine.getPlaylist();
			foreach (string f in new string[] { "a.wav", "b.wav", "Sub/c.wav" })
				pl.Add(Path.Combine(music, f));
			p.KeyUp(Keys.Control | Keys.L);
			PlayListPanel pp = TestPlayer.Get<PlayListPanel>(p.Form, "playListPanel");
			YoList list = TestPlayer.Get<YoList>(pp, "list");
			Assert.True(list.Focused);
			Assert.Equal(new string[] { "Alpha - Ann, Bob", "b", "c" }, Items(list));

			list.SelectedIndex = 0;
			Press(p, Keys.Down, Keys.Return);
			Assert.Equal(Path.Combine(music, "b.wav"), p.Engine.getCurrentFile());
			Assert.Equal(1, list.SelectedIndex);

			// Enter on Remove drops the selected entry from both; its key up, on the list, plays
			// nothing.
			Press(p, Keys.Left);
			Assert.True(TestPlayer.Button(pp.disp, "Remove").Focused);
			Press(p, Keys.Return);
			Assert.Equal(new string[] { "Alpha - Ann, Bob", "c" }, Items(list));
			Assert.Equal(Path.Combine(music, "Sub", "c.wav"), pl.getFileNameForID(1));
			Assert.Equal(Path.Combine(music, "b.wav"), p.Engine.getCurrentFile());
			// Removing the selected last entry selects the new last one.
			Assert.Equal(1, list.SelectedIndex);
			Press(p, Keys.Left, Keys.Return);
			Assert.Equal("Alpha - Ann, Bob", list.SelectedItem);
			Assert.Equal(1, pl.Count());

			Press(p, Keys.Left, Keys.Up, Keys.Up);
			Assert.True(TestPlayer.Button(pp.disp, "Clear").Focused);
			Press(p, Keys.Return);
			Assert.Equal(0, list.Items.Count);
			Assert.Equal(0, pl.Count());

			// Back to the home panel: a track played later leaves the focus on its Playlist button.
			TestPlayer.Button(pp.disp, "Back").PerformClick();
			YoButton playlistBtn = TestPlayer.Get<YoButton>(p.Form, "playlistBtn");
			Assert.True(playlistBtn.Focused);
			p.Engine.AddAndPlay(Path.Combine(music, "a.wav"));
			TestPlayer.Pump(() => false, 300);
			Assert.Equal(new string[] { "Alpha - Ann, Bob" }, Items(list));
			Assert.True(playlistBtn.Focused);
		}
	}

	[Fact]
	public void PlaylistClearedAfterScrollingSelectsNewEntriesByClick()
	{
		string music = Music();
		using (TestPlayer p = new TestPlayer())
		{
			LetsYoMedia.Playlist pl = p.Engine.getPlaylist();
			for (int i = 0; i < 40; i++)
				pl.Add(Path.Combine(music, "b.wav"));
			p.KeyUp(Keys.Control | Keys.L);
			PlayListPanel pp = TestPlayer.Get<PlayListPanel>(p.Form, "playListPanel");
			YoList list = TestPlayer.Get<YoList>(pp, "list");
			// Up on the first entry wraps to the last, scrolling the list down.
			list.SelectedIndex = 0;
			Press(p, Keys.Up);
			Assert.Equal(39, list.SelectedIndex);

			TestPlayer.Button(pp.disp, "Clear").PerformClick();
			pl.Add(Path.Combine(music, "a.wav"));
			pl.Add(Path.Combine(music, "b.wav"));
			// A click on the top row selects the first new entry, and Enter plays it.
			TestPlayer.Call(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			Assert.Equal(0, list.SelectedIndex);
			Press(p, Keys.Return);
			Assert.Equal(Path.Combine(music, "a.wav"), p.Engine.getCurrentFile());
		}
	}
}
