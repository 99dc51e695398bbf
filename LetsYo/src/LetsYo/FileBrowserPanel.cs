using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Runtime;

using LetsYoControls;
using LetsYoMedia;

namespace LetsYo
{
	/// <summary>
	/// Panel that provides browsing and selecting of
	/// audio/video files and directories.
	/// </summary>
	public class FileBrowserPanel
	{
		#region Member Variables
		/// <summary>
		/// YoButton for going back to Home panel
		/// </summary>
		private YoButton back = new YoButton("Back", "Go Back To Home Page");
		
		/// <summary>
		/// YoButton to playback/"preview" selected file
		/// </summary>
		private YoButton sampleBtn = new YoButton("Preview", "Play Without Adding To Playlist");
		
		/// <summary>
		/// YoButton to addd selected item(file/directory) to the playlist
		/// </summary>
		private YoButton addToPlaylist = new YoButton("Add To Playlist", "Add Selected Item To Playlist");
		
		/// <summary>
		/// YoButton to immediately add and playback selected item
		/// </summary>
		private YoButton addAndPlay = new YoButton("Add And Play", "Add Item To Playlist & Play");
		
		/// <summary>
		/// YoButton to toggle the directory recursion flag
		/// </summary>
		private YoButton recurseBtn = new YoButton("Recurse ON", "Turn Add SubDirectories ON/OFF", LetsYoConfig.ToggleOnColor);

		/// <summary>
		/// YoList to list contents of the current directory
		/// </summary>
		private YoList list;


		/// <summary>
		/// DisplayPanel containing the list
		/// </summary>
		public DisplayPanel disp;

		/// <summary>
		/// Home panel
		/// </summary>
		private MainForm mainForm;

		/// <summary>
		/// Debug window
		/// </summary>
		private DebugWindow debugWin;

		/// <summary>
		/// Media Engine - playback 
		/// </summary>
		private MediaEngine engine;

		/// <summary>
		/// Subdirectory toggle used when adding directories; it starts from the stored setting the
		/// button shows.
		/// </summary>
		private bool recurse = LetsYoConfig.Recurse;

		/// <summary>
		/// variables maintaining directory Recursion and such
		/// </summary>
		private bool selectParent = false;

		/// <summary>
		/// parent of parent selected
		/// </summary>
		private string selectedParent;

		/// <summary>
		/// returning from event (back button) flag
		/// </summary>
		private bool returning = false;
		#endregion

