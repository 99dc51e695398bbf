/*
 * Shows the media engine's playlist as a YoList inside a DisplayPanel, with Back, Clear, Shuffle
 * and Remove buttons. Rows are appended when the playlist reports an added file, and the playing
 * track's row is selected when the engine reports Playing. Clear and Remove edit the list and the
 * engine playlist together, so each row index keeps matching its playlist index. Enter or a
 * double-click plays the selected row by passing its index to the engine as the track ID.
 */
using System;
using System.Windows.Forms;

using LetsYoMedia;
using LetsYoControls;

namespace LetsYo{
  public class PlayListPanel{
    protected MainForm mainForm;
    private DebugWindow debugWin;
    protected MediaEngine engine;
    
    public DisplayPanel disp;

    protected YoList list = new YoList(true);

    private YoButton moveUpBtn = new YoButton("Move Up", "Move Selected Item Up");
    private YoButton moveDownBtn = new YoButton("Move Down", "Move Selected Item Down");
    private YoButton backBtn = new YoButton("Back", "Go Back to Home Page");
    private YoButton shuffleBtn = new YoButton("Shuffle OFF", "Play Random Items", LetsYoConfig.ToggleOffColor);
    private YoButton clearPlaylist = new YoButton("Clear", "Remove ALL Items From Playlist");
    private YoButton removeItem = new YoButton("Remove", "Remove Item From Playlist");
    
    public PlayListPanel(MainForm mf, DebugWindow debugWin, MediaEngine eng){
      mainForm = mf;
      this.debugWin = debugWin;
      engine = eng;
      
      engine.notify += new MediaEventHandler(handleMediaEvents);
      engine.getPlaylist().PlaylistChanged += new PlaylistEventHandler(playlistChangeHandler);
      
      
      list.KeyUp += new KeyEventHandler(listKeyUpHandler);
      list.MouseDoubleClick += new MouseEventHandler(listDoubleClickHandler);
      disp = new DisplayPanel("Playlist", list, mainForm, engine, LetsYoConfig.PlaylistPanelImageName);
      
      backBtn.Selection += new EventHandler(backHandler);
      // The initial label follows the configured shuffle setting; after that, shuffleHandler reads
      // the engine's own state.
      if(LetsYoConfig.PlaylistShuffle){
      	shuffleBtn.Text = "Shuffle ON";
      	shuffleBtn.ShineColor = LetsYoConfig.ToggleOnColor;
    	}else{
    	    shuffleBtn.Text = "Shuffle OFF";
    	    shuffleBtn.ShineColor = LetsYoConfig.ToggleOffColor;
    	}
      shuffleBtn.Selection += new EventHandler(shuffleHandler);
      clearPlaylist.Selection += new EventHandler(clearHandler);
      removeItem.Selection += new EventHandler(removeHandler);
      
      disp.addButton(backBtn);
      disp.addButton(clearPlaylist);
      disp.addButton(shuffleBtn);
      disp.addButton(removeItem);
      disp.setInfo("Playlist Management", InfoType.SCROLL);
      
    }
    protected void playlistChangeHandler(PlaylistEventArgs plev){
      // Only Added events change the list; other playlist event types are ignored.
      if(plev.Type == PlaylistEvent.Added){
        list.Items.Add(getEntryName(plev.getFileName()));
        try{
	  			int trackId = engine.getPlaylist().getPlayID();
	  		}catch(Exception){
	  		}
      }
    }
    
    private delegate void ListFocusCallBack();
    private void FocusList(){
      // Media events may arrive off the UI thread, so the focus call is marshalled with Invoke.
      // Only a list on the form takes the focus: a panel MainForm has taken off stays Visible.
      if(list.InvokeRequired){
        ListFocusCallBack cb = new ListFocusCallBack(FocusList);
        // Invoke runs FocusList again on the list's UI thread, where InvokeRequired is false, so
        // the else branch then does the focusing.
        list.Invoke(cb, null);
      }else{
        if(list.Visible && list.FindForm() != null)
            list.Focus();
      }
    }

