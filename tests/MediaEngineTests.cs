using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using LetsYo;
using LetsYoMedia;
using Xunit;

/// <summary>
/// The engine's own code playing on the DirectShowLib stand-in: real WAV files, the clock, and
/// the completion message arriving through the engine's hidden panel.
/// </summary>
public class MediaEngineTests
{
	class Engine : MediaEngine
	{
		public List<MediaEventArgs> Log = new List<MediaEventArgs>();
		public Engine(params string[] files)
		{
			PlaylistImpl pl = new PlaylistImpl();
			foreach (string f in files)
				pl.Add(f);
			setPlaylist(pl);
			notify += delegate(object s, MediaEventArgs e) { Log.Add(e); };
		}
		// The level the graph was last given.
		public int GraphVolume()
		{
			return TestPlayer.Get<int>(basicAudio, "volume");
		}
		// Index of the first event of this type for this file, -1 if none.
		public int At(MediaEvent type, string file)
		{
			return Log.FindIndex(e => e.Type == type && e.fileName == file);
		}
	}

	[Fact]
	public void PlaysPausesSeeksThenCompletesAndAdvances()
	{
		string dir = TestMedia.NewDir();
		string a = TestMedia.Wav(Path.Combine(dir, "a.wav"), 3), b = TestMedia.Wav(Path.Combine(dir, "b.wav"), 1);
		Engine me = new Engine(a, b);

		Assert.True(me.Play());
		Assert.True(me.At(MediaEvent.Playing, a) >= 0);
		Assert.True(me.Playing && me.ContainsAudioOnly());
		Assert.Equal(3, me.getDurationInSeconds());
		Assert.True(TestPlayer.Pump(() => me.getCurrentPosition() > 0));

		me.Pause = true;
		long held = me.getCurrentPosition();
		Thread.Sleep(100);
		Assert.Equal(held, me.getCurrentPosition());

		Assert.True(me.seekToSecs(1));
		Assert.Equal(10000000, me.getCurrentPosition());
		// A 7 s step from 1 s is clamped to the 3 s clip's end.
		me.FastForward();
		Assert.Equal(me.getDuration(), me.getCurrentPosition());

		me.Pause = false;
		Assert.True(TestPlayer.Pump(() => me.At(MediaEvent.Playing, b) >= 0));
		Assert.True(me.At(MediaEvent.Completed, a) < me.At(MediaEvent.Playing, b));
		Assert.Equal(1, me.getPlayID());
		me.Stop();
	}

	[Fact]
	public void VideoWindowIsHiddenWhenTheClipCompletesOrStops()
	{
		string dir = TestMedia.NewDir();
		string a = TestMedia.Avi(Path.Combine(dir, "a.avi"), 1), b = TestMedia.Avi(Path.Combine(dir, "b.avi"), 3);
		Engine me = new Engine(a, b);

		Assert.True(me.Play());
		Assert.False(me.ContainsAudioOnly());
		object first = TestPlayer.Get<object>(me, "graphBuilder");
		Assert.True(TestPlayer.Pump(() => me.At(MediaEvent.Playing, b) >= 0));
		object second = TestPlayer.Get<object>(me, "graphBuilder");
		me.Stop();
		Assert.Equal(OABool.False, TestPlayer.Get<OABool>(first, "visible"));
		Assert.Equal(OABool.False, TestPlayer.Get<OABool>(second, "visible"));
	}

	[Fact]
	public void MissingAndUnreadableFilesFailAndAdvance()
	{
		string dir = TestMedia.NewDir();
		string missing = Path.Combine(dir, "missing.wav"), bad = Path.Combine(dir, "bad.wav");
		File.WriteAllText(bad, "not a wave file");
		string good = TestMedia.Wav(Path.Combine(dir, "good.wav"), 1);
		Engine me = new Engine(missing, bad, good);

		me.Play();
		Assert.True(me.At(MediaEvent.Failed, missing) >= 0);
		Assert.True(me.At(MediaEvent.Failed, bad) > me.At(MediaEvent.Failed, missing));
		Assert.True(me.At(MediaEvent.Playing, good) > me.At(MediaEvent.Failed, bad));
		Assert.Equal(-1, me.At(MediaEvent.Playing, bad));
		me.Stop();

		// A playlist of only a file that fails, looping: tried once, not again and again.
		Engine lone = new Engine(bad);
		Assert.False(lone.Play());
		Assert.Single(lone.Log.FindAll(e => e.Type == MediaEvent.Failed));
	}

	[Fact]
	public void VolumeAndMuteReachTheGraph()
	{
		string dir = TestMedia.NewDir();
		Engine me = new Engine(TestMedia.Wav(Path.Combine(dir, "a.wav"), 2));

		// Set before there is a graph: applied to the new graph when it plays.
		me.setVolume(0.5f);
		me.Play();
		Assert.Equal(-5000, me.GraphVolume());
		me.Mute = true;
		Assert.Equal(-10000, me.GraphVolume());
		me.Mute = false;
		Assert.Equal(-5000, me.GraphVolume());
		me.Stop();
	}
}
