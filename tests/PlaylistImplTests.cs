using System.Collections.Generic;
using LetsYoMedia;
using Xunit;

public class PlaylistImplTests
{
	static PlaylistImpl Make(int n)
	{
		PlaylistImpl p = new PlaylistImpl();
		for (int i = 0; i < n; i++)
			p.Add("f" + i + ".wav");
		return p;
	}

	[Fact]
	public void NextThenPrevWalksBackThroughTheHistory()
	{
		PlaylistImpl p = Make(4);
		Assert.Equal(0, p.getIDToPlay());
		Assert.Equal(1, p.GetNext());
		Assert.Equal(2, p.GetNext());
		Assert.Equal(1, p.GetPrev());
		Assert.Equal(0, p.GetPrev());
		Assert.Equal(0, p.getPlayID());
	}

	[Fact]
	public void AtTheEndLoopingWrapsAndNoLoopingStops()
	{
		PlaylistImpl p = Make(2);
		p.setPlayID(1);
		Assert.Equal(0, p.GetNext());
		p.setPlayID(1);
		p.Looping(false);
		Assert.Equal(-1, p.GetNext());
		Assert.Equal(1, p.getPlayID());
	}

	[Fact]
	public void DeleteDropsTheTrackAndRenumbersTheHistory()
	{
		PlaylistImpl p = Make(5);
		p.setPlayID(3);
		p.GetNext();
		p.GetNext();                    // history 4, 0
		Assert.True(p.Delete(3));       // 4 becomes 3
		Assert.False(p.Delete(4));
		Assert.Equal(4, p.Count());
		Assert.Equal("f4.wav", p.getFileNameForID(3));
		Assert.Equal(3, p.GetPrev());
	}

	[Fact]
	public void ClearEmptiesAndRaisesCleared()
	{
		PlaylistImpl p = Make(2);
		List<PlaylistEventArgs> seen = new List<PlaylistEventArgs>();
		p.PlaylistChanged += seen.Add;
		p.Clear();
		Assert.True(p.Empty());
		Assert.Single(seen);
		Assert.Same(PlaylistEvent.Cleared, seen[0].Type);
		Assert.Equal(-1, p.GetNext());
	}
}