    protected void handleMediaEvents(object sender, MediaEventArgs mev){
      if(mev.Type == MediaEvent.Playing){
	  	try{
	  			// The play ID is used directly as a row index, which depends on the list and
	  			// playlist staying aligned. Any exception from reading it or selecting the row is
	  			// ignored.
	  			int trackId = engine.getPlaylist().getPlayID();
	  			list.SelectedIndex = trackId;
	  			if(list.Visible)
	  				FocusList();
	  		}catch(Exception){
	  		}
			}else if(mev.Type == MediaEvent.Failed){
					disp.setInfo("Failed to play", InfoType.INFO);
				}
    }
    
    protected void clearHandler(object sender, EventArgs ev){
      // The list and playlist are cleared together so indexes stay aligned for later selections
      // and removals.
      engine.getPlaylist().Clear();
      list.Items.Clear();
      list.Focus();
    }
    protected void shuffleHandler(object sender, EventArgs ev){
      // The label is chosen from the state before the toggle. For example, if shuffling is on, the
      // label becomes "Shuffle OFF" and then ToggleShuffle turns it off.
      if(engine.getPlaylist().Shuffling()){
      	shuffleBtn.Text = "Shuffle OFF";
	  shuffleBtn.ShineColor = LetsYoConfig.ToggleOffColor;
      }
      else{
      	shuffleBtn.Text = "Shuffle ON";
	  shuffleBtn.ShineColor = LetsYoConfig.ToggleOnColor; 
      }
      engine.getPlaylist().ToggleShuffle();
      list.Focus();
    }
    
    protected void removeHandler(object sender, EventArgs ev){
      int index = list.SelectedIndex;
      if(index < 0){
				disp.setInfo("No Item Selected for Deletion", InfoType.INFO);
      }else{
				// The same index is removed from both the list and the playlist, keeping every
				// later row matched to its playlist entry.
				list.Items.RemoveAt(index);
				engine.getPlaylist().Delete(index);
				//Move Focus Back
				list.Focus();
      }
    }
    
    protected void backHandler(object sender, EventArgs ev){
      mainForm.showMainPanel(this);
    }
    
    protected void handleListSelection(){
      int index = list.SelectedIndex;
      if(index < 0)
	return;
      // The row index is passed as the track ID, the same numbering the Playing handler uses to
      // select rows.
      engine.PlayTrackID(index);
    }
    //Playlist double click play
    protected void listDoubleClickHandler(object sender, MouseEventArgs mev){
      handleListSelection();
    }
    
    protected void listKeyUpHandler(object sender, KeyEventArgs kev){
      // Only unmodified keys are handled. Left moves focus to the previous control among the
      // display panel's own controls: from the list, the last button.
      if(!kev.Control && !kev.Alt & !kev.Shift){
	if(kev.KeyCode == Keys.Return)
	  handleListSelection();
	else if(kev.KeyCode == Keys.Left)
	  disp.SelectNextControl(list, false, true, false, true);
      }
    }
    
    public void doWork(){
      //This should be focused nevertheless, not using Select
      list.Focus();
    }
    //get filename only
    protected string getEntryName(string fname){
      //if name is null, then make 1 from url
      string name = extractTags(fname);
      // Falls back to the file name without folder or extension: "C:\Music\song.mp3" gives "song".
      // With no dot, or a dot before the last separator, Substring throws and the tag result is
      // kept.
      if(name == null || name.Trim().Length == 0){
	int sepIndex = fname.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
	int dotIndex = fname.LastIndexOf('.');
	try{
	  name = fname.Substring(sepIndex+1, dotIndex - sepIndex -1);
	}catch(Exception e){
	  Console.WriteLine(e);
	}
      }
      return name;
    }
	
		protected string extractTags(string fname){
			// name starts as null, and appending a string to null yields that string. For example,
			// title "Song" with artists "A" and "B" gives "Song - A, B". With no title it gives
			// "A, B", and with neither it returns null.
			string name = null;
			string title = MediaEngineHelper.getTitle(fname);
			if(title != null)
				name += title ;
			string[] artists = MediaEngineHelper.getArtists(fname);
			if(artists != null && artists.Length != 0){
				string art = "";
				for(int i=0; i < artists.Length; ++i){
					art += artists[i];
					// Artists are joined with ", " and no separator follows the last one.
					if(i != artists.Length-1)
						art += ", ";
				}
				if(name == null || name.Trim().Length == 0)
					name += art;
				else if(art != null && art.Trim().Length != 0)
					name += " - " + art;
			}
			return name;
		}
  }//End panel class
}
