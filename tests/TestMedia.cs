using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

// The player's classes share static settings and one WinForms driver: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Real media files made by the tests: a PCM WAV of silence, tagged with TagLibSharp if asked, and pictures.
/// </summary>
public static class TestMedia
{
	public static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "letsyo-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Wav(string path, double seconds)
	{
		int rate = 8000, bytes = (int)(rate * seconds) * 2;
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF".ToCharArray()); w.Write(36 + bytes); w.Write("WAVE".ToCharArray());
			w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(bytes); w.Write(new byte[bytes]);
		}
		return path;
	}

	public static string TaggedWav(string path, double seconds, string title, string album, string[] artists, string[] genres)
	{
		Wav(path, seconds);
		using (TagLib.File f = TagLib.File.Create(path))
		{
			f.Tag.Title = title;
			f.Tag.Album = album;
			f.Tag.Performers = artists;
			f.Tag.Genres = genres;
			f.Save();
		}
		return path;
	}

	// An mp3 of about two seconds of silent frames (MPEG-1 layer III, 128 kbit/s, 44.1 kHz)
	// whose ID3v2 popularimeter holds the rating byte.
	public static string RatedMp3(string path, byte rating)
	{
		byte[] frame = new byte[417];
		frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
		using (FileStream s = File.Create(path))
			for (int i = 0; i < 80; i++)
				s.Write(frame, 0, frame.Length);
		using (TagLib.File f = TagLib.File.Create(path))
		{
			TagLib.Id3v2.PopularimeterFrame.Get((TagLib.Id3v2.Tag)f.GetTag(TagLib.TagTypes.Id3v2, true), "test", true).Rating = rating;
			f.Save();
		}
		return path;
	}

	// A one-colour picture, JPEG or PNG by its extension.
	public static void Picture(string path, Color c)
	{
		using (Bitmap b = new Bitmap(8, 8))
		{
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(c);
			b.Save(path, path.EndsWith(".jpg") ? ImageFormat.Jpeg : ImageFormat.Png);
		}
	}

	// An uncompressed AVI with one 16x16 video stream at 25 frames a second and no frames stored:
	// enough for TagLib to read its duration and video size.
	public static string Avi(string path, double seconds)
	{
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF".ToCharArray()); w.Write(4 + 8 + 192 + 12); w.Write("AVI ".ToCharArray());
			w.Write("LIST".ToCharArray()); w.Write(192); w.Write("hdrl".ToCharArray());
			w.Write("avih".ToCharArray()); w.Write(56);
			w.Write(40000); w.Write(0); w.Write(0); w.Write(0); w.Write((int)(seconds * 25)); w.Write(0);
			w.Write(1); w.Write(0); w.Write(16); w.Write(16); w.Write(new byte[16]);
			w.Write("LIST".ToCharArray()); w.Write(116); w.Write("strl".ToCharArray());
			w.Write("strh".ToCharArray()); w.Write(56); w.Write("vidsDIB ".ToCharArray()); w.Write(new byte[48]);
			w.Write("strf".ToCharArray()); w.Write(40); w.Write(40); w.Write(16); w.Write(16);
			w.Write((short)1); w.Write((short)24); w.Write(new byte[24]);
			w.Write("LIST".ToCharArray()); w.Write(4); w.Write("movi".ToCharArray());
		}
		return path;
	}
}