		#region Constructor
		/// <summary>
		/// FileBrowserPanel Constructor
		/// </summary>
		/// <param name="mf">MainForm - Home Panel</param>
		/// <param name="debugWin">DebugWindow - Used for displaying stuff</param>
		/// <param name="eng">Media Engine</param>
		public FileBrowserPanel(MainForm mf, DebugWindow debugWin, MediaEngine eng)
		{
			mainForm = mf;
			this.debugWin = debugWin;
			engine = eng;
			engine.getPlaylist().PlaylistChanged += new PlaylistEventHandler(playlistChangeHandler);

			// initialize the list
			list = new YoList();
			list.KeyUp += new KeyEventHandler(listKeyHandler);
			list.MouseDoubleClick += new MouseEventHandler(listDoubleClickHandler);
			list.MouseUp += new MouseEventHandler(listMouseHandler);
			// add logical drives
			string[] logicalDrives = Directory.GetLogicalDrives();
			for (int i = 0; i < logicalDrives.Length; i++)
				list.Items.Add(logicalDrives[i]);
			// The first drive is preselected only when at least one drive exists.
			if (logicalDrives.Length > 0)
				list.SelectedIndex = 0;

			// initialize the housing DisplayPanel
			disp = new DisplayPanel("File Browser", list, mainForm, engine, LetsYoConfig.FileBrowserPanelImage);


			//bind events
			back.Selection += new EventHandler(backHandler);
			sampleBtn.Selection += new EventHandler(sampleHandler);
			// The button shows the stored setting from LetsYoConfig.Recurse.
			if (LetsYoConfig.Recurse)
			{
				recurseBtn.Text = "Recurse ON";
				recurseBtn.ShineColor = LetsYoConfig.ToggleOnColor;
			}
			else
			{
				recurseBtn.Text = "Recurse OFF";
				recurseBtn.ShineColor = LetsYoConfig.ToggleOffColor;
			}
			recurseBtn.Selection += new EventHandler(recurseHandler);

			addToPlaylist.Selection += new EventHandler(addToPlaylistHandler);
			addAndPlay.Selection += new EventHandler(addAndPlayHandler);

			//setup audio button layout and events
			disp.addButton(back);
			disp.addButton(recurseBtn);
			disp.addButton(addAndPlay);
			disp.addButton(addToPlaylist);
			disp.setInfo("Open File for Playback", InfoType.SCROLL);


		}
		#endregion
		#region Destructor
		/// <summary>
		/// Panel destructor function
		/// </summary>
		public void cleanUp()
		{
			// Stops a background directory add that is still running.
			if (listAdder != null)
				listAdder.Stop();
		}
		#endregion
		#region Event Handlers
		protected void listDoubleClickHandler(object sender, MouseEventArgs ev)
		{
			handleListSelection();
		}

		
		protected void listMouseHandler(object sender, MouseEventArgs ev)
		{
			// The right button goes up one level, and the middle button adds the selection without
			// playing it.
			if (ev.Button == MouseButtons.Right)
				fillListParent();
			else if (ev.Button == MouseButtons.Middle)
				addSelectedToPlaylist(false);
		}
		/// <summary>
		/// Delegate method that handles what happens when keys
		/// are released when the YoList is in focus
		/// </summary>
		/// <param name="sender">YoList</param>
		/// <param name="ev">KeyEvent</param>
		protected void listKeyHandler(object sender, KeyEventArgs ev)
		{
			if (!ev.Control && !ev.Alt & !ev.Shift)
				if (ev.KeyCode == Keys.Back || ev.KeyCode == Keys.Escape)
					fillListParent();

			if (!ev.Control && !ev.Alt & !ev.Shift)
			{
				if (ev.KeyCode == Keys.Return)
				{
					// up key
					if (list.SelectedIndex == 0)
					{
						// After drives are relisted there is no parent row, so row 0 is a real
						// drive and is opened rather than treated as "up".
						if (isRoot(list.SelectedItem.ToString()))
							handleListSelection();
						else
						{
							fillListParent();
						}
					}
					else
						handleListSelection();
				}
			}
			
			if (!ev.Control && !ev.Alt && !ev.Shift)
				if (ev.KeyCode == Keys.Left)
				{
					// Left moves focus to the previous control in tab order among the panel's own
					// controls: from the list it wraps to the last button, passing over the display
					// area that MainForm adds to the panel.
					// Keep in mind, directions are reversed coz of right-to-left nature
					disp.SelectNextControl(list, false, true, false, true);
				}

			// The insert key adds the selection without playing it.
			if (LetsYoKeysConfig.isInsertKey(ev))
				addSelectedToPlaylist(false);
		}

		protected void listKeyHandler1(object sender, KeyEventArgs ev)
		{
			if (!ev.Control && !ev.Alt & !ev.Shift)
				if (ev.KeyCode == Keys.Back || ev.KeyCode == Keys.Escape)
					fillListParent();
			
			if (!ev.Control && !ev.Alt & !ev.Shift)
			{
				if (ev.KeyCode == Keys.Return)
				{
					// up key
					if (list.SelectedIndex == 0)
						fillListParent();
					else
						handleListSelection();
				}
			}

			if (!ev.Control && !ev.Alt && !ev.Shift)
				if (ev.KeyCode == Keys.Left)
				{
					Control next = disp.GetNextControl(disp, false);
					// Keep in mind, directions are reversed coz of right-to-left nature
					if (next != null)
						next.Focus();
				}

			if (LetsYoKeysConfig.isInsertKey(ev))
				addSelectedToPlaylist(false);
		}

		
		/// <summary>
		/// Delegate that handles pressing the sample/preview button
		/// </summary>
		/// <param name="sender">sampleBtn</param>
		/// <param name="ev">Event</param>
		protected void sampleHandler(object sender, EventArgs ev)
		{
			handleListSelection();
			list.Focus();
		}


		protected void backHandler(object sender, EventArgs ev)
		{
			mainForm.showMainPanel(this);
		}

