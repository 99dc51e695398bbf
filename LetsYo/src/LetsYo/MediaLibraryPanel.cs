/*
 * Browses a media database by category, opens one entry to list its files, and sends files to the
 * engine's playlist or plays one. Choosing a category fills the list with that category's entries
 * on the UI thread. Opening an entry starts a ValueGetter thread that queries file paths, keeps
 * them in fileNameHolder and marshals the list fill back to the list's thread, so list row i maps
 * to fileNameHolder[i - 1] behind the ".." row. Add All runs on a ListAdder thread, and clearing
 * the playlist aborts it. Key and mouse events on the list lead to doListItemSelected,
 * doListParent or checkAndAddToPlaylist.
 */
#region Using Derivates
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
#endregion

using LetsYoMedia;
using LetsYoControls;

namespace LetsYo
{
    /// <summary>
    /// Library browser with two list modes, tracked by showingEntries: the entries of one
    /// category, or the files of one entry headed by a ".." row at index 0.
    /// </summary>
    public class MediaLibraryPanel
    {
        protected MainForm mainForm;
        protected DebugWindow debugWin;

        protected LetsYoMedia.MediaEngine engine;

        public DisplayPanel disp;

        protected YoList list = new YoList();

        private YoButton back   = new YoButton("Back", "Go Back To Home");
        private YoButton change = new YoButton("Change", "Select Artist, Genre, Album, Video");
        private YoButton addAll = new YoButton("Add All", "Add All To Playlist");
        private YoButton addToPlaylist = new YoButton("Add To Playlist", "Add Selected Item to Playlist");
        private YoButton addAndPlay    = new YoButton("Add And Play", "Add Selected Item & Play");
        private YoButton updateLib = new YoButton("Update", "Update Media Library");


        /// <summary>
        /// Category is the category now shown and is used in every query and message; Value is the
        /// entry last opened, which doListParent selects again on the way back.
        /// </summary>
        protected string Category;
        protected string Value;
        /// <summary>
        /// Lines of the categories file, or null when the file is missing or cannot be opened;
        /// passed to the options dialog.
        /// </summary>
        protected string[] categories;
        protected OptionsForm optionForm;

        /// <summary>
        /// At most one of each is kept; starting a new one first aborts the previous one through
        /// Stop.
        /// </summary>
        private ValueGetter valGetter;
        private ListAdder listAdder;

        /// <summary>
        /// True while the list shows a category's entries; false while it shows one entry's files
        /// under "..".
        /// </summary>
        protected bool showingEntries = true;

