/*
 * Checks the controls around playback by what they draw or show: the volume bar, the visualiser's
 * image on the display, and the full-screen info panel's texts. Each engine is built with an empty
 * PlaylistImpl and a plain Panel as its display, and AddAndPlay puts the test file on that
 * playlist. Shown renders a control and samples its middle row, while Pixel samples the corner of
 * the image the display holds. Tests that change a static LetsYoConfig setting put it back in
 * finally, so later tests see the usual value.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LetsYo;
using LetsYoMedia;
using Xunit;

public class PlaybackControlTests
{

	static Color Shown(Control c, int x)
	{
		// Going through DrawToBitmap tests what the control actually paints rather than its
		// properties; x is measured from the left edge at half height.
		using (Bitmap b = new Bitmap(c.Width, c.Height))
		{
			c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
			return b.GetPixel(x, c.Height / 2);
		}
	}

	static Color Pixel(Control display)
	{
		// The cast requires the display's background to be a Bitmap.
		return ((Bitmap)display.BackgroundImage).GetPixel(0, 0);
	}

	static MediaEngine Engine(Control display)
	{
		MediaEngine engine = new MediaEngine();
		engine.setPlaylist(new PlaylistImpl());
		engine.setDisplay(display);
		return engine;
	}

	[Fact]
	public void VolumeBarRepaintsToTheVolumeOnVolumeChanged()
	{
		MediaEngine engine = new MediaEngine();
		using (Form f = new Form())
		{
			VolumeController vol = new VolumeController(engine, Color.Red, Color.Black);
			vol.Size = new Size(100, 10);
			f.Controls.Add(vol);
			int paints = 0;
			vol.Paint += delegate { paints++; };
			f.Show();
			Assert.True(TestPlayer.Pump(() => paints > 0, 3000));
			// Before any volume is set, the bar is red at x = 95 of 100, so the starting level
			// fills it at least that far.
			Assert.Equal(Color.Red.ToArgb(), Shown(vol, 95).ToArgb());

			paints = 0;
			// At 0.5 the bar fills about half its width: red at x = 45, black at x = 55.
			engine.setVolume(0.5f);
			Assert.True(TestPlayer.Pump(() => paints > 0, 3000));
			Assert.Equal(Color.Red.ToArgb(), Shown(vol, 45).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), Shown(vol, 55).ToArgb());

			engine.Mute = true;
			// This is read straight after muting, with no pump waiting for a paint.
			Assert.Equal(Color.Black.ToArgb(), Shown(vol, 5).ToArgb());
		}
	}

	[Fact]
	public void VisualiserShowsTheFolderImageWhileAudioPlaysAndTheDefaultAfterStop()
	{
		string dir = TestMedia.NewDir();
		string wav = TestMedia.Wav(Path.Combine(dir, "song.wav"), 2);
		TestMedia.Picture(Path.Combine(dir, "cover.png"), Color.Red);
		Panel display = new Panel();
		MediaEngine engine = Engine(display);
		Visualiser vis = new Visualiser(engine);

		Assert.True(engine.AddAndPlay(wav));
		Assert.True(engine.ContainsAudioOnly());
		// The song's folder holds only the red cover.png, so a red corner means the folder image
		// is showing.
		Assert.Equal(Color.Red.ToArgb(), Pixel(display).ToArgb());

		engine.Stop();
		// After Stop the display holds an image the size of the default one, and it is no longer
		// red.
		using (Image def = LetsYoConfig.DefaultImage)
			Assert.Equal(def.Size, display.BackgroundImage.Size);
		Assert.NotEqual(Color.Red.ToArgb(), Pixel(display).ToArgb());
		vis.CleanUp();
	}

	[Fact]
	public void VisualiserShowsTheDefaultWithShowImagesOff()
	{
		string dir = TestMedia.NewDir();
		string wav = TestMedia.Wav(Path.Combine(dir, "song.wav"), 2);
		TestMedia.Picture(Path.Combine(dir, "cover.png"), Color.Red);
		Panel display = new Panel();
		MediaEngine engine = Engine(display);
		Visualiser vis = new Visualiser(engine);
		// With ShowImages off, the red folder picture must not reach the display.
		LetsYoConfig.ShowImages = false;
		try
		{
			Assert.True(engine.AddAndPlay(wav));
			Assert.NotEqual(Color.Red.ToArgb(), Pixel(display).ToArgb());
		}
		finally
		{
			LetsYoConfig.ShowImages = true;
			engine.Stop();
			vis.CleanUp();
		}
	}

	[Fact]
	public void VisualiserChangesImagesOnTheTimeOut()
	{
		string dir = TestMedia.NewDir();
		string wav = TestMedia.Wav(Path.Combine(dir, "song.wav"), 5);
		TestMedia.Picture(Path.Combine(dir, "a.png"), Color.Red);
		TestMedia.Picture(Path.Combine(dir, "b.jpg"), Color.Blue);
		Panel display = new Panel();
		MediaEngine engine = Engine(display);
		Visualiser vis = new Visualiser(engine);
		int timeOut = LetsYoConfig.ImageChangeTimeOut;
		// The original timeout is kept for finally; 100 is short enough for two changes to happen
		// within the 3 s pumps below.
		LetsYoConfig.ImageChangeTimeOut = 100;
		try
		{
			Assert.True(engine.AddAndPlay(wav));
			int first = Pixel(display).ToArgb();
			// With two pictures, the image first moves away from the first one and then returns to
			// it, which shows the images cycle.
			Assert.True(TestPlayer.Pump(() => Pixel(display).ToArgb() != first, 3000));
			Assert.True(TestPlayer.Pump(() => Pixel(display).ToArgb() == first, 3000));
		}
		finally
		{
			LetsYoConfig.ImageChangeTimeOut = timeOut;
			engine.Stop();
			vis.CleanUp();
		}
	}

	[Fact]
	public void InfoPanelShowsTheTagsOfThePlayingFile()
	{
		string dir = TestMedia.NewDir();
		string wav = TestMedia.TaggedWav(Path.Combine(dir, "tagged.wav"), 3, "My Title", "My Album", new[] { "Ann", "Bob" }, new[] { "Jazz" });
		string[] shown = InfoPanelTexts(wav);
		Assert.Contains("My Title", shown);
		Assert.Contains(shown, s => s.Contains("Ann, Bob"));
		Assert.Contains(shown, s => s.Contains("My Album"));
		Assert.Contains(shown, s => s.Contains("Jazz"));
		// The 3 s clip's length appears at the end of a time text.
		Assert.Contains(shown, s => s.EndsWith("/00:03"));
	}

	[Fact]
	public void InfoPanelShowsAnMp3sPopularimeterAsStars()
	{
		string mp3 = TestMedia.RatedMp3(Path.Combine(TestMedia.NewDir(), "rated.mp3"), 196);
		// Popularimeter 196 shows here as 4 of 5 stars, the same value the builder stores for that
		// byte.
		Assert.Contains("Rating: 4 / 5", InfoPanelTexts(mp3));
	}

	[Fact]
	public void InfoPanelTitleFallsBackToTheFileName()
	{
		string wav = TestMedia.Wav(Path.Combine(TestMedia.NewDir(), "plain.wav"), 2);
		// With no title tag, the file name, including its extension, is shown.
		Assert.Contains("plain.wav", InfoPanelTexts(wav));
	}

	// The texts the full-screen info panel shows while the file plays.
	static string[] InfoPanelTexts(string file)
	{
		MediaEngine engine = Engine(new Panel());
		InfoSettingPanel info = new InfoSettingPanel(engine);
		Assert.True(engine.AddAndPlay(file));

		// StartWork runs after playback has begun so the panel can read the playing file; the
		// texts are taken from its direct child controls before Stop.
		info.StartWork();
		string[] shown = info.Controls.Cast<Control>().Select(c => c.Text).ToArray();
		engine.Stop();
		return shown;
	}
}
