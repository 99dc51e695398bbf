/*
 * Browses a media library: the list first shows the names in one category (artists, genres,
 * albums, movie or video categories) read from a database, and opening one replaces them with that
 * entry's files, headed by a ".." row. Buttons, keys and mouse clicks add the selected file, or
 * every file shown, to the engine's playlist, or add it and start playing. The file lookup and the
 * add-all each run on their own thread (ValueGetter, ListAdder), and starting a new one stops the
 * one before. The lookup fills the list through Invoke on the list's own thread. The flag
 * showingEntries picks which view the handlers act on, and fileNameHolder holds the file paths in
 * the order of list rows 1 onwards.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Collections;

namespace NordaLin
{
	public class NordaLinPanel
	{
		protected NordaLinControls.YoList list = new NordaLinControls.YoList();
		protected MainForm mf;
		protected MediaEngine engine;
		public DisplayPanel disp;
		/// <summary>
		/// Category currently browsed; used to build the file query and to refill the entries view
		/// when going back.
		/// </summary>
		protected string Category;
		/// <summary>
		/// Entry last opened, so going back to the entries view can reselect it.
		/// </summary>
		protected string Value;
		protected string [] categories;
		protected OptionsForm optionForm;

		private ValueGetter valGetter;
		private ListAdder listAdder;

		private YoButton back = new YoButton("Back", "Go Back To Home");
		private YoButton change = new YoButton("Change", "Change Selection");
		private YoButton addAll = new YoButton("Add All", "Add All To Playlist");
		private YoButton addToPlaylist = new YoButton("Add To Playlist","Add Selected Item to Playlist");
		private YoButton addAndPlay = new YoButton("Add And Play","Add Selected Item & Play");

		/// <summary>
		/// True while the list shows category entries, false while it shows ".." plus files.
		/// </summary>
		protected bool showingEntries = true;
		/// <summary>
		/// File paths of the open entry; path i is shown on list row i+1 because row 0 is "..".
		/// </summary>
		protected ArrayList fileNameHolder = new ArrayList();


		public NordaLinPanel(MainForm mf, MediaEngine engine)
		{
			this.mf = mf;
			this.engine = engine;
			// A cleared playlist stops a running add-all (see playlistChangeHandler).
			this.engine.getPlaylist().PlaylistChanged+=new PlaylistEventHandler(playlistChangeHandler);
			categories = getCategories();
			optionForm = new  OptionsForm();
			disp = new DisplayPanel("NordaLin Library",list, mf, engine, NordaLinConfig.DatabasePanelImageName);
			list.KeyUp += new KeyEventHandler(doListKeyUp);
			list.MouseDoubleClick += new MouseEventHandler(doListMouseDbl);
			list.MouseUp += new MouseEventHandler(doListMouseUp);
			
			back.Selection += new EventHandler(backHandler);
			change.Selection += new EventHandler(changeBtnHandler);
			addAll.Selection += new EventHandler(doAddAll);
			addToPlaylist.Selection += new EventHandler(AddToPlaylistHandler);
			addAndPlay.Selection += new EventHandler(AddAndPlayHandler);

			disp.addButton(back);
			disp.addButton(change);
			disp.addButton(addAndPlay);
			disp.addButton(addAll);
			disp.addButton(addToPlaylist);			
			disp.setInfo("Select Your Media...", 1);
		}

		/// <summary>
		/// Stops any background lookup or add-all that is still running.
		/// </summary>
		public void cleanUp()
		{
			if(valGetter != null )
				valGetter.Stop();
			if(listAdder != null)
				listAdder.Stop();
		}

		/// <summary>
		/// Returns one trimmed string per line of the categories file, or null if the file is
		/// missing or cannot be opened. If reading fails partway, the lines read so far are still
		/// returned.
		/// </summary>
		protected string[] getCategories() 
		{
			string catFile = NordaLinConfig.CategoriesFileName;
			if(File.Exists(catFile)) 
			{
				StreamReader sr = null;
				try
				{
					sr = File.OpenText(catFile);
				}
				catch(Exception)
				{
					return null;
				}
				if(sr == null) 
					return null;
				ArrayList tmpList = new ArrayList();
				String tmp;
				try 
				{
					while(sr.EndOfStream==false) 
					{
						tmp = sr.ReadLine();

						if(tmp!=null)
							tmp = tmp.Trim();
						tmpList.Add(tmp);
					}//while
				}
				catch(Exception e) 
				{
					Console.WriteLine("getCategories:Caught Reading Categories Excp is "+e);
				}
				try 
				{
					sr.Close();
				}
				catch(Exception e) 
				{
					Console.WriteLine("getCategories:Caught Closing "+e);
				}

				string [] res = new string[tmpList.Count];
				for(int i =0 ; i < res.Length; i++)
				{
					res[i] = tmpList[i].ToString();
				}
				return res;
			}
			return null;
		}




		protected void fillListWith(string category)
		{
			fillListWith( category, "");
		}

		/// <summary>
		/// Shows the names stored for a category and selects the one equal to selectedValue, if
		/// any; the comparison of category is case-insensitive. Example: "genre" sets q to "Genre",
		/// and the else branch builds "select Name from … order by Name" with the normalized table
		/// name. Only "album" reads distinct values from the File table instead.
		/// </summary>
		protected void fillListWith(string category, string selectedValue)
		{
			list.Items.Clear();
			// A lookup still running would otherwise overwrite this list with files.
			if(valGetter != null )
				valGetter.Stop();

			string q="";
			if(
				category.ToUpper().Equals("ARTIST"))
				q="Artist";
			if(
				category.ToUpper().Equals("GENRE"))
				q="Genre";
			if(
				category.ToUpper().Equals("MOVIE"))
				q="Movie_Category";
			if(
				category.ToUpper().Equals("VIDEO"))
				q="Video_Category";
			if(
				category.ToUpper().Equals("ALBUM"))
				q="select distinct "+DBUtils.normalize(category)+" from File order by Album";
			else
				q="select Name from "+DBUtils.normalize(q)+" order by Name";

			ArrayList dbresult = DBUtils.executeQuery(NordaLinConfig.DatabaseFileName,q);

			if(dbresult.Count > 0) {
				IEnumerator dbitems = dbresult.GetEnumerator();
				while( dbitems.MoveNext() ) {
					list.Items.Add(dbitems.Current);
				}
			}
			
			// If several rows match selectedValue, the last one stays selected; with the default
			// "" usually none is selected.
			if(list.Items.Count > 0) 
			{
				IEnumerator items = list.Items.GetEnumerator();
				int index = 0;
				while(items.MoveNext()) 
				{
					if(items.Current.Equals(selectedValue))
						list.SelectedIndex = index;
					index++;
				}
			}

		}


		

		private delegate void ListFocusCallBack();
		/// <summary>
		/// May be called from a worker thread, so it re-calls itself on the list's thread. It only
		/// focuses a visible list.
		/// </summary>
		private void FocusList() {
			if ( list.InvokeRequired ) {
				ListFocusCallBack cb = new ListFocusCallBack(FocusList);
				list.Invoke(cb);
			} else {
				if(list.Visible)
					list.Focus();
			}
		}


		/// <summary>
		/// Stops add-all on a cleared playlist so it does not go on refilling it.
		/// </summary>
		protected void playlistChangeHandler(PlaylistEventArgs plev)
		{
			if(plev.Type == PlaylistEvent.Cleared )
				if(listAdder != null)
					listAdder.Stop();
		}






		// Handler if any Item is Selected
		//
		protected void doListItemSelected() 
		{
			Console.WriteLine(list.SelectedItem);

			// In the entries view, opening an item starts the file lookup for it. In the files
			// view, row 0 ("..") goes back and any other row is sampled. Example: row 3 plays
			// fileNameHolder[2].
			if(showingEntries) 
			{
				object valObj = list.SelectedItem;
				if(valObj != null )
				{
					// Set before the lookup thread starts, so the handlers already treat the list
					// as the files view while it loads.
					showingEntries = false;
					string val = valObj.ToString();
					fillListWithValuesInThread(val, Category);
				}
			}
			else 
			{
				if(list.SelectedIndex==0)
				{
					doListParent();
					showingEntries = true;
				}
				else {
					int sel = list.SelectedIndex;
					if(sel > 0 && sel <= fileNameHolder.Count)
					{
						engine.Sample(fileNameHolder[sel-1].ToString());
					}
				}
			}
		}//doListItemSelected



		/// <summary>
		/// Value is recorded here so doListParent can reselect this entry later.
		/// </summary>
		private void fillListWithValuesInThread(string val, string cat)
		{
			if(valGetter != null)
				valGetter.Stop();
			Value = val;
			valGetter = new ValueGetter(this, val, cat);
			valGetter.Start();
		}


		private delegate void ListFillCallBack(string val, string cat);
		private void fillListWithValues(string val, string cat)
		{
			// Called from the ValueGetter thread, so the list and fileNameHolder are filled on the
			// thread that owns the list. fileNameHolder is replaced, not cleared, so a running
			// add-all keeps the files it started with.
			if ( list.InvokeRequired ) {
				list.Invoke(new ListFillCallBack(fillListWithValues), new object[] { val, cat });
				return;
			}
			list.Items.Clear();
			fileNameHolder = new ArrayList();
			list.Items.Add("..");
			string q = "";
			// Names are compared upper-cased on both sides for artist, genre and album. For video
			// and movie the category text itself names the tables: "movie" queries the tables
			// movie and movie_category.
			if(cat.ToUpper().Equals("ARTIST"))
				q="select path from File,File_Artist,Artist where upper(Artist.Name) ='"+DBUtils.normalize(val.ToUpper())+"' and File_Artist.File_ID = File.File_ID and Artist.Artist_ID = File_Artist.Artist_ID";
			else if(cat.ToUpper().Equals("GENRE"))
				q="select path from File,File_Genre,Genre where upper(Genre.Name) ='"+DBUtils.normalize(val.ToUpper())+"' and File_Genre.File_ID = File.File_ID and Genre.Genre_ID = File_Genre.Genre_ID";
			else if(cat.ToUpper().Equals("ALBUM"))
				q="select path from file where upper(album) ='"+DBUtils.normalize(val.ToUpper())+"'";
			else if(cat.ToUpper().Equals("VIDEO") || cat.ToUpper().Equals("MOVIE")) 
			{
				q="select path from "+cat+","+cat+"_category where "+cat+"_category.Name ='"+DBUtils.normalize(val)+"' and "+cat+"_category.Category_ID = "+cat+".Category_ID";
			}
			if(q.Length!=0) 
			{
				ArrayList result = DBUtils.executeQuery(NordaLinConfig.DatabaseFileName,q);
				// The joins can return the same path more than once, for example when two artist
				// names differ only in case; each path is kept once.
				result = removeDuplicates(result);
				if(result.Count > 0) 
				{
					IEnumerator items = result.GetEnumerator();
					while(items.MoveNext()) 
						fileNameHolder.Add(items.Current);
				}
				if(fileNameHolder.Count > 0 ) 
				{
					for(int i =0 ; i < fileNameHolder.Count; i++) 
						list.Items.Add(getEntryName(fileNameHolder[i].ToString()));
					// Selects the first file; row 0 is "..".
					if(list.Items.Count > 1)
						list.SelectedIndex = 1;
				}
			}

		}//fillListWithValues

		/// <summary>
		/// Keeps the first occurrence of each item in its original order, comparing with Equals.
		/// </summary>
		private ArrayList removeDuplicates(ArrayList list)
		{
			ArrayList ret = new ArrayList();

			for(int i=0;i<list.Count;i++)
				if(!ret.Contains(list[i]))
					ret.Add(list[i]);

			return ret;
		}
	



		private void handleCategoryCancel()
		{
			list.Focus();
		}


		// Handler if some Category was Selected
		//
		private void handleCategorySelection(string category)
		{
			Category = category;
			if(!showingEntries)
				showingEntries = true;
			fillListWith(Category);
			list.Focus();
		}





		/// <summary>
		/// index is a list row, so the path is fileNameHolder[index-1]. With andPlay, a failure to
		/// play shows a message and returns even when showMsg is false. Otherwise a negative id
		/// from the playlist counts as failure. Messages show the displayed name, not the path.
		/// </summary>
		private void doAddToPlaylist(int index, bool showMsg, bool andPlay) 
		{
			int ret =-1;
			string fname = fileNameHolder[index-1].ToString();
			if(andPlay) {
				bool played = engine.AddAndPlay(fname);
				if(played)
					ret = engine.getPlaylist().getPlayID();
				else {
					disp.setInfo("Cannot Play "+fname, 0);
					return;
				}
			}
			else {
				ret = engine.getPlaylist().Add(fname);
			}

			if(showMsg) 
			{
				if( ret >= 0)
					disp.setInfo("Added "+list.SelectedItem, 0);
				else 
					disp.setInfo("Cannot Add "+list.SelectedItem, 0);
			}
		}//doAddToPlaylist





		protected void backHandler(object sender,System.EventArgs ev) 
		{
			mf.showMainPanel();
		}

		private void doAddAll(Object sender, EventArgs ev)
		{
			doAddAllInThread();
		}

		private void doAddAllInThread() {
			if(listAdder!=null)
				listAdder.Stop();
			listAdder = new ListAdder(this);
			listAdder.Start();
		}

		/// <summary>
		/// Runs on the ListAdder thread. It reports success if the playlist grew at all and failure
		/// only if the count did not change.
		/// </summary>
		private void addAllToPlaylist()
		{
			if(!showingEntries)
			{
				// The files shown when the run starts, even if the user goes back or opens another
				// entry meanwhile.
				ArrayList files = fileNameHolder;
				// More than one row means at least one file besides "..".
				if(list.Items.Count > 1) 
				{
					int count1 = engine.getPlaylist().Count();
					int i = 0;
					for(;i < files.Count;i++)
					{
						engine.getPlaylist().Add(files[i].ToString());
					}
					int count2 = engine.getPlaylist().Count();

					if(count2 > count1) 
						disp.setInfo("Added "+Category, 0);

					if(count2 == count1)
						disp.setInfo("Cannot Add "+Category, 0);
				}
			}
			FocusList();
		}



		// --------------------------------------------------------------------
		// Button Event handlers
		// --------------------------------------------------------------------

		// Handles Change Button selection
		// 
		private void changeBtnHandler(object s, System.EventArgs ev)
		{
			// Opens the options dialog listing the categories; OK with a selection switches to
			// that category's entries.
			DialogResult res = optionForm.ShowOptions(categories, mf, 0);
			if(res == DialogResult.OK) {
				object sel = optionForm.SelectedItem();
				if(sel != null) 
					handleCategorySelection(sel.ToString());
			}
			if(res == DialogResult.Cancel)
				handleCategoryCancel();
			list.Focus();
		}

		

		private void AddToPlaylistHandler(object sender, System.EventArgs ev)
		{
			if(!showingEntries)
			{
				if(list.SelectedIndex > 0 ) 
				{
					int sel = list.SelectedIndex;
					// Row 0 is "..", and the upper bound keeps the row inside fileNameHolder if
					// the list and the paths differ.
					if(sel > 0 && sel <= fileNameHolder.Count)
					{
						doAddToPlaylist(sel, true, false);
					}
				}
			}
			list.Focus();
		}

		private void AddAndPlayHandler(object sender, EventArgs ev)
		{
			if(!showingEntries)
			{
				if(list.SelectedIndex > 0 ) 
				{
					int sel = list.SelectedIndex;
					if(sel > 0 && sel <= fileNameHolder.Count)
					{
						doAddToPlaylist(sel, true, true);
					}
				}
			}
			list.Focus();
		}


		/// <summary>
		/// List MouseUp should take you up one directory or
		/// add the selected to playlist
		/// </summary>
		protected void doListMouseUp(object sender, System.Windows.Forms.MouseEventArgs mev)
		{
			// Other buttons, including left, do nothing here; opening an item takes a double
			// click.
			if(mev.Button==MouseButtons.Right) 
				doListParent();
			else 
				if(mev.Button == MouseButtons.Middle )
					checkAndAddToPlaylist();
		}

		protected void doListMouseDbl(object sender, System.Windows.Forms.MouseEventArgs mev)
		{
			doListItemSelected();
		}


		//
		// Key handlers
		// 
		protected void doListKeyUp1(object sender, System.Windows.Forms.KeyEventArgs kev)
		{
			if(!kev.Control && !kev.Alt && !kev.Shift)
				if(kev.KeyCode==Keys.Return) {
					doListItemSelected();
				}
				else if(!kev.Control && !kev.Shift &&!kev.Alt)
					if(kev.KeyCode == Keys.Escape || kev.KeyCode==Keys.Back ) 
					{
						doListParent();
					}
					else if(NordaLinKeysConfig.isInsertKey(kev)) 
					{
						if(!showingEntries)
						{
							if(list.SelectedIndex > 0 ) 
							{
								int sel = list.SelectedIndex;
								if(sel > 0 && sel <= fileNameHolder.Count)
								{
									doAddToPlaylist(sel, true, false);
								}
							}
						}
					}
		}



		private void checkAndAddToPlaylist()
		{
			if(!showingEntries)
			{
				if(list.SelectedIndex > 0 ) 
				{
					int sel = list.SelectedIndex;
					if(sel > 0 && sel <= fileNameHolder.Count)
					{
						doAddToPlaylist(sel, true, false);
					}
				}
			}
		}




		/// <summary>
		/// The insert key is checked first. Return opens the item, and Escape or Backspace goes
		/// back, each only without Control, Alt or Shift.
		/// </summary>
		protected void doListKeyUp(object sender, System.Windows.Forms.KeyEventArgs kev)
		{
			if(NordaLinKeysConfig.isInsertKey(kev)) {
				checkAndAddToPlaylist();
			}
			else if(kev.KeyCode == Keys.Return&& !kev.Control && !kev.Alt && !kev.Shift) {
				doListItemSelected();
			}
			else if(!kev.Control && !kev.Shift &&!kev.Alt)
				if(kev.KeyCode == Keys.Escape || kev.KeyCode==Keys.Back) 
				{
					doListParent();
				}
		}


		
		/// <summary>
		/// Only acts in the files view; it refills the entries on the calling thread and reselects
		/// the entry that was open.
		/// </summary>
		protected void doListParent()
		{
			if(!showingEntries) {
				list.Items.Clear();
				fillListWith(Category, Value);
				showingEntries = true;
			}
		}

		/// <summary>
		/// Prefers the tag text; otherwise it uses the file name between the last backslash and the
		/// last dot. Example: "C:\Music\song.mp3" gives lastInd 8 and extInd 13, so Substring(9, 4)
		/// is "song". With no dot after the last backslash the length is negative, the exception is
		/// caught, and the tag result is returned unchanged.
		/// </summary>
		protected string getEntryName( string fname)
		{
			string name = extractTags(fname);
			if(name == null || name.Trim().Length==0)
			{
				int lastInd = fname.LastIndexOf('\\');
				int extInd = fname.LastIndexOf('.');
				try
				{
					name = fname.Substring(lastInd+1,extInd-lastInd-1);
				} catch(Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
			return name;
		}


		/// <summary>
		/// Extracts Title and Artists from supplied
		/// filename's tags
		/// </summary>
		protected string extractTags(string fname)
		{
			// Stays null when there is neither a title nor any artists; concatenating onto null
			// just gives the appended text.
			string ret = null;

			string title = MediaEngineHelper.getTitle(fname);
			if(title!=null)
				ret += title;

			// extract artists
			string[] artists = MediaEngineHelper.getArtists(fname);
			if(artists!= null && artists.Length > 0) 
			{
				string at="";
				for(int i=0;i<artists.Length;i++)
				{
					at+=artists[i];
					if(i != artists.Length-1 )
						at+=", ";
				}
				// Example: title "Song" with artists "A" and "B" gives "Song - A, B"; with no
				// title it gives "A, B".
				if(ret==null||ret.Trim().Length==0)
					ret+=at;
				else if(at != null && at.Trim().Length != 0 )
					ret+=" - "+at;
			}
			return ret;
		}//extractTags

		public void doWork()
		{
			list.Focus();
		}




		/// <summary>
		/// Runs one file lookup on its own thread, then focuses the list. Each entry the user opens
		/// creates a new instance.
		/// </summary>
		private class ValueGetter
		{
			private Thread th;
			private string val;
			private string cat;
			NordaLinPanel panel;

			public ValueGetter(NordaLinPanel panel, string val, string category)
			{
				this.panel = panel;
				this.val = val;
				this.cat = category;
				th = new Thread( new ThreadStart(thMethod));
			}

			private void thMethod()
			{
				panel.fillListWithValues(val, cat);
				panel.FocusList();
			}

			public void Start()
			{
				th.Start();
			}

			/// <summary>
			/// Aborts the thread only if it is still running; a finished or unstarted thread is
			/// left alone.
			/// </summary>
			public void Stop()
			{
				if(th != null)
					if(th.IsAlive)
						th.Abort();
			}

			public bool IsAlive()
			{
				if(th != null)
					return th.IsAlive;
				return false;
			}
		}





		/// <summary>
		/// Runs one add-all on its own thread; a new one is created for each Add All press.
		/// </summary>
		private class ListAdder
		{
			private NordaLinPanel panel;
			private Thread th;
			
			public ListAdder(NordaLinPanel panel) 
			{
				this.panel = panel;
				th = new Thread(new ThreadStart(thMethod));
			}
			
			private void thMethod()
			{
				panel.addAllToPlaylist();
			}

			public void Start()
			{
				th.Start();
			}

			public void Stop()
			{
				if(th != null)
					if(th.IsAlive)
						th.Abort();
			}
		}
	}
}
