/*
 * Defines the event kinds and event argument types for playlist and media-playback notifications.
 * PlaylistEvent and MediaEvent each wrap a private enum and expose a fixed set of static
 * instances. Their constructors are private, so code outside the class can only use those static
 * instances, and code compares them by reference. PlaylistEventArgs and MediaEventArgs carry one
 * of these kinds with the file name and, for playlist changes, an index, or, for media, a duration
 * and position. Each type's ToString builds a readable label.
 */
using System;
using System.Windows.Forms;

namespace LetsYoMedia
{
    /// <summary>
    /// Has exactly three shared instances (Added, Removed, Cleared), so two values match only when
    /// they are the same object.
    /// </summary>
    public class PlaylistEvent
    {
        enum EventType
        {
            ADDED = 0,
            REMOVED = 1,
            CEARED = 2
        }
        EventType val;
        public static PlaylistEvent Added = new PlaylistEvent(EventType.ADDED);
        public static PlaylistEvent Removed = new PlaylistEvent(EventType.REMOVED);
        public static PlaylistEvent Cleared = new PlaylistEvent(EventType.CEARED);
        /// <summary>
        /// Private, so only the three static fields above can be created.
        /// </summary>
        private PlaylistEvent(PlaylistEvent.EventType val)
        {
            this.val = val;
        }
        public override string ToString()
        {
            if (val == EventType.ADDED)
                return "Item Added to Playlist";
            else if (val == EventType.REMOVED)
                return "Removed from Playlist";
            else if (val == EventType.CEARED)
                return "Cleared Playlist";
            else
                return base.ToString();
        }
    }
    /// <summary>
    /// Index and file name are set once in the constructor and read back only through getIndex and
    /// getFileName.
    /// </summary>
    public class PlaylistEventArgs : System.EventArgs
    {
        int Index;
        string fname;
        public PlaylistEvent Type;

        public PlaylistEventArgs(PlaylistEvent type, int index, string fname)
        {
            Type = type;
            Index = index;
            this.fname = fname;
        }
        public string getFileName()
        {
            return fname;
        }
        public int getIndex()
        {
            return Index;
        }
    }
    /// <summary>
    /// Same pattern as PlaylistEvent. ToString and MediaEventArgs tell the kinds apart by comparing
    /// against these static instances.
    /// </summary>
    public class MediaEvent
    {

        enum EventType
        {
            LOADING = 0,
            PLAYING = 1,
            PAUSED = 2,
            RESUMED = 3,
            STOPPED = 4,
            VOLUMECHANGED = 5,
            COMPLETED = 6,
            CLOSING = 7,
            FAILED_TO_PLAY = 8,
            FULLSCREEN = 9,
            WINDOW = 10,
            TRACKNEXT = 11,
            TRACKPREV = 12,
            ITEMADDED = 13
        }
        EventType val;
        

        public static MediaEvent Loading = new MediaEvent(EventType.LOADING);
        public static MediaEvent Stopped = new MediaEvent(EventType.STOPPED);
        public static MediaEvent VolumeChanged = new MediaEvent(EventType.VOLUMECHANGED);
        public static MediaEvent Paused = new MediaEvent(EventType.PAUSED);
        public static MediaEvent Resumed = new MediaEvent(EventType.RESUMED);
        public static MediaEvent FullScreen = new MediaEvent(EventType.FULLSCREEN);
        public static MediaEvent Window = new MediaEvent(EventType.WINDOW);
        public static MediaEvent Playing = new MediaEvent(EventType.PLAYING);
        public static MediaEvent TrackNext = new MediaEvent(EventType.TRACKNEXT);
        public static MediaEvent TrackPrev = new MediaEvent(EventType.TRACKPREV);
        public static MediaEvent Completed = new MediaEvent(EventType.COMPLETED);
        public static MediaEvent Failed = new MediaEvent(EventType.FAILED_TO_PLAY);
        public static MediaEvent Closing = new MediaEvent(EventType.CLOSING);
        /// <summary>
        /// Private, so the static fields are the only instances and reference equality is enough to
        /// tell kinds apart.
        /// </summary>
        private MediaEvent(EventType val)
        {
            this.val = val;
        }
        /// <summary>
        /// Kinds without their own branch fall through to the enum name, for example Resumed gives
        /// "MediaEvent NDRESUMED" and Closing gives "MediaEvent NDCLOSING".
        /// </summary>
        public override string ToString()
        {
            if (val == EventType.FULLSCREEN)
                return "FullScreen";
            else if (val == EventType.LOADING)
                return "Loading";
            else if (val == EventType.PAUSED)
                return "Paused";
            else if (val == EventType.PLAYING)
                return "Playing";
            else if (val == EventType.STOPPED)
                return "Stopped";
            else if (val == EventType.TRACKNEXT)
                return "TrackNext";
            else if (val == EventType.TRACKPREV)
                return "TrackPrev";
            else if (val == EventType.WINDOW)
                return "Window";
            else if (val == EventType.COMPLETED)
                return "Completed";
            else
                return "MediaEvent ND" + val;
        }
    }
    /// <summary>
    /// Carries a MediaEvent kind with the file it concerns. The four-argument constructor also
    /// records duration and position.
    /// </summary>
    public class MediaEventArgs : System.EventArgs
    {
        private string fname;
        public string fileName
        {
            get
            {
                return fname;
            }
        }
        public MediaEvent Type;
        // Whole seconds, read by the engine before the clip is closed.
        public int Duration;
        public int CurrentLocation;
        /// <summary>
        /// Duration and CurrentLocation keep their default 0 when this constructor is used.
        /// </summary>
        public MediaEventArgs(MediaEvent type, string fname)
        {
            Type = type;
            this.fname = fname;
        }
        public MediaEventArgs(MediaEvent type, string fname, int duration, int currentLocation) : this(type, fname)
        {
            Duration = duration;
            CurrentLocation = currentLocation;
        }
        public override string ToString()
        {

            // Compares by reference against the static MediaEvent instances. Any other kind drops
            // the file name and uses the kind's own label, for example Completed gives
            // "MediaEventArgs Completed". A null Type passes every comparison and then throws in
            // that last branch.
            if (this.Type == MediaEvent.FullScreen)
                return "FullScreen " + fname;
            else if (this.Type == MediaEvent.Loading)
                return "Loading " + fname;
            else if (this.Type == MediaEvent.Paused)
                return "Paused " + fname;
            else if (this.Type == MediaEvent.Playing)
                return "Playing " + fname;
            else if (this.Type == MediaEvent.Stopped)
                return "Stopped " + fname;
            else if (this.Type == MediaEvent.TrackNext)
                return "TrackNext " + fname;
            else if (this.Type == MediaEvent.TrackPrev)
                return "TrackPrev " + fname;
            else if (this.Type == MediaEvent.Window)
                return "Window " + fname;
            else
                return "MediaEventArgs " + this.Type.ToString();
        }
        
    }
}