		/// <summary>
		/// Delegate that handles pressing the add subdirectory - recursion button
		/// </summary>
		/// <param name="sender">Recurse button</param>
		/// <param name="ev">Event</param>
		protected void recurseHandler(object sender, EventArgs ev)
		{

			// The field and the stored LetsYoConfig.Recurse value flip together, and the button
			// label and colour follow.
			if (recurse)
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

		/// <summary>
		/// Delegate that handles pressing the Add And Preview button
		/// </summary>
		/// <param name="sender">AddAndPlay button</param>
		/// <param name="ev">Event</param>
		protected void addAndPlayHandler(object sender, EventArgs ev)
		{
			addSelectedToPlaylist(true);
			list.Focus();
		}

		/// <summary>
		/// Delegate that handles pressing the Add To Playlist button
		/// </summary>
		/// <param name="sender">AddToPlaylist button</param>
		/// <param name="ev">Event</param>
		protected void addToPlaylistHandler(object sender, EventArgs ev)
		{
			addSelectedToPlaylist(false);
			list.Focus();
		}

		/// <summary>
		/// Delegate that handles Playlist change events
		/// </summary>
		/// <param name="plev">PlaylistEventArgs</param>
		protected void playlistChangeHandler(PlaylistEventArgs plev)
		{
			// Clearing the playlist stops any running directory add, so its remaining files do not
			// fill the emptied playlist.
			if (plev.Type == PlaylistEvent.Cleared)
				if (listAdder != null)
					listAdder.Stop();
		}
		
		/// <summary>
		/// Handles 'return'ing/'select'ing an item on the YoList
		/// </summary>
		protected void handleListSelection()
		{
			// -1 means nothing is selected.
			if (list.SelectedIndex == -1)
				return;
			string file = list.SelectedItem.ToString();


			if (file == null || file.Length == 0 || file.Trim().Length == 0)
			{
				Console.WriteLine("Null Path");
				return;
			}
			else
			{
				if (file.Equals("My Computer"))
				{
					list.Items.Clear();
					string[] logicalDrives = Directory.GetLogicalDrives();
					for (int i = 0; i < logicalDrives.Length; i++)
						list.Items.Add(logicalDrives[i]);
					if (logicalDrives.Length > 0)
						list.SelectedIndex = 0;
					return;

				}
				if (isRoot(file))
				{
					DriveInfo dinfo = new DriveInfo(file);
					// A drive that is not ready (for example an empty removable drive) is reported
					// here instead of being listed.
					if (dinfo.IsReady == false)
					{
						disp.setInfo(file + " Not Ready", InfoType.INFO);
						return;
					}
					if (!returning)
					{
						parentDir = file;
						// A drive's listing gets "My Computer" as its parent row; selecting that
						// row brings back the drive list.
						bool res = fillList(file, "My Computer");
						if (!res)
							return;
					}
					else
					{
						// Going up from a drive root relists all drives and highlights the one
						// holding parentDir. With parentDir "D:\Music\", "D:\" is selected.
						list.Items.Clear();
						string[] logicalDrives = Directory.GetLogicalDrives();
						for (int i = 0; i < logicalDrives.Length; i++)
						{
							list.Items.Add(logicalDrives[i]);
							if (parentDir.Contains(logicalDrives[i]))
								list.SelectedIndex = i;
						}
						return;
					}
					return;

				}
				
				DirectoryInfo info = null;
				try
				{
					// Row 0 is always the parent entry that fillList adds first, so selecting it
					// climbs one level through "\..".
					if (list.SelectedIndex == 0)
						info = new DirectoryInfo(parentDir + @"\..");
					else
						info = new DirectoryInfo(parentDir + file);
				}
				catch (Exception e)
				{
					Console.WriteLine("Caught Creating DirectoryInfo " + e);
					return;
				}
				if (Directory.Exists(info.FullName) || info.Attributes == FileAttributes.Directory)
				{
				
					// parentDir always ends in one separator here, so parentDir + item name forms a
					// full path.
					parentDir = info.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
					fillList(info.FullName, info.FullName);

				}
				else
				{
					// Anything that is not a directory is played only if it exists as a file.
					if (File.Exists(info.FullName))
						attemptPlayback(info);
				}
			}

		}

		protected void handleListSelection1()
		{
			if (list.SelectedIndex == -1)
				return;
			string file = list.SelectedItem.ToString();


			if (file == null || file.Length == 0 || file.Trim().Length == 0)
			{
				Console.WriteLine("Null Path");
				return;
			}
			else
			{
				if (file.Equals("My Computer"))
				{
					list.Items.Clear();
					string[] logicalDrives = Directory.GetLogicalDrives();
					for (int i = 0; i < logicalDrives.Length; i++)
						list.Items.Add(logicalDrives[i]);
					if (logicalDrives.Length > 0)
						list.SelectedIndex = 0;
					return;

				}
				if (isRoot(file))
				{
					DriveInfo dinfo = new DriveInfo(file);
					if (dinfo.IsReady == false)
					{
						disp.setInfo(file + " Not Ready", InfoType.INFO);
						return;
					}
					if (!returning)
					{
						parentDir = file;
						bool res = fillList(file, "My Computer");
						if (!res)
							return;
					}
					else
					{
						list.Items.Clear();
						string[] logicalDrives = Directory.GetLogicalDrives();
						for (int i = 0; i < logicalDrives.Length; i++)
						{
							list.Items.Add(logicalDrives[i]);
							if (parentDir.Contains(logicalDrives[i]))
								list.SelectedIndex = i;
						}
						return;
					}
					return;

				}
				
				DirectoryInfo info = null;
				try
				{
					if (list.SelectedIndex == 0)
					{
						info = new DirectoryInfo(parentDir + @"\..");
					}
					else
						info = new DirectoryInfo(parentDir + file);
				}
				catch (Exception e)
				{
					Console.WriteLine("Caught Creating DirectoryInfo " + e);
					return;
				}
				if (Directory.Exists(info.FullName) || info.Attributes == FileAttributes.Directory)
				{
				
					parentDir = info.FullName + "\\";
					fillList(info.FullName, info.FullName);

				}
				else
				{
					if (File.Exists(info.FullName))
						attemptPlayback(info);
				}
			}

		}


		#endregion
		#region Utility Functions

		/// <summary>
		/// Adds selected (highlighted) item to the playlist.
		/// If the item is a directory, all the files ( recursively if
		/// the flag is set) are added one after the other.
		/// If the item is a file, the file is added (and optionally
		/// immediately played back
        /// </summary>
		/// <param name="andPlay">
		/// Ignored in case of directory.
		/// Used to play the file immediately after adding in case of a
		/// file
        /// </param>

		protected void addSelectedToPlaylist(bool andPlay)
		{
			if (list.SelectedIndex == -1)
				return;
			string file = list.SelectedItem.ToString();

			if (file == null || file.Length == 0 || file.Trim().Length == 0)
			{
				Console.WriteLine("Null Path");
				disp.setInfo("Empty File Name", InfoType.INFO);

			}
			else
			{
				if (file.Equals("My Computer"))
				{
					disp.setInfo("Cannot Add My Computer to Playlist", InfoType.INFO);
					return;
				}
				
				// Drive roots are never added to the playlist; only parentDir moves to the drive, and
				// the info line says so.
				if (isRoot(file))
				{
					DriveInfo dinfo = new DriveInfo(file);
					if (dinfo.IsReady == false)
					{
						disp.setInfo(file + " Not Ready", InfoType.INFO);
						return;
					}
					else
						parentDir = file;
					disp.setInfo("Cannot Add " + file + " to Playlist", InfoType.INFO);
					return;
				}
				
				DirectoryInfo info = null;
				try
				{
					// In a subfolder listing, row 0 holds the current folder's full path, so
					// adding row 0 adds the whole current folder.
					if (list.SelectedIndex == 0)
						info = new DirectoryInfo(file);
					else
						info = new DirectoryInfo(parentDir + file);
				}
				catch (Exception e)
				{
					Console.WriteLine("Caught Creating DirectoryInfo " + e);
					return;
				}
				if (Directory.Exists(info.FullName) || info.Attributes == FileAttributes.Directory)
				{
					// parentDir stays at the listed folder: the one holding the added directory, or
					// the directory itself when row 0 adds the current folder.
					parentDir = (list.SelectedIndex == 0 ? info : info.Parent).FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
					mainForm.setInfo("Adding " + info.Name, InfoType.INFO);
			
					// Directories are added on a background thread, and andPlay has no effect for
					// them.
					doAddDirToPlaylist(info.FullName, recurse);
		
				}
				else
				{

					int playID;
					disp.setInfo("Adding " + info.Name, InfoType.INFO);

					if (andPlay)
					{
						bool playres = engine.AddAndPlay(info.FullName);
						if (playres)
							playID = engine.getPlaylist().getPlayID();
						else
						{
							disp.setInfo("Cannot Play " + info.Name, InfoType.INFO);
							// A failed AddAndPlay returns before SelectNextItem, so the selection
							// stays on the item that failed.
							return;
						}
					}
					else
						playID = engine.getPlaylist().Add(info.FullName);

					// A negative play ID counts as a failed add.
					if (playID >= 0)
					{
						mainForm.setInfo("Added " + info.Name, InfoType.INFO);
						
					}
					else
					{
						mainForm.setInfo("Cannot Add " + info.Name, InfoType.INFO);
					}

				}
				// Moving to the next row lets repeated Insert or middle clicks add consecutive
				// items one by one.
				SelectNextItem();
			}
		}

		private void SelectNextItem()
		{
			int currIndex = list.SelectedIndex;
			// On the last row the selection stays put.
			if (currIndex >= 0 && currIndex < list.Items.Count - 1)
				list.SelectedIndex = currIndex + 1;
		}

		/// <summary>
		/// Wrapper for addDirInThread
        /// </summary>
        /// <param name="dirName">The directory to be parsed</param>
        /// <param name="recurse">Subdirectory toggle</param>
		
		private void doAddDirToPlaylist(string dirName, bool recurse)
		{
			addDirInThread(dirName, recurse);

		}

		private void addDirInThread1(string dirName, bool recurse)
		{
			if (listAdder != null)
				listAdder.Stop();
			listAdder = new ListAdder(engine, dirName, recurse);
			listAdder.Start();
		}

		/// <summary>
		/// Adds contents of a directory (recursively/nonrecursively)
		/// in a thread - so as to not have the UI wait
		/// for the task to be complete
        /// </summary>
		/// <param name="dirName">The directory to be parsed</param>
		/// <param name="recurse">Subdirectory toggle</param>
		private void addDirInThread(string dirName, bool recurse)
		{
			// Only one directory add runs at a time; starting a new one stops the previous one
			// first.
			if (listAdder != null)
				listAdder.Stop();
			listAdder = new ListAdder(engine, dirName, recurse);
			listAdder.Start();
		}
		

		/// <summary>
		/// Helper to Preview a "selected"
		/// file. Offers to resume from the last saved position
		/// and then starts playback.
        /// </summary>
        /// <param name="itemInfo">the DirectoryInfo of the file
        /// to play</param>
		
		protected void attemptPlayback(DirectoryInfo itemInfo)
		{
			string filename = itemInfo.FullName;
			//check if recent library has this file
			int resumePosition = mainForm.GetResumeLocation(filename);
			bool playres;
			// Zero means no saved position, so the resume dialog is shown only for files with a
			// nonzero resume location.
			if (resumePosition != 0)
			{
				DialogResult res = LetsYoDialog.ShowYesNoDialog("Resume file from Last Saved Position", mainForm, mainForm.defaultYoLabel(), back);

				if (res == DialogResult.Yes)
				{
					// Backs up two units from the saved position before resuming, so a little of
					// what was already played repeats. A saved 10 resumes at 8; a saved 1 or 2
					// drops to 0 or below and plays from the start.
					resumePosition -= 2;
					if (resumePosition > 0)
						playres = engine.Sample(filename, resumePosition);
					else
						playres = engine.Sample(filename);
				}
				else
					playres = engine.Sample(filename);
			}
			else
				playres = engine.Sample(filename);

			if (!playres)
			{
				disp.setInfo("Cannot Play " + itemInfo.Name, InfoType.INFO);
				Console.WriteLine("Cannot Play " + itemInfo.FullName);
			
			}
			
		}

		protected void attemptPlayback1(DirectoryInfo itemInfo)
		{
			string filename = itemInfo.FullName;
			bool playres = engine.Sample(filename);
			if (!playres)
			{
				disp.setInfo("", InfoType.CLEAR);
				disp.setInfo("Cannot Play " + itemInfo.Name, InfoType.INFO);
				Console.WriteLine("Cannot Play " + itemInfo.FullName);
			
			}
			
		}

		/// <summary>
		/// Fills a YoList with contents of a directory.
        /// Directories and known media files (or all files, if
        /// so configured) are a part of the YoList.
        /// </summary>
        /// <param name="path">The directory whose contents have
        /// to be put in the YoList</param>
        /// <param name="parent">The Parent director</param>
		protected bool fillList(string path, string parent)
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(path);
				// Directories are read before the list is cleared, so a folder that cannot be read
				// leaves the current listing in place and returns false.
				string[] subdirList = Directory.GetDirectories(dir.FullName);
				
				list.Items.Clear();
				
				// The parent entry always takes row 0, so real entries start at row 1.
				// calculateParentIndex adds 1 for the same reason.
				list.Items.Add(parent);
				for (int i = 0; i < subdirList.Length; i++)
				{
					string name = subdirList[i];
					int index = name.LastIndexOf(Path.DirectorySeparatorChar);
					string fileDesc = name.Substring(index + 1);
					// The "System Volume Information" folder is never listed, whatever its case.
					if (fileDesc.ToLower().Equals("system volume information".ToLower()))
						continue;
					// The trailing backslash marks directories in the list and keeps parentDir +
					// name a valid path.
					list.Items.Add(fileDesc + "\\");
				}

				string[] fileList = Directory.GetFiles(dir.FullName);
				
				for (int i = 0; i < fileList.Length; i++)
				{
					string name = fileList[i];

					// ShowAllFiles lists every file; otherwise only supported audio and video
					// files appear.
					if (LetsYoConfig.ShowAllFiles)
					{
						addFileToList(name, list);
					}
					else if (LetsYoConfig.isSupportedAudioFile(name) ||
						 LetsYoConfig.isSupportedVideoFile(name))
					{
						addFileToList(name, list);
					}
				}

				// The request to reselect the previous folder is consumed once, whether or not a
				// match is found.
				if (selectParent)
				{
					selectParent = false;
					int selindex = calculateParentIndex(path, parent);
					if (selindex >= 0)
					{
						list.SelectedIndex = selindex;
						return true;
					}
				}
				if (list.Items.Count < 1)
					return true;
				// With only the parent row, the folder has no listed entries. Otherwise row 1, the
				// first real entry, is selected.
				if (list.Items.Count == 1)
					list.SelectedIndex = 0;
				else
					list.SelectedIndex = 1;

			}
			catch (Exception e)
			{
				Console.WriteLine("Error Filling List" + e);
				return false;
			}
			return true;
		}

