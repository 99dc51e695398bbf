/*
 * Drives an in-process player through its key handlers, its control buttons, its tray menu, its
 * full-screen form and its file browser, then checks the engine state and the label text. Most
 * tests start from Player, which queues two silent 40-second WAVs so that next, previous and seek
 * have somewhere to go. Inputs reach private handlers by reflection, so most assertions read the
 * state right after a synchronous call. Where an update arrives later, Pump runs the message loop
 * until it shows.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LetsYo;
using LetsYoControls;
using LetsYoMedia;
using Xunit;

/// <summary>
/// Playback in the running player, on real WAV files: the keys, the control buttons and the
/// tray menu, full screen with its seek panel, and the resume points.
/// </summary>
public class PlaybackKeysTests
{
	/// <summary>
	/// Each call makes a new temporary folder. The playlist holds a and then b, the order that the
	/// next and previous assertions rely on.
	/// </summary>
	static TestPlayer Player(out string a, out string b)
	{
		string dir = TestMedia.NewDir();
		a = TestMedia.Wav(Path.Combine(dir, "a.wav"), 40);
		b = TestMedia.Wav(Path.Combine(dir, "b.wav"), 40);
		TestPlayer p = new TestPlayer();
		p.Engine.getPlaylist().Add(a);
		p.Engine.getPlaylist().Add(b);
		return p;
	}

	[Fact]
	public void KeysPlayPauseSkipSeekSetVolumeAndStopAndTheLabelsShowTimeAndPosition()
	{
		string a, b;
		using (TestPlayer p = Player(out a, out b))
		{
			TimeLabel time = TestPlayer.Get<TimeLabel>(p.Form, "timelbl");
			SeekPosLabel pos = TestPlayer.Get<SeekPosLabel>(p.Form, "mainInfoLbl");
			// Control+P starts the playlist at its first entry. The time label counts down from
			// the full 40 seconds, so it reads "-00:40".
			p.KeyUp(Keys.Control | Keys.P);
			Assert.Equal(a, p.Engine.getCurrentFile());
			Assert.Equal("-00:40", time.Text);
			// Control+E toggles pause. While paused, the info line shows position over length;
			// after resuming, it shows just "Resume".
			p.KeyUp(Keys.Control | Keys.E);
			Assert.True(p.Engine.Paused);
			Assert.Equal("Pause 00:00/00:40", p.Info);
			p.KeyUp(Keys.Control | Keys.E);
			Assert.True(p.Engine.Playing);
			Assert.Equal("Resume", p.Info);

			// Seek and volume go through the KeyDown handler, not KeyUp. One fast forward moves 15
			// seconds here, from 00:00 to 00:15 of 00:40.
			p.KeyDown(Keys.Control | Keys.Right);
			Assert.Equal("Fast Forward 00:15/00:40", p.Info);
			// Both labels redraw on later messages, so Pump waits. At 15 s of 40 the time reads
			// "-00:25", and the seek bar must be at least 15/40 of the label's width, e.g. 150 px
			// on a 400 px label.
			Assert.True(TestPlayer.Pump(() => time.Text.StartsWith("-00:2") && TestPlayer.Get<int>(pos, "seekBarWidth") >= pos.Width * 15 / 40));
			// The bar along its bottom edge is on the screen, where no window manager places the form.
			Assert.True(Screen.PrimaryScreen.Bounds.Contains(pos.RectangleToScreen(pos.ClientRectangle)));
			// Rewind goes back from 00:15. Only the "00:0" prefix is checked because playback
			// moves on between calls.
			p.KeyDown(Keys.Control | Keys.Left);
			Assert.StartsWith("Rewind 00:0", p.Info);

			// The expected text is built from the engine's rounded volume: F9 adds 2 and F8 takes
			// the same 2 back.
			double vol = MediaEngineHelper.RoundOffVolume(p.Engine);
			p.KeyDown(Keys.F9);
			Assert.Equal("Volume " + (vol + 2), p.Info);
			p.KeyDown(Keys.F8);
			Assert.Equal("Volume " + vol, p.Info);
			// Control+M toggles mute both ways.
			p.KeyUp(Keys.Control | Keys.M);
			Assert.True(p.Engine.Mute);
			Assert.Equal("Mute ON", p.Info);
			p.KeyUp(Keys.Control | Keys.M);
			Assert.False(p.Engine.Mute);

			// Control+N and Control+B walk the two-entry playlist forward and back. Control+S
			// stops playback and blanks the time label.
			p.KeyUp(Keys.Control | Keys.N);
			Assert.Equal(b, p.Engine.getCurrentFile());
			p.KeyUp(Keys.Control | Keys.B);
			Assert.Equal(a, p.Engine.getCurrentFile());
			p.KeyUp(Keys.Control | Keys.S);
			Assert.False(p.Engine.Playing);
			Assert.Equal("", time.Text);
		}
	}

	[Fact]
	public void NextWithAnEmptyPlaylistAndFastForwardWithNothingPlayingAreReported()
	{
		// No files are added here, so next and fast forward must report on the info line instead
		// of acting.
		using (TestPlayer p = new TestPlayer())
		{
			p.KeyUp(Keys.Control | Keys.N);
			Assert.Equal("Playlist Empty", p.Info);
			p.KeyDown(Keys.Control | Keys.Right);
			Assert.Equal("Cannot Fast Forward, Nothing is Playing... ", p.Info);
		}
	}

	[Fact]
	public void ControlButtonsAndTrayMenuDrivePlayback()
	{
		string a, b;
		using (TestPlayer p = Player(out a, out b))
		{
			MediaControlButtonBag bag = TestPlayer.Get<MediaControlButtonBag>(p.Form, "controlBtnPanel");
			MediaYoButton play = TestPlayer.Get<MediaYoButton>(bag, "playPauseBtn");
			// Each button is clicked by invoking its protected OnClick, which raises Click as a
			// real press would.
			Action<string> click = name => TestPlayer.Call(TestPlayer.Get<MediaYoButton>(bag, name), "OnClick", EventArgs.Empty);
			click("playPauseBtn");
			Assert.True(p.Engine.Playing && p.Engine.getCurrentFile() == a);
			// The play/pause button shows the action it would take next: Pause while playing, and
			// Play while paused or stopped.
			Assert.Equal(MediaYoButton.ButtonType.Pause, play.Type);
			click("playPauseBtn");
			Assert.True(p.Engine.Paused);
			Assert.Equal(MediaYoButton.ButtonType.Play, play.Type);
			click("playPauseBtn");
			Assert.True(p.Engine.Playing);
			click("nextBtn");
			Assert.Equal(b, p.Engine.getCurrentFile());
			click("prevBtn");
			Assert.Equal(a, p.Engine.getCurrentFile());
			// The forward and rewind buttons also step 15 seconds, so from 0 the position goes to
			// 15 and back to 0.
			click("fwdBtn");
			Assert.Equal(15, p.Engine.getCurrentPositionInSecs());
			click("rwdBtn");
			Assert.Equal(0, p.Engine.getCurrentPositionInSecs());
			click("stopBtn");
			Assert.False(p.Engine.Playing);
			Assert.Equal(MediaYoButton.ButtonType.Play, play.Type);

			// Tray entries are reached by index. As asserted here, 3 plays the next file, 1 the
			// previous one and 2 stops; entries 3 and 4 of submenu 0 set volume 70 and mute.
			Menu tray = TestPlayer.Get<ContextMenu>(p.Form, "trayMenu");
			tray.MenuItems[3].PerformClick();
			Assert.True(p.Engine.Playing && p.Engine.getCurrentFile() == b);
			tray.MenuItems[1].PerformClick();
			Assert.Equal(a, p.Engine.getCurrentFile());
			tray.MenuItems[0].MenuItems[3].PerformClick();
			Assert.Equal(70, MediaEngineHelper.RoundOffVolume(p.Engine));
			tray.MenuItems[0].MenuItems[4].PerformClick();
			Assert.True(p.Engine.Mute);
			tray.MenuItems[2].PerformClick();
			Assert.False(p.Engine.Playing);
		}
	}

	[Fact]
	public void FullScreenByKeyAndMouseWhereArrowsAndReturnSeekAndBack()
	{
		string a, b;
		using (TestPlayer p = Player(out a, out b))
		{
			FullScreenForm fs = TestPlayer.Get<FullScreenForm>(p.Form, "fullScreenForm");
			SeekSettingControl seek = TestPlayer.Get<SeekSettingControl>(fs, "seekSettingPanel");
			// The full-screen form's key handlers are private, so keys reach them by reflection
			// with the form as sender.
			Action<Keys> fsKeyUp = k => TestPlayer.Call(fs, "fullScreenKeyUpHandler", fs, new KeyEventArgs(k));
			p.KeyUp(Keys.Control | Keys.P);
			p.KeyUp(Keys.Control | Keys.F);
			// Control+F swaps the main form for the full-screen form, and the engine reports that
			// it is full-screened.
			Assert.True(fs.Visible && !p.Form.Visible && p.Engine.isFullScreened());
			// Covers the screen even where no window manager maximizes it.
			Assert.Equal(Screen.PrimaryScreen.Bounds, fs.Bounds);

			// Control+G adds the seek panel. Each Up press adds one second, so 20 presses give
			// from + 20, and Return seeks the engine to that time.
			fsKeyUp(Keys.Control | Keys.G);
			Assert.True(fs.Controls.Contains(seek));
			long from = seek.getTime();
			for (int i = 0; i < 20; i++)
				TestPlayer.Call(fs, "keyDownHandler", fs, new KeyEventArgs(Keys.Up));
			Assert.Equal(from + 20, seek.getTime());
			fsKeyUp(Keys.Return);
			Assert.Equal(from + 20, p.Engine.getCurrentPositionInSecs());
			// Leaving full screen must also take the seek panel off the form.
			fsKeyUp(Keys.Control | Keys.F);
			Assert.True(!fs.Visible && p.Form.Visible && !fs.Controls.Contains(seek));

			// Mouse input toggles full screen both ways: a right-button release on the display
			// area or a right click on the full-screen form, and a left double click on either.
			Control display = TestPlayer.Get<Control>(p.Form, "DisplayArea");
			TestPlayer.Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			Assert.True(fs.Visible);
			TestPlayer.Call(fs, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			Assert.False(fs.Visible);
			TestPlayer.Call(display, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
			Assert.True(fs.Visible);
			TestPlayer.Call(fs, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
			Assert.True(!fs.Visible && p.Form.Visible);
		}
	}

	[Fact]
	public void StopStoresTheResumePointPlayingAgainAsksAndResumesCompletionRemovesIt()
	{
		// SaveForResumeDuration is lowered to 5 so that this 8-second file gets a resume point.
		// Because the setting is static, it is restored in finally.
		string wav = TestMedia.Wav(Path.Combine(TestMedia.NewDir(), "long.wav"), 8);
		int limit = LetsYoConfig.SaveForResumeDuration;
		LetsYoConfig.SaveForResumeDuration = 5;
		Timer yes = new Timer();
		try
		{
			using (TestPlayer p = new TestPlayer())
			{
				FileBrowserPanel browser = TestPlayer.Get<FileBrowserPanel>(p.Form, "fileBrowserPanel");
				// The browser's private playback entry is given the file's path wrapped in a
				// DirectoryInfo.
				TestPlayer.Call(browser, "attemptPlayback", new DirectoryInfo(wav));
				p.Engine.seekToSecs(6);
				p.KeyUp(Keys.Control | Keys.S);
				Assert.Equal(6, p.Form.GetResumeLocation(wav));

				// The resume question is a modal dialog: answered Yes from a timer its loop runs.
				bool asked = false;
				yes.Interval = 100;
				// The handler sets DialogResult on the first YoYesNoDialog it finds, which ends
				// the modal loop that attemptPlayback is blocked in.
				yes.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
						if (f is YoYesNoDialog)
						{
							asked = true;
							f.DialogResult = DialogResult.Yes;
							return;
						}
				};
				yes.Start();
				TestPlayer.Call(browser, "attemptPlayback", new DirectoryInfo(wav));
				Assert.True(asked);
				// Resuming from the point stored at 6 seconds lands at 4 here, two seconds
				// earlier.
				Assert.Equal(4, p.Engine.getCurrentPositionInSecs());

				// A 15-second jump from 4 passes the 8-second end. Completion clears the stored
				// point, which reads 0 once the message loop delivers it.
				p.Engine.FastForward();
				Assert.True(TestPlayer.Pump(() => p.Form.GetResumeLocation(wav) == 0));
			}
		}
		finally
		{
			yes.Dispose();
			LetsYoConfig.SaveForResumeDuration = limit;
		}
	}
}
