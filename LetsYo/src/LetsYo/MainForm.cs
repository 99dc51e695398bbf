/*
 * Builds and runs the player's borderless, screen-sized main window around a shared MediaEngine.
 * The constructor creates the controls, applies saved settings to the engine and subscribes to
 * engine, playlist, key, size and close events. Main must call setUpPanels before any panel is
 * shown or the form is resized, because those paths use the three panels it creates. Switching
 * pages swaps the single child of mainBackPanel and moves the video area onto the new page. Engine
 * events drive the info line and the resume rows in the database, and cleanUp saves the playlist
 * and settings and releases everything on exit.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LetsYoControls;
using LetsYoMedia;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LetsYo {

	public class MainForm : Form{
		/// <summary>
		/// WndProc compares messages with this and the two SC_ codes below to stop the screensaver
		/// and monitor power-off while the window runs.
		/// </summary>
		private const int WM_SYSCOMMAND = 0x0112;
		private const int SC_SCREENSAVE = 0xF140;
		private const int SC_MONITORPOWER = 0xF170;
		private const int SC_RESTORE = 0xF120;

		/// <summary>
		/// The three page panels stay null until setUpPanels runs; each exposes a disp control that
		/// is the page actually shown.
		/// </summary>
		private FileBrowserPanel	fileBrowserPanel;
		private PlayListPanel			playListPanel;
		private MediaLibraryPanel	mediaLibPanel;
		/// <summary>
		/// Home page, docked to fill mainBackPanel and holding the four navigation buttons.
		/// </summary>
		private Panel					mainFormPanel	= new Panel();
		/// <summary>
		/// Root container: showPanel keeps exactly one page inside it at a time.
		/// </summary>
		private Panel					mainBackPanel	= new BufferedPanel();
		private ShortCutPanel		ShortCut;
		private TimeOutYoLabel		mainInfoLbl;
		private TimeLabel				timelbl;
		private NotifyIcon			sysTray		= new NotifyIcon();
		private ContextMenu			trayMenu;
		private Image				mainFormPanelBackgroundImage;
		private AboutForm				aboutForm	= new AboutForm();
		private DebugWindow			debugWin	= new DebugWindow();
		private YoButton				playlistBtn	= new YoButton("Playlist", "Goto The Playlist");
		private YoButton 				openFileBtn	= new YoButton("Open File", "Goto Open File Page");
		private YoButton 				mediaLibBtn	= new YoButton("Library", "Goto Music Database");
		private YoButton 				exitBtn		= new YoButton("Exit", "Exit LetsYo");
		private MediaControlButtonBag    controlBtnPanel;
		/// <summary>
		/// Video surface handed to the engine; it sits inside DisplayAreaContainer together with
		/// the volume bar and control buttons, so all three move between pages as one unit.
		/// </summary>
		private	Panel				    DisplayArea	= new BufferedPanel();
		private	VolumeController        volControl;
		private Panel					DisplayAreaContainer = new BufferedPanel();
		private FullScreenForm		    fullScreenForm;
		private	MediaEngine				engine		= new MediaEngine();
		private	Visualiser				visual;
		private	UpdaterThread			dbUpdateThread;
		private SeekSettingControl		seekSettingPanel;
		private	InfoSettingPanel		infoSettingPanel;
		Color iconCenterColor = Color.DarkCyan;
		Color iconEdgeColor = Color.LemonChiffon;
		/// <summary>
		/// Background playlist reader started by loadPlaylist; the Cleared handler and cleanUp
		/// abort it if it is still alive.
		/// </summary>
		private Thread thPlaylistLoad;
		/// <summary>
		/// Set by cleanUp before the abort; only playlistloaderold's loop reads it.
		/// </summary>
		private bool stopPlaylistLoader = false;

	
		#region One Instance at a Time Code
		/// <summary>
		/// Held in a static field so the single-instance mutex stays referenced for the life of the
		/// process.
		/// </summary>
		private static Mutex s_Mutex;
		#endregion	

		public MainForm(){

			// The playlist has to be attached first, because InitialiseEngine calls getPlaylist to
			// set shuffle, auto-advance and looping.
			engine.setPlaylist(new PlaylistImpl());
			InitialiseEngine(engine);

			this.Text				= "LetsYo";

			// Relative path, resolved against the executable's folder that Main sets with setCWD
			// before this constructor runs.
			Icon				= new Icon("App.ico");

			// These locals hold the primary screen size and hide the form's own Width and Height
			// properties for the rest of the constructor.
			int Width			= Screen.PrimaryScreen.Bounds.Width;
			int Height			= Screen.PrimaryScreen.Bounds.Height;
			WindowState			= FormWindowState.Maximized;
			this.Size				= new Size(Width,Height);
			// Placed at the screen origin where no window manager maximizes it.
			StartPosition		= FormStartPosition.Manual;
			this.FormBorderStyle = FormBorderStyle.None;

			//Setting up the Display Area and the Display Area Container container!!!
			DisplayArea.BackColor	= Color.Transparent;
			// Zoom keeps the default image's aspect ratio inside the quarter-screen display area.
			DisplayArea.BorderStyle = LetsYoConfig.DisplayBorderStyle;
			DisplayArea.BackgroundImageLayout = ImageLayout.Zoom;
			DisplayArea.BackgroundImage = LetsYoConfig.DefaultImage;
			// Releasing the right button or double-clicking anywhere on the video toggles full
			// screen.
			DisplayArea.MouseUp += (object o, MouseEventArgs mev) =>
			{
				if (mev.Button == MouseButtons.Right)
					engine.ToggleFullScreen(this);
			};
			DisplayArea.MouseDoubleClick += (object o, MouseEventArgs mev) =>
			{
				engine.ToggleFullScreen(this);
			};

			DisplayAreaContainer.BackColor = Color.Transparent;
			DisplayAreaContainer.Controls.Add(DisplayArea);
			//Finished Setting up the Display Area and the Display Area Container container!!!

			//volume controls
			volControl = new VolumeController(engine, LetsYoConfig.CurrentPositionColor, LetsYoConfig.MainFormBackColor);
			DisplayAreaContainer.Controls.Add(volControl);

			// Both the windowed display and the full-screen form are registered, so
			// ToggleFullScreen can move playback between them.
			engine.setDisplay(DisplayArea);
			fullScreenForm	= new FullScreenForm(this, engine);
			engine.setFullScreenControl(fullScreenForm);

			// mainFormMediaHandler turns engine events into info-line text, resume-table updates
			// and hiding or showing this form.
			engine.notify += new MediaEventHandler(mainFormMediaHandler);

			visual			= new Visualiser(engine);
			infoSettingPanel = new InfoSettingPanel(engine);
			seekSettingPanel = new SeekSettingControl(engine);
			controlBtnPanel = new MediaControlButtonBag(this, engine);
			DisplayAreaContainer.Controls.Add(controlBtnPanel);

			mainFormPanel.Dock	= DockStyle.Fill;
			mainFormPanel.BackColor	= LetsYoConfig.MainFormBackColor;

			// The home image is painted only when the setting names an existing file; otherwise
			// the form just takes the theme background colour.
			if (LetsYoConfig.HomeImage!=null && File.Exists(LetsYoConfig.HomeImage))
			{
				mainFormPanelBackgroundImage = Image.FromFile(LetsYoConfig.HomeImage);
				 mainFormPanel.Paint += new PaintEventHandler(mainFormPanelImagePainter);
			}
			else
			{
				this.BackColor = LetsYoConfig.MainFormBackColor;
			}

			// A missing theme folder only triggers a warning box, and start-up goes on.
			if (!Directory.Exists(LetsYoConfig.ThemeDir))
				MessageBox.Show(LetsYoConfig.ThemeDir + " Not Found" + "\nPlease check that you have entered the correct Theme Name in " + LetsYoConfig.DataPath + "Settings.ini" +
								"For any Information"+ "\n" + LetsYoConfig.ContactInfo);


			mainBackPanel.Size	= new Size(Width, Height);
			mainBackPanel.Location = new Point(0, 0);
			mainBackPanel.Controls.Add(mainFormPanel);
			this.Controls.Add(mainBackPanel);

			// Shortcut panel sized to a fifth of the screen width by a fifteenth of its height, at
			// the origin of mainFormPanel; on a 1920x1080 screen that is 384x72.
			ShortCut		= new ShortCutPanel(this, engine, mainFormPanel, Width / 5, Height / 15, 0, 0);
			mainInfoLbl		= new SeekPosLabel(engine, LetsYoConfig.CurrentPositionColor);
			mainInfoLbl.Text	= "";
			// The info line takes 83% of the width along the bottom edge, with a font half its
			// height; on 1920x1080 that is 1593x72 at y 1008 with a 36-unit font.
			mainInfoLbl.Size	= new Size(Width * 83 / 100, Height / 15);
			mainInfoLbl.Location	= new Point(0, Height - mainInfoLbl.Height);
			mainInfoLbl.ScrollOnNeed	= true;
			mainInfoLbl.Radius		= 0;
			mainInfoLbl.Speed		= LetsYoConfig.MessageScrollSpeed;
			mainInfoLbl.TimeOut	= LetsYoConfig.MessageTimeout;
			mainInfoLbl.Font		= new Font(LetsYoConfig.mainInfoFontName, mainInfoLbl.Height/2);
			mainInfoLbl.ForeColor	= LetsYoConfig.MessageForeColor;
			mainInfoLbl.BackColor	=LetsYoConfig.MainFormBackColor;
			mainInfoLbl.GradientStartColor	= LetsYoConfig.MessageGradientColor1;
			mainInfoLbl.GradientEndColor	= LetsYoConfig.MessageGradientColor2;
			mainInfoLbl.GradientMode	= LetsYoConfig.MessageGradientMode;
			mainInfoLbl.ShowShadow	= LetsYoConfig.MessageShowShadow;

			// The updater is given this form, which lets it report progress through setInfo.
			dbUpdateThread = new UpdaterThread(this);
			// The library update thread starts at launch only when UpdateDatabase is set, once the
			// form is shown: its first setInfo would otherwise create the info line's window on the
			// thread, before the label is on the form. UpdateMediaLibrary starts it on demand when
			// it isn't running.
			if (LetsYoConfig.UpdateDatabase)
				this.Shown	+= new EventHandler( (object o, EventArgs ev) => { dbUpdateThread.Start(); });

			// Added straight to the form, not to a page, so the info line stays visible whichever
			// page mainBackPanel holds.
			this.Controls.Add(mainInfoLbl);
			mainInfoLbl.BringToFront();

			timelbl			= new TimeLabel(engine);
			// The clock fills whatever the info line leaves on the right; on 1920x1080 that is 327
			// pixels starting at x 1593.
			timelbl.Size		= new Size(Width - mainInfoLbl.Width, Height / 15);
			timelbl.Location		= new Point(mainInfoLbl.Width, Height - timelbl.Height);
			timelbl.Font			= new Font(LetsYoConfig.timeFontName, timelbl.Height/2);
			timelbl.ForeColor		= LetsYoConfig.MessageForeColor;
			timelbl.BackColor		= LetsYoConfig.MainFormBackColor;
			timelbl.GradientStartColor = LetsYoConfig.MessageGradientColor1;
			timelbl.GradientEndColor	= LetsYoConfig.MessageGradientColor2;
			timelbl.GradientMode		= LetsYoConfig.MessageGradientMode;
			timelbl.ShowShadow		= LetsYoConfig.MessageShowShadow;				
			timelbl.ScrollOnNeed		= false;
			timelbl.Radius			= 0;
			this.Controls.Add(timelbl);
			timelbl.BringToFront();

			// this.Height already equals the screen height here because Size was set above. On
			// 1920x1080 each button is 480x108 at x 19, stacked at y 108, 216, 324 and 432.
			int h = this.Height / 10;
			int w = Width / 4;
			int x = Width / 100;

			playlistBtn.Selection += new EventHandler(playlistHandler);
			playlistBtn.Location	= new Point(x, h);
			playlistBtn.Size		= new Size(w, h);
			playlistBtn.Font		= LetsYoConfig.ButtonFont;
			mainFormPanel.Controls.Add(playlistBtn);

			openFileBtn.Selection += new EventHandler(openFileHandler);
			openFileBtn.Location	= new Point(x, 2 * h);
			openFileBtn.Size		= new Size(w, h);
			openFileBtn.Font		= LetsYoConfig.ButtonFont;
			mainFormPanel.Controls.Add(openFileBtn);

			mediaLibBtn.Selection	+= new EventHandler(letsYoHandler);
			mediaLibBtn.Location	= new Point(x, 3 * h);
			mediaLibBtn.Size		= new Size(w, h);
			mediaLibBtn.Font		= LetsYoConfig.ButtonFont;
			mainFormPanel.Controls.Add(mediaLibBtn);

			exitBtn.Selection	+= new EventHandler(exitHandler);
			exitBtn.Location	= new Point(x, 4 * h);
			exitBtn.Size		= new Size(w, h);
			exitBtn.Font		= LetsYoConfig.ButtonFont;
			mainFormPanel.Controls.Add(exitBtn);

			// When the playlist is cleared, any background load is stopped first so it cannot
			// refill the list, and savePlaylist then deletes the saved file because the list is
			// empty.
			engine.getPlaylist().PlaylistChanged += new PlaylistEventHandler((PlaylistEventArgs plev) => {
				if (plev.Type == PlaylistEvent.Cleared) {
					if (thPlaylistLoad != null)
						if (thPlaylistLoad.IsAlive)
							thPlaylistLoad.Abort();
					savePlaylist();
				}
			});
			// Closing the window goes through cleanUp, which saves state and exits the
			// application.
			Closing	+= new CancelEventHandler(cancelHandler);
			// Lets the form see key presses before the focused child control, so the shortcut keys
			// work on every page.
			KeyPreview				= true;
			this.KeyDown			+= new KeyEventHandler(mainFormKeyDownHandler);
			this.KeyUp				+= new KeyEventHandler(mainFormKeyUpHandler);

			// The size handler lays out all three pages, so it is subscribed only after the
			// constructor has fixed the size and before the panels exist; setUpPanels must run
			// before the next resize.
			this.SizeChanged		+= new EventHandler(resizeHandler);

			// Focus goes back to the Open File button on every layout pass but those a label's new
			// text brings (Mono lays the form out for every one, even on another panel).
			this.Layout	+= new LayoutEventHandler((object o, LayoutEventArgs ev) =>
			{
				if (ev.AffectedProperty != "Text")
					openFileBtn.Focus();
			});

			// Done last so the tray's menu handlers can reach every member set up above.
			setUpTrayIcon();

		}

		// draw image for the system tray icon
		private void drawIcon (Graphics g, Rectangle rect) {
			// Shrinks the given rectangle by two pixels each way and moves it in by one, so the
			// antialiased circle is not clipped at the edges. It then fills that circle with a
			// gradient running from iconCenterColor at the middle to iconEdgeColor at the rim.
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Rectangle newRec = new Rectangle(rect.Location, rect.Size);
			newRec.Width--;newRec.Width--;
			newRec.Height--;newRec.Height--;
			newRec.X++;newRec.Y++;
			System.Drawing.Drawing2D.GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath ();
			gPath.AddArc(newRec, 0, 360);
			Region reg = new Region(gPath);

			System.Drawing.Drawing2D.PathGradientBrush pgBrush = new System.Drawing.Drawing2D.PathGradientBrush(gPath);
			pgBrush.CenterColor = iconCenterColor;
			pgBrush.SurroundColors = new Color[] { iconEdgeColor }; 

			System.Drawing.Drawing2D.LinearGradientBrush lgBrush = 
				new System.Drawing.Drawing2D.LinearGradientBrush(newRec, iconCenterColor, iconEdgeColor, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);

			g.FillPath(pgBrush, gPath);
			Font tFont = new Font("Verdana", 10, FontStyle.Bold);
			
			int x = rect.X;
			int y = rect.Y;
		
		}

		private void setUpTrayIcon()
		{
			sysTray.BalloonTipIcon	= ToolTipIcon.Info;
			// Tray.ico is read relative to the working directory set by setCWD.
			sysTray.Icon			= new Icon("Tray.ico");
			sysTray.Text			= "LetsYo";

			sysTray.BalloonTipText	= "LetsYo";
			sysTray.BalloonTipTitle	= "LetsYoTitle";

			// The tray icon appears only once the form has been shown, so it does not show up
			// during the splash screen.
			this.Shown	+= new EventHandler( (object o, EventArgs ev) =>
			{
				sysTray.Visible = true;
			});
			// A left click on the tray icon toggles pause; the right button opens the context menu
			// built below.
			sysTray.MouseClick	+= new MouseEventHandler(doSysClick);


			// context menu on the tray icon:
			MenuItem[] volSubMenu = new MenuItem[5] {
					new MenuItem("Vol 100 %", new EventHandler(vol100)),
					new MenuItem("Vol 90 %", new EventHandler(vol90)),
					new MenuItem("Vol 80 %", new EventHandler(vol80)),
					new MenuItem("Vol 70 %", new EventHandler(vol70)),
					new MenuItem("Mute", new EventHandler(vol0))
				};

			// Volume submenu: the four levels pass 1.0 down to 0.7 to setVolume, and Mute sets the
			// engine's Mute flag without changing the stored volume.
			MenuItem volItem = new MenuItem("Volume", volSubMenu);

			MenuItem[] trayMenuItem = new MenuItem [5] {
					volItem,
					new MenuItem("Prev", new EventHandler(doPrev)),
					new MenuItem("Stop", new EventHandler(doStop)),
					new MenuItem("Next", new EventHandler(doNext)),
					new MenuItem("Exit", new EventHandler(doExit))
				};

			trayMenu = new ContextMenu(trayMenuItem);
			sysTray.ContextMenu = trayMenu;
		}

		// Context menu Functions
		private void vol100(Object o, EventArgs ev) {
			// Engine volume runs from 0.0 to 1.0, so 1.0f here is full volume.
			engine.setVolume(1.0f);
		}
		private void vol90(Object o, EventArgs ev) {
			engine.setVolume(0.9f);
		}
		private void vol80(Object o, EventArgs ev) {
			engine.setVolume(0.8f);
		}
		private void vol70(Object o, EventArgs ev) {
			engine.setVolume(0.7f);
		}
		private void vol0(Object o, EventArgs ev) {
			// Sets mute on rather than toggling it, so choosing it twice leaves sound off.
			engine.Mute = true;
		}

		private void doSysClick(Object s, MouseEventArgs mev) {
			if (mev.Button == MouseButtons.Left) {
				engine.TogglePause();
			}
		}
		private void doNext(Object sender, EventArgs ev) {
			engine.PlayNext();
		}

		private void doPrev(Object sender, EventArgs ev) {
			engine.PlayPrev();
		}
		private void doStop(Object sender, EventArgs ev) {
			engine.Stop();
		}

		private void doExit(Object sender, EventArgs ev) {
			// Exiting from the tray goes through the same shutdown path as the Exit button and the
			// window's close.
			cleanUp();
		}

		/// <summary>
		/// Shuts down in this order: the library updater is stopped and joined, then the playlist
		/// loader is aborted so it adds nothing while the playlist is saved. Next come the saved
		/// files and the resume position, which still need live engine state. After that the engine
		/// and the forms are released. The method returns true once done, so a close that called it
		/// goes on.
		/// </summary>
		protected bool cleanUp()
		{
			Console.WriteLine("Cleaning Up\n**********");
			// Stop asks the updater to end, and Join waits for it to finish before the database is
			// written to below.
			if (dbUpdateThread.IsAlive) {
				dbUpdateThread.Stop();
				dbUpdateThread.Join();
			}

			if (thPlaylistLoad != null)
				if (thPlaylistLoad.IsAlive) {
					stopPlaylistLoader = true;
					thPlaylistLoad.Abort();
				}

				// The tray icon is hidden before it is disposed so it leaves the notification area
				// right away.
				sysTray.Visible = false;
				sysTray.Icon = null;
				sysTray.Dispose();
				trayMenu.Dispose();

				savePlaylist();
				saveSettings(engine); // Save engine.Volume = LetsYoConfig.Volume
				// A resume point is stored only when something is loaded; the duration and
				// position are cut to whole seconds.
				if (engine.Playing || engine.Paused) {
					SaveFileForResume(engine.getCurrentFile(), (int) engine.getDurationInSeconds(), (int) engine.getCurrentPositionInSecs());
				}

				// Muting before CleanUp keeps the engine silent while it shuts down.
				engine.Mute = true;
				engine.CleanUp();
				visual.CleanUp();
				fullScreenForm.Dispose();

				fileBrowserPanel.cleanUp();
				mediaLibPanel.cleanUp();
				debugWin.Dispose();

				Console.WriteLine("CleanUp Complete");
				// Application.Exit raises Closing again, which would run cleanUp a second time.
				Closing	-= new CancelEventHandler(cancelHandler);
				Application.Exit();
				return true;
		}

		protected void saveSettings(MediaEngine engine)
		{
			// The file lives under DataPath. It is rewritten only if it already exists: it is
			// deleted and rebuilt as key = value lines, each setting preceded by a // comment
			// line.
			string savedSettingsFileName = LetsYoConfig.DataPath+@"\"+"SavedSettings.ini";
			if (File.Exists(savedSettingsFileName)) {
				File.Delete(savedSettingsFileName);

				File.AppendAllText(savedSettingsFileName, "//This File Stores The Saved Values which will be loaded the next time LetsYo is Launched\n\n");
				// The volume goes through RoundOffVolume, the same call ShowVolume uses for the
				// on-screen text.
				File.AppendAllText(savedSettingsFileName, "Volume = "+ MediaEngineHelper.RoundOffVolume(engine));

				File.AppendAllText(savedSettingsFileName, "\n\n//Turn Playlist Shuffle On/Off\nPlaylistShuffle = " + engine.getPlaylist().Shuffling());
				File.AppendAllText(savedSettingsFileName, "\n\n//Search Subdirectories While Adding a Dir to Playlist\nrecurse = " + LetsYoConfig.Recurse);
			}
			else
				MessageBox.Show(savedSettingsFileName+" does not Exist");
		}

		/// <summary>
		/// Applies the loaded configuration (file filter, volume, seek step and playlist modes) to
		/// the engine before any control reads from it.
		/// </summary>
		protected void InitialiseEngine(MediaEngine engine)
		{
			engine.SetFileFilter(FileFilter.DefaultFileFilter());
			engine.setVolume(LetsYoConfig.Volume);

			engine.SeekUnit		= LetsYoConfig.SeekTime;
			engine.getPlaylist().Shuffling(LetsYoConfig.PlaylistShuffle);
			engine.getPlaylist().AutoAdvance(LetsYoConfig.PlaylistAutoAdvance);
			engine.getPlaylist().Looping(LetsYoConfig.PlaylistLooping);
		}

		/// <summary>
		/// The instance lock keeps two saves, from the Cleared handler and from cleanUp, from
		/// interleaving their appends to the same file.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void savePlaylist() {
			string playlistFileName = LetsYoConfig.PlaylistFileName;

			// The file is always removed first because the entries below are appended one at a
			// time.
			if (File.Exists(playlistFileName))
				File.Delete(playlistFileName);

			IEnumerator playlistIterator = engine.getPlaylist().GetEnumerator();
			// An empty playlist leaves no file at all; the loaders treat a missing file as nothing
			// to load.
			if (playlistIterator == null || engine.getPlaylist().Count() == 0) {
				if (File.Exists(playlistFileName))
					File.Delete(playlistFileName);
			}
			else
			{
				int cnt = 0;
				if (playlistIterator != null)
				{
					while (playlistIterator.MoveNext())
					{
						string SongName = playlistIterator.Current.ToString();
						// Entries whose file no longer exists on disk are skipped, so the saved
						// list holds only files that exist. Each entry is written on its own line,
						// which is the format the loaders read back.
						if (File.Exists(SongName))
							File.AppendAllText(playlistFileName, SongName + "\n");
						cnt++;
					}
				}
			}
		}

		protected void loadPlaylist()	{
			// Runs playlistloader on a new thread so reading a long list does not block the
			// window.
			thPlaylistLoad = new Thread(new ThreadStart(playlistloader));
			thPlaylistLoad.Start();
		}

				
		private void playlistloaderold()
			{
			string playlistFileName = LetsYoConfig.PlaylistFileName;
			if (File.Exists(playlistFileName)) {
				StreamReader sr = null;
				try {
					sr = File.OpenText(playlistFileName);
				}
				catch (Exception) {
					return;
				}
				if (sr == null) return;
				string oneLine;
				try {
					// This variant stops early when stopPlaylistLoader is set and adds each line
					// to the playlist as soon as it is read.
					while ((!sr.EndOfStream) && (!stopPlaylistLoader)) {
						oneLine = sr.ReadLine();

						// The existence check runs on the untrimmed line, and the trimmed text is
						// what gets added.
						if ((oneLine != null) && (File.Exists(oneLine))) {
							oneLine = oneLine.Trim();
							engine.getPlaylist().Add(oneLine);
						}
					}
				}
				catch (Exception caught) {
					Console.WriteLine("Caught Reading into Playlist " + caught);
					MessageBox.Show("Playlist loading error " + caught.Message);
				}
				try {
					sr.Close();
				}
				catch (Exception caught) {
					Console.WriteLine("Caught Closing " + caught);
				}
			}
		}

		// Multithread Load playlist
		protected void playlistloader () {
			// Collects every valid line first and only then adds them to the playlist, so an abort
			// during reading adds nothing. A read error keeps the lines gathered before it.
			ArrayList plist = new ArrayList();

			string playlistFileName = LetsYoConfig.PlaylistFileName;
			if (File.Exists(playlistFileName)) {
				StreamReader sr = null;
				try {
					sr = File.OpenText(playlistFileName);
				}
				catch (Exception) {
					return;
				}
				if (sr == null) return;
				string oneLine;
				try {
					while (!sr.EndOfStream) {
						oneLine = sr.ReadLine();

						// Lines that are empty or name files that do not exist are dropped.
						if ((oneLine != null)&&(File.Exists(oneLine))) {
							oneLine = oneLine.Trim();
							plist.Add(oneLine);
						}
					}
				}
				catch (Exception caught) {
					Console.WriteLine("Caught Reading into Playlist " + caught);
				}
				try {
					sr.Close();
				}
				catch (Exception caught) {
					Console.WriteLine("Caught Closing " + caught);
				}

				for (int i=0; i < plist.Count; i++)
					engine.getPlaylist().Add(plist[i].ToString());
			}
		}

		/// <summary>
		/// Same read-then-add logic run on the calling thread; Main uses it so the playlist is full
		/// before the form is shown.
		/// </summary>
		protected void loadPlaylistNonThread()
		{
			ArrayList plist = new ArrayList();

			string playlistFileName = LetsYoConfig.PlaylistFileName;

			if (File.Exists(playlistFileName))
			{
				StreamReader sr = null;
				try
				{
					sr = File.OpenText(playlistFileName);
				}
				catch (Exception)
				{
					return;
				}

				if (sr == null)	return;
				string oneLine;
				try
				{
					while (!sr.EndOfStream)
					{
						oneLine = sr.ReadLine();

						if ((oneLine != null)&&(File.Exists(oneLine)))
						{
							oneLine = oneLine.Trim();
							plist.Add(oneLine);
						}
					}
				}
				catch (Exception caught)
				{
					Console.WriteLine("Caught Reading into Playlist " + caught);
				}
				try
				{
					sr.Close();
				}
				catch (Exception caught)
				{
					Console.WriteLine("Caught Closing " + caught);
				}

				for (int i=0; i < plist.Count; i++) {
					engine.getPlaylist().Add(plist[i].ToString());
				}
			}
		}

		protected void setUpPanels()
		{
			// Each page's disp control is sized to the whole form, filling mainBackPanel when it
			// is shown.
			fileBrowserPanel	= new FileBrowserPanel(this, debugWin, engine);
			fileBrowserPanel.disp.Size	= this.Size;
			playListPanel		= new PlayListPanel(this, debugWin, engine);
			playListPanel.disp.Size	= this.Size;
			mediaLibPanel			= new MediaLibraryPanel(this, debugWin, engine);
			mediaLibPanel.disp.Size	= this.Size;

			// Places the video container once the form size is known.
			resizeDisplayArea();
		}

		private	void exitHandler(Object s, EventArgs ev)
		{	cleanUp();	}

		private void playlistHandler(Object sender, EventArgs ev)
		{	showPlaylist();	}

		private void openFileHandler(Object sender, EventArgs ev)
		{	showFileBrowserPanel();	}

		private void	letsYoHandler(Object sender, EventArgs ev)
		{	showMediaLibPanel();	}

		/// <summary>
		/// An updater that is still alive is not started again; the user only gets a message.
		/// </summary>
		public void	UpdateMediaLibrary()
		{
			if (dbUpdateThread.IsAlive)
				setInfo("Library Update Already Running...", InfoType.INFO);
			else
				dbUpdateThread.Start();
		}

		/// <summary>
		/// Handles single-shot keys on release. The else-if chain means only the first matching key
		/// test acts, in the order written here, while the last block checks update, about, debug
		/// and Ctrl+Alt+Z independently.
		/// </summary>
		private void	mainFormKeyUpHandler(Object sender, KeyEventArgs ev)
		{
			if (LetsYoKeysConfig.isFullScreenKey(ev))	{
				engine.ToggleFullScreen(this);
			}
			else if (LetsYoKeysConfig.isPauseKey(ev))	{
				engine.TogglePause();
				if (engine.Paused)
					setInfo("Pause " + MediaEngineHelper.giveCrntDur(engine), InfoType.INFO);
				else if (engine.Playing)
					setInfo("Resume", InfoType.INFO);
			}
			else if (LetsYoKeysConfig.isPlayKey(ev))	{
				// The play key resumes a paused file; with an empty playlist it opens the file
				// browser instead of calling Play.
				if (engine.Paused) {
					engine.TogglePause();
				}
				else if (engine.getPlaylist().Count() == 0) {
					showFileBrowserPanel();
					setInfo("Playlist Empty", InfoType.INFO);
				}
				else {
					engine.Play();
					setInfo("Play", InfoType.INFO);
				}
			}
			else if (LetsYoKeysConfig.isMuteKey(ev))	{
				engine.ToggleMute();
				if (engine.Mute)
					setInfo("Mute ON",InfoType.INFO);
				else
					setInfo("Mute OFF",InfoType.INFO);
			}
			else if (LetsYoKeysConfig.isStopKey(ev))	{
				// No text is set here: the engine's Stopped event clears the info line and stores
				// the resume point.
				engine.Stop();
				//all cleared and shown in engine.notify Event Handler
			}
			else if (LetsYoKeysConfig.isNextKey(ev))	{
				// Next and previous check for an empty playlist first and report it instead of
				// calling the engine.
				if (engine.getPlaylist().Count() == 0)
					setInfo("Playlist Empty", InfoType.INFO);
				else 
					engine.PlayNext();
			}
			else if (LetsYoKeysConfig.isPrevKey(ev))	{
				if (engine.getPlaylist().Count() == 0)
					setInfo("Playlist Empty", InfoType.INFO);
				else 
					engine.PlayPrev();
			}
			else if (LetsYoKeysConfig.isShowPlaylistKey(ev))	{
				showPlaylist();
			}
			else if (LetsYoKeysConfig.isShowOpenFileKey(ev))	{
				showFileBrowserPanel();
			}
			else if (LetsYoKeysConfig.isShowMainKey(ev))	{
				showMainPanel(this);
			}
			else if (LetsYoKeysConfig.isMediaLibraryKey(ev))	{
				showMediaLibPanel();
			}
			else {
				if (LetsYoKeysConfig.isUpdateKey(ev)) {
					UpdateMediaLibrary();
				}
				if (LetsYoKeysConfig.isAboutKey(ev)) {
					aboutForm.ShowDialog(this);
				}
				if (LetsYoKeysConfig.isDebugKey(ev)) {
					debugWin.Show();
				}
				if (ev.Alt && ev.Control && ev.KeyCode == Keys.Z)
					testDialog();

			}
		}

		private void testDialog()
		{
			YoButton yoBut = new YoButton("","");

			LetsYoDialog.ShowOKDialog("Hello There!!!", this);
		}

		/// <summary>
		/// Seek and volume keys act on key down, so holding a key repeats them with the keyboard's
		/// auto-repeat.
		/// </summary>
		private void	mainFormKeyDownHandler(Object sender, KeyEventArgs ev)
		{
			if (LetsYoKeysConfig.isFastForwardKey(ev)) {
				// Seeking is allowed only while playing; a paused or stopped engine gets a message
				// instead.
				if (engine.Playing) {
					engine.FastForward();
					setInfo("Fast Forward " + MediaEngineHelper.giveCrntDur(engine), InfoType.INFO);
				}
				else
					setInfo("Cannot Fast Forward, Nothing is Playing... ", InfoType.INFO);
			}
			else if (LetsYoKeysConfig.isRewindKey(ev)) {
				if (engine.Playing) {
					engine.Rewind();
					setInfo("Rewind " + MediaEngineHelper.giveCrntDur(engine), InfoType.INFO);
				}
				else
					setInfo("Cannot Rewind, Nothing is Playing... ", InfoType.INFO);
			}
			else if (LetsYoKeysConfig.isVolUpKey(ev)){
				engine.VolUp();
				ShowVolume();
			}
			else if (LetsYoKeysConfig.isVolDownKey(ev)){
				engine.VolDown();
				ShowVolume();				
			}
		}
		/// <summary>
		/// Cleans up before the window closes; the close goes on when cleanUp returns true.
		/// </summary>
		private void cancelHandler(Object Sender, CancelEventArgs cev)
		{	if (!cleanUp()) cev.Cancel = true;	}

		/// <summary>
		/// The clip rectangle is used as both source and destination, so the image is drawn
		/// unscaled from the panel's top-left corner and only the area needing a repaint is
		/// redrawn.
		/// </summary>
		private void mainFormPanelImagePainter(Object o, PaintEventArgs pev)
		{	pev.Graphics.DrawImage(mainFormPanelBackgroundImage, pev.ClipRectangle, pev.ClipRectangle, GraphicsUnit.Pixel); }

		private void resizeDisplayArea()
		{
			// The video takes a quarter of the form each way and the container adds 30% below it
			// for the controls. On 1920x1080 that gives a 480x270 video in a 480x351 container
			// placed at (10, 648).
			Size	displayAreaNewSize = new Size(this.Width / 4, this.Height / 4);
			// Size and location are assigned only when they change, which avoids extra resize and
			// move events on the video panel.
			if (!displayAreaNewSize.Equals(DisplayArea.Size))
				DisplayArea.Size	= displayAreaNewSize;
			DisplayArea.Location = new Point(0, 0);
			DisplayAreaContainer.Size	= new Size(DisplayArea.Width, DisplayArea.Height * 13 / 10);
			volControl.Size = new Size(DisplayArea.Width, 10);
			// The 10-pixel volume bar sits on the container's bottom edge, at y 341 in the
			// 1920x1080 case.
			volControl.Location = new Point(0, DisplayAreaContainer.Height - volControl.Height);
			Point containerNewLocation = new Point(10, this.Height * 6 / 10);
			if (!containerNewLocation.Equals(DisplayAreaContainer.Location))
				DisplayAreaContainer.Location	= containerNewLocation;

			// Button row height is a sixth of the container, 58 pixels in that example, placed
			// directly under the video at y 270.
			int h = DisplayAreaContainer.Height / 6;

			controlBtnPanel.Location	= new Point(0, DisplayArea.Height);
			controlBtnPanel.Size			= new Size(DisplayAreaContainer.Width, h);
		}

		#region OnSizeHandler methods
		private void resizeHandler(Object sender, EventArgs ev)
		{
			fileBrowserPanel.disp.layoutComponents();
			playListPanel.disp.layoutComponents();
			// The library page lays out its buttons, while the other two pages lay out all their
			// components.
			mediaLibPanel.disp.layoutButtons();

			resizeDisplayArea();
		}
		#endregion

		private void ShowVolume()
		{	setInfo("Volume " + MediaEngineHelper.RoundOffVolume(engine), InfoType.INFO); }

		private void SaveFileForResume(String fname, int duration, int loc)
		{
			// Only files longer than the configured duration get a resume row. The old row for the
			// same file is deleted before the insert, so each file keeps at most one stored
			// position.
			if (duration > LetsYoConfig.SaveForResumeDuration) {
				string query = "select location from resumefile where fname='" + DBUtils.normalize(fname) + "'";
				ArrayList rows = DBUtils.executeQuery(LetsYoConfig.DatabaseFileName,query);
				if (rows.Count != 0) {
					query = "delete from resumefile where fname='" + DBUtils.normalize(fname) + "'";
					DBUtils.executeNonQuery(LetsYoConfig.DatabaseFileName,query);
				}
				query = "insert into resumefile(fname,location) Values('" + DBUtils.normalize(fname) + "'," + loc + ")";
				DBUtils.executeNonQuery(LetsYoConfig.DatabaseFileName,query);
			}
		}

		/// <summary>
		/// Called when a file plays to the end, so the next play of that file starts from the
		/// beginning.
		/// </summary>
		private void RemoveFileFromResume(String fname)
		{
			string	query = "delete from resumefile where fname='" + DBUtils.normalize(fname) + "'";
			DBUtils.executeNonQuery(LetsYoConfig.DatabaseFileName, query);
		}

		private void mainFormMediaHandler(Object s, MediaEventArgs mev)
		{
			if (mev.Type == MediaEvent.Playing)	{
				setInfo(MediaEngineHelper.getPlayingString(engine, mev.fileName), InfoType.SCROLL);
			}
			else if (mev.Type == MediaEvent.Stopped) {
				// Both calls use CLEAR; the empty one is sent first, then "Stopped".
				setInfo("", InfoType.CLEAR);
				setInfo("Stopped", InfoType.CLEAR);
				// Stopping keeps the position reached, for GetResumeLocation to find later.
				SaveFileForResume(mev.fileName, mev.Duration, mev.CurrentLocation);
			}
			else if (mev.Type == MediaEvent.Failed)	{
				setInfo("", InfoType.CLEAR);
				setInfo("\tFailed to Play " + mev.fileName, InfoType.INFO);
			}
			else if (mev.Type == MediaEvent.Completed) {
				setInfo("", InfoType.CLEAR);
				RemoveFileFromResume(mev.fileName);
			}
			else if (mev.Type == MediaEvent.FullScreen) {
				// While the full-screen form is in use the main window is hidden; the Window event
				// shows it again and brings it to the front.
				this.Hide();
			}
			else if (mev.Type == MediaEvent.Window) {
				this.Show();
				GetFocus();
			}
			else if (mev.Type == MediaEvent.VolumeChanged)	{
				ShowVolume();
			}
		}

		protected	void showPanel(Panel p)
		{
			// Returning early when the page is already shown skips the clear and re-add, which
			// would rebuild the panel's contents.
			if (mainBackPanel.Controls.Contains(p)) {
				return;
			}

			// Clearing detaches the previous page, so mainBackPanel never holds more than one.
			mainBackPanel.Controls.Clear();
			mainBackPanel.Controls.Add(p);
		}

		private	void reassignDisplay(Panel p)
		{
			// Takes the video container off the playlist, file browser and home pages in turn. It
			// stops early if the target page already holds it, and otherwise adds it to the
			// target. The library page is never one of the hosts checked here.
			if ((p == playListPanel.disp) && (playListPanel.disp.Controls.Contains(DisplayAreaContainer)))
				return;
			else
				playListPanel.disp.Controls.Remove(DisplayAreaContainer);

			if ((p == fileBrowserPanel.disp) && (fileBrowserPanel.disp.Controls.Contains(DisplayAreaContainer)))
				return;
			else
				fileBrowserPanel.disp.Controls.Remove(DisplayAreaContainer);

			if ((p == mainFormPanel) && (mainFormPanel.Controls.Contains(DisplayAreaContainer)))
				return;
			else
				mainFormPanel.Controls.Remove(DisplayAreaContainer);

			p.Controls.Add(DisplayAreaContainer);
		}

		public void showFileBrowserPanel()
		{
			// Order matters: the page is shown, then given the video container, then laid out so
			// the layout sees the container, and finally its doWork runs.
			showPanel(fileBrowserPanel.disp);
			reassignDisplay(fileBrowserPanel.disp);
			fileBrowserPanel.disp.layoutComponents();
			fileBrowserPanel.doWork();
		}

		public void showPlaylist()
		{
			showPanel(playListPanel.disp);
			reassignDisplay(playListPanel.disp);
			playListPanel.disp.layoutComponents();
			playListPanel.doWork();
		}

		public void showMediaLibPanel()
		{
			showPanel(mediaLibPanel.disp);
			reassignDisplay(mediaLibPanel.disp);
			mediaLibPanel.disp.layoutComponents();
			mediaLibPanel.doWork();
		}

		/// <summary>
		/// retCtrl is the panel object, not its disp, and it picks which button gets focus on
		/// return; the form itself (the home key) focuses Open File. null focuses none of them.
		/// </summary>
		public void showMainPanel(Object retCtrl)
		{
			showPanel(mainFormPanel);
			reassignDisplay(mainFormPanel);

			// The three checks are independent ifs compared by reference, so a value that matches
			// none of them leaves focus where the Layout handler put it.
			if (retCtrl == mediaLibPanel)
				mediaLibBtn.Focus();
			if (retCtrl == fileBrowserPanel || retCtrl == this)
				openFileBtn.Focus();
			if (retCtrl == playListPanel)
				playlistBtn.Focus();
		}

		/// <summary>
		/// Every status message goes through the info label, whose infoType decides whether text
		/// scrolls, times out or clears.
		/// </summary>
		public void setInfo(String	info, InfoType infoType)	{	mainInfoLbl.setInfo(info, infoType);	}

		protected void	GetFocus()
		{
			// Setting TopMost and then clearing it raises the window above others without leaving
			// it permanently on top.
			TopMost=true;
			Activate();
			this.BringToFront();
			this.Focus();
			TopMost=false;
		}

		protected override void WndProc (ref Message m) {
			if (m.Msg == WM_SYSCOMMAND) {
				// The low four bits of wParam are the system's own, so they are masked off.
				if ( ((m.WParam.ToInt32() & 0xFFF0) == SC_SCREENSAVE) ||  ((m.WParam.ToInt32() & 0xFFF0) == SC_MONITORPOWER) ) {
					m.Result = System.IntPtr.Zero;
					return;
				}
			}
			base.WndProc (ref m);
		}

		/// <summary>
		/// Returns the stored position of the file's resume row, or 0 when there is none, which
		/// means play from the start.
		/// </summary>
		public int GetResumeLocation(string fname)
		{
			string	query = "select location from resumefile where fname='" + DBUtils.normalize(fname) + "'";
			ArrayList rows = DBUtils.executeQuery(LetsYoConfig.DatabaseFileName, query);
			if (rows.Count != 0)
				return int.Parse(rows[0].ToString());
			return 0;
		}

		/// <summary>
		/// Builds a label styled from the info settings of the current theme, for callers that need
		/// one matching the rest of the window.
		/// </summary>
		public YoLabel defaultYoLabel()
		{
			YoLabel yoLabel = new YoLabel();
			yoLabel.Font = LetsYoConfig.ButtonFont;
			yoLabel.AutoSetRadius = true;
			yoLabel.GradientStartColor = LetsYoConfig.infoGradientColor1;
			yoLabel.GradientEndColor = LetsYoConfig.infoGradientColor2;
			yoLabel.ForeColor = LetsYoConfig.infoForeColor;
			yoLabel.GradientMode = LetsYoConfig.MessageGradientMode;
			yoLabel.ShowShadow = LetsYoConfig.infoShowShadow;
			return yoLabel;
		}

		public static void Main(String[] args)
		{
			SplashScreen splash;
			MainForm mainForm;
			// Must run first: the config, icons and theme are then found relative to the
			// executable's folder, not the folder the program was started from.
			setCWD();

			LetsYoConfig.loadDefaults();

			#region One Instance at a Time
			// To avoid executing two instances of the Player

			if (LetsYoConfig.AllowSingleInstanceOnly)
			{
				// The first instance creates and owns the named mutex. A later one cannot get it
				// within zero milliseconds while the first still holds it, and it returns without
				// opening a window.
				s_Mutex = new Mutex(true, "LetsYoQuaritra"); 
				
				if (!s_Mutex.WaitOne(0, false))
				{
					return;
				}
			}
			#endregion


			// The splash stays up until the main form's Shown event hides and disposes it.
			splash	= new SplashScreen();
			splash.Show();
			// Paints the splash now: no message is handled before Application.Run.
			splash.Refresh();
			mainForm	= new MainForm();
			mainForm.Shown += new EventHandler((object o, EventArgs ev) =>
			{
				splash.Hide();
				splash.Dispose();
				mainForm.GetFocus();
			});

			// Pages must exist before the switch below shows one of them.
			mainForm.setUpPanels();
			// StartUpIndex picks the first page: 0 home, 1 playlist, 2 file browser, 3 library,
			// and any other value falls back to home.
			switch (LetsYoConfig.StartUpIndex) {
				case 0:
					mainForm.showMainPanel(null);
					break;
				case 1:
					mainForm.showPlaylist();
					break;
				case 2:
					mainForm.showFileBrowserPanel();
					break;
				case 3:
					mainForm.showMediaLibPanel();
					break;
				default:
					Console.WriteLine("Unrecognized StartUp Panel Specified\nReseting to MainForm");
					mainForm.showMainPanel(null);
					break;
			}
			// Loading the saved playlist synchronously means the list is complete before the
			// window appears.
			mainForm.loadPlaylistNonThread();
			mainForm.Show();
			// A file passed on the command line is handed to the engine's Sample once the form is
			// visible.
			if (args.Length != 0)
				mainForm.Sample(args[0]);

			Application.Run(mainForm);
		}

		private	void	Sample(String fname)	{
			engine.Sample(fname);
		}

		private	static void setCWD()
		{
			string exePath = Application.ExecutablePath;
			// Keeps everything before the last separator, so "/opt/letsyo/LetsYo.exe" becomes
			// "/opt/letsyo".
			int idx = exePath.LastIndexOf(Path.DirectorySeparatorChar);
			Directory.SetCurrentDirectory(exePath.Substring(0, idx));
		}
	}
}
