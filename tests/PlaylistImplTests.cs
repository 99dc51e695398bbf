using System.IO;
using LetsYoMedia;
using Xunit;

public class PlaylistImplTests
{
	[Fact]
	public void TaggedWavReadsBack()
	{
		string dir = TestMedia.NewDir();
		string f = TestMedia.TaggedWav(Path.Combine(dir, "a.wav"), 1, "T", "Al", new[] { "A1, A2" }, new[] { "Rock" });
		using (TagLib.File t = TagLib.File.Create(f))
		{
			Assert.Equal("Al", t.Tag.Album);
			Assert.Equal("A1, A2", t.Tag.Performers[0]);
			Assert.Equal("Rock", t.Tag.Genres[0]);
			Assert.InRange(t.Properties.Duration.TotalSeconds, 0.9, 1.1);
		}
		Assert.Equal(0, new PlaylistImpl().Count());
	}
}
