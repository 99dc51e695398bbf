using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LetsYo;
using LetsYoControls;
using LetsYoMedia;
using Xunit;

public class LibraryTests
{
	static ArrayList Query(string sql)
	{
		return DBUtils.executeQuery(LetsYoConfig.DatabaseFileName, sql);
	}

	// Ctrl+U, as the user starts it, until the thread ends (its setInfo calls are marshalled, so pump).
	static void Update(TestPlayer p)
	{
		UpdaterThread u = TestPlayer.Get<UpdaterThread>(p.Form, "dbUpdateThread");
		p.KeyUp(Keys.Control | Keys.U);
		Assert.True(TestPlayer.Pump(() => !u.IsAlive, 30000));
		Assert.Equal("Database Update Complete", p.Info);
	}

	// Library > Change, as the user takes a category: the dialog's row, then Return. Gives whether
	// the dialog's list had the keyboard when it was shown.
	static bool Change(MediaLibraryPanel lib, int row)
	{
		OptionsForm options = TestPlayer.Get<OptionsForm>(lib, "optionForm");
		bool listFocused = false;
		EventHandler take = delegate
		{
			YoList list = TestPlayer.Get<YoList>(options, "list");
			listFocused = list.Focused;
			list.SelectedIndex = row;
			TestPlayer.Call(options, "keyUp", null, new KeyEventArgs(Keys.Return));
		};
		options.Shown += take;
		TestPlayer.Button(lib.disp, "Change").PerformClick();
		options.Shown -= take;
		return listFocused;
	}