        /// <summary>
        /// Full paths for the file rows: list row i, for i of 1 or more, is fileNameHolder[i - 1].
        /// </summary>
        protected System.Collections.ArrayList fileNameHolder = new System.Collections.ArrayList();
        /// <summary>
        /// Subscribes to the playlist and reads the categories before building the display. The
        /// list stays empty until a category is picked through Change.
        /// </summary>
        public MediaLibraryPanel(MainForm mf, DebugWindow debugWin, LetsYoMedia.MediaEngine engine)
        {
            this.mainForm = mf;
            this.debugWin = debugWin;

            this.engine = engine;
            // Lets a playlist clear abort a running Add All; cleanUp removes it.
            this.engine.getPlaylist().PlaylistChanged += this.playlistChangeHandler;

            // Read once here, so changes to the categories file need a new panel.
            this.categories = getCategories();

            this.optionForm = new OptionsForm();

            this.disp = new DisplayPanel("Media Library", list, this.mainForm, this.engine, LetsYoConfig.MediaLibraryPanelImage);

            this.list.KeyUp += this.doListKeyUp;
            this.list.MouseDoubleClick += doListMouseDbl;
            this.list.MouseUp += doListMouseUp;

            back.Selection += this.backHandler;
            change.Selection += this.changeBtnHandler;
            addAll.Selection += this.doAddAll;
            addToPlaylist.Selection += this.AddToPlaylistHandler;
            addAndPlay.Selection += this.AddAndPlayHandler;
            // Update only hands off to the main form.
            updateLib.Selection += delegate(object c, EventArgs e) { mainForm.UpdateMediaLibrary(); };

            this.disp.addButton(back);
            this.disp.addButton(updateLib);
            this.disp.addButton(addAll);
            this.disp.addButton(addToPlaylist);
            this.disp.addButton(change);

            this.disp.setInfo("Select Your Media...", InfoType.SCROLL);            
        }
        /// <summary>
        /// Stops both background workers and leaves the playlist's events. Call this before the
        /// panel is discarded.
        /// </summary>
        public void cleanUp()
        {
            if (valGetter != null) valGetter.Stop();
            if (listAdder != null) listAdder.Stop();
            this.engine.getPlaylist().PlaylistChanged -= this.playlistChangeHandler;
        }
        protected string[] getCategories()
        {
            // Returns every line trimmed, blank ones included. Returns null when the file is
            // missing or cannot be opened; if reading fails midway, the error is logged and the
            // lines read so far are returned.
            string catFile = LetsYoConfig.CategoriesFileName;

            if (System.IO.File.Exists(catFile))
            {
                System.IO.StreamReader sr = null;
                try
                {
                    sr = System.IO.File.OpenText(catFile);
                }
                catch (System.Exception)
                {
                    return null;
                }
                if (sr == null) return null;

                System.Collections.ArrayList lines = new System.Collections.ArrayList();

                string line;

                try
                {
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (line != null) line = line.Trim();
                        lines.Add(line);
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("getCategories:Caught Reading Categories Excp is " + ex);
                }

                try
                {
                    sr.Close();
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("getCategories:Caught Closing " + ex);                
                }

                string[] result = new string[lines.Count];

                for (int i = 0; i < result.Length; i++) result[i] = lines[i].ToString();

                return result;
            }

            return null;
        }
        /// <summary>
        /// Matches the category name case-insensitively. ALBUM lists the distinct album values in
        /// File, RATING gives a fixed list, and the other names read Name from their own table,
        /// sorted case-insensitively.
        /// </summary>
        private System.Collections.ArrayList getEntriesForCategory(string category)
        {
            System.Collections.ArrayList al = new System.Collections.ArrayList();

            string q = "";
            string tbl = "";

            if (category.ToUpper().Equals("ARTIST")) tbl = "Artist";
            if (category.ToUpper().Equals("GENRE")) tbl = "Genre";
            if (category.ToUpper().Equals("MOVIE")) tbl = "Movie_Category";
            if (category.ToUpper().Equals("VIDEO")) tbl = "Video_Category";

            if (category.ToUpper().Equals("ALBUM"))
                q = "select distinct " + DBUtils.normalize(category) + " from File order by lower(Album)";
            else if (category.ToUpper().Equals("RATING"))
            {
                // Fixed labels; queryForRating turns each back into a condition, for example "4
                // And Above" into Rating >= 4.
                al.Add("5");
                al.Add("4.5");
                al.Add("4 And Above");
                al.Add("4");
                al.Add("3.5");
                al.Add("3 And Above");
                al.Add("3");
                al.Add("2");
                al.Add("1");
                al.Add("0");
            }
            else
                q = "select Name from " + DBUtils.normalize(tbl) + " order by lower (Name)";

            // Only RATING leaves q empty, so its fixed list is returned without a query.
            if (q != null && q.Trim().Length != 0)
                al = DBUtils.executeQuery(LetsYoConfig.DatabaseFileName, q);

            return al;
        }
        protected void fillListWith(string category)
        {
            fillListWith(category, "");
        }
        /// <summary>
        /// Rebuilds the entry list. The file lookup is stopped first so a late ValueGetter fill
        /// cannot replace these entries.
        /// </summary>
        protected void fillListWith(string category, string selectedValue)
        {
            list.Items.Clear();
            if (valGetter != null) valGetter.Stop();

            System.Collections.ArrayList result = getEntriesForCategory(category);

            if (result.Count > 0)
            {
                System.Collections.IEnumerator it = result.GetEnumerator();

                int idx = 0;
                bool match = false;

                while (it.MoveNext())
                {
                    this.list.Items.Add(it.Current);
                    // The match is exact and case-sensitive, and with duplicates the last one
                    // wins. An empty or null selectedValue never matches, so row 0 is selected; an
                    // empty result leaves nothing selected.
                    if (selectedValue != null && selectedValue.Trim().Length > 0 && it.Current.ToString().Equals(selectedValue))
                    {
                        list.SelectedIndex = idx;
                        match = true;
                    }
                    idx++;
                }

                if (!match) this.list.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Only Cleared matters: it aborts a running Add All. Other playlist events are ignored.
        /// </summary>
        protected void playlistChangeHandler(LetsYoMedia.PlaylistEventArgs plev)
        {
            if (plev.Type == LetsYoMedia.PlaylistEvent.Cleared)
            {
                if (listAdder != null) listAdder.Stop();
            }
        }
        /// <summary>
        /// Does something only in file view: it refills the entries of the current Category and
        /// selects the entry just left.
        /// </summary>
        protected void doListParent()
        {
            if (!showingEntries)
            {
                list.Items.Clear();
                fillListWith(this.Category, this.Value);
                showingEntries = true;
            }
        }
        /// <summary>
        /// In entry view, opens the selected entry on a worker thread. In file view, row 0 goes
        /// back up and any other row plays its file.
        /// </summary>
        protected void doListItemSelected()
        {
            if (showingEntries)
            {
                object ent = list.SelectedItem;

                if (ent != null)
                {
                    // Switched at once, although the file rows arrive later from ValueGetter.
                    showingEntries = false;
                    string val = ent.ToString();
                    fillListWithValuesInThread(val, this.Category);
                }
            }
            else
            {
                if (list.SelectedIndex == 0)
                {
                    doListParent();

                    showingEntries = true;
                }
                else
                {
                    int idx = list.SelectedIndex;

                    // Row 3, for example, plays fileNameHolder[2].
                    if (idx > 0 && idx <= fileNameHolder.Count)
                    {
                        string fn = fileNameHolder[idx - 1].ToString();
                        mainForm.setInfo("Play " + MediaEngine.extractOnlyFileName(fn), InfoType.INFO);
                        attemptPlayback(fn);
                        disp.setInfo("Play " + MediaEngine.extractOnlyFileName(fn), InfoType.INFO);
                    }
                }
            }
        }
        /// <summary>
        /// A non-zero saved location makes it ask whether to resume. Yes starts 2 units before the
        /// saved location, so 10 gives Sample(file, 8); a saved value whose result is 0 or less (1,
        /// 2, or a negative one) starts from the beginning, as does No. mainForm.TopMost is false
        /// again when this returns.
        /// </summary>
        protected void attemptPlayback(string fileName)
        {
            int resumeLoc = mainForm.GetResumeLocation(fileName);

            bool doPlay = false;

            if (resumeLoc != 0)
            {
                DialogResult sel = LetsYoDialog.ShowYesNoDialog("Resume file from Last Saved Location", mainForm.defaultYoLabel(), this.back);
                mainForm.TopMost = true;

                if (sel == DialogResult.Yes)
                {
                    resumeLoc -= 2;
                    if (resumeLoc > 0) doPlay = engine.Sample(fileName, resumeLoc);
                    else doPlay = engine.Sample(fileName);
                }
                else
                    doPlay = engine.Sample(fileName);
            }
            else doPlay = engine.Sample(fileName);

            mainForm.TopMost = false;
        }
        /// <summary>
        /// Aborts an earlier lookup so that only the latest entry's files reach the list, and
        /// records the entry in Value for the way back.
        /// </summary>
        private void fillListWithValuesInThread(string val, string cat)
        {
            if (this.valGetter != null) valGetter.Stop();

            this.Value = val;
            this.valGetter = new ValueGetter(this, val, cat);
            this.valGetter.Start();
        }
        private void fillListWithValues1(string val, string cat)
        {
            this.list.Items.Clear();
            this.fileNameHolder.Clear();

            list.Items.Add("..");            

            string q = "";
            if      (cat.ToUpper().Equals("ARTIST")) q = "select path from File,File_Artist,Artist where upper(Artist.Name) ='" + DBUtils.normalize(val.ToUpper()) + "' and File_Artist.File_ID = File.File_ID and Artist.Artist_ID = File_Artist.Artist_ID";
            else if (cat.ToUpper().Equals("GENRE")) q = "select path from File,File_Genre,Genre where upper(Genre.Name) ='" + DBUtils.normalize(val.ToUpper()) + "' and File_Genre.File_ID = File.File_ID and Genre.Genre_ID = File_Genre.Genre_ID";
            else if (cat.ToUpper().Equals("ALBUM"))  q = "select path from file where upper(album) ='" + DBUtils.normalize(val.ToUpper()) + "'";
            else if (cat.ToUpper().Equals("VIDEO") || cat.ToUpper().Equals("MOVIE"))   q = "select path from " + cat + "," + cat + "_category where " + cat + "_category.Name ='" + DBUtils.normalize(val) + "' and " + cat + "_category.Category_ID = " + cat + ".Category_ID";

            if (q.Trim().Length != 0)
            {
                System.Collections.ArrayList al = DBUtils.executeQuery(LetsYoConfig.DatabaseFileName, q);

                if (al.Count > 0)
                {
                    System.Collections.IEnumerator it = al.GetEnumerator();
                    while (it.MoveNext()) this.fileNameHolder.Add(it.Current);
                }

                if (fileNameHolder.Count > 0)
                {
                    for (int i = 0; i < fileNameHolder.Count; i++) list.Items.Add(getEntryName(fileNameHolder[i].ToString()));

                    if (list.Items.Count > 1) list.SelectedIndex = 1;
                }
            }
        }
        /// <summary>
        /// Returns the file paths for one entry. VIDEO and MOVIE use cat as given in the table
        /// names, and RATING goes through queryForRating. An unknown category leaves q empty and
        /// returns an empty list without a query.
        /// </summary>
        private System.Collections.ArrayList getValues(string val, string cat)
        {
            string q = "";

            if (cat.ToUpper().Equals("ARTIST")) q = "select path from File,File_Artist,Artist where upper(Artist.Name) ='" + DBUtils.normalize(val.ToUpper()) + "' and File_Artist.File_ID = File.File_ID and Artist.Artist_ID = File_Artist.Artist_ID";
            else if (cat.ToUpper().Equals("GENRE")) q = "select path from File,File_Genre,Genre where upper(Genre.Name) ='" + DBUtils.normalize(val.ToUpper()) + "' and File_Genre.File_ID = File.File_ID and Genre.Genre_ID = File_Genre.Genre_ID";
            else if (cat.ToUpper().Equals("ALBUM")) q = "select path from file where upper(album) ='" + DBUtils.normalize(val.ToUpper()) + "'";
            else if (cat.ToUpper().Equals("VIDEO") || cat.ToUpper().Equals("MOVIE")) q = "select path from " + cat + "," + cat + "_category where " + cat + "_category.Name ='" + DBUtils.normalize(val) + "' and " + cat + "_category.Category_ID = " + cat + ".Category_ID";
            else if (cat.ToUpper().Equals("RATING"))
            {
                q = queryForRating(val);
            }

            System.Collections.ArrayList al = new System.Collections.ArrayList();
            if (q.Length != 0) al = DBUtils.executeQuery(LetsYoConfig.DatabaseFileName, q);

            return al;
        }
        /// <summary>
        /// The order of checks matters: "4.5" and "3.5" are tested before "5", "4" and "3", which
        /// Contains would also find in them. "And Above", "+" or "&gt;=" switches 4 and 3 to &gt;=;
        /// for example "3 And Above" gives "select File.Path from File where File.Rating &gt;= 3".
        /// "0" matches no branch and keeps Rating = 0.
        /// </summary>
        private string queryForRating(string val)
        {
            double rat = 0.0;
            string opr = "=";

            string query;

            if (val.Contains("4.5"))
                rat = 4.5;
            else if (val.Contains("3.5"))
                rat = 3.5;
            else if (val.Contains("5"))
                rat = 5;
            else if (val.Contains("4"))
            {
                rat = 4.0;
                if (val.ToUpper().Contains("ABOVE") || val.Contains("+") || val.Contains(">="))
                    opr = ">=";
            }
            else if (val.Contains("3"))
            {
                rat = 3.0;
                if (val.ToUpper().Contains("ABOVE") || val.Contains("+") || val.Contains(">="))
                    opr = ">=";
            }
            else if (val.Contains("2"))
                rat = 2;
            else if (val.Contains("1"))
                rat = 1;

            query = "select File.Path from File where File.Rating " + opr + " " + rat;

            System.Console.WriteLine(query);

            return query;
        }
        private delegate void ListFillCallBack(System.Collections.ArrayList result);

        /// <summary>
        /// Row 0 is always "..". When there are files, the first file (row 1) is selected; with no
        /// files, only ".." remains. Called from the ValueGetter thread, so the fill is marshalled
        /// onto the list's UI thread. fileNameHolder is replaced, not cleared, so a running
        /// add-all keeps the files it started with.
        /// </summary>
        private void fillListWithValues(System.Collections.ArrayList result)
        {
            if (list.InvokeRequired)
            {
                // Invoke blocks the worker until the UI thread has run this same method with the
                // result.
                list.Invoke(new ListFillCallBack(fillListWithValues), result);
                return;
            }
            this.list.Items.Clear();
            this.fileNameHolder = new System.Collections.ArrayList();

            list.Items.Add("..");

            if (result.Count > 0)
            {
                System.Collections.IEnumerator it = result.GetEnumerator();
                while (it.MoveNext()) this.fileNameHolder.Add(it.Current);
            }

            if (fileNameHolder.Count > 0)
            {
                for (int i = 0; i < fileNameHolder.Count; i++) list.Items.Add(getEntryName(fileNameHolder[i].ToString()));
                if (list.Items.Count > 1) list.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// Runs on the ValueGetter thread: the query happens off the UI thread, and only the list
        /// fill is marshalled.
        /// </summary>
        private void fillListWithValues(string val, string cat)
        {
            System.Collections.ArrayList al = getValues(val, cat);
            fillListWithValues(al);
            disp.setInfo(cat + ", " + val, InfoType.INFO);
        }
        /// <summary>
        /// Cancelling the category dialog only returns focus to the list.
        /// </summary>
        private void handleCategoryCancel()
        {
            list.Focus();
        }

        private delegate void ListFocusCallBack();

        /// <summary>
        /// Can be called from worker threads; the call is marshalled to the list's thread, and
        /// focus is given only if the list is visible.
        /// </summary>
        private void FocusList()
        {
            if (list.InvokeRequired)
            {
                ListFocusCallBack d = new ListFocusCallBack(FocusList);
                list.Invoke(d);
            }
            else
            {
                if (list.Visible)
                    list.Focus();
            }
        }

        /// <summary>
        /// Always returns to entry view for the new category; no value is passed, so row 0 is
        /// selected.
        /// </summary>
        private void handleCategorySelection(string category)
        {
            this.Category = category;

            if (!showingEntries) showingEntries = true;
            this.fillListWith(Category);

            list.Focus();
        }
        /// <summary>
        /// index is a list row, so the file is fileNameHolder[index - 1]. If AddAndPlay fails, the
        /// message goes to disp and the method returns early. Otherwise a negative playlist ID
        /// counts as failure, and the message names the row's shown text, not the path.
        /// </summary>
        private void doAddToPlaylist(int index, bool showMsg, bool andPlay)
        {
            int pID = -1;
            string fname = fileNameHolder[index - 1].ToString();
            if (andPlay)
            {
                bool ok = engine.AddAndPlay(fname);
                if (ok)
                    pID = engine.getPlaylist().getPlayID();
                else
                {
                    disp.setInfo("Cannot Play " + fname, InfoType.INFO);
                    return;
                }
            }
            else
            {
                pID = engine.getPlaylist().Add(fname);
            }

            if (showMsg)
            {
                if (pID >= 0)
                    mainForm.setInfo("Added " + list.SelectedItem, InfoType.INFO);
                else
                    mainForm.setInfo("Cannot Add " + list.SelectedItem, InfoType.INFO);
            }
        }
        protected void backHandler(object sender, EventArgs ev)
        {
            mainForm.showMainPanel(this);
        }
        private void doAddAll(Object sender, EventArgs ev)
        {
            doAddAllInThread();
        }
        /// <summary>
        /// An earlier Add All is aborted before the new one starts, so two never run at once.
        /// </summary>
        private void doAddAllInThread()
        {
            if (listAdder != null) listAdder.Stop();

            listAdder = new ListAdder(this);
            listAdder.Start();
        }
        /// <summary>
        /// Runs on the ListAdder thread and acts only in file view, adding the files shown when it
        /// starts, even if the user goes back or opens another entry meanwhile. The
        /// playlist size is compared before and after to choose the message. If the size drops, for
        /// example because the playlist was cleared midway, no message is shown.
        /// </summary>
        private void addAllToPlaylist()
        {
            if (!showingEntries)
            {
                System.Collections.ArrayList files = fileNameHolder;
                // Skipped when only the ".." row is shown, that is when the entry had no files.
                if (list.Items.Count > 1)
                {
                    int countBefore = engine.getPlaylist().Count();

                    for (int i = 0; i < files.Count; i++)
                    {
                        engine.getPlaylist().Add(files[i].ToString());
                    }

                    int countAfter = engine.getPlaylist().Count();

                    if      (countAfter  > countBefore) mainForm.setInfo("Added "      + Category, InfoType.INFO);
                    else if (countAfter == countBefore) mainForm.setInfo("Cannot Add " + Category, InfoType.INFO);
                }
            }
            // Focus goes back to the list on every path, in entry view too.
            FocusList();
        }
        private void changeBtnHandler(object s, EventArgs ev)
        {
            // Opens the options dialog on the categories; OK with a selection switches category,
            // and Cancel only refocuses.
            DialogResult dres = optionForm.ShowOptions(this.categories, this.mainForm, 0);
            if (dres == DialogResult.OK)
            {
                object o = optionForm.SelectedItem();
                if (o != null)
                    this.handleCategorySelection(o.ToString());
            }
            if (dres == DialogResult.Cancel)
                this.handleCategoryCancel();

            list.Focus();
        }
        private void AddToPlaylistHandler(object sender, EventArgs ev)
        {
            checkAndAddToPlaylist();      
            list.Focus();
        }
        /// <summary>
        /// Acts only on a file row in file view; row 0 or entry view just refocuses the list.
        /// </summary>
        private void AddAndPlayHandler(object sender, EventArgs ev)
        {
            if (!showingEntries)
            {
                if (list.SelectedIndex > 0)
                {
                    int idx = list.SelectedIndex;
                    if (idx > 0 && idx <= fileNameHolder.Count)
                    {
                        doAddToPlaylist(idx, true, true);
                    }
                }

            }
            list.Focus();
        }
        protected void doListMouseUp(Object sender, MouseEventArgs mev)
        {
            // Right click goes up a level and middle click adds the selection. Left clicks are
            // left to the double-click handler.
            if (mev.Button == MouseButtons.Right)
            {
                doListParent();
            }
            else if (mev.Button == MouseButtons.Middle)
            {
                checkAndAddToPlaylist();
            }
        }
        protected void doListMouseDbl(Object sender, MouseEventArgs mev)
        {
            doListItemSelected();
        }
        protected void doListKeyUp(object sender, KeyEventArgs kev)
        {
            // LetsYoKeysConfig decides which keys count as insert. Enter with no modifier opens or
            // plays, and Escape or Backspace with no modifier goes up.
            if (LetsYoKeysConfig.isInsertKey(kev))
            {
                checkAndAddToPlaylist();
            }
            else if (kev.KeyCode == Keys.Return && !kev.Control && !kev.Alt && !kev.Shift) //Point of Selection
            {
                doListItemSelected();
            }
            else if (!kev.Control && !kev.Shift && !kev.Alt)
                if (kev.KeyCode == Keys.Escape || kev.KeyCode == Keys.Back)
                {
                    doListParent();
                }
        }
        /// <summary>
        /// In file view, adds the selected file; row 0 is ignored. In entry view, queries and adds
        /// every file of the selected entry on the calling thread, with no before-and-after count.
        /// In both cases it then moves the selection down one row, so repeated Insert presses add
        /// items in turn.
        /// </summary>
        private void checkAndAddToPlaylist()
        {
            int idx;
            if (!showingEntries)
            {
                if (list.SelectedIndex > 0)
                {
                    idx = list.SelectedIndex;
                    if (idx > 0 && idx <= fileNameHolder.Count)
                    {
                        doAddToPlaylist(idx, true, false);
                    }
                }
            }
            else if (list.SelectedItem != null)
            {
                string val = list.SelectedItem.ToString();
                System.Collections.ArrayList fileNames = getValues(val, Category);
                mainForm.setInfo("Adding " + Category + " " + val, InfoType.INFO);
                for (int i = 0; i < fileNames.Count; i++) engine.getPlaylist().Add(fileNames[i].ToString());
            }

            SelectNextItem();
        }
        private void SelectNextItem()
        {
            // Stays on the last row; with no selection (-1) nothing changes.
            int idx = list.SelectedIndex;
            if (idx >= 0 && idx < (list.Items.Count - 1)) list.SelectedIndex = idx + 1;
        }
        /// <summary>
        /// Uses tag text when there is any; otherwise the file name without folder or extension,
        /// e.g. "/music/a.mp3" ("C:\Music\a.mp3" on Windows) gives "a". A name with no dot makes
        /// Substring throw, and that exception is caught, leaving the tag result.
        /// </summary>
        protected string getEntryName(string fname)
        {
            string name = extractTags(fname);

            if (name == null || name.Trim().Length == 0)
            {
                int sepIndex = fname.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                int dotIndex = fname.LastIndexOf('.');
                try
                {
                    name = fname.Substring(sepIndex + 1, dotIndex - sepIndex - 1);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }

            return name;
        }
        /// <summary>
        /// Builds "Title - Artist1, Artist2" from the file's tags. With no usable title it gives
        /// the artists alone, and with no tags at all it returns null. For example, title "Song"
        /// with artists {"A", "B"} gives "Song - A, B".
        /// </summary>
        protected string extractTags(string fname)
        {
            string name = null;

            string title = LetsYoMedia.MediaEngineHelper.getTitle(fname);
            // C# concatenation treats null as empty, so name becomes the title.
            if (title != null) name += title;

            string[] artists = LetsYoMedia.MediaEngineHelper.getArtists(fname);

            if (artists != null && artists.Length != 0)
            {
                string art = "";

                for (int i = 0; i < artists.Length; i++)
                {
                    art += artists[i];
                    if (i != artists.Length - 1) art += ", ";
                }
                // With an empty or whitespace title, the artists are appended to it, so any
                // whitespace stays in front.
                if (name == null || name.Trim().Length == 0) name += art;
                else if (art != null && art.Trim().Length != 0) name += " - " + art;
            }

            return name;
        }
        /// <summary>
        /// Only gives the list keyboard focus.
        /// </summary>
        public void doWork()
        {
            list.Focus();
        }

        /// <summary>
        /// Runs addAllToPlaylist once on its own thread; each instance is started once.
        /// </summary>
        private class ListAdder
        {
            private System.Threading.Thread th;
            private MediaLibraryPanel panel;

            public ListAdder(MediaLibraryPanel panel)
            {
                this.panel = panel;
                th = new System.Threading.Thread(new System.Threading.ThreadStart(thMethod));
            }
            private void thMethod()
            {
                panel.addAllToPlaylist();
            }
            public void Start()
            {
                th.Start();
            }
            /// <summary>
            /// Does nothing if the thread was never started or has already finished.
            /// </summary>
            public void Stop()
            {
                if (th != null)
                    if (th.IsAlive) th.Abort();
            }
        }
        /// <summary>
        /// Carries the entry and category to a worker thread, which fills the list and then focuses
        /// it.
        /// </summary>
        private class ValueGetter
        {
            private System.Threading.Thread th;
            private string val;
            private string cat;

            private MediaLibraryPanel panel;

            public ValueGetter(MediaLibraryPanel panel, string val, string category)
            {
                this.panel = panel;
                this.val = val;
                this.cat = category;

                th = new System.Threading.Thread(new System.Threading.ThreadStart(thMethod));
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
            public void Stop()
            {
                if (th != null)
                    if (th.IsAlive) th.Abort();
            }
            public bool IsAlive()
            {
                if (th != null) return th.IsAlive;
                return false;
            }
        }
    }
}
