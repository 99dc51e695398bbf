/*
 * Runs the borderless, topmost, maximized window that shows playback and takes keyboard and mouse
 * input while the media engine is full screen. Engine notifications and key events pass through
 * this form, which forwards them to the engine and confirms each action with a status label that a
 * background thread hides after LetsYoConfig.MessageTimeout. In setting mode one SettingControl is
 * hosted on the form and gets every key event first. Only keys it leaves unhandled reach the
 * form's own bindings. SettingMode and SettingCtrl are always set and cleared together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using LetsYoControls;

public class FullScreenForm:System.Windows.Forms.Form
{
	private const int WM_SYSCOMMAND = 0x0112;
	/// <summary>
	/// Win32 command codes compared against the wParam of WM_SYSCOMMAND in WndProc.
	/// </summary>
	private const int SC_SCREENSAVE = 0xF140;
	private const int SC_MONITORPOWER = 0xF170;

	protected MediaEngine engine;
	protected LetsYo.MainForm mainForm;
	/// <summary>
	/// Shared by every message; ShowMessage rewrites its text and width each time, so only the
	/// latest message is visible.
	/// </summary>
	private LetsYoControls.YoLabel statusLabel = new LetsYoControls.YoLabel();
	private System.Threading.ThreadStart messageThreadStart;
	/// <summary>
	/// Timer thread for the label; ShowMessage aborts any live one before starting a new one, so
	/// only the newest message sets the hide time.
	/// </summary>
	private System.Threading.Thread messageThread;
	private LetsYo.InfoSettingPanel infoSettingPanel;
	private LetsYo.SeekSettingControl seekSettingPanel;
	private bool SettingMode = false;
	/// <summary>
	/// Auto-hide timer for a setting panel, aborted whenever setSettingPanel installs a new panel.
	/// </summary>
	private System.Threading.Thread settingThread;
	private LetsYo.SettingControl SettingCtrl;
	/// <summary>
	/// Last text passed to ShowMessage; threadMethod hands it on, but the hide step does not
	/// compare it.
	/// </summary>
	private string msg ="";

	// constructor
	public FullScreenForm(LetsYo.MainForm mf,MediaEngine engine)
	{
		this.Text = "LetsYo";
		this.BackgroundImage = LetsYo.LetsYoConfig.DefaultImage;
		this.BackgroundImageLayout = ImageLayout.Zoom;
		this.BackColor = Color.Black;
		this.engine = engine;
		// Engine notifications drive the form: stopping, completing or leaving full screen closes
		// any setting panel, entering full screen pulls the form to the front and activates it so
		// key events arrive here, and starting playback shows the playing text.
		this.engine.notify += delegate(object s,LetsYo.MediaEventArgs mev)
		{
			// handle the exits
			if(mev.Type == LetsYo.MediaEvent.Stopped || mev.Type == LetsYo.MediaEvent.Completed
					|| mev.Type == LetsYo.MediaEvent.Window) 
				ExitSettingMode();

			if(mev.Type == LetsYo.MediaEvent.FullScreen)
			{
				if(!this.engine.ContainsAudioOnly())
					if(this.Controls.Contains(statusLabel))
						reAddStatusLabel();
                this.BringToFront();
                this.Activate();
			}
			if(mev.Type == LetsYo.MediaEvent.Playing)
			{
				ShowMessage(LetsYo.MediaEngineHelper.getPlayingString(this.engine,mev.fileName));
			}
		};
		this.mainForm = mf;
		// setting panels
		this.infoSettingPanel = new LetsYo.InfoSettingPanel(engine);
		// seek panel
		this.seekSettingPanel = new LetsYo.SeekSettingControl(engine);

		// handling keys
		this.KeyPreview = true; // to enable key handling in the form
		
		// other stuff
		TopMost = true;
		// With TopMost and no border, maximizing makes the form cover the whole screen.
		WindowState = FormWindowState.Maximized;
		FormBorderStyle = FormBorderStyle.None;
		// Closing the window is cancelled in cancelHandler, so the form is never closed from here;
		// it only returns the engine to window mode.
		this.Closing += new System.ComponentModel.CancelEventHandler(this.cancelHandler);
		this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.keyDownHandler);
		this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.fullScreenKeyUpHandler);
		this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.keyPressHandler);
		this.MouseWheel += new MouseEventHandler(this.mouseWheelHandler);
		this.MouseDoubleClick += new MouseEventHandler(this.mouseDblClick);
		this.VisibleChanged += new EventHandler(visibilityHandler);

		// Label is added hidden; ShowMessage shows it.
		this.setUpStatusLabel();
		this.statusLabel.Hide();
		this.Controls.Add(this.statusLabel);
	}

	public void setUpStatusLabel()
	{
		this.statusLabel.ForeColor = LetsYo.LetsYoConfig.MessageForeColor;
		this.statusLabel.BackColor = LetsYo.LetsYoConfig.MessageBackColor;
		this.statusLabel.GradientStartColor = LetsYo.LetsYoConfig.MessageGradientColor1;
		this.statusLabel.GradientEndColor = LetsYo.LetsYoConfig.MessageGradientColor2;
                this.statusLabel.GradientMode = LetsYo.LetsYoConfig.MessageGradientMode;
		this.statusLabel.Size = LetsYo.LetsYoConfig.MessageSize;
		this.statusLabel.Font = LetsYo.LetsYoConfig.MessageFont;
		this.statusLabel.ScrollOnNeed = false;
		Rectangle bounds = Screen.PrimaryScreen.Bounds;
		// Placed 3% in from the top-left of the primary screen, e.g. 1920x1080 gives (57, 32)
		// after truncation.
		int x = (int)(bounds.Width * 0.03);
		int y = (int)(bounds.Height * 0.03);
		this.statusLabel.Location = new Point(x,y);

		this.VisibleChanged += new EventHandler(visibilityHandler);
	}

	private void ShowVolume()
	{
		this.ShowMessage("Vol "+LetsYo.MediaEngineHelper.RoundOffVolume(this.engine));
	}

	/// <summary>
	/// Removes and re-adds the label only when it is already a child, so it is never added here for
	/// the first time.
	/// </summary>
	private void reAddStatusLabel()
	{
		if(this.Controls.Contains(this.statusLabel))
		{
			this.Controls.Remove(this.statusLabel);
			this.Controls.Add(this.statusLabel);
		}
	}

	// Form controlling methods
	protected  void visibilityHandler(object sender, EventArgs ev)
	{
		// Hiding the form drops any open setting panel, so no stale panel is present when it is
		// shown again.
		if(this.Visible)
		{
		}
		else
			if(this.inSettingMode()) this.ExitSettingMode();
	}

	// showing messages and temporary stuff
	public void ShowMessage(string str)
	{
	// Nothing is shown, and no timer is started, while the form is hidden.
	if(!this.Visible) return;
		msg = str;
		SizeF size;
		using(Graphics g = this.statusLabel.CreateGraphics())
			size = g.MeasureString(str, this.statusLabel.Font);
		// Label width follows the measured text, rounded up so the last glyph is not clipped.
		this.statusLabel.Width = (int)Math.Ceiling(size.Width);
		
		this.statusLabel.Text = str;
		
		if(messageThread != null)
			if(messageThread.IsAlive) messageThread.Abort();

		this.messageThreadStart = new ThreadStart(this.threadMethod);
		this.messageThread = new Thread(this.messageThreadStart);
		try
		{
            if(!engine.ContainsAudioOnly())
				this.reAddStatusLabel();
			this.statusLabel.Show();
			this.statusLabel.BringToFront();
			messageThread.Start();

		}catch(System.Exception e) { Console.WriteLine("Excp Starting Thread "+e);}
	}

	public void threadMethod()
	{
		try
		{
			Thread.Sleep(LetsYo.LetsYoConfig.MessageTimeout);
			// Runs on the timer thread, so hiding has to be marshalled to the UI thread; the catch
			// absorbs the abort raised when a newer message cancels this timer.
			this.HideLabelToBack(this.msg);
		}catch(Exception) {}
	}
	delegate void HideLabelCallback(string text);

	private void HideLabelToBack(string text)
	{
		// Re-enters itself through Invoke so that Hide runs on the thread that owns the label.
		if (this.statusLabel.InvokeRequired)
		{
			HideLabelCallback d = new  HideLabelCallback(HideLabelToBack);
			statusLabel.Invoke(d, new object[] { text });
		}
		else
		{
			statusLabel.Hide();
		}
	}

	private void HideLabelToBack1(string text)
	{
		if (this.InvokeRequired)
		{
			HideLabelCallback d = new HideLabelCallback(HideLabelToBack);
			this.Invoke(d, new object[] { text });
		}
		else
		{
			statusLabel.Hide();
		}
	}
	// setting panel controlling methods

	public bool inSettingMode() { return SettingMode; }
	/// <summary>
	/// Adds the panel, enters setting mode and calls StartWork. With autoHide a timer removes the
	/// panel after MessageTimeout; otherwise it stays until a key or engine event removes it.
	/// </summary>
	public void setSettingPanel(LetsYo.SettingControl ctrl,bool autoHide)
	{
		this.Controls.Add((Control)ctrl);
		SettingCtrl = ctrl;
		SettingMode = true;
		if(settingThread != null)
			if(settingThread.IsAlive) settingThread.Abort();
		ctrl.BringToFront();
		ctrl.StartWork();
		if(autoHide)
		{
			this.settingThread = new Thread(new ThreadStart(settingThreadMethod));
			try
			{
				this.settingThread.Start();
			}catch(Exception e)
			{
                Console.WriteLine("Excp Starting Setting Hide Thread "+e.Message);
			}
		}
	}

	private void settingThreadMethod()
	{
		try
		{
			System.Threading.Thread.Sleep(LetsYo.LetsYoConfig.MessageTimeout);
			// Reads SettingCtrl only after the sleep, so it removes whichever panel is current at
			// that moment.
			RemoveSetting(SettingCtrl);			
		}catch(Exception) {}
	}

	private delegate void RemoveSettingCallBack(LetsYo.SettingControl ctrl);

	/// <summary>
	/// Called from the auto-hide thread; Invoke moves the removal onto the UI thread.
	/// </summary>
	private void RemoveSetting(LetsYo.SettingControl ctrl)
	{
		if (this.InvokeRequired)
		{
			RemoveSettingCallBack d = new RemoveSettingCallBack(RemoveSetting);
			this.Invoke(d, new object[] { ctrl });
		}
		else
		{
			removeSettingPanel(ctrl);			
		}
	}

	/// <summary>
	/// Returns false and leaves setting mode untouched when the given panel is not on the form.
	/// </summary>
	public bool removeSettingPanel(LetsYo.SettingControl ctrl)
	{
		if(this.Controls.Contains((Control)ctrl))
		{
			this.Controls.Remove((Control)ctrl);
			SettingMode = false;
			SettingCtrl = null;
			return true;
		}
		else
			return false;
	}

	/// <summary>
	/// Does nothing when no panel is set, so engine events can call it at any time.
	/// </summary>
	public  void ExitSettingMode()
	{
		if(SettingCtrl != null)
		{
			if(this.Controls.Contains((Control)SettingCtrl))
				this.Controls.Remove((Control)SettingCtrl);
			SettingCtrl = null;
			SettingMode = false;
		}
	}

	public void RemoveAll1()
	{
		this.Controls.Clear();
		SettingCtrl = null;
		SettingMode = false;
	}

	// Input handling methods

	// handles keys in setting mode and
	private void keyDownHandler(Object sender, System.Windows.Forms.KeyEventArgs kev)
	{
		// The setting control sees the key first and can stop the default bindings below by
		// setting Handled.
		if(inSettingMode())
		{
			// letting key handling be done by SetingCtrl
			SettingCtrl.handleKeyDownEvent(kev);
		}

		if(kev.Handled ) return;
		else
		{
			// not handled
			// handling here
			if(LetsYo.LetsYoKeysConfig.isFastForwardKey(kev))
			{
				this.engine.FastForward();
				kev.Handled = true;
				this.ShowMessage("Fwd "+LetsYo.MediaEngineHelper.giveCrntDur(engine));
			}
			// otherwise
			else if(LetsYo.LetsYoKeysConfig.isRewindKey(kev))
			{
				this.engine.Rewind();
				kev.Handled = true;
				this.ShowMessage("Rewind "+LetsYo.MediaEngineHelper.giveCrntDur(engine));
			}
						// otherwise
			else if(LetsYo.LetsYoKeysConfig.isVolUpKey(kev) || kev.KeyCode == Keys.Right)
			{
				this.engine.VolUp();
				kev.Handled = true;
				this.ShowVolume();
			}
						// otherwise
			else if(LetsYo.LetsYoKeysConfig.isVolDownKey(kev) || kev.KeyCode == Keys.Left)
			{
				this.engine.VolDown();
				kev.Handled = true;
				this.ShowVolume();
			}
			else if(kev.Handled) this.ExitSettingMode();
			// else let the other form handle
		}
	}
	// handles keys to be processed in full screen mode and setting mode
	// handles setting mode first
	private void fullScreenKeyUpHandler(Object sender,KeyEventArgs kev)
	{
		// handling if in setting mode
		if(inSettingMode())
			this.SettingCtrl.handleKeyUpEvent(kev);

		// If the setting control consumed the key up, no other binding runs.
		if(kev.Handled) return;

		// In setting mode, Escape closes whichever panel is open. Its own toggle key (goto-time or
		// info) closes that panel as well.
		if(this.getFullScreenForm().inSettingMode())
		{
			// escape handling when in setting mode
			if(kev.KeyCode == Keys.Escape || LetsYo.LetsYoKeysConfig.isGotoTimeKey(kev))
			{
				if(this.getFullScreenForm().Controls.Contains(this.seekSettingPanel))
				{
					this.getFullScreenForm().removeSettingPanel(this.seekSettingPanel);
					kev.Handled = true;
					return;
				}
			}
			if(kev.KeyCode == Keys.Escape || LetsYo.LetsYoKeysConfig.isInfoKey(kev))
			{
				if(this.getFullScreenForm().Controls.Contains(this.infoSettingPanel))
				{
					this.getFullScreenForm().removeSettingPanel(this.infoSettingPanel);
					kev.Handled = true;
					return;
				}
			}
			if(kev.KeyCode == Keys.Return )
			{
				// enter
				// call the seekto function
				if(this.getFullScreenForm().Controls.Contains(this.seekSettingPanel))
				{
					long time = seekSettingPanel.getTime();
					long crntDur = engine.getDurationInSeconds();
					// Seeks only to a time before the end of the media, e.g. 90 with a duration of
					// 60 does nothing, but the key is still consumed.
					if( time < crntDur )
						this.engine.seekToSecs(time);
					kev.Handled = true;
					return;
				}

				// quit be removing controls
				else if(this.getFullScreenForm().Controls.Contains(this.infoSettingPanel))
				{
					this.getFullScreenForm().removeSettingPanel(this.infoSettingPanel);
					kev.Handled = true;
					return;
				}
			}
			if(kev.Handled) return;
		}

		// handle other keys
		if(kev.Handled) return;
		if(!kev.Handled)
		{
			// Plain Escape with no modifier leaves full screen, as does the configured full-screen
			// key.
			if(LetsYo.LetsYoKeysConfig.isFullScreenKey(kev) || (!kev.Control && !kev.Alt && !kev.Shift && (kev.KeyCode==Keys.Escape)) )
			{
				engine.goWindow();
				kev.Handled = true;
			}
			else if(LetsYo.LetsYoKeysConfig.isMuteKey(kev))
			{
                // The message is chosen before ToggleMute, so it names the state after the toggle.
                if(engine.Mute)
					this.getFullScreenForm().ShowMessage("Mute OFF");
                else
                    this.getFullScreenForm().ShowMessage("Mute ON");
				engine.ToggleMute();
				kev.Handled = true;
			}
			else if(LetsYo.LetsYoKeysConfig.isNextKey(kev) || kev.KeyCode == Keys.Up)
			{
				this.getFullScreenForm().ShowMessage("Play Next");
				engine.PlayNext();
				this.ExitSettingMode();
				kev.Handled = true;
			}
			else if(LetsYo.LetsYoKeysConfig.isPrevKey(kev) || kev.KeyCode == Keys.Down)
			{
				this.getFullScreenForm().ShowMessage("Play Prev");
				engine.PlayPrev();
				this.ExitSettingMode();
				kev.Handled = true;
			}
			else if(LetsYo.LetsYoKeysConfig.isPlayKey(kev))
			{
				engine.Play();
				this.getFullScreenForm().ShowMessage("Play");
				kev.Handled = true;
			}
			else if(LetsYo.LetsYoKeysConfig.isStopKey(kev))
			{
				engine.Stop();
				this.getFullScreenForm().ShowMessage("Stop");
				this.ExitSettingMode();
				kev.Handled = true;
			}
			else if(LetsYo.LetsYoKeysConfig.isPauseKey(kev) 
					|| (!kev.Control && !kev.Alt && !kev.Shift
						&& (kev.KeyCode == Keys.Space || kev.KeyCode == Keys.Return)) )
			{
                if(engine.Paused())
                    this.getFullScreenForm().ShowMessage("Resume");
                else
					this.getFullScreenForm().ShowMessage("Pause "+LetsYo.MediaEngineHelper.giveCrntDur(engine));
				engine.TogglePause();
				kev.Handled = true;
			}
			else
			{
				// not handled by fullscreen
				// go to main form if possible else give up
				if(engine.isFullScreened())
				{
					// These keys need the main window, so the engine leaves full screen before the
					// main form shows the requested panel.
					if(LetsYo.LetsYoKeysConfig.isShowOpenFileKey(kev))
					{
						// go normal
						engine.goWindow();
						// show the openFile panel
						mainForm.showOpenFile();
						kev.Handled = true;
						return;
					}
           				if(LetsYo.LetsYoKeysConfig.isShowPlaylistKey(kev))
					{
						// go normal
						engine.goWindow();
						mainForm.showPlaylist();
						kev.Handled = true;
						return;
					}
					if(LetsYo.LetsYoKeysConfig.isLetsYoKey(kev))
					{
						// go normal
						engine.goWindow();
						// show the main panel
						this.mainForm.showLetsYoPanel();
						kev.Handled = true;
						return;
					}
				}

				// other purely fullscreen stuff
				if(LetsYo.LetsYoKeysConfig.isGotoTimeKey(kev))
				{
					this.handleSeekSetting();
					kev.Handled = true;
				}
				else if(LetsYo.LetsYoKeysConfig.isInfoKey(kev))
				{
					this.handleShowInfo(false);
					kev.Handled = true;
				}
				else
				{
				}
			}
		}
	}

	// passes key presses to the setting control in setting mode
	private void keyPressHandler(Object sender,KeyPressEventArgs kpev)
	{
		if(inSettingMode())
			this.SettingCtrl.handleKeyPressEvent(kpev);
	}
	

	
	/// <summary>
	/// Returns this form itself.
	/// </summary>
	private FullScreenForm getFullScreenForm() { return this; }

	protected void handleSeekSetting()
	{
		// Opens the seek panel only in full screen and only when no other panel is open, so at
		// most one panel is hosted at a time.
		if(engine.isFullScreened())
		{
			if(! getFullScreenForm().inSettingMode() )
			{
				getFullScreenForm().setSettingPanel(this.seekSettingPanel,false);
			}
		}
	}

	protected void handleShowInfo(bool autoHide)
	{
		// in full screen only
		if(engine.isFullScreened())
		{
			if(!getFullScreenForm().inSettingMode())
			{
				getFullScreenForm().setSettingPanel(this.infoSettingPanel,autoHide);
			}
		}
	}

	// handle double clicks, mousewheel scrolling etc
	private void mouseDblClick(object sender,MouseEventArgs ev)
	{
		if(this.engine.isFullScreened()) this.engine.goWindow();
	}

	private void mouseWheelHandler(object o, MouseEventArgs mev)
	{
		// Positive wheel delta raises the volume; zero or negative lowers it.
		if(mev.Delta>0) this.engine.VolUp();
		else this.engine.VolDown();
		ShowVolume();
	}

	protected override void WndProc(ref System.Windows.Forms.Message m)
	{                    //0x0112 == WM_SYSCOMMAND, 'System Command'
	  if(m.Msg == WM_SYSCOMMAND)
	  {
		// The low four bits of the SC_ code are masked off as Win32 requires, and swallowing these
		// commands stops the screen saver and monitor power-off during playback.
		if(((m.WParam.ToInt32() & 0xFFF0) == SC_SCREENSAVE) ||
			((m.WParam.ToInt32() & 0xFFF0) == SC_MONITORPOWER))

	      {
		return;
		}                                                                             
	  }

	  base.WndProc(ref m);
	}

	private void cancelHandler(object sender,CancelEventArgs cev)
	{
		// Closing is turned into a return to window mode.
		cev.Cancel=true;
		this.engine.goWindow();
	}
}
