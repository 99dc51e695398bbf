/*
 * Declares a media event delegate, a Playlist interface that tracks items by integer ID with
 * shuffle, loop and auto-advance switches and previous and next steps, and the delegate for its
 * change event.
 */
using System;

namespace LetsYoMedia
{
	public delegate void MediaEventHandler(Object sender, MediaEventArgs ev);

	public interface Playlist
	{
		event PlaylistEventHandler PlaylistChanged;

		System.Collections.IEnumerator GetEnumerator();
		int getIDToPlay();
		int getPlayID();
		bool setPlayID(int trackID);
		string getFileNameForID(int trackID);
		int Count();
		void Clear();
		bool Empty();
		bool Shuffling();
		bool Shuffling(bool val);
		void ToggleShuffle();
		bool Looping();
		bool Looping(bool val);
		void ToggleLooping();
		bool AutoAdvance();
		bool AutoAdvance(bool val);
		void ToggleAutoAdvance();
		bool ContainsID(int trackID);

		int Add(String fileName);
		bool Delete(int index);

		int GetPrev();
		int GetNext();
	}

	/// <summary>
	/// Unlike MediaEventHandler, it passes no sender, only the event arguments.
	/// </summary>
	public delegate void PlaylistEventHandler(PlaylistEventArgs plev);
};
