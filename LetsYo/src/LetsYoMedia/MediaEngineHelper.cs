/*
 * Reads ratings and tags from media files through TagLib and turns them into display text, times
 * and volume for a MediaEngine. Each tag getter opens the file anew, logs failures to the console
 * and returns null for missing or blank values. extractTags joins title, artists and album from
 * those getters, and getPlayingString appends the engine's duration and caches the result per file
 * name in a static table. Ratings come from the popularimeter frames of an mp3's ID3v2 tag and are
 * reduced to half stars. The time helpers format values as mm:ss or hh:mm:ss.
 */
using System;
using System.Collections;

using System.IO;

using TagLib;
using TagLib.Id3v2;
using TagLib.Asf;


namespace LetsYoMedia
{
    public class MediaEngineHelper
    {
        /// <summary>
        /// Keyed by file name and never cleared, so the text built on the first call, including the
        /// engine's duration at that moment, is returned for every later call with the same name,
        /// whatever engine is passed.
        /// </summary>
        static Hashtable playingStringCache = new Hashtable();

        /// <summary>
        /// Returns 0 to 5 in half stars. Only files TagLib reports as mp3 are read, and if several
        /// popularimeter frames exist the last one wins. Any failure or missing frame leaves -1,
        /// which GetReducedRating turns into 0.
        /// </summary>
        public static double GetRating(string strFile)
        {
            double rating = -1;
            try
            {
                TagLib.File file = TagLib.File.Create(strFile);
                if (file.MimeType == "taglib/mp3")
                {
                    TagLib.Id3v2.Tag tag = file.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;


                    if (tag != null)
                    {
                        foreach (Frame frame in tag)
                        {
                            PopularimeterFrame prating = frame as PopularimeterFrame;
                            if (prating != null)
                                rating = prating.Rating;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            rating = GetReducedRating(rating);
            return rating;
        }

        /// <summary>
        /// For mp3 files the rating is read as in GetRating. Other files are reopened and their
        /// WM/SharedUserRating descriptors looked up through the ASF tag; a file without an ASF tag
        /// makes val null and throws there, which the catch absorbs, leaving -1.
        /// </summary>
        public static double GetRatingNew(string strFile)
        {
            double rating = -1;
            try
            {
                TagLib.File file = TagLib.File.Create(strFile);

                if (file.MimeType == "taglib/mp3")
                {
                    TagLib.Id3v2.Tag tag = file.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;

                    if (tag != null)
                    {
                        foreach (Frame frame in tag)
                        {
                            PopularimeterFrame prating = frame as PopularimeterFrame;
                            if (prating != null)
                                rating = prating.Rating;
                        }
                    }
                }
                else
                {
                    file  = TagLib.File.Create(strFile );


                    TagLib.Asf.Tag val = file.GetTag(TagTypes.Asf) as TagLib.Asf.Tag;
                    string s = val.GetDescriptorString("WM/SharedUserRating");
                    
                    foreach (ContentDescriptor  desc in val.GetDescriptors("WM/SharedUserRating"))
                    {
                        if (desc != null)
                            s = desc.ToString();
                    }

                }
            }
            catch (Exception e)
            {
            }
            rating = GetReducedRating(rating);
            return rating;
        }

        /// <summary>
        /// Maps a 0 to 255 popularimeter value onto half stars, for example 128 gives 2.5 and 255
        /// gives 5. Values between the bands go to the nearest half star, at least 0.5, so 1 gives
        /// 0.5, 64 gives 1.5 and 196 gives 4.
        /// </summary>
        private static double GetReducedRating(double rating)
        {
            // -1 is the callers' marker for no rating found; it and 0 both mean unrated.
            if (rating == -1 || rating == 0)
            {
                rating = 0;
            }
            else if (rating >= 24 && rating <= 26)
            {
                rating = 0.5;
            }
            else if (rating >= 50 && rating <= 52)
            {
                rating = 1;
            }
            else if (rating >= 75 && rating <= 78)
            {
                rating = 1.5;
            }
            else if (rating >= 100 && rating <= 104 )
            {
                rating = 2;
            }
            else if (rating >= 125 && rating <= 130)
            {
                rating = 2.5;
            }
            else if (rating >= 150 && rating <= 155)
            {
                rating = 3;
            }
            else if (rating >= 175 && rating <= 180)
            {
                rating = 3.5;
            }
            else if (rating >= 200 && rating <=  206)
            {
                rating = 4;
            }
            else if (rating >= 225 && rating <= 230)
            {
                rating = 4.5;
            }
            else if (rating >= 250)
            {
                rating = 5;
            }
            else
            {
                // Values between the bands, such as 40, are scaled to tenths: 40 / 25.5 is about
                // 1.57, which rounds to 2 and halves to 1. Math.Round sends exact halves to the
                // even neighbour.
                rating = Math.Max(0.5, Math.Round(rating / 25.5) / 2);
            }
            return rating;
        }

        /// <summary>
        /// Returns the tag title, or null when the file can't be read or the title is empty or only
        /// whitespace; each call opens the file with TagLib again.
        /// </summary>
        public static string getTitle(string fname)
        {
            string title = null;
            try
            {

                TagLib.File file = TagLib.File.Create(fname);
                title = file.Tag.Title;


            }
            catch (UnsupportedFormatException e)
            {
                Console.WriteLine("Format Not Supported on " + fname);
            }
            catch (CorruptFileException e)
            {
                Console.WriteLine("Corrupted File " + fname);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Accessing Title ");
            }
            if (title == null || title.Trim().Length == 0)
                return null;
            return title;

        }
        /// <summary>
        /// Returns the performers, or null when reading fails or the tag has none, so callers never
        /// get an empty array. Unsupported formats fall to the general catch here.
        /// </summary>
        public static string[] getArtists(string fname)
        {
            string[] artists = null;
            try
            {

                TagLib.File file = TagLib.File.Create(fname);
                artists = file.Tag.Performers;


            }

            catch (CorruptFileException e)
            {
                Console.WriteLine("Corrupted File " + fname);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Accessing Artists ");
            }
            if (artists == null || artists.Length == 0)
                return null;
            return artists;

        }
        /// <summary>
        /// Works like getArtists but reads the genre list.
        /// </summary>
        public static string[] getGenres(string fname)
        {
            string[] genres = null;
            try
            {

                TagLib.File file = TagLib.File.Create(fname);
                genres = file.Tag.Genres;

            }

            catch (CorruptFileException e)
            {
                Console.WriteLine("Corrupted File " + fname);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Accessing genres ");
            }
            if (genres == null || genres.Length == 0)
                return null;
            return genres;

        }


        /// <summary>
        /// Same contract as getTitle, for the album; the log lines here also carry the exception
        /// message.
        /// </summary>
        public static string getAlbum(string fname)
        {
            string album = null;
            try
            {

                TagLib.File file = TagLib.File.Create(fname);
                album = file.Tag.Album;

            }
            catch (UnsupportedFormatException e)
            {
                Console.WriteLine("Format Not Supported on " + fname);
            }
            catch (CorruptFileException e)
            {
                Console.WriteLine("Corrupted File " + fname + " " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Accessing Tags " + e.Message);
            }
            if (album == null || album.Trim().Length == 0 )
                return null;
            return album;
        }


        /// <summary>
        /// Builds the now-playing text for fname, such as "Song - A &amp; B, Album (03:07)". The
        /// duration is read from engine rather than from the file, so the time shown is whatever
        /// engine currently reports.
        /// </summary>
        public static string getPlayingString(MediaEngine engine, string fname)
        {
            if (playingStringCache.Contains(fname))
                return ((string)playingStringCache[fname]);


            string displayString = extractTags(fname);
            // With no usable tags, the display text falls back to the file name after the system's
            // last separator.
            if (displayString == null || displayString.Trim().Length == 0)
            {
                displayString = reduceEntryName(fname, false);
            }
            if (displayString != null)
            {
                long durInSecs = engine.getDurationInSeconds();
                int hr = MediaEngine.extractHours(durInSecs);
                int min = MediaEngine.extractMinutes(durInSecs);
                int sec = MediaEngine.extractSeconds(durInSecs);
                displayString = displayString + " (" + giveTimeString(hr, min, sec) + ")";
            }
            
           
            // The Contains check above ensures fname is not yet a key, which Hashtable.Add
            // requires.
            playingStringCache.Add(fname, displayString);

            return displayString;
        }
        /// <summary>
        /// With ShowExt true, the text from the last '.' onward is dropped. With false, everything
        /// after the system's last separator is kept.
        /// </summary>
        protected static string reduceEntryName(string fname, bool ShowExt)
        {
            string entry;
            // With '/' as separator, "/music/a.mp3" gives separator 6 and dot 8, so ShowExt true
            // yields "a" and false yields "a.mp3". With no separator, -1 makes the start 0.
            int separator = fname.LastIndexOf(Path.DirectorySeparatorChar);
            int dot = fname.LastIndexOf('.');
            // ShowExt true needs a '.' after the last separator; otherwise the computed length is
            // negative and Substring throws ArgumentOutOfRangeException.
            if (ShowExt)
                entry = fname.Substring(separator + 1, dot - separator - 1);
            else
                entry = fname.Substring(separator + 1, fname.Length - separator - 1);
            return entry;
        }
        /// <summary>
        /// Joins title, artists and album into one line. It returns null when neither title nor
        /// artists were found, and then the album is dropped too. Example: title "Song", performers
        /// "A/B" and "C", album "X" give "Song - A &amp; B &amp; C, X".
        /// </summary>
        protected static string extractTags(string fname)
        {
            string tagString = null;
            string title = getTitle(fname);
            // Concatenating onto the null tagString yields just the title, since C# treats a null
            // string operand as empty.
            if (title != null)
                tagString += title;
            string[] artists = getArtists(fname);
            if (artists != null)
            {
                if (artists.Length > 0)
                {
                    string lstArtists = "";
                    for (int i = 0; i < artists.Length; i++)
                    {
                        lstArtists += separateEachArtist(artists[i]);
                        if (i != artists.Length - 1)
                            lstArtists += " & ";
                    }

                    // Without a title, the file name minus its extension stands in, followed by
                    // the artists, as in "a A & B".
                    if (tagString == null || tagString.Trim().Length == 0)
                    {

                        tagString += reduceEntryName(fname, true) + " ";
                        tagString += lstArtists;

                    }
                    else
                    {
                        if (lstArtists != null && lstArtists.Trim().Length != 0)
                            tagString += " - " + lstArtists;
                    }
                }
            }
            string album = getAlbum(fname);
            // The album is appended only to existing text, never on its own.
            if (album != null)
                if (tagString != null)
                    tagString += ", " + album;

            return tagString;
        }


        /// <summary>
        /// Splits one performer entry on ',', '/', ';' and '&amp;' and rejoins the pieces with "
        /// &amp; ". Pieces aren't trimmed, so "A, B" becomes "A &amp;  B" with two spaces.
        /// </summary>
        private static string separateEachArtist(string artistString)
        {
            char[] breaker = { ',', '/', ';', '&' };
            string[] result = artistString.Split(breaker);
            string returnString = "";
            for (int i = 0; i < result.Length; i++)
            {
                returnString += result[i];
                if (i != result.Length - 1)
                    returnString += " & ";
            }
            return returnString;
        }

        /// <summary>
        /// Formats the engine's position and duration as "position/duration", such as
        /// "01:05/03:20", with hours added to either part when nonzero.
        /// </summary>
        public static string giveCrntDur(MediaEngine engine)
        {
            long positionSecs = engine.getCurrentPositionInSecs();
            long durationSecs = engine.getDurationInSeconds();
            string position = giveTimeString(MediaEngine.extractHours(positionSecs), MediaEngine.extractMinutes(positionSecs), MediaEngine.extractSeconds(positionSecs));
            string duration = giveTimeString(MediaEngine.extractHours(durationSecs), MediaEngine.extractMinutes(durationSecs), MediaEngine.extractSeconds(durationSecs));
            return position + "/" + duration;
        }

        /// <summary>
        /// Pads values below 10 to two digits, 7 giving "07"; 10 and above are written as they are,
        /// so 125 stays "125".
        /// </summary>
        public static string ConvertToDoubleDigit(int num)
        {
            string digits;
            if (num == 0)
            {
                digits = "00";
            }
            else if (num < 10)
            {
                digits = "0" + num;
            }
            else
                digits = "" + num;
            return digits;
        }

        /// <summary>
        /// Hours are shown only when nonzero: (0, 3, 7) gives "03:07" and (1, 2, 5) gives
        /// "01:02:05".
        /// </summary>
        public static string giveTimeString(int hr, int min, int sec)
        {
            string strTime;
            string strHrT;
            string strMinT;
            string strSecT;

            strHrT = ConvertToDoubleDigit(hr);
            strMinT = ConvertToDoubleDigit(min);
            strSecT = ConvertToDoubleDigit(sec);

            if (hr == 0)
                strTime = strMinT + ":" + strSecT;
            else
                strTime = strHrT + ":" + strMinT + ":" + strSecT;
            return strTime;
        }
        /// <summary>
        /// Scales the engine volume by 100, rounds it and clamps it to 0 to 100. Math.Round sends
        /// halves to even, so 0.125 gives 12.5 and then 12, while 1.2 gives 120 and is clamped to
        /// 100.
        /// </summary>
        public static double RoundOffVolume(MediaEngine engine)
        {
            double dVol = engine.getVolume() * 100;
            dVol = Math.Round(dVol);
            if (dVol < 0)
                dVol = 0;
            if (dVol > 100)
                dVol = 100;
            return dVol;
        }
    }
}
