/*
 * Declares the media event delegate and the playlist contract: tracks addressed by ID, a current
 * play ID, shuffle, loop and auto-advance flags each with getter, setter and toggle, and a change
 * event.
 */
using System;
using System.Collections;

namespace LetsYo
{
        //Event
        public delegate void MediaEventHandler(Object sender,MediaEventArgs ev);

	//playlist
	public delegate void PlaylistEventHandler(PlaylistEventArgs plev);
	public interface Playlist {
		event PlaylistEventHandler PlaylistChanged;
		IEnumerator GetEnumerator();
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
		int Add(string fileName);
		bool Delete(int index);
		int GetPrev();
		int GetNext();
	}
}
