/*
 * Checks the playlist panel's buttons and info line on a bare PlayListPanel with its own
 * MediaEngine and a new PlaylistImpl. On a full TestPlayer, it checks that the screens open from
 * their Control keys and that the control buttons cope with being squeezed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LetsYo;
using LetsYoMedia;
using Xunit;

public class ScreenTests
{
	static PlayListPanel NewPlaylistPanel(out MediaEngine engine)
	{
		engine = new MediaEngine();
		engine.setPlaylist(new PlaylistImpl());
		return new PlayListPanel(null, new DebugWindow(), engine);
	}

	[Fact]
	public void EnterOnFocusedButtonRaisesSelectionOnce()
	{
		MediaEngine engine;
		PlayListPanel p = NewPlaylistPanel(out engine);
		using (Form f = new Form())
		{
			// The panel's display is put in a shown form so that the button can take focus.
			p.disp.Size = f.ClientSize;
			f.Controls.Add(p.disp);
			f.Show();
			YoButton clear = TestPlayer.Button(p.disp, "Clear");
			int count = 0;
			clear.Selection += delegate { count++; };
			clear.Focus();
			TestPlayer.Pump(() => clear.Focused);
			// The Return key is handed to PreProcessMessage as the message loop would hand it. The
			// pump afterwards gives any second raise time to arrive, so the count must be exactly
			// 1.
			Message m = Message.Create(clear.Handle, 0x100, (IntPtr) Keys.Return, IntPtr.Zero);
			clear.PreProcessMessage(ref m);
			TestPlayer.Pump(() => false, 2000);
			Assert.Equal(1, count);
		}
	}

	[Fact]
	public void ShuffleButtonFlipsShuffleAndShineColor()
	{
		MediaEngine engine;
		PlayListPanel p = NewPlaylistPanel(out engine);
		YoButton shuffle = TestPlayer.Button(p.disp, "Shuffle");
		// Shuffle starts off. One click turns it on in the playlist, in the shine colour and in
		// the label.
		Assert.Equal(LetsYoConfig.ToggleOffColor, shuffle.ShineColor);
		shuffle.PerformClick();
		Assert.True(engine.getPlaylist().Shuffling());
		Assert.Equal(LetsYoConfig.ToggleOnColor, shuffle.ShineColor);
		Assert.Equal("Shuffle ON", shuffle.Text);
	}

	[Fact]
	public void SetInfoShowsOnInfoLine()
	{
		MediaEngine engine;
		PlayListPanel p = NewPlaylistPanel(out engine);
		TimeOutYoLabel info = p.disp.Controls.OfType<TimeOutYoLabel>().Single();
		Assert.Equal("Playlist Management", info.Text);
		// Remove with nothing selected reports it through disp.setInfo.
		TestPlayer.Button(p.disp, "Remove").PerformClick();
		Assert.Equal("No Item Selected for Deletion", info.Text);
	}

	[Fact]
	public void ScreensOpenFromTheirKeysAndHomeKeepsTheKeyboard()
	{
		using (TestPlayer p = new TestPlayer())
		{
			Panel back = TestPlayer.Get<Panel>(p.Form, "mainBackPanel");
			string[] screens = { "fileBrowserPanel", "playListPanel", "mediaLibPanel" };
			Keys[] keys = { Keys.O, Keys.L, Keys.J };
			for (int i = 0; i < keys.Length; i++)
			{
				// Control with O, L and J opens the file browser, playlist and library screens by
				// adding their disp to the back panel. Control+H takes it off again, and focus
				// must land on some control.
				BrowserPlaylistTests.Press(p, Keys.Control | keys[i]);
				DisplayPanel disp = TestPlayer.Get<DisplayPanel>(TestPlayer.Get<object>(p.Form, screens[i]), "disp");
				Assert.True(back.Controls.Contains(disp));
				BrowserPlaylistTests.Press(p, Keys.Control | Keys.H);
				Assert.False(back.Controls.Contains(disp));
				Assert.NotNull(BrowserPlaylistTests.Focused(p.Form));
			}
		}
	}

	[Fact]
	public void ControlButtonsSqueezedToNoWidthOrHeightLeaveThePlayerRunning()
	{
		using (TestPlayer p = new TestPlayer())
		{
			MediaControlButtonBag bag = TestPlayer.Get<MediaControlButtonBag>(p.Form, "controlBtnPanel");
			MediaYoButton stop = TestPlayer.Get<MediaYoButton>(bag, "stopBtn");
			// Six buttons share the width, so 5 pixels leave each button none.
			bag.Size = new Size(5, 40);
			// 5 px shared by six buttons leaves each of them 0 px wide.
			Assert.Equal(0, stop.Width);
			bag.Size = new Size(300, 0);
			Assert.Equal(0, stop.Height);
			bag.Size = new Size(300, 40);
			// At 300 by 40, each of the six buttons gets 300 / 6 = 50 px.
			Assert.Equal(new Size(50, 40), stop.Size);
			Assert.True(p.Form.Visible);
		}
	}
}
