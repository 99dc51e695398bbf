/*
 * Tests PlaylistImpl on its own, using names of files that need not exist. It checks the history
 * that next and previous walk, the behaviour at the end of the list with and without looping,
 * renumbering on delete, and the Cleared event. Make(n) adds f0 to f(n-1) in order, so each
 * entry's ID is its index.
 */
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

		p = Make(4);
		p.setPlayID(2);                 // chosen directly: no history yet
		p.GetPrev();
		// Even with no history, previous and then next still lands on 3, the entry after 2.
		Assert.Equal(3, p.GetNext());
	}

	[Fact]
	public void AtTheEndLoopingWrapsAndNoLoopingStops()
	{
		PlaylistImpl p = Make(2);
		p.setPlayID(1);
		Assert.Equal(0, p.GetNext());
		p.setPlayID(1);
		p.Looping(false);
		// Without looping, next at the last entry returns -1 and leaves the playing ID at 1.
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
		// The history entry for f4 was renumbered along with it, so previous gives 3.
		Assert.Equal(3, p.GetPrev());

		Assert.True(p.Delete(1));       // before the playing f4
		Assert.Equal("f4.wav", p.getFileNameForID(p.getPlayID()));
		Assert.True(p.Delete(2));       // the playing, last track
		// Looping is on by default, so after the last entry is deleted, next wraps to 0.
		Assert.Equal(0, p.GetNext());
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

		p.Add("g0.wav");
		p.Add("g1.wav");
		p.setPlayID(1);                 // playing g1
		p.Clear();
		p.Add("h0.wav");
		// After a clear while g1 was playing, the new first entry is the one chosen to play.
		Assert.Equal("h0.wav", p.getFileNameForID(p.getIDToPlay()));
	}
}
