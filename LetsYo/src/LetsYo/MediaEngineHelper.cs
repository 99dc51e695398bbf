/*
 * Reads tag data from media files with TagLib and turns it, with timing and volume values from a
 * MediaEngine, into display strings. getPlayingString builds a line from extractTags, which calls
 * getTitle, getArtists and getAlbum. Each of these opens the file again and returns null on blank
 * data or a read error. The file name is used when no tags give text. Results are cached per file
 * name in a static table, GetRating maps an ID3v2 popularimeter byte to stars, and the time
 * helpers format seconds as mm:ss or hh:mm:ss.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using TagLib;
using TagLib.Aac;
using TagLib.Ape;
using TagLib.Asf;
using TagLib.Flac;
using TagLib.Mpeg;
using TagLib.Mpeg4;
using TagLib.NonContainer;
using TagLib.Ogg;
using TagLib.Ogg.Codecs;
using TagLib.Riff;

#endregion

namespace LetsYo
{
	public class MediaEngineHelper
	{
		/// <summary>
		/// Maps a file name to its finished playing string, including the duration read at the
		/// first call; entries are not removed, so later calls for that name return the same text
		/// even if the tags or the engine's track change.
		/// </summary>
		static Hashtable playingStringCache = new Hashtable();
		
		public static double GetRating(string strFile)
		{
			// -1 marks that no rating was found: the file isn't "taglib/mp3", has no ID3v2 tag, or
			// has no popularimeter frame. If several frames exist, the last one wins.
			double rating = -1;

			try 
			{	
				TagLib.File tFile = TagLib.File.Create(strFile);
				if(tFile.MimeType == "taglib/mp3")
				{
					TagLib.Id3v2.Tag tag = tFile.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;

					if (tag != null)
					{
						foreach (TagLib.Id3v2.Frame frame in tag)
						{
							TagLib.Id3v2.PopularimeterFrame pOP = frame as TagLib.Id3v2.PopularimeterFrame;
							if (pOP != null) rating = pOP.Rating;
										
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// Any exception while opening or reading leaves rating at -1, which GetReducedRating
			// turns into 0 stars.
			rating = GetReducedRating(rating);

			return rating;
		}


		/// <summary>
		/// Maps a 0-255 popularimeter byte to 0-5 stars in half steps, e.g. 128 -&gt; 2.5 and 196
		/// -&gt; 4.0. Values between the bands, such as 30 or 60, go to the nearest half star, at
		/// least 0.5.
		/// </summary>
		private static double GetReducedRating(double rating)
		{
			// Both -1 from GetRating and 0 give 0 stars; a byte outside the listed bands uses the
			// formula, e.g. 90 -> Round(90 / 25.5 = 3.53) = 4 -> 2.0.
			if (rating == -1 || rating == 0)			rating = 0;
			else if (rating  >= 24 && rating  <= 26)	rating = 0.5;
			else if (rating  >= 50 && rating  <= 52)	rating = 1.0;
			else if (rating  >= 75 && rating  <= 78)	rating = 1.5;
			else if (rating >= 100 && rating  <= 104)	rating = 2.0;
			else if (rating >= 125 && rating  <= 130)	rating = 2.5;
			else if (rating >= 150 && rating  <= 155)	rating = 3.0;
			else if (rating >= 175 && rating  <= 180)	rating = 3.5;
			else if (rating >= 200 && rating  <= 206)	rating = 4.0;
			else if (rating >= 225 && rating  <= 230)	rating = 4.5;
			else if (rating >= 250)						rating = 5.0;
			else										rating = Math.Max(0.5, Math.Round(rating / 25.5) / 2);

			return rating;
		}


		public static string getTitle(string fname)
		{
			string ret = null;

			try{

				TagLib.File file = TagLib.File.Create(fname);
				ret = file.Tag.Title;
					
			}
			catch(UnsupportedFormatException){	
					
				Console.WriteLine("Format Not Supported on "+fname);
					
			}
			catch(CorruptFileException){
					
				Console.WriteLine("Corrupted File "+fname);
					
			}
			catch(Exception){
				Console.WriteLine("Error Accessing Title ");
			}

			// Whitespace-only titles count as missing; a non-blank title is returned untrimmed.
			if(ret == null || ret.Trim().Length == 0)ret = null;
			else ret = ret;

			return ret;
		}

		public static string[] getArtists(string fname)
		{
			string[] ret = null;

			try{

				TagLib.File file = TagLib.File.Create(fname);
				ret = file.Tag.Performers;
					
			}		
			catch(CorruptFileException){
					
				Console.WriteLine("Corrupted File "+fname);
					
			}
			catch(Exception){
				Console.WriteLine("Error Accessing Artists ");
			}

			if(ret == null || ret.Length == 0)ret = null;
			else ret = ret;

			return ret;
		}

		public static string[] getGenres(string fname)
		{
			string[] ret = null;

			try{

				TagLib.File file = TagLib.File.Create(fname);
				ret = file.Tag.Genres;
					
			}		
			catch(CorruptFileException){
					
				Console.WriteLine("Corrupted File "+fname);
					
			}
			catch(Exception){
				Console.WriteLine("Error Accessing genres ");
			}

			if(ret == null || ret.Length == 0)ret = null;
			else ret = ret;

			return ret;
		}

		public static string getAlbum(string fname)
		{
			string ret = null;

			try{

				TagLib.File file = TagLib.File.Create(fname);
				ret = file.Tag.Album;
					
			}catch(UnsupportedFormatException){
					
				Console.WriteLine("Format Not Supported on "+fname);
					
			}catch(CorruptFileException e){
				
				Console.WriteLine("Corrupted File "+fname+" "+e.Message);
					
			}catch(Exception e){
				Console.WriteLine("Error Accessing Tags "+e.Message);
			}

			if(ret == null || ret.Trim().Length == 0)ret = null;
			else ret = ret;

			return ret;
		}

		public static string getPlayingString(MediaEngine engine, string fname)
		{
			if(playingStringCache.Contains(fname)) //return old string
				return playingStringCache[fname].ToString();


			string ret = "";
			ret = extractTags(fname);
			
			if(ret == null || ret.Trim().Length == 0){
				ret = reduceEntryName(fname,false);//if tags are not available, use file name.
			}

			// The duration is read from the engine, not from fname, so the suffix reflects
			// whatever the engine has loaded; e.g. 200 s gives " (03:20)".
			if(ret != null)
			{
				long dur = engine.getDurationInSeconds();
				int hr  = MediaEngine.extractHours(dur);
				int min = MediaEngine.extractMinutes(dur);
				int sec = MediaEngine.extractSeconds(dur);

				ret += " (" + giveTimeString(hr,min,sec) + ")";
			}

			playingStringCache.Add(fname,ret);
			return ret;
		}


		/// <summary>
		/// Takes the text after the last backslash; with ShowExt true it also stops before the last
		/// dot, e.g. C:\m\song.mp3 gives "song" for true and "song.mp3" for false.
		/// </summary>
		protected static string reduceEntryName(string fname, bool ShowExt)
		{
			string ret = "";

			int bslash = fname.LastIndexOf('\\');
			int dot    = fname.LastIndexOf('.');

			if(ShowExt)ret = fname.Substring(bslash+1,dot-bslash-1);
			else		ret = fname.Substring(bslash+1,fname.Length - bslash-1);

			return ret;
		}

		protected static string extractTags(string fname)
		{
			// ret starts null, and += on a null string yields just the right side, so a lone title
			// gives e.g. "Song".
			string ret = null;
			string title = getTitle(fname);
			if( title != null) ret += title;

			string[] artists =  getArtists(fname);
			if(artists != null && artists.Length != 0)
			{
				string lstArtists = "";
				for(int i=0;i<artists.Length;i++)
				{
						// Splits each artist on its own, so separators inside one artist name
						// also become " & ", e.g. "A/B" -> "A & B".
						lstArtists += separateEachArtist(artists[i]);
					
						if(i != artists.Length-1)
							lstArtists += " & ";
				}
				
				// With no title, the file name without its extension leads, e.g. "track01 A & B".
				if(ret == null || ret.Trim().Length == 0)
				{
					ret += reduceEntryName(fname,true) + " ";
					ret += lstArtists;
				}else if(lstArtists !=null && lstArtists.Trim().Length != 0) ret += " - " + lstArtists;
				
			}

			// The album is appended only when a title or artists produced text, e.g. "Song - A &
			// B, Album"; with neither, ret stays null and getPlayingString falls back to the file
			// name.
			string album = getAlbum(fname);
			if( album != null)
				if(ret!=null)
					ret += ", " + album;

			return ret;
		}


		private static string  separateEachArtist(string artistString)
		{
			// Each character splits without trimming, so "A, B" becomes "A &  B" with the comma's
			// space kept.
			char[] seper= {',','/',';','&'};
			string[] band = artistString.Split( seper );
			string ret = "";
			for(int i=0;i<band.Length;i++)
			{
				ret += band[i];
				if(i!=band.Length-1) ret += " & ";
			}
			return ret;
		}

		/// <summary>
		/// Formats position over length, e.g. 65 s of 200 s -&gt; "01:05/03:20"; each half drops
		/// its hours on its own when they are 0.
		/// </summary>
		public static string giveCrntDur(MediaEngine engine)
		{
			long crspnt = engine.getCurrentPositionInSecs();
			long fdur = engine.getDurationInSeconds();

			int hrCrnt  =  MediaEngine.extractHours(crspnt);
			int minCrnt =  MediaEngine.extractMinutes(crspnt);
			int secCrnt =  MediaEngine.extractSeconds(crspnt);

			int hrStrt  =  MediaEngine.extractHours(fdur);
			int minStrt =  MediaEngine.extractMinutes(fdur);
			int secStrt =  MediaEngine.extractSeconds(fdur);

			string retCrnt = giveTimeString(hrCrnt,minCrnt,secCrnt);
			string retStrt = giveTimeString(hrStrt,minStrt,secStrt);

			return retCrnt + "/" + retStrt;
		}

		/// <summary>
		/// Pads to two digits, e.g. 7 -&gt; "07", 0 -&gt; "00", 12 -&gt; "12"; values of 100 or
		/// more keep all their digits.
		/// </summary>
		public static string ConvertToDoubleDigit(int num)
		{
			string ret = "";

			if(num == 0)
				ret = "00";
			else if(num < 10) ret = "0"+num;
			else
				ret = "" + num;

			return ret;
		}

		public static string  giveTimeString(int hr, int min, int sec)
		{
			String ret = "";
			string hrStr="";
			string minStr="";
			string secStr="";

			hrStr = ConvertToDoubleDigit(hr);
			minStr = ConvertToDoubleDigit(min);
			secStr = ConvertToDoubleDigit(sec);

			// Hours appear only when nonzero: (0,3,7) -> "03:07", (1,2,3) -> "01:02:03".
			if(hr == 0)
				ret =   minStr + ":"+ secStr;
			else 
				ret =  hrStr + ":" + minStr + ":" + secStr;
			


			return ret;
		}

		/// <summary>
		/// Turns the engine's volume into a whole percentage clamped to 0-100, e.g. 0.456 -&gt; 46;
		/// Math.Round rounds halves to even, so 0.125 -&gt; 12.
		/// </summary>
		public static double RoundOffVolume(MediaEngine engine)
		{
			double vol = engine.getVolume()*100;
			vol = Math.Round(vol);
			if(vol <0) vol = 0;
			if(vol>100)vol = 100;

			return vol;
		}
	}
}