		protected bool fillList1(string path, string parent)
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(path);
				string[] subdirList = Directory.GetDirectories(dir.FullName);
				
				list.Items.Clear();
				
				list.Items.Add(parent);
				for (int i = 0; i < subdirList.Length; i++)
				{
					string name = subdirList[i];
					int index = name.LastIndexOf('\\');
					string fileDesc = name.Substring(index + 1);
					if (fileDesc.ToLower().Equals("system volume information".ToLower()))
						continue;
					list.Items.Add(fileDesc + "\\");
				}

				string[] fileList = Directory.GetFiles(dir.FullName);
				
				for (int i = 0; i < fileList.Length; i++)
				{
					string name = fileList[i];

					if (LetsYoConfig.isSupportedAudioFile(name) ||
						 LetsYoConfig.isSupportedVideoFile(name))
					{
						int index = name.LastIndexOf('\\');
						string fileDesc = name.Substring(index + 1);
						list.Items.Add(fileDesc);
					}
				}

				if (selectParent)
				{
					selectParent = false;
					int selindex = calculateParentIndex(path, parent);
					if (selindex >= 0)
					{
						list.SelectedIndex = selindex;
						return true;
					}
				}
				if (list.Items.Count < 1)
					return true;
				if (list.Items.Count == 1)
					list.SelectedIndex = 0;
				else
					list.SelectedIndex = 1;

			}
			catch (Exception e)
			{
				Console.WriteLine("Error Filling List" + e);
				return false;
			}
			return true;
		}

		private void addFileToList(string completePath, YoList list)
		{
			int index = completePath.LastIndexOf(Path.DirectorySeparatorChar);
			// With no separator, LastIndexOf gives -1 and Substring(0) keeps the whole string.
			string fileDesc = completePath.Substring(index + 1);
			list.Items.Add(fileDesc);
		}
		

		/// <summary>
		/// Calculates the index to be selected after a return from a event such as
		/// back button pressed.
        /// </summary>
        /// <param name="path">path of directory</param>
        /// <param name="parent">parent of directory</param>
        /// <returns>the index to be selected</returns>
		private int calculateParentIndex(string path, string parent)
		{
			int ind = -1;
			try
			{	
				// When the folder being left is a drive root, its position in the drive list is
				// used, offset by 1 for the header row.
				if(isRoot(selectedParent))
				{	
					string[] logicalDrives = Directory.GetLogicalDrives();
					for (int i = 0; i < logicalDrives.Length; i++)
						if (parent.Equals(logicalDrives[i]))
							return i + 1;
					
				}
				
				string[] dirLst = Directory.GetDirectories(path);
				if (dirLst != null)
				{
					// Counts the folders fillList leaves out before the match.
					int skipped = 0;
					for (int i = 0; i < dirLst.Length; i++)
					{
						if (Path.GetFileName(dirLst[i]).ToLower().Equals("system volume information"))
							skipped++;
						// Entries are matched with and without a trailing separator, because the
						// remembered text can come in either form.
						if ( (dirLst[i] + Path.DirectorySeparatorChar).Equals(selectedParent) || dirLst[i].Equals(selectedParent))
							return i+1-skipped;
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Caught Calculating parent " + e);
			}
			return ind;
		}

		/// <summary>
		/// Goes to the parent directory by calling fillList()
		/// onsubsequent button release
		/// </summary>
		protected void fillListParent()
		{
			try
			{
				// Row 0 is the parent entry. Its text is the folder being left (or "My Computer"),
				// kept so fillList can highlight that folder again in the parent listing.
				list.SelectedIndex = 0;
				selectedParent = list.Items[0].ToString();
				selectParent = true;
				// The flag is set only around this call. It makes handleListSelection relist the
				// drives instead of opening the drive when row 0 is a drive root.
				returning = true;
				handleListSelection();
				returning = false;
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Checks if a directory item is a root directory
		/// ( "C:\" || "D:\" ... )
        /// </summary>
        /// <param name="fname">path of directory</param>
		protected bool isRoot(string fname)
		{
			string[] logicalDrives = Directory.GetLogicalDrives();
			for (int i = 0; i < logicalDrives.Length; i++)
			{
				if (logicalDrives[i].Equals(fname))
					return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Gives the focus to the list
		/// </summary>
		public void doWork()
		{
			list.Focus();
		}

		/// <summary>
		/// Parent directory (to allow traversal)
		/// </summary>
		private static string parentDir = "Home";

		private ListAdder listAdder;

		/// <summary>
		/// Runs engine.AddDirToPlaylist on its own thread so the UI does not wait for large
		/// folders.
		/// </summary>
		private class ListAdder
		{
			private LetsYoMedia.MediaEngine engine;
			private string dir;
			private bool recurse;

			Thread th;
			public ListAdder(MediaEngine engine, string dir, bool recurse)
			{
				this.engine = engine;
				this.dir = dir;
				this.recurse = recurse;
				th = new Thread(thMethod);
			}
			private void thMethod()
			{
				engine.AddDirToPlaylist(dir, recurse);
			}
			public void Start()
			{
				th.Start();
			}
			/// <summary>
			/// Aborts the worker if it is still running; calling it after the thread has finished
			/// does nothing to the thread.
			/// </summary>
			public void Stop()
			{
				if(th != null)
					if (th.IsAlive)
					    th.Abort();
				recurse = false;
				dir = "";
			}
		}
	}
}