	[Fact]
	public void UpdateAddsListedFoldersAndPrunesDeletedFiles()
	{
		using (TestPlayer p = new TestPlayer())
		{
			string music = Directory.CreateDirectory(Path.Combine(p.Dir, "Music")).FullName;
			string videos = Directory.CreateDirectory(Path.Combine(p.Dir, "Rock's")).FullName;
			string a = TestMedia.TaggedWav(Path.Combine(music, "a.wav"), 1, "A", "Al", new[] { "Art One" }, new[] { "Rock" });
			string b = TestMedia.TaggedWav(Path.Combine(music, "b.wav"), 1, "B", "Al", new[] { "Art Two" }, new[] { "Jazz" });
			// A RIFF file TagLib reads; for the Video category only the extension counts.
			string v = TestMedia.Wav(Path.Combine(videos, "v.avi"), 1);
			File.WriteAllText(LetsYoConfig.audioFilePath, "true," + music + "\n");
			File.WriteAllText(LetsYoConfig.videoFilePath, "false," + videos + "\n\n");	// a blank line after it

			Update(p);
			Assert.Equal(new object[] { a, b, v }, Query("select Path from File order by Path").ToArray());
			Assert.Equal(new[] { "Art One" }, DBUtils.GetArtists(LetsYoConfig.DatabaseFileName, a));
			Assert.Equal(new[] { "Jazz" }, DBUtils.GetGenres(LetsYoConfig.DatabaseFileName, b));
			Assert.Equal(new object[] { "Rock's" }, Query("select Video_Category.Name from Video, Video_Category where Video.Category_ID = Video_Category.Category_ID").ToArray());

			object bID = Query("select File_ID from File where Path = '" + DBUtils.normalize(b) + "'")[0];
			File.Delete(b);
			Update(p);
			Assert.Empty(Query("select Path from File where Path = '" + DBUtils.normalize(b) + "'"));
			Assert.Empty(Query("select File_ID from File_Artist where File_ID = " + bID));
			Assert.Empty(Query("select File_ID from File_Genre where File_ID = " + bID));
			Assert.Equal(new object[] { "Art One", "Unknown Artist" }, Query("select Name from Artist order by Name").ToArray());

			// Library > Change > Video: the category's untagged clip shows and plays by its name alone.
			p.KeyUp(Keys.Control | Keys.J);
			MediaLibraryPanel lib = TestPlayer.Get<MediaLibraryPanel>(p.Form, "mediaLibPanel");
			Change(lib, 4);
			YoList list = TestPlayer.Get<YoList>(lib, "list");
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Return));
			Assert.True(TestPlayer.Pump(() => list.Items.Count == 2));
			Assert.Equal("v", list.Items[1]);
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Return));
			Assert.Equal("Play v.avi", TestPlayer.Get<Control>(lib.disp, "infoLbl").Text);
			Assert.Equal("v.avi (00:01)", p.Info);
		}
	}

	[Fact]
	public void ArtistCategoryListsArtistsAndAddsChosenArtistsFiles()
	{
		using (TestPlayer p = new TestPlayer())
		{
			string music = Directory.CreateDirectory(Path.Combine(p.Dir, "Music")).FullName;
			string a = TestMedia.TaggedWav(Path.Combine(music, "a.wav"), 1, "A", "Al", new[] { "Art One" }, new[] { "Rock" });
			string c = TestMedia.TaggedWav(Path.Combine(music, "c.wav"), 1, "C", "Al", new[] { "Art One" }, new[] { "Jazz" });
			for (int i = 0; i < 9; i++)
				TestMedia.TaggedWav(Path.Combine(music, "b" + i + ".wav"), 1, "B" + i, "Al", new[] { "Art Two" }, new[] { "Rock" });
			using (Database_Builder.MainForm builder = new Database_Builder.MainForm())
				Assert.Equal(11, builder.Build(music));

			p.KeyUp(Keys.Control | Keys.J);
			MediaLibraryPanel lib = TestPlayer.Get<MediaLibraryPanel>(p.Form, "mediaLibPanel");
			YoList list = TestPlayer.Get<YoList>(lib, "list");
			// Return, then Escape, on the empty list before any category is chosen change nothing.
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Return));
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Escape));
			Assert.Equal(0, list.Items.Count);
			// Change opens the categories of Data\Categories.txt with Artist, the first, preselected;
			// its list has the keyboard, and Return takes it.
			Assert.True(Change(lib, 0));
			Assert.Equal(2, list.Items.Count);
			Assert.Equal(new object[] { "Art One", "Art Two" }, new[] { list.Items[0], list.Items[1] });

			int before = p.Engine.getPlaylist().Count();
			list.SelectedIndex = 0;
			TestPlayer.Button(lib.disp, "Add To Playlist").PerformClick();
			Assert.Equal(before + 2, p.Engine.getPlaylist().Count());
			Assert.Equal(new[] { a, c }, new[] { before, before + 1 }.Select(i => p.Engine.getPlaylist().getFileNameForID(i)).OrderBy(s => s));

			// Return opens Art One's files, filled in on the list's own thread (Windows checks this).
			list.SelectedIndex = 0;
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Return));
				Assert.True(TestPlayer.Pump(() => list.Items.Count == 3 && list.SelectedIndex == 1));
			}
			finally { Control.CheckForIllegalCrossThreadCalls = false; }
			Assert.Equal("..", list.Items[0]);

			// Add All on Art Two's files adds all nine, though the user goes back after the first is added.
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Escape));
			list.SelectedIndex = 1;
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Return));
			Assert.True(TestPlayer.Pump(() => list.Items.Count == 10));
			before = p.Engine.getPlaylist().Count();
			ManualResetEvent added = new ManualResetEvent(false), back = new ManualResetEvent(false);
			PlaylistEventHandler hold = delegate { added.Set(); back.WaitOne(5000); };
			p.Engine.getPlaylist().PlaylistChanged += hold;
			TestPlayer.Button(lib.disp, "Add All").PerformClick();
			Assert.True(added.WaitOne(5000));
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Escape));
			p.Engine.getPlaylist().PlaylistChanged -= hold;
			back.Set();
			Assert.True(TestPlayer.Pump(() => p.Info == "Added Artist"));
			Assert.Equal(before + 9, p.Engine.getPlaylist().Count());

			// Rating (as Change takes it), then 0, its last row: every file, none being rated, and no box in the way.
			TestPlayer.Call(lib, "handleCategorySelection", "Rating");
			list.SelectedIndex = 9;
			TestPlayer.Call(lib, "doListKeyUp", list, new KeyEventArgs(Keys.Return));
			Assert.True(TestPlayer.Pump(() => list.Items.Count == 12));
		}
	}
}
