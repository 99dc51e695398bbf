/*
 * Stores and reads music and video file metadata in a SQLite database using SQL built from
 * strings. Tag values are read with TagLib: genres, performers, album, year and an ID3v2
 * popularimeter rating. WriteToFile inserts the File row and returns its ID. WriteToArtist and
 * WriteToGenre then use that ID: they make sure each name row exists via updateTable and add link
 * rows to File_Artist and File_Genre. Every helper that touches the database creates its own
 * SQLiteBase and closes it before returning, so no connection is shared between calls. Text is
 * passed through normalize before being placed inside single-quoted SQL literals.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Windows.Forms;

using SQLiteWrapper;
using TagLib;
using TagLib.Id3v2;

public class DBUtils
{
	
	/// <summary>
	/// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Brien
	/// becomes O''Brien; it adds no surrounding quotes itself.
	/// </summary>
	public static string normalize(string value)
	{
		StringBuilder retVal = new StringBuilder(value);
		retVal = retVal.Replace("'", "''");
		return retVal.ToString();
	}
	
	public static int getID(string fname , string table , string column , string cond_var , string cond_val )
	{
		return getID( fname ,  table ,  column ,  cond_var ,  cond_val , true );
	}
		
	/// <summary>
	/// Returns the first column of the first row, parsed as an int. It returns -1 when there are no
	/// rows, or when the query or the parse throws. addedDelim true means cond_val already carries
	/// its quotes (or is numeric); false wraps it in single quotes here without escaping it.
	/// </summary>
	public static int getID(string fname , string table , string column , string cond_var , string cond_val , bool addedDelim  )
	{
		if ( !addedDelim ) cond_val = "'" + cond_val + "'";

		string query = "select " + column + " from " + table + " where " + cond_var + " = " + cond_val;	
		int returnValue = -1;
		SQLiteBase db = new SQLiteBase(fname);
		
		try
		{	
			DataTable ret = db.ExecuteQuery(query);
			// The database is closed before the empty check, so the early return still releases
			// it.
			db.CloseDatabase();
			if(ret.Rows.Count == 0) return -1;
			
			returnValue = int.Parse(ret.Rows[0][0].ToString());

		}
		catch(Exception exp)
		{
			db.CloseDatabase();
			returnValue = -1;
			Console.WriteLine("Get ID Excp " + exp.Message);
		}
		return returnValue;
	}
	
	/// <summary>
	/// Always quotes cond_val but never escapes it, so callers pass an already normalized value. On
	/// any exception it shows a message box as well as logging, so it blocks on UI when it fails.
	/// </summary>
	public static int GetIDField(string fname , string table , string column , string cond_var , string cond_val, bool showQuery )
	{
		
		cond_val = "'" + cond_val + "'";
		string query = "select " + column + " from " + table + " where " + cond_var + " = " + cond_val;
		if (showQuery) MessageBox.Show("GETIDFIEL: " + query);		
		int returnValue = -1;
		SQLiteBase db = new SQLiteBase(fname);
		
		try
		{	
			DataTable ret = db.ExecuteQuery(query);
			db.CloseDatabase();
			if(ret.Rows.Count == 0) return -1;
			
			returnValue = int.Parse(ret.Rows[0][0].ToString());

		}
		catch(Exception exp)
		{
			db.CloseDatabase();
			returnValue = -1;
			Console.WriteLine("GetIDField Excp " + exp.Message);
			MessageBox.Show("GetIDField Excp: " + query + "\n" + exp.Message);
		}
		return returnValue;
	}
		
	public static int GetIDField(string fname , string table , string column , string cond_var , string cond_val )
	{
		return GetIDField(fname , table , column , cond_var, cond_val, false );
	}	
		
	
	/// <summary>
	/// Inserts value into the table's Name column only when no row with that exact Name exists.
	/// Repeated calls with the same value therefore add a single row. Errors from either step are
	/// logged and rethrown to the caller.
	/// </summary>
	public static void updateTable(string fname , string table , string value)
	{
		string insertQuery = "insert into " + table + "(Name) values('" + normalize(value) + "')";
		string checkQuery = "select * from " + table + " where Name='" + normalize(value) + "'";
		
		SQLiteBase db = new SQLiteBase();
		
		DataTable ret = null;		
		try
		{
			db.OpenDatabase(fname);
			ret = db.ExecuteQuery(checkQuery);
			db.CloseDatabase();		
		}
		catch(Exception exp)
		{
			db.CloseDatabase();
			Console.WriteLine("UPDATE TABLE Excp Get Value " + exp.Message);
			throw exp;
		}
		
		// ret stays null only if the check threw, and that path has already rethrown, so in
		// practice this tests for an empty result.
		if(ret == null || ret.Rows.Count == 0)
		{
			try
			{
				db.OpenDatabase(fname);
				db.ExecuteNonQuery(insertQuery);
				db.CloseDatabase();
			}
			catch(Exception ex)
			{
				db.CloseDatabase();
				Console.WriteLine("UPDATE TABLE Excp Put Value " + ex.Message);
				throw ex;
			}
		}	
	}
	
	/// <summary>
	/// The finally closes the database even when the statement throws; the exception still reaches
	/// the caller.
	/// </summary>
	public static void executeNonQuery(string fname , string query )
	{
		SQLiteBase db = new SQLiteBase();
		db.OpenDatabase(fname);
		try
		{
			db.ExecuteNonQuery(query);
		}
		finally
		{
			db.CloseDatabase();
		}
	}
	
	/// <summary>
	/// Returns only the first column of each row. The DataTable is held in memory, so its rows can
	/// still be read after the database is closed.
	/// </summary>
	public static ArrayList executeQuery(string fname , string query )
	{
		SQLiteBase db = new SQLiteBase(fname);
		DataTable table;
		try
		{
			table = db.ExecuteQuery(query);
		}
		finally
		{
			db.CloseDatabase();
		}
		// Capacity is set to the row count, so the loop visits each row exactly once.
		ArrayList retVal = new ArrayList(table.Rows.Count);
		for(int i = 0 ; i < retVal.Capacity ; i ++)	
			retVal.Add(table.Rows[i][0]);		
		return retVal;
	}
	
	
	public static ArrayList RemoveDuplicates(ArrayList list)
	{		
		return list;
	}
	
	/// <summary>
	/// Keeps genre entries that are not blank after trimming, but stores them untrimmed. Returns
	/// null rather than an empty array when none remain.
	/// </summary>
	public static string[] GetGenres(File file)
	{
		string[] genres = file.Tag.Genres;
		ArrayList finalValue = new ArrayList();
		if ( genres != null && genres.Length != 0 )
			for (int i = 0 ; i < genres.Length ; i++)
			{
				if(genres[i].Trim().Length != 0 )
					finalValue.Add(genres[i]);				
			}
		
		finalValue = RemoveDuplicates(finalValue);
		if (finalValue.Count > 0 )
		{
			string[] retVal = new string[finalValue.Count];
			for (int i = 0 ; i < finalValue.Count ; i ++) retVal[i] = finalValue[i].ToString();
			return retVal;
		}
		return null;
	}

	
	/// <summary>
	/// Joins File, File_Genre and Genre on their IDs to collect the genre names linked to the file
	/// with this path. Returns null when there are none.
	/// </summary>
	public static string[] GetGenres(string dbFileName , string path)
	{
		string query = "select Genre.Name from Genre, File, File_Genre where path = '" + normalize(path) + "' and File.File_ID=File_Genre.File_ID and Genre.Genre_ID = File_Genre.Genre_ID";
		ArrayList genreList = executeQuery(dbFileName , query);		
		if(genreList.Count == 0) return null;
		string[] retVal = new string[genreList.Count];
		for(int i = 0 ; i < genreList.Count ; i ++) retVal[i] = genreList[i].ToString();
		
		return retVal;			
	}
	
	/// <summary>
	/// Works like the tag-based GetGenres, but for performers: blank names are dropped and null is
	/// returned when none remain.
	/// </summary>
	public static string[] GetArtists(File file)
	{
		string[] performers = file.Tag.Performers;
		ArrayList finalValue = new ArrayList();
		if ( performers != null && performers.Length != 0 )
			for (int i = 0 ; i < performers.Length ; i++)
			{
				if(performers[i].Trim().Length != 0 )				
					finalValue.Add(performers[i]);
			}
		
		finalValue = RemoveDuplicates(finalValue);
		if (finalValue.Count > 0 )
		{
			string[] retVal = new string[finalValue.Count];
			for (int i = 0 ; i < finalValue.Count ; i ++) retVal[i] = finalValue[i].ToString();
			return retVal;
		}
		return null;		
	}
	
	public static string[] GetArtists(string dbFileName , string path)
	{
		string query = "select artist.Name from Artist, File, File_Artist where path = '" + normalize(path) + "' and File.File_ID=File_Artist.File_ID and Artist.Artist_ID = File_Artist.Artist_ID";
		ArrayList artistList = executeQuery(dbFileName , query);		
		if(artistList.Count == 0) return null;
		string[] retVal = new string[artistList.Count];
		for(int i = 0 ; i < artistList.Count ; i++)  retVal[i] = artistList[i].ToString();
		
		return retVal;				
	}	
	
	/// <summary>
	/// Category rows live in a table named catName_Category. The category name is ensured, its
	/// Category_ID is looked up, and a row holding the file path and that ID goes into the catName
	/// table. Database failures from the insert steps propagate as exceptions.
	/// </summary>
	public static bool AddVideoFileToDatabase(string dbFileName , string catName, string vidCategory ,string fname)
	{
		string tableName = catName + "_Category";

		updateTable(dbFileName, tableName ,vidCategory);

		int categoryID = GetIDField(dbFileName, tableName, tableName + ".Category_ID" , "Name" , normalize(vidCategory));

		string videoQuery = "insert into " + catName + "(path,Category_ID) Values('" + normalize(fname) + "', " + categoryID + ")";
		executeNonQuery(dbFileName, videoQuery);
		return true;
	}
	
	/// <summary>
	/// Only files whose MimeType is taglib/mp3 are examined. If several popularimeter frames exist,
	/// the last one's Rating wins. Any exception leaves the rating at -1, which GetReducedRating
	/// turns into 0.
	/// </summary>
	public static double GetRating(File file)
	{
		double rating =-1.0;
		
		try
		{
			if(file.MimeType == "taglib/mp3")
			{
				TagLib.Id3v2.Tag curTag = file.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;
				if(curTag != null) 
					foreach(TagLib.Id3v2.Frame frame in curTag)
					{
						TagLib.Id3v2.PopularimeterFrame popularimeter = frame as TagLib.Id3v2.PopularimeterFrame; 		
						if(popularimeter != null) rating = popularimeter.Rating;
					}
			}				
		}
		catch(Exception)
		{
		}
		return GetReducedRating(rating);
	}
	
	/// <summary>
	/// Maps the 0–255 popularimeter byte to stars in half-star steps. For example, 128 falls in
	/// 125–130 and gives 2.5. A value of 60 matches no band, so 60 / 25.5 = 2.35 rounds to 2, which
	/// halves to 1.0.
	/// </summary>
	private static double GetReducedRating(double rating)
	{
		
		if(rating == -1.0 || rating == 0.0) rating = 0.0 ;
		else  if ( rating >= 24 && rating <= 26 )	rating = 0.5 ;
		else  if ( rating >= 50 && rating <= 52 )	rating = 1.0 ;
		else  if ( rating >= 75 && rating <= 78 )	rating = 1.5 ;
		else  if ( rating >= 100 && rating <= 104 )	rating = 2.0 ;
		else  if ( rating >= 125 && rating <= 130 )	rating = 2.5 ;
		else  if ( rating >= 150 && rating <= 155 )	rating = 3.0 ;
		else  if ( rating >= 175 && rating <= 180 )	rating = 3.5 ;
		else  if ( rating >= 200 && rating <= 206 )	rating = 4.0 ;
		else  if ( rating >= 225 && rating <= 230 )	rating = 4.5 ;
		else  if ( rating >= 250 )	rating = 5.0 ;
		// Between the bands: the nearest half star, at least 0.5 (only 0 or -1 means unrated).
		else	rating = Math.Max(0.5, Math.Round(rating / 25.5) / 2);
		return rating;
	}
	/// <summary>
	/// Inserts one File row and returns its File_ID, or -1 if the lookup fails. A failing insert
	/// throws out of this method.
	/// </summary>
	public static int WriteToFile(string dbFileName , File file)
	{
		string path = file.Name;
		string album = file.Tag.Album;
		string year = "" + file.Tag.Year;
		// Invariant culture keeps the decimal point as '.' whatever the machine's locale.
		string rating = GetRating(file).ToString(System.Globalization.CultureInfo.InvariantCulture);
		string lastWriteTime = new System.IO.FileInfo(path).LastWriteTime.ToString();	
		if(album == null || album.Trim().Length == 0) album = "Unknown Album";
		album = "'" + normalize(album) + "'";
		rating = "'" + normalize(rating) + "'";
		year = "'" + year + "'";
		lastWriteTime = "'" + lastWriteTime + "'";
		// path is normalized here and passed to GetIDField unescaped, so the lookup literal
		// matches what was inserted.
		path = normalize(path);
		
		string insertFileQuery = "insert into File(Path, Album, Rating, Year, LastWriteTime) Values('" + path + "'," + album + "," + rating + "," + year + "," + lastWriteTime + ")";			
		executeNonQuery(dbFileName , insertFileQuery);
		
		int fileID = -1;
		try
		{
			fileID = GetIDField(dbFileName , "File" , "File_ID" , "path" , path );			
		}
		catch(Exception)
		{
			fileID = -1;
		}
		
			
		return fileID;
	}
	
	/// <summary>
	/// A null array is written as a single Unknown Artist. Each entry is split on ',', '/' or ';'.
	/// An entry with one part is written as it is; otherwise each part is written separately, e.g.
	/// "A/B" links both A and B to fileID.
	/// </summary>
	public static void WriteToArtist(string dbFileName , string[] artists, string fname , int fileID)
	{
		if(artists == null) 
		{
			artists = new string[1];
			artists[0] = "Unknown Artist";
		}
		
		for(int index = 0 ; index < artists.Length ; index++)
		{
			string[] parts = separateEachItem(artists[index]);
			if(parts != null)
			{
				if (parts.Length == 1)
					WriteToArtist(dbFileName , artists[index] , fname , fileID );
				else
					for ( int i = 0 ; i < parts.Length ; i ++ )
						WriteToArtist(dbFileName , parts[i] , fname , fileID );
			}
		}
	}

	
	/// <summary>
	/// An empty or null name becomes Unknown Artist, and the name is trimmed so " B" from a split
	/// matches "B". The Artist row is ensured, its ID is fetched, and a File_Artist link (fileID,
	/// artistID) is inserted.
	/// </summary>
	public static void WriteToArtist(string dbFileName , string artistName , string fname , int fileID)
	{
		if(artistName == null || artistName.Length == 0) artistName = "Unknown Artist";
		artistName = artistName.Trim();
		
		updateTable(dbFileName, "Artist" , artistName);
		
		int artistID = GetIDField(dbFileName , "Artist" , "Artist_ID" , "Name" , normalize(artistName) );
				
		string fileArtistQuery = "insert into File_Artist values(" + fileID + ", " + artistID +")";
		executeNonQuery(dbFileName, fileArtistQuery);
	}	
	
	/// <summary>
	/// Mirrors the artist array overload, defaulting to Unknown Genre.
	/// </summary>
	public static void WriteToGenre(string dbFileName , string[] genres, string fname , int fileID)
	{
		if(genres == null) 
		{
			genres = new string[1];
			genres[0] = "Unknown Genre";
		}
		
		for(int index = 0 ; index < genres.Length ; index++)
		{
			string[] parts = separateEachItem(genres[index]);
			if(parts != null)
			{
				if (parts.Length == 1)
					WriteToGenre(dbFileName , genres[index] , fname , fileID );
				else
					for ( int i = 0 ; i < parts.Length ; i ++ )
						WriteToGenre(dbFileName , parts[i] , fname , fileID );
			}
		}
	}	
	/// <summary>
	/// Mirrors the single-artist overload, using the Genre table and adding a File_Genre link.
	/// </summary>
	public static void WriteToGenre(string dbFileName , string genreName, string fname , int fileID)
	{
		if(genreName == null || genreName.Length == 0) genreName = "Unknown Genre";
		genreName = genreName.Trim();
		
		updateTable(dbFileName, "Genre" , genreName);
		
		int genreID = GetIDField(dbFileName , "Genre" , "Genre_ID" , "Name" , normalize(genreName) );
		
		string fileGenreQuery = "insert into File_Genre values(" + fileID + ", " + genreID +")";
		executeNonQuery(dbFileName, fileGenreQuery);
	}	
	
	/// <summary>
	/// Splits items at each separator character. The text after the last separator is added after
	/// the loop, so the result has at least one part. For example, "Rock/Pop;Jazz" gives Rock, Pop
	/// and Jazz. Adjacent separators give an empty part, which the writers replace with the Unknown
	/// name.
	/// </summary>
	private static string[] separateEachItem(string items)
	{
		int prevIndex = 0;
		int curIndex = 0;
		ArrayList retVal = new ArrayList();
		
		for ( int i = 0 ; i < items.Length ;  i++ , curIndex++)
			if(isSeparator(items[i]))
			{
				retVal.Add(items.Substring(prevIndex, curIndex - prevIndex));
				prevIndex = curIndex + 1;
			}
		retVal.Add(items.Substring(prevIndex, curIndex - prevIndex));
		
			if (retVal.Count > 0) 
			{
				string[] retValue = new string[retVal.Count];
				for ( int i = 0 ; i < retVal.Count ; i++) retValue[i] = retVal[i].ToString();
				return retValue;
			}
		return null;
	}
	
	private static bool isSeparator(char ch)
	{
		if ( ch == ',' || ch == '/' || ch == ';' )
		return true;
		return false;
	}	
}
