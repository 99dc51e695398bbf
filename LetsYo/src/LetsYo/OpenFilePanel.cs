/*
 * Browses drives, folders and supported media files in a list and adds the choice to the engine's
 * playlist or previews it. The list starts with the logical drives. In a folder view entry 0 is a
 * way back up: "My Computer" at a drive root, else the folder's own full path. Folders follow as
 * "name\" and then files whose names pass the audio or video check. The static parentDir holds the
 * listed folder with a trailing backslash and is prefixed to any other entry to build its path. A
 * folder is added on a ListAdder thread, which is stopped when another folder is added, when the
 * playlist is cleared, or by cleanUp.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using LetsYoControls;

namespace LetsYo
{
	public class OpenFilePanel
	{
		/// <summary>
		/// Static, so shared by every panel; entry names are appended to it directly, e.g.
		/// "C:\Music\" + "Rock\".
		/// </summary>
		private static string parentDir="Home";
		private ListAdder listAdder;
		private YoList list;
		public DisplayPanel disp;
		private MainForm mainForm;
		private MediaEngine engine;
		private YoButton back = new YoButton("Back","Go Back To Home Page");
		private YoButton sampleBtn = new YoButton("Preview","Play Without Adding To Playlist");
		private YoButton addToPlaylist = new YoButton("Add To Playlist","Add Item To Playlist");
		private YoButton addAndPlay = new YoButton("Add And Play","Add Item To Playlist & Play");
		private YoButton recurseBtn = new YoButton("Recurse ON","Turn Add SubDirectories ON/OFF",LetsYoConfig.ToggleOnColor);
		private bool recurse = LetsYoConfig.Recurse;
		/// <summary>
		/// Text of entry 0 taken just before moving up, used to reselect the folder just left.
		/// </summary>
		private string selectedParent;
		/// <summary>
		/// One-shot flag: set by fillListParent and cleared by the next fillList.
		/// </summary>
		private bool selectParent = false;

		// constructor
		public OpenFilePanel(MainForm mf,MediaEngine eng)
		{
			mainForm = mf;
			engine = eng;
			engine.getPlaylist().PlaylistChanged += 
				new PlaylistEventHandler(this.playlistChangeHandler);
			// set up list
			list = new YoList();
			list.KeyUp += new KeyEventHandler(this.listKeyHandler);
			list.MouseDoubleClick += new MouseEventHandler(this.listDoubleClickHandler);
			list.MouseUp += new MouseEventHandler(this.listMouseHandler);
			string[] drives = Directory.GetLogicalDrives();
			for(int i=0;i<drives.Length;i++)
				list.Items.Add(drives[i]);
			// Starts on the first drive when any exist.
			if(drives.Length>0) list.SelectedIndex=0;
			// set up display panel
			disp = new DisplayPanel("File Browser",list,mainForm,engine,
					LetsYoConfig.OpenFilePanelImageName);

			// set up options
			this.back.Selection += new EventHandler(this.backHandler);
			this.sampleBtn.Selection += new EventHandler(this.sampleHandler);
			// The button shows the stored LetsYoConfig.Recurse value at start-up, as the flag does.
			if(LetsYoConfig.Recurse)
			{
				recurseBtn.Text = "Recurse ON";
                                recurseBtn.ShineColor = LetsYoConfig.ToggleOnColor;
			}
			else
			{
				recurseBtn.Text = "Recurse OFF";
                                recurseBtn.ShineColor = LetsYoConfig.ToggleOffColor;

			}
			recurseBtn.Selection += new EventHandler(this.recurseHandler);
			this.addToPlaylist.Selection += new EventHandler(this.addToPlaylistHandler);
			this.addAndPlay.Selection += new EventHandler(this.addAndPlayHandler);

			//set up the panel
			disp.addButton(back);
			disp.addButton(sampleBtn);
			disp.addButton(recurseBtn);
			disp.addButton(addAndPlay);
			disp.addButton(addToPlaylist);
			disp.setInfo("Open File for Playback",1);
		}

		public void cleanUp()
		{
			if(listAdder != null)
			    listAdder.Stop();
		}

		// Handlers
		protected void listDoubleClickHandler(object sender, MouseEventArgs ev)
		{
			handleListSelection();
		}

		protected void listMouseHandler(object sender, MouseEventArgs ev)
		{
			if(ev.Button == MouseButtons.Right)
			{
			       this.fillListParent();
			}
			else if(ev.Button == MouseButtons.Middle) {
				this.addSelectedToPlaylist(false);
			}
		}

		protected void listKeyHandler(object sender,KeyEventArgs ev)
		{
			// Backspace and Escape go up a level; Return goes up on entry 0 and opens any other
			// entry.
			if(!ev.Control && !ev.Alt & !ev.Shift)
				// backspace or escape
				if(ev.KeyCode == Keys.Back || ev.KeyCode==Keys.Escape)
					this.fillListParent();
			if(!ev.Control && !ev.Alt & !ev.Shift)
				// return
				if(ev.KeyCode == Keys.Return) 
					if(list.SelectedIndex == 0 )
						this.fillListParent();
					else 
						this.handleListSelection();

			if(!ev.Control && !ev.Alt && !ev.Shift)
				if(ev.KeyCode == Keys.Left){
					// Left moves focus from the list to the control before it in disp.
					Control ctrl = disp.GetNextControl(disp,false);
					if(ctrl != null) ctrl.Focus();
				}
			// The insert key adds without playing, same as a middle click.
			if(LetsYoKeysConfig.isInsertKey(ev))
				this.addSelectedToPlaylist(false);
		}

		protected void sampleHandler(object sender, EventArgs ev)
		{
			handleListSelection();
			list.Focus();
		}

		protected void backHandler(object sender, EventArgs ev)
		{
			mainForm.showMainPanel();
		}

		protected void recurseHandler(object sender, EventArgs ev)
		{
			if(recurse)
			{
				recurse = false;
				LetsYoConfig.Recurse = recurse;
				recurseBtn.Text = "Recurse OFF";
                recurseBtn.ShineColor = LetsYoConfig.ToggleOffColor;
			}
			else
			{
				recurse = true;
				LetsYoConfig.Recurse = recurse;
				recurseBtn.Text = "Recurse ON";
                recurseBtn.ShineColor = LetsYoConfig.ToggleOnColor;
			}
			list.Focus();
		}
		protected void addAndPlayHandler(object sender, EventArgs ev)
		{
			this.addSelectedToPlaylist(true);
			list.Focus();
		}

		protected void addToPlaylistHandler(object sender, EventArgs ev)
		{
			this.addSelectedToPlaylist(false);
			list.Focus();
		}

		protected void playlistChangeHandler(PlaylistEventArgs plev)
		{
			if(plev.Type == PlaylistEvent.Cleared)
			  if(this.listAdder != null)
				this.listAdder.Stop();
		}
		// Main Functionality
		protected void addSelectedToPlaylist(bool andPlay)
		{
			// No selection means no action.
			if(list.SelectedIndex == -1) return;
			string fname = list.SelectedItem.ToString();
			if(fname == null || fname.Length==0 || fname.Trim().Length==0)
			{
				Console.WriteLine("Null Path");
				disp.setInfo("Empty File Name",0);
			}
				
			else if(fname.Equals("My Computer"))
			{
				disp.setInfo("Cannot Add My Computer to Playlist",0);
				return;
			}
			else if(isRoot(fname)) /// root it is
			{
			        DriveInfo drive = new DriveInfo(fname);
					if(!drive.IsReady)
					{
							disp.setInfo(fname+" Not Ready",0);
							return;
					}
				parentDir = fname;
				disp.setInfo("Cannot Add "+fname+" to Playlist",0);
			}
			else
			{
				DirectoryInfo itemInfo = null;
				try
				{
					// Entry 0 in a folder view holds the folder's full path, so it is used as is;
					// other entries are relative to parentDir.
					if(list.SelectedIndex == 0 ) 
						itemInfo = new DirectoryInfo(fname);
					else 
						itemInfo = new DirectoryInfo(parentDir+fname);
				}catch(Exception ex)
				{
					Console.WriteLine("Caught Creating DirectoryInfo "+ex);
					return;
				}

				// Directories go to the background adder; anything else is added as a single file.
				if(Directory.Exists(itemInfo.FullName)
						|| itemInfo.Attributes == FileAttributes.Directory)
				{
					// A folder is added on the background adder, recursing per the toggle.
					// parentDir stays at the listed folder plus a backslash: the added folder's
					// parent, or the folder itself when index 0 adds the current folder.
					parentDir = (list.SelectedIndex == 0 ? itemInfo : itemInfo.Parent).FullName+"\\";
					disp.setInfo("Adding "+itemInfo.Name,0);
					doAddDirToPlaylist(itemInfo.FullName,recurse);
				}
				else
				{
					int id = -1;
					disp.setInfo("Adding "+itemInfo.Name,0);
					if(andPlay)
					{
						// With andPlay the file is added and played, and the engine's current play
						// ID is taken as the new item's ID.
						bool ret = engine.AddAndPlay(itemInfo.FullName);
						if(ret)
							id = engine.getPlaylist().getPlayID();
						else
						{
							disp.setInfo("Cannot Play "+itemInfo.Name,0);
							return;
						}
					}
					else
						id = engine.getPlaylist().Add(itemInfo.FullName);
					// A negative ID means the playlist refused the file.
					if(id >= 0)
						disp.setInfo("Added "+itemInfo.Name,0);
					else
						disp.setInfo("Cannot Add "+itemInfo.Name,0);
				}
			}
		}

		private void doAddDirToPlaylist(string dirName,bool recurse)
		{
				addDirInThread(dirName,recurse);
		}

		private void addDirInThread(string dirName,bool recurse)
		{	
			// Only one background add runs; starting a new folder aborts the previous one.
			if( listAdder != null)
			    listAdder.Stop();
			listAdder = new ListAdder(engine,dirName,recurse);
			listAdder.Start();
		}

		// handles List Selection
		protected void handleListSelection()
		{
			if(list.SelectedIndex == -1) return;
			string fname = list.SelectedItem.ToString();
			if(fname == null || fname.Length==0 || fname.Trim().Length==0)
			{
				Console.WriteLine("Null Path");
				return;
			}
			// fill list with home
			else if(fname.Equals("My Computer"))
			{
				list.Items.Clear();
				string[] drives = Directory.GetLogicalDrives();
				for(int i=0;i<drives.Length;i++)
					list.Items.Add(drives[i]);
				// Back at the drive list; parentDir keeps its last value until a drive is chosen.
				if(drives.Length>0) list.SelectedIndex=0;
			}
			else if(isRoot(fname)) /// root it is
			{
				    DriveInfo drive = new DriveInfo(fname);
					if(!drive.IsReady)
					{
							disp.setInfo(fname+" Not Ready",0);
							return;
					}
				parentDir = fname;
				// At a drive root, entry 0 is "My Computer" so selecting it returns to the drive
				// list.
				bool ret = this.fillList(fname,"My Computer");
				if(! ret) return;
			}
			else
			{
				DirectoryInfo itemInfo = null;
				try
				{
					if(list.SelectedIndex == 0 ) 
					{
						// Entry 0 in a folder view means going up one level, resolved by appending
						// "\..".
						itemInfo = new DirectoryInfo(parentDir+"\\..");
					}
					else 
						itemInfo = new DirectoryInfo(parentDir+fname);
				}catch(Exception ex)
				{
					Console.WriteLine("Caught Creating DirectoryInfo "+ex);
					return;
				}

				if(Directory.Exists(itemInfo.FullName)
						|| itemInfo.Attributes == FileAttributes.Directory)
				{
					parentDir = itemInfo.FullName+"\\";
					// fill the list
					fillList(itemInfo.FullName,itemInfo.FullName);
			
				}
				else
				{
					// A plain file is previewed through engine.Sample, without being added to the
					// playlist.
					if(File.Exists(itemInfo.FullName)) 
						attemptPlayback(itemInfo);
				}
			}
		}

		/// <summary>
		/// Finds where the folder just left appears in the new list; entry 0 shifts every position
		/// by one. When selectedParent is a drive root it first looks for parent among the drives.
		/// Otherwise it scans path's subfolders for selectedParent, with or without a trailing
		/// backslash. Returns -1 when nothing matches or an exception is caught.
		/// </summary>
		private int calculateParentIndex(string path,string parent)
		{
			int ret = -1;
			try
			{
				// if root
				if(isRoot(selectedParent))
				{
					string [] drives = Directory.GetLogicalDrives();
					
					for(int i=0;i<drives.Length;i++)
						if(parent.Equals(drives[i]))
							return i+1;
				}
				// get dirs
				{
					string[] dirs = Directory.GetDirectories(path);
					// fillList leaves out "System Volume Information", so it is not counted.
					int skipped = 0;
					if(dirs != null)
					 for(int i=0;i<dirs.Length;i++)
					 {
					  if(Path.GetFileName(dirs[i]).ToLower().Equals("system volume information"))
						skipped++;
					  if((dirs[i].ToString()+"\\").Equals(selectedParent) ||
							  (dirs[i].ToString()).Equals(selectedParent))
						return i+1-skipped;
					 }
				}

			}catch(Exception ex)
			{
				Console.WriteLine("Caught Calculating parent "+ex);
			}

			return ret;
		}

		protected void fillListParent()
		{
			// select first item and click
			try
			{
				// Selecting entry 0 and handling it moves up a level; any exception, such as an
				// empty list, is ignored.
				list.SelectedIndex = 0;
				selectedParent = list.Items[0].ToString();
				selectParent = true;
				handleListSelection();
			}catch(Exception) /// ignore
			{}
		}

		// handles tuff with Disp
		protected void attemptPlayback(DirectoryInfo itemInfo)
		{
			bool res = engine.Sample(itemInfo.FullName);
			if(!res)
			{
				this.disp.setInfo("",2);
				this.disp.setInfo("Cannot Play "+itemInfo.Name,0);
				Console.WriteLine("Cannot Play "+itemInfo.FullName);
			}
		}

		// file browsing list related methods
		protected bool fillList(string path,string parent)
		{
			try
			{
				// The old list is cleared only after the directory listing succeeds, so an
				// unreadable folder leaves the list as it was and returns false.
				DirectoryInfo info = new DirectoryInfo(path);
				string [] dirnames = Directory.GetDirectories(info.FullName);
				list.Items.Clear();
				// add parent
				list.Items.Add(parent); // self to create event
				//add directories
				for(int i=0;i<dirnames.Length;i++)
				{
					string act = dirnames[i];
					// Entries show only the text after the last backslash.
					int index = act.LastIndexOf('\\');
					string a = act.Substring(index+1);
					if(a.ToLower().Equals("system volume information".ToLower()))
						continue;
					list.Items.Add(a+"\\");
				}
				// files
				string [] filenames = Directory.GetFiles(info.FullName);
				for(int i=0;i<filenames.Length;i++)
				{
					string act = filenames[i];
					if(LetsYoConfig.isSupportedAudioFile(act)
						|| LetsYoConfig.isSupportedVideoFile(act))
					{
						int index = act.LastIndexOf('\\');
						string a = act.Substring(index+1);
						list.Items.Add(a);
					}
				}

				// calculate parent positions
				if(selectParent)
				{
					selectParent=false;
					int index = calculateParentIndex(path,parent);
					// With no match found, the first entry is selected as usual.
					if(index >= 0)
					{
					 list.SelectedIndex = index;
					 return true;
					}
				}

				// select first
				if(list.Items.Count > 0) list.SelectedIndex=0;
			}catch(Exception e)
			{
				Console.WriteLine("Error Filling List"+e);
				return false;
			}
			return true;
		}

		protected bool isRoot(string fname)
		{
			// Only an exact match with a logical drive string counts, e.g. "C:\" but not "C:".
			string[] roots = Directory.GetLogicalDrives();
			for(int i=0;i<roots.Length;i++)
			{
				if(roots[i].Equals(fname)) return true;
			}
			return false;
		}
		// does any required work
		public void doWork() { list.Focus();}
        // inner class to make playlist
	private class ListAdder
	{
		private MediaEngine engine;
		private string dir;
		private bool recurse;
		private Thread th;

		public ListAdder(MediaEngine engine,string dir,bool recurse)
		{
			this.engine = engine;
			this.dir = dir;
			this.recurse =recurse;
			// The thread is made here and started once by Start; each folder add uses a new
			// ListAdder.
			th = new Thread(new ThreadStart(thMethod));
		}

		private void thMethod()
		{
			// Adds the whole folder through the engine on this worker thread, recursing per the
			// flag captured at creation.
			this.engine.AddDirToPlaylist(dir,recurse);
		}

		public void Start() { th.Start(); }
		public void Stop()
		{
			if(th != null) 
				if(th.IsAlive) th.Abort();
		}
	}
	}
}
