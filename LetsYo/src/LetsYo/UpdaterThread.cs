/*
 * Keeps a media database in step with directories listed in three config files, on a background
 * thread. Start runs runUpdate on a new thread, while Pause, Resume and Stop only set the shared
 * state field that the processing loops read. A run stamps the logs and loads the directory lists.
 * It adds missing video and movie files, then drops Video and Movie rows whose files are gone.
 * Next it scans every listed directory for audio and video files and inserts any missing File
 * rows. Last it rechecks each File row for deletion or change, prunes orphaned artist, genre and
 * category rows, and clears stale resume entries.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.IO;
using TagLib;
using File = System.IO.File;

namespace LetsYo
{
	public class UpdaterThread
	{
		/// <summary>
		/// One parsed line of a directory list file: a directory and whether its subdirectories are
		/// scanned too.
		/// </summary>
		private class DirEntry
		{
			private string path;
			private bool recurse;
			public DirEntry(string path, bool recurse)
			{
				this.path = path;
				this.recurse = recurse;
			}

			public string Path { get { return path; } }
			public bool Recurse { get { return recurse; } }
		}
		
		/// <summary>
		/// A video file found on disk, with the two category strings passed on to
		/// DBUtils.AddVideoFileToDatabase; runUpdate supplies "Video" or "Movie" as catName and the
		/// listed directory's name as vidCategory.
		/// </summary>
		private class VideoMovieEntry
		{
			string path;
			string catName;
			string vidCategory;
			
			public VideoMovieEntry (string path, string catName, string vidCategory)
			{
				this.path = path;
				this.catName = catName;
				this.vidCategory = vidCategory;
			}
			
			public string GetPath () { return path; }
			public string GetCategory () { return catName; }
			public string GetVidCategory () { return vidCategory; }
		}
		
		private Thread thread;
		private MainForm mainForm;
		
		/// <summary>
		/// The three directory lists hold DirEntry items. fileList holds plain path strings, and
		/// videoFileList and movieFileList hold VideoMovieEntry items. loadLists clears all six at
		/// the start of each run.
		/// </summary>
		private ArrayList audioDirList = new ArrayList();
		private ArrayList vidDirList = new ArrayList();
		private ArrayList movieDirList = new ArrayList();
		private ArrayList fileList = new ArrayList();
		private ArrayList videoFileList = new ArrayList();
		private ArrayList movieFileList = new ArrayList();
		
		/// <summary>
		/// Relative to the current working directory; File.AppendAllText does not create folders,
		/// so a Logs folder must exist there.
		/// </summary>
		string newFilesLog = @".\Logs\New Files.log"; 
		string removedFilesLog = @".\Logs\RemNonExisting.log";
		string updatedFilesLog = @".\Logs\Update.log";
		
		/// <summary>
		/// System.Threading.ThreadState values used as a plain flag. It is written by the caller's
		/// thread through Pause, Resume and Stop, and read by the worker loops.
		/// </summary>
		private ThreadState state = ThreadState.Unstarted;
		
		/// <summary>
		/// While false, every debug MessageBox branch is skipped.
		/// </summary>
		private bool showDebugMsgs = false;

		public UpdaterThread(MainForm mainForm)
		{
			this.mainForm = mainForm;
		}

		/// <summary>
		/// False before the first Start, because no thread object exists yet.
		/// </summary>
		public bool IsAlive { get 
							{ 
								if (thread == null)
									return false;
								return thread.IsAlive; 
							}
		}

		/// <summary>
		/// A second Start during a run is refused. Otherwise each run gets a new thread, and state
		/// is set to Running before it starts so the loops do not see a Stopped value left from an
		/// earlier run.
		/// </summary>
		public void Start()
		{
			if (thread != null && thread.IsAlive)
			{
				Console.WriteLine("Attemp to Start already running Updater Thread");
				return;
			}
			thread = new Thread (new ThreadStart(runUpdate));
			state = ThreadState.Running;
			thread.Priority = LetsYoConfig.DBUpdatePriority ;
			thread.Start ();
		}

		/// <summary>
		/// Only sets the flag. Each processing loop checks it at the top of each pass and, while it
		/// is Suspended, spins without advancing until Resume or Stop. The directory collection and
		/// scan steps do not check it.
		/// </summary>
		public void Pause ()
		{
			state = ThreadState.Suspended;
		}

		public void Resume ()
		{
			state = ThreadState.Running;
		}

		/// <summary>
		/// Loops that see Stopped exit early; the orphan cleanup then does not run, and no
		/// completion message is shown.
		/// </summary>
		public void Stop()
		{
			state = ThreadState.Stopped;
		}
		
		/// <summary>
		/// Waits at most one second and returns whether or not the worker has finished.
		/// </summary>
		public void Join()
		{
			if (thread == null)
				return;
			thread.Join (1000);
		}

		/// <summary>
		/// Creates each log with a header line if it is missing, then appends a timestamped
		/// separator. After the first three checks the files exist, so all three separators are
		/// written.
		/// </summary>
		private void resetFiles()
		{
			if (!File.Exists (newFilesLog))
				File.AppendAllText(newFilesLog, "New Files Added List\n");
			if (!File.Exists (removedFilesLog))
				File.AppendAllText(removedFilesLog, "Removed Non Existing Files\n");
			if (!File.Exists (updatedFilesLog))
				File.AppendAllText(updatedFilesLog, "Updated Files\n");

			if (File.Exists (newFilesLog))
				File.AppendAllText(newFilesLog, "\n\n************\n" + DateTime.Now.ToString () + "\n************\n");
			if (File.Exists (removedFilesLog))
				File.AppendAllText(removedFilesLog, "\n\n************\n" + DateTime.Now.ToString () + "\n************\n");
			if (File.Exists (updatedFilesLog))
				File.AppendAllText(updatedFilesLog, "\n\n************\n" + DateTime.Now.ToString () + "\n************\n");
		}

		private void loadLists()
		{			
			audioDirList.Clear();
			vidDirList.Clear();
			movieDirList.Clear();
			fileList.Clear();
			movieFileList.Clear();
			videoFileList.Clear();
			
			loadEntriesFromFile();
		}
		
		/// <summary>
		/// A missing list file is created empty, so this run has no directories of that kind and
		/// the next run finds an empty file.
		/// </summary>
		private void loadEntriesFromFile()
		{
			ArrayList audioTmpList = new ArrayList();
			ArrayList vidTmpList = new ArrayList();
			ArrayList movieTmpList = new ArrayList();
			
			if (File.Exists (LetsYoConfig.audioFilePath))
				loadIntoList (audioTmpList , LetsYoConfig.audioFilePath);
			else
				File.Create(LetsYoConfig.audioFilePath).Close();

			if (File.Exists (LetsYoConfig.videoFilePath))			
				loadIntoList (vidTmpList , LetsYoConfig.videoFilePath);
			else
				File.Create(LetsYoConfig.videoFilePath).Close();

			if (File.Exists (LetsYoConfig.movieFilePath))			
				loadIntoList (movieTmpList , LetsYoConfig.movieFilePath);
			else
				File.Create(LetsYoConfig.movieFilePath).Close();

			for (int i=0; i<audioTmpList.Count; ++i)
			{
				audioDirList.Add(audioTmpList[i]);
			}
			for (int i= 0; i < vidTmpList.Count; ++i)
			{				
				vidDirList.Add(vidTmpList[i]);
			}
			for (int i=0; i < movieTmpList.Count ; ++i)
			{
				movieDirList.Add(movieTmpList[i]);
			}			
		}

		private void loadIntoList (ArrayList list, string fileName)
		{
			StreamReader reader = File.OpenText (fileName);
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine ();
				line = line.Trim();
				// Each line is "recurse,path", and lines starting with // are skipped, as are lines
				// with no path. If the part before the comma is not a bool, or there is no comma,
				// recurse stays false. With no comma the whole line is used as the path.
				if (line.StartsWith ("//"))
					continue;
				int sep = line.IndexOf(',');
				bool recurse = false;
				try 
				{ 
					recurse = bool.Parse (line.Substring (0 , sep)); 
				}
				catch (Exception)
				{ }
				// With no comma, sep is -1: Substring(0, -1) throws and the catch leaves recurse
				// false, and Substring(0) keeps the whole line. For example "true,Music" gives
				// recurse true and path "Music".
				string dirName = line.Substring (sep+1).Trim () ;
				if (dirName.Length == 0)
					continue;

				list.Add(new DirEntry(dirName, recurse));
			}
			reader.Close();
		}

		/// <summary>
		/// The order matters: videos and movies are registered first. The audio scan then walks the
		/// video and movie directories as well, so video files also reach fileList and the File
		/// table. The File-table recheck runs only after new rows are inserted.
		/// </summary>
		private void runUpdate()
		{
			int index = 0;
			mainForm.setInfo ("Starting Media Library Update...", InfoType.INFO);
			
			resetFiles();
			loadLists();
			
			if (showDebugMsgs)
				MessageBox.Show ("Lists Loading Complete Audio " + audioDirList.Count + " Video " + vidDirList.Count + " Movie " + movieDirList.Count );

			for (int i=0; i<vidDirList.Count; ++i)
			{
				DirEntry e = (DirEntry)vidDirList[i];
				DirectoryInfo dirInfo = new DirectoryInfo (e.Path);
				// The listed directory's own name becomes the category for every file found
				// beneath it, including files in subdirectories.
				CollectAllVideoFilesIn (videoFileList , e.Path, e.Recurse , "Video", dirInfo.Name); 
			}
			index = 0;
			while (index < videoFileList.Count)
			{
				if (state == ThreadState.Stopped)
					break;
				if (state == ThreadState.Suspended)
					continue;

				CheckVideoFileInDatabase ((VideoMovieEntry)videoFileList[index] , true );
				++index;
			}
			
			for (int i=0; i<movieDirList.Count; ++i)
			{
				DirEntry e = (DirEntry)movieDirList[i];
				DirectoryInfo dirInfo = new DirectoryInfo (e.Path);
				CollectAllVideoFilesIn (movieFileList , e.Path, e.Recurse , "Movie", dirInfo.Name); 
			}
			
			index = 0;
			while (index < movieFileList.Count)
			{
				if (state == ThreadState.Stopped)
					break;
				if (state == ThreadState.Suspended)
					continue;
				CheckVideoFileInDatabase ((VideoMovieEntry)movieFileList[index], false);
				++index;
			}
			RemoveNonExistingVideoMovieFiles (true);
			RemoveNonExistingVideoMovieFiles (false);
			
			for (int i=0; i < audioDirList.Count; ++i)
			{
				DirEntry e = (DirEntry) audioDirList[i];
				CheckDirInDatabase (e.Path , e.Recurse);
			}

			for (int i=0; i < vidDirList.Count; ++i)
			{
				DirEntry e = (DirEntry) vidDirList[i];
				CheckDirInDatabase (e.Path , e.Recurse);
			}

			for (int i=0; i < movieDirList.Count; ++i)
			{
				DirEntry e = (DirEntry) movieDirList[i];
				CheckDirInDatabase (e.Path , e.Recurse);
			}

			if (showDebugMsgs)
				MessageBox.Show ("Check Dir in Database Complete FileList.Count = " + fileList.Count);
			// When the scan finds no audio or video files, the run returns here. It then skips the
			// File recheck, the orphan cleanup, the resume cleanup and the completion message, and
			// state stays Running.
			if (fileList.Count == 0)
			{
				Console.WriteLine ("Empty File List");
				return;
			}

			index = 0;
			while (index < fileList.Count)
			{
				if (state == ThreadState.Stopped)
					break;
				if (state == ThreadState.Suspended)
					continue;
				CheckFileInDatabase(fileList[index].ToString());
				++index;
			}
			if (showDebugMsgs)
				MessageBox.Show ("Check File in Database Complete " + index);
			

			// Every stored File path is rechecked: rows for missing files are logged and deleted,
			// and existing files go to checkAndUpdate.
			ArrayList audioList = 
				DBUtils.executeQuery (LetsYoConfig.DatabaseFileName , "select File.Path from File");
			
			index = 0;
			while (index < audioList.Count)
			{
				if (state == ThreadState.Stopped)
					break;
				if (state == ThreadState.Suspended)
					continue;
				if (File.Exists (audioList[index].ToString()))
				{
					checkAndUpdate (audioList[index].ToString());
				}
				else
				{
					if (showDebugMsgs)
						MessageBox.Show ("Removing Non Existent File from DB " + audioList[index].ToString());
					AppendToFile (removedFilesLog , audioList[index].ToString());
					removeFromDatabase (audioList[index].ToString());
				}
				++index;
			}
			if (showDebugMsgs)
				MessageBox.Show ("Complete: Removing Non Exiting Files and Updating changed ones");
			// Artist, genre and category rows no longer referenced by any file are pruned, but
			// only when the run was neither stopped nor left suspended.
			if (state == ThreadState.Running)
			{
				DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from Artist where Artist.Artist_ID NOT IN (select File_Artist.Artist_ID from File_Artist)");
				DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from Genre where Genre.Genre_ID NOT IN (select File_Genre.Genre_ID from File_Genre)");
				DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from Video_Category where Video_Category.Category_ID NOT IN (select Video.Category_ID from Video)");
				DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from Movie_Category where Movie_Category.Category_ID NOT IN (select Movie.Category_ID from Movie)");
			}			

			RemoveNonExistingResumeFiles();
            // A Stopped run ends without a message; otherwise the run marks itself Stopped and
            // reports completion.
            if (state == ThreadState.Stopped)
				return;
			state = ThreadState.Stopped;
			mainForm.setInfo ("Database Update Complete", InfoType.INFO);
		}
		
		private void RemoveNonExistingResumeFiles ()
		{
			// Removes resume entries whose files are gone from disk, stopping at once if the run
			// is stopped.
			ArrayList resumeList = DBUtils.executeQuery (LetsYoConfig.DatabaseFileName , "select fname from ResumeFile");
			int index = 0;
			while (index < resumeList.Count)
			{
				if (state == ThreadState.Stopped)
					return;
				if (state == ThreadState.Suspended)
					continue;
				string fileName = resumeList[index].ToString();
				if (!File.Exists (fileName))
				{
					DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from ResumeFile where Fname='" + DBUtils.normalize (fileName) + "'" );
				}
				++index;
			}
		}
		
		/// <summary>
		/// The row is expected to exist because the path came from the File table itself. If the
		/// disk write time differs at whole-second level, the file is logged, deleted and read
		/// again through InsertFileToDatabase. Reinsertion happens only when the delete found an
		/// ID.
		/// </summary>
		private  void checkAndUpdate(string fileName)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			DateTime fileTime = fileInfo.LastWriteTime;
			string query = "select File.LastWriteTime from File where path = '" 
				+ DBUtils.normalize(fileName) + "'";
			
			ArrayList lastWriteTime = DBUtils.executeQuery (LetsYoConfig.DatabaseFileName , query);
			
			DateTime dbTime = DateTime.Parse(lastWriteTime[0].ToString());
			if (!Equal(fileTime , dbTime))
			{
				AppendToFile (updatedFilesLog , "Update " + fileName);
				if (removeFromDatabase(fileName))
					InsertFileToDatabase(fileName);
			}			
		}

		/// <summary>
		/// Compares to the second and ignores milliseconds, so 10:00:00.400 and 10:00:00.900 count
		/// as equal.
		/// </summary>
		private  bool Equal (DateTime d1 , DateTime d2)
		{
			if (d1.Hour == d2.Hour && d1.Minute == d2.Minute && d1.Second == d2.Second
				&& d1.Day == d2.Day && d1.Month == d2.Month && d1.Year == d2.Year)
				return true;
			return false;
		}

		private void AppendToFile (string fileName, string data)
		{
			File.AppendAllText (fileName , data + "\n");
		}
		
		/// <summary>
		/// Returns false when GetIDField yields -1 or throws, and otherwise deletes the file's
		/// File, File_Artist and File_Genre rows by File_ID.
		/// </summary>
		private bool removeFromDatabase (string fileName)
		{
			int fileID = -1;
			try 
			{
				fileID = DBUtils.GetIDField (LetsYoConfig.DatabaseFileName, "File", "File_ID", "path", DBUtils.normalize(fileName));
			}
			catch (Exception )
			{
				Console.Beep();
				MessageBox.Show ("Exception Getting ID for " + fileName);
			}
			if (fileID == -1)
			{
				return false;
			}
			DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from File where File_ID = " + fileID );
			DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from File_Artist where File_ID = " + fileID );
			DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName , "delete from File_Genre where File_ID = " + fileID );
            return true;
		}
		
		/// <summary>
		/// Missing directories are skipped silently, and subdirectories are visited depth-first
		/// when recurse is set.
		/// </summary>
		public void CheckDirInDatabase(string dirName , bool recurse)
		{
			if (!Directory.Exists (dirName))
				return;

			CheckDirInDatabase (dirName);

			if (recurse)
			{
				string[] dirNames = Directory.GetDirectories (dirName);
				if (dirNames != null && dirNames.Length > 0)
				{
					for (int j= 0; j< dirNames.Length; ++j)
						CheckDirInDatabase (dirNames[j] , recurse);
				}
			}
		}
		
		/// <summary>
		/// Only files directly in path are examined; recursion is handled by the public overload.
		/// </summary>
		private void CheckDirInDatabase (string path)
		{
			string[] names = Directory.GetFiles (path);
			for (int i=0; i< names.Length; ++i)
				if (LetsYoConfig.isAudioFile (names[i]) || LetsYoConfig.isVideoFile (names[i]))
					fileList.Add (names[i]);
		}
		
		private void CheckFileInDatabase (string path)
		{
			// The database name is resolved to a full path for this query only; other calls pass
			// LetsYoConfig.DatabaseFileName as it stands.
			string fullDBPath = new FileInfo (LetsYoConfig.DatabaseFileName).FullName; 
			string query = "select path from file where path = '"  + DBUtils.normalize(path) + "'";
			
			ArrayList existingFileList = DBUtils.executeQuery (fullDBPath , query); 
			
			if (existingFileList.Count == 0)	//File not in DB!
			{
				if (showDebugMsgs)
					MessageBox.Show ("CheckFileInDB: Adding File to DB " + path);
				InsertFileToDatabase (path);
			}
		}
		
		/// <summary>
		/// TagLib parsing comes first; if it fails, the file is passed to addToError and nothing is
		/// written. Genres and artists are written in separate try blocks, so a failure in one does
		/// not prevent the other.
		/// </summary>
		private void InsertFileToDatabase (string fname)
		{
			TagLib.File f = null;
			int lastID = -1;
			try 
			{
				f = TagLib.File.Create(fname);
			}
			catch (UnsupportedFormatException ue)
			{
				addToError (fname, "TablibSharp does not Support File Format ", ue.Message);
				return;
			}
			catch (Exception e)
			{
				addToError (fname, "Caught Creating Taglib.File ", e.Message);
				return;
			}
			
			try 
			{
				// If this write fails, lastID stays -1 and no genre or artist links are written.
				lastID = DBUtils.WriteToFile (LetsYoConfig.DatabaseFileName, f);
				AppendToFile (newFilesLog , f.Name);
			}
			catch (Exception e)
			{
				addToError (fname, "Writting to DB Table File ", e.Message);
			}
			if (lastID == -1)
				return;
			
			try
			{
				DBUtils.WriteToGenre (LetsYoConfig.DatabaseFileName, DBUtils.GetGenres(f), fname, lastID);
			}
			catch (Exception e)
			{
				addToError (fname, "Getting Genres ", e.Message);
			}

			try 
			{
				DBUtils.WriteToArtist (LetsYoConfig.DatabaseFileName, DBUtils.GetArtists(f), fname, lastID);
			}
			catch (Exception e)
			{
				addToError (fname, "Getting Artists " , e.Message );
			}
		}
		
		/// <summary>
		/// true works on the Video table and false on the Movie table. Each missing path is logged
		/// in its raw form before DBUtils.normalize is applied for the delete query.
		/// </summary>
		private void RemoveNonExistingVideoMovieFiles (bool video)
		{
			ArrayList vidList;
			if (video)
				vidList = DBUtils.executeQuery (LetsYoConfig.DatabaseFileName, "select Video.Path from Video");
			else
				vidList = DBUtils.executeQuery (LetsYoConfig.DatabaseFileName, "select Movie.Path from Movie");
			
			int index = 0;
			while (index < vidList.Count)
			{
				if (state == ThreadState.Stopped)
					return;
				if (state == ThreadState.Suspended)
					continue;
				string vidName = vidList[index].ToString();
				if (!File.Exists (vidName))
				{
					if (showDebugMsgs)
						MessageBox.Show ("Removing Non Existent File from DB " + vidName);
					AppendToFile (removedFilesLog , vidName);
					vidName = DBUtils.normalize (vidName);
					string query ; 
					if (video)
						query = "delete from Video where path = '" + vidName + "'";
					else
						query = "delete from Movie where path = '" + vidName + "'";
							
					DBUtils.executeNonQuery (LetsYoConfig.DatabaseFileName, query );
				}
				++index;
			}
		}
		
		/// <summary>
		/// Echoes the file and its categories to the console, then returns DBUtils' result.
		/// </summary>
		private bool AddVideoFileToDatabase (string catName, string vidCategory, string fname)
		{
			Console.WriteLine (fname + "\t" + catName + "\t" + vidCategory);
			return DBUtils.AddVideoFileToDatabase (LetsYoConfig.DatabaseFileName, catName , vidCategory , fname);
		}
		
		/// <summary>
		/// Adds only the video files directly inside dirName, each tagged with the same two
		/// category strings.
		/// </summary>
		private bool CollectAllVideoFilesIn (ArrayList list, string dirName , string catName , string vidCategory)
		{
			if (!Directory.Exists(dirName))
				return false;
			
			DirectoryInfo dirInfo = new DirectoryInfo (dirName);
			
			string[] names = Directory.GetFiles (dirInfo.FullName);
			for (int i=0; i < names.Length; ++i)
			{
				string name = names[i];
				if (LetsYoConfig.isVideoFile(name))
					list.Add(new VideoMovieEntry(name, catName, vidCategory));
			}
			return true;
		}
		
		/// <summary>
		/// Collects the top level first, then each subdirectory in turn when recurse is set, all
		/// into the same list.
		/// </summary>
		private bool CollectAllVideoFilesIn (ArrayList list , string dirName , bool recurse , string catName, string vidCategory)
		{
			if (!Directory.Exists(dirName))
				return false;
			bool ret = CollectAllVideoFilesIn (list , dirName , catName, vidCategory);
			
			if (recurse)
			{
				string[] dirNames = Directory.GetDirectories (dirName);
				
				if (dirNames != null && dirNames.Length > 0)
				{
					for (int j= 0; j< dirNames.Length; ++j)
						ret = CollectAllVideoFilesIn (list , dirNames[j] , recurse , catName, vidCategory);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// checkVideo picks the Video table or the Movie table. The entry is added only when no row
		/// with the same normalised path exists, so repeated runs do not duplicate it.
		/// </summary>
		private void CheckVideoFileInDatabase (VideoMovieEntry entry, bool checkVideo)
		{
			string path = entry.GetPath();
			string fullDBPath = new FileInfo (LetsYoConfig.DatabaseFileName).FullName; 
			string query;
			if (checkVideo)	
				query = "select Video.Path from Video where path = '"  + DBUtils.normalize(path) + "'";
			else
				query = "select Movie.Path from Movie where path = '"  + DBUtils.normalize(path) + "'";
			
			ArrayList existingFileList = DBUtils.executeQuery (fullDBPath , query); 
			
			if (existingFileList.Count == 0)	//File not in DB!
			{
				if (showDebugMsgs)
					MessageBox.Show ("CheckFileInDB: Adding File to DB " + path);
				AddVideoFileToDatabase (entry.GetCategory() , entry.GetVidCategory() , path);
			}
		}
		
		
		//** ERROR Handling
		private void addToError(string fname, string when, string msg)
		{
		}
	}
}
