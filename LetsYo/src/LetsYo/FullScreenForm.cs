/*
 * Plays media full screen in a borderless topmost window and turns media engine events, keys,
 * mouse buttons and the wheel into playback commands. Engine notifications move the pointer away
 * or back and close any open panel. Key-down runs seeking and volume, while key-up toggles panels,
 * runs transport commands and hands control back to the main window. A status label shows short
 * messages that a background thread hides after the configured timeout. Seek and info panels are
 * added as child controls, and SettingMode and SettingCtrl record which one receives forwarded
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using LetsYoControls;
using LetsYoMedia;
using System.Drawing;
using System.ComponentModel;

namespace LetsYo
{
    public class FullScreenForm : Form
    {
        /// <summary>
        /// Win32 system-command message and command codes that WndProc swallows, so the screen
        /// saver and monitor power-off do not start while this window gets the message.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_SCREENSAVE = 0xF140;
        const int SC_MONITORPOWER = 0xF170;

        /// <summary>
        /// Panel that receives forwarded key events, or null when none is open; setSettingPanel
        /// sets it together with SettingMode, and removeSettingPanel and ExitSettingMode clear
        /// both.
        /// </summary>
        private SettingControl SettingCtrl;
        private bool SettingMode = false;
        YoLabel statusLabel = new YoLabel();
        /// <summary>
        /// Checked on each FullScreen event; when true, the pointer is moved off screen and
        /// isCursorHidden records it.
        /// </summary>
        bool hideCursorOnFullScreen = true;
        bool isCursorHidden = false;
        /// <summary>
        /// Place ShowCursor moves the pointer back to; the initial (400, 400) is used if ShowCursor
        /// runs before any HideCursor has saved a position.
        /// </summary>
        Point savedCursorPos = new Point(400, 400);


        /// <summary>
        /// Shared playback engine; its notify event drives doMediaEvents, and every command here is
        /// sent to it.
        /// </summary>
        protected MediaEngine engine;
            
        /// <summary>
        /// Owner window, used to open its file browser, playlist and media library after leaving
        /// full screen.
        /// </summary>
        protected MainForm mainForm;

        /// <summary>
        /// Builds the form once with its engine and owner and wires every input handler; the panels
        /// and status label built here are reused for the life of the form.
        /// </summary>
        public FullScreenForm(MainForm mf, MediaEngine engine)
        {
            Text = "LetsYo";
            BackgroundImage = LetsYoConfig.DefaultImage;
            BackgroundImageLayout = ImageLayout.Zoom;
            BackColor = Color.Black;
            KeyPreview = true;
            // Topmost, maximized and borderless together make the form cover the whole screen,
            // including the taskbar. Without a window manager to maximize it, the bounds give it
            // the screen.
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            WindowState = FormWindowState.Maximized;
            FormBorderStyle = FormBorderStyle.None;
            this.engine = engine;
            // Engine events arrive through this handler, so cursor state and panel cleanup follow
            // playback changes even when no key is pressed.
            this.engine.notify += new MediaEventHandler(doMediaEvents);
            mainForm = mf;
            // Both panels are created once and re-added to Controls each time they are shown, so
            // their state carries over between showings.
            infoSettingPanel = new InfoSettingPanel(engine);
            seekSettingPanel = new SeekSettingControl(engine);
            // Closing is always cancelled by cancelHandler, which sends the engine back to window
            // mode instead.
            Closing += cancelHandler;
            KeyDown += keyDownHandler;
            KeyUp += fullScreenKeyUpHandler;
            KeyPress += keyPressHandler;
            MouseWheel += mouseWheelHandler;
            // Both mouse events go to goWindow, which tells them apart by button and click count.
            MouseDoubleClick += goWindow;
            MouseClick += goWindow;
            this.VisibleChanged += visibilityHandler;
            
            
            // The label is configured and kept hidden as a child control until ShowMessage has
            // text for it.
            setUpStatusLabel();
            statusLabel.Hide();

            Controls.Add(statusLabel);
        }


        /// <summary>
        /// The pointer is "hidden" by moving it past the right edge of the primary screen, 20
        /// pixels beyond its width (x = 1940 on a 1920-wide screen), rather than by Cursor.Hide;
        /// ShowCursor returns it to the position saved then.
        /// </summary>
        private void ShowCursor() { Cursor.Position = savedCursorPos; }
        private void HideCursor() { savedCursorPos = Cursor.Position; Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Width + 20, 0); }
        
        /// <summary>
        /// Stop, completion or a return to window mode closes any open panel and brings the pointer
        /// back; entering full screen raises and focuses the form and moves the pointer away; a new
        /// item shows its playing message.
        /// </summary>
        private void doMediaEvents(object s, MediaEventArgs mev)
        {
            if (mev.Type == MediaEvent.Stopped || mev.Type == MediaEvent.Completed || mev.Type == MediaEvent.Window)
            {
                ExitSettingMode();
                if (CursorHidden())
                {
                    ShowCursor();
                    isCursorHidden = false;
                }
            }
            else if (mev.Type == MediaEvent.FullScreen)
            {
                // For video only, the label is re-inserted into Controls, which resets its place
                // in the collection; audio-only media skips this.
                if(!engine.ContainsAudioOnly())
                    if (Controls.Contains(statusLabel))
                        reAddStatusLabel();
                // Bringing the form forward and activating it gives it keyboard focus, so the
                // KeyPreview handlers receive keys right after entering full screen.
                BringToFront();
                Activate();
                if (hideCursorOnFullScreen)
                {
                    isCursorHidden = true;
                    HideCursor();
                }
            }
            else if (mev.Type == MediaEvent.Playing)
            {
                ShowMessage(MediaEngineHelper.getPlayingString(engine, mev.fileName));
                if (Visible)
                {
                    // While full screen keeps the pointer away, the place saved on entering stays
                    // the one to restore; the pointer is only moved away again.
                    Point pos = savedCursorPos;
                    HideCursor();
                    if (CursorHidden())
                        savedCursorPos = pos;
                }
            }

        }

        /// <summary>
        /// Same dispatch as doMediaEvents, but hides the pointer with Cursor.Hide and Cursor.Show
        /// instead of moving it, and shows it on Playing whenever the form is visible. Cursor.Hide
        /// and Cursor.Show change a system display count, so hides and shows must pair up before
        /// the pointer reappears.
        /// </summary>
        private void doMediaEvents1(object s, MediaEventArgs mev)
        {
            if (mev.Type == MediaEvent.Stopped || mev.Type == MediaEvent.Completed || mev.Type == MediaEvent.Window)
            {
                ExitSettingMode();
                if (CursorHidden())
                {
                    Cursor.Show();
                    isCursorHidden = false;
                }
            }
            else if (mev.Type == MediaEvent.FullScreen)
            {
                if (!engine.ContainsAudioOnly())
                    if (Controls.Contains(statusLabel))
                        reAddStatusLabel();
                BringToFront();
                Activate();
                if (hideCursorOnFullScreen)
                {
                    isCursorHidden = true;
                    Cursor.Hide();
                }
            }
            else if (mev.Type == MediaEvent.Playing)
            {
                ShowMessage(MediaEngineHelper.getPlayingString(engine, mev.fileName));
                if (Visible)
                    Cursor.Show();
            }

        }
        /// <summary>
        /// Reports the flag kept by the media event handlers, not the pointer's real position or
        /// visibility.
        /// </summary>
        public bool CursorHidden()
        {
            return isCursorHidden;
        }
        /// <summary>
        /// Applies the message colours, gradient, size and font from LetsYoConfig and places the
        /// label 3% in from the top-left of the primary screen: on 1920x1080 that is (57, 32),
        /// since 57.6 and 32.4 are truncated.
        /// </summary>
        public void setUpStatusLabel()
        {
           statusLabel.ForeColor = LetsYoConfig.MessageForeColor;
           statusLabel.BackColor = LetsYoConfig.MessageBackColor;
           statusLabel.GradientStartColor = LetsYoConfig.MessageGradientColor1;
           statusLabel.GradientEndColor = LetsYoConfig.MessageGradientColor2;  
           statusLabel.GradientMode = LetsYoConfig.MessageGradientMode;
           statusLabel.ShowShadow = false;
           statusLabel.Size = LetsYoConfig.MessageSize;
           statusLabel.Font = LetsYoConfig.MessageFont;
           statusLabel.ScrollOnNeed = false;
           Rectangle sbounds = Screen.PrimaryScreen.Bounds;
           statusLabel.Location = new Point((int)(sbounds.Width * 0.03), (int) (sbounds.Height * 0.03));
        }

        /// <summary>
        /// Shows the engine volume after MediaEngineHelper rounds it, prefixed with "Vol ".
        /// </summary>
        private void ShowVolume()
        {
            ShowMessage("Vol "+MediaEngineHelper.RoundOffVolume(engine));
        }
        /// <summary>
        /// Does nothing unless the label is already a child; otherwise removes it and adds it back,
        /// which moves it to the end of the control collection.
        /// </summary>
        private void reAddStatusLabel()
        {
            if (Controls.Contains(statusLabel))
            {
                Controls.Remove(statusLabel);
                Controls.Add(statusLabel);
            }
        }
        /// <summary>
        /// When the form is hidden, any open panel is removed, so it is not still open the next
        /// time the form is shown.
        /// </summary>
        protected void visibilityHandler(object sender, EventArgs ev)
        {
            if (Visible)
            {
                
            }
            else
            {
                if (inSettingMode())
                    ExitSettingMode();
                
            }
        }
        /// <summary>
        /// Shows str in the status label for LetsYoConfig.MessageTimeout and then hides it from a
        /// worker thread; calls are ignored while the form is hidden.
        /// </summary>
        public void ShowMessage(string str)
        {
            if (!Visible)
            {
                return;
            }

            // The label width follows the measured text, rounded up: text measuring 143.2 pixels
            // gives a width of 144, while the height stays at MessageSize.
            SizeF sz;
            using (Graphics g = statusLabel.CreateGraphics())
                sz = g.MeasureString(str, statusLabel.Font);
            
            statusLabel.Width = (int)Math.Ceiling(sz.Width);

            statusLabel.Text = str;

            // A hide timer still running from an earlier message is aborted, so the new text gets
            // the full timeout instead of disappearing when the old timer ends.
            if (messageThread != null)
                if (messageThread.IsAlive)
                    messageThread.Abort();

            messageThreadStart = new ThreadStart(threadMethod);
            messageThread = new Thread(messageThreadStart);

            try
            {
                // For video, a label that is not yet visible is re-inserted before it is shown;
                // audio-only media skips this.
                if (!engine.ContainsAudioOnly() && !statusLabel.Visible)
                    reAddStatusLabel();

                statusLabel.Show();
                statusLabel.BringToFront();
                messageThread.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine("Excp Starting Thread " + e);
            }
        }
        private delegate void HideLabelCallback();

        /// <summary>
        /// Runs on the message thread: it sleeps for the timeout and then hides the label; the
        /// empty catch absorbs the exception an abort raises during the sleep, so a replaced timer
        /// ends quietly.
        /// </summary>
        public void threadMethod()
        {
            try
            {
                Thread.Sleep(LetsYoConfig.MessageTimeout);
                HideLabel();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The worker thread cannot touch the label directly, so the call is sent to the label's UI
        /// thread with Invoke, which blocks the worker until the label is hidden.
        /// </summary>
        private void HideLabel()
        {
           if (statusLabel.InvokeRequired)
           { 
               HideLabelCallback d = new HideLabelCallback(HideLabel);
               statusLabel.Invoke(d);
           }
           else
           {
               statusLabel.Hide();
           }
        }
        /// <summary>
        /// Current hide timer for the status label; ShowMessage replaces it on each call.
        /// </summary>
        private Thread messageThread;
        private ThreadStart messageThreadStart;

        public bool inSettingMode()
        {
            return SettingMode;
        }
        private InfoSettingPanel infoSettingPanel;
        private SeekSettingControl seekSettingPanel;

        /// <summary>
        /// Timer that removes an auto-hiding panel after MessageTimeout; only started when
        /// setSettingPanel gets autoHide.
        /// </summary>
        private Thread settingThread;

        /// <summary>
        /// Adds ctrl as the active panel, raises it and starts its work. An earlier panel is not
        /// removed here, so callers open one only when inSettingMode is false or after
        /// ExitSettingMode, as handleSeekSetting and handleShowInfo do.
        /// </summary>
        public void setSettingPanel(SettingControl ctrl, bool autoHide)
        {
            Controls.Add(ctrl);
            SettingCtrl = ctrl;
            SettingMode = true;
            // A pending auto-hide timer is aborted first, so a timer started for an earlier panel
            // cannot remove this one.
            if (settingThread != null)
                if (settingThread.IsAlive)
                    settingThread.Abort();

            ctrl.BringToFront();
            ctrl.StartWork();

            if (autoHide)
            {
                settingThread = new Thread(settingThreadMethod);
                try
                {
                    settingThread.Start();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Excp Starting Setting Hide Thread " + e.Message);
                }
            }
        }
        /// <summary>
        /// Reads SettingCtrl when the timeout ends rather than at start, then removes that panel
        /// through RemoveSetting on the UI thread; the empty catch absorbs an abort during the
        /// sleep.
        /// </summary>
        private void settingThreadMethod()
        {
            try
            {
                Thread.Sleep(LetsYoConfig.MessageTimeout);
                RemoveSetting(SettingCtrl);
            }
            catch (Exception)
            {
            }
        }
        private delegate void RemoveSettingCallBack(SettingControl ctrl);
        /// <summary>
        /// Marshals the removal onto the form's UI thread with Invoke when called from the timer
        /// thread, passing ctrl along as the single argument.
        /// </summary>
        private void RemoveSetting(SettingControl ctrl)
        {
           if (InvokeRequired)
           {
               RemoveSettingCallBack d = RemoveSetting;
               Invoke(d, new object[] { ctrl });
           }
           else
           {
               removeSettingPanel(ctrl);
           }
        }
        /// <summary>
        /// Returns false and changes nothing when ctrl is not a child; otherwise removes it and
        /// clears SettingMode and SettingCtrl, whether or not ctrl was the recorded panel.
        /// </summary>
        public bool removeSettingPanel(SettingControl ctrl)
        {
            if (Controls.Contains(ctrl))
            {
                Controls.Remove(ctrl);
                SettingMode = false;
                SettingCtrl = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the recorded panel if it is still a child and clears the setting state; with no
        /// panel recorded it does nothing, so repeated calls are harmless.
        /// </summary>
        public void ExitSettingMode()
        {
            if (SettingCtrl != null)
            {
                if (Controls.Contains(SettingCtrl))
                    Controls.Remove(SettingCtrl);
                SettingCtrl = null;
                SettingMode = false;
            }
        }
        /// <summary>
        /// These helpers test or remove one particular panel by whether it is in Controls, not by
        /// what SettingCtrl records.
        /// </summary>
        private bool InSeekMode() { return getFullScreenForm().Controls.Contains(seekSettingPanel); }
        private void ExitSeekMode() { getFullScreenForm().removeSettingPanel(seekSettingPanel); }
        private bool InShowInfoMode() { return getFullScreenForm().Controls.Contains(infoSettingPanel); }
        private void ExitShowInfoMode() { getFullScreenForm().removeSettingPanel(infoSettingPanel); }
        /// <summary>
        /// Runs the actions that should repeat while a key is held, since key-down repeats: fast
        /// forward, rewind and volume. The open panel gets the key first, and a key it marks
        /// handled goes no further.
        /// </summary>
        private void keyDownHandler(object sender, KeyEventArgs kev)
        {
             if (inSettingMode())
                {
                    SettingCtrl.handleKeyDownEvent(kev);
                }
             if (!kev.Handled)
             {
                 if(LetsYoKeysConfig.isFastForwardKey(kev))
                 {
                     engine.FastForward();
                     kev.Handled = true;
                     ShowMessage("Fwd " + MediaEngineHelper.giveCrntDur(engine));
                 }
                 else if (LetsYoKeysConfig.isRewindKey(kev))
                 {
                     engine.Rewind();
                     kev.Handled = true;
                     ShowMessage("Rewind " + MediaEngineHelper.giveCrntDur(engine));  
                 }
                 else if (LetsYoKeysConfig.isVolUpKey(kev) || (kev.KeyCode == Keys.Right && !kev.Control && !kev.Alt && !kev.Shift))
                 {
                     engine.VolUp();
                     kev.Handled = true;
                     ShowVolume();
                 }
                 else if (LetsYoKeysConfig.isVolDownKey(kev) || (kev.KeyCode == Keys.Left && !kev.Control && !kev.Alt && !kev.Shift))
                 {
                     engine.VolDown();
                     kev.Handled = true;
                     ShowVolume();
                 }
                 else if (kev.Handled)
                     ExitSettingMode();   
             }

        }
        /// <summary>
        /// Character input only matters to an open panel, so it is forwarded there and otherwise
        /// ignored.
        /// </summary>
        private void keyPressHandler(object sender, KeyPressEventArgs kpev)
        {
            if (inSettingMode())
                SettingCtrl.handleKeyPressEvent(kpev);
        }
        /// <summary>
        /// Handles keys once per press on release, in this order: the open panel; keys that close
        /// or switch the seek and info panels; Return to confirm a seek; transport keys; and
        /// shortcuts to the main window's panels. Each branch marks the key handled so no later
        /// branch runs.
        /// </summary>
        private void fullScreenKeyUpHandler(object sender, KeyEventArgs kev)
        {
            if (inSettingMode())
                SettingCtrl.handleKeyUpEvent(kev);
           
            if(kev.Handled) 
                return;

            if (getFullScreenForm().inSettingMode())
            {
                if (InSeekMode())
                {
                    // The goto-time key closes the seek panel it would otherwise open, so the same
                    // key toggles it; Escape closes it as well.
                    if (kev.KeyCode == Keys.Escape || LetsYoKeysConfig.isGotoTimeKey(kev))
                    {
                        ExitSeekMode();
                        kev.Handled = true;
                        return;
                    }
                }
                if (InShowInfoMode())
                {
                    if (kev.KeyCode == Keys.Escape || LetsYoKeysConfig.isInfoKey(kev))
                    {
                        ExitShowInfoMode();
                        kev.Handled = true;
                        return;
                    }
                }

                 // Switching to another panel calls ExitSettingMode first, because
                 // handleSeekSetting and handleShowInfo open nothing while any panel is open.
                 if (LetsYoKeysConfig.isGotoTimeKey(kev) && !InSeekMode())
                 {
                     ExitSettingMode();
                     handleSeekSetting();
                     kev.Handled = true;
                     return;
                 }
                 if (LetsYoKeysConfig.isInfoKey(kev) && !InShowInfoMode())
                 {
                        ExitSettingMode();
                         handleShowInfo(false);
                         kev.Handled = true;
                         return;
                 }

                if (kev.KeyCode == Keys.Escape || LetsYoKeysConfig.isInfoKey(kev))
                { 
                    if (getFullScreenForm().Controls.Contains(infoSettingPanel))
                    {
                         getFullScreenForm().removeSettingPanel(infoSettingPanel);
                         kev.Handled = true;
                         return;
                    }
                }
                 if (kev.KeyCode == Keys.Return)
                 {
                     if (getFullScreenForm().Controls.Contains(seekSettingPanel))
                     {
                         // The entered time and the duration are both in seconds; 90 on a
                         // 60-second item makes no seek, but the key is still consumed and the
                         // panel stays open.
                         long time = seekSettingPanel.getTime();
                         long dur = engine.getDurationInSeconds();
                         if (time < dur)
                             engine.seekToSecs(time);

                         kev.Handled = true;
                         return;
                     }
                     else if (getFullScreenForm().Controls.Contains(infoSettingPanel))
                     {
                         getFullScreenForm().removeSettingPanel(infoSettingPanel);
                         kev.Handled = true;
                         return;
                     }
                 }
                 if (kev.Handled)
                     return;
            }
            if(kev.Handled)
                return;
            if (!kev.Handled)
            {
                // Escape reaches this branch only when no panel took it, so with the seek panel
                // open the first Escape closes the panel and a second one leaves full screen.
                if (LetsYoKeysConfig.isFullScreenKey(kev) || (kev.KeyCode == Keys.Escape && !kev.Control && !kev.Alt && !kev.Shift))
                {
                    engine.goWindow();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isMuteKey(kev))
                {
                    // The message is chosen from the state before the toggle: if Mute is true now,
                    // the toggle turns it off, so "Mute OFF" is shown.
                    if (engine.Mute)
                        getFullScreenForm().ShowMessage("Mute OFF");
                    else
                        getFullScreenForm().ShowMessage("Mute ON");
                    engine.ToggleMute();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isNextKey(kev) || (kev.KeyCode == Keys.Up && !kev.Control && !kev.Alt && !kev.Shift))
                {
                    getFullScreenForm().ShowMessage("Play Next");
                    engine.PlayNext();
                    ExitSettingMode();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isPrevKey(kev) || (kev.KeyCode == Keys.Down && !kev.Control && !kev.Alt && !kev.Shift))
                {
                    getFullScreenForm().ShowMessage("Play Prev");
                    engine.PlayPrev();
                    ExitSettingMode();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isPlayKey(kev))
                {
                    engine.Play();
                    getFullScreenForm().ShowMessage("Play");
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isStopKey(kev))
                {
                    engine.Stop();
                    getFullScreenForm().ShowMessage("Stop");
                    ExitSettingMode();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isPauseKey(kev) || (!kev.Control && !kev.Alt && !kev.Shift && (kev.KeyCode == Keys.Space || kev.KeyCode == Keys.Return)))
                {
                    if (engine.Paused)
                        getFullScreenForm().ShowMessage("Resume");
                    else
                        getFullScreenForm().ShowMessage("Pause " +MediaEngineHelper.giveCrntDur(engine));
                    engine.TogglePause();
                    kev.Handled = true;
                }
                else
                {
                    // While full screen, these shortcuts first return the engine to window mode
                    // and then open the matching panel on the main form.
                    if (engine.isFullScreened())
                    {
                        if (LetsYoKeysConfig.isShowOpenFileKey(kev))
                        {
                            engine.goWindow();
                            mainForm.showFileBrowserPanel();
                            kev.Handled = true;
                            return;
                        }
                        else if (LetsYoKeysConfig.isShowPlaylistKey(kev))
                        {
                            engine.goWindow();
                            mainForm.showPlaylist();
                            kev.Handled = true;
                            return;
                        }
                        else if (LetsYoKeysConfig.isMediaLibraryKey(kev))
                        {
                            engine.goWindow();
                            mainForm.showMediaLibPanel();
                            kev.Handled = true;
                            return;
                        }
                    }
                    // Outside setting mode, these keys open the seek or info panel;
                    // handleSeekSetting and handleShowInfo add their own full-screen check.
                    if (LetsYoKeysConfig.isGotoTimeKey(kev))
                    {
                        handleSeekSetting();
                        kev.Handled = true;
                    }
                    else if (LetsYoKeysConfig.isInfoKey(kev))
                    {
                        handleShowInfo(false);
                        kev.Handled = true;
                    }
                    else if (LetsYoKeysConfig.isUpdateKey(kev))
                    {
                    }

                }
            }
        }


        /// <summary>
        /// Same key-up handling with one difference in setting mode: Escape or the panel's own key
        /// only closes the open seek or info panel. The goto-time and info keys never switch
        /// straight from one panel to the other here.
        /// </summary>
        private void fullScreenKeyUpHandler1(object sender, KeyEventArgs kev)
        {
            if (inSettingMode())
                SettingCtrl.handleKeyUpEvent(kev);
            if (kev.Handled)
                return;

            if (getFullScreenForm().inSettingMode())
            {
                
                if (kev.KeyCode == Keys.Escape || LetsYoKeysConfig.isGotoTimeKey(kev))
                {
                    if (getFullScreenForm().Controls.Contains(seekSettingPanel))
                    {
                        getFullScreenForm().removeSettingPanel(seekSettingPanel);
                        kev.Handled = true;
                        return;
                    }
                }
                if (kev.KeyCode == Keys.Escape || LetsYoKeysConfig.isInfoKey(kev))
                {
                    if (getFullScreenForm().Controls.Contains(infoSettingPanel))
                    {
                        getFullScreenForm().removeSettingPanel(infoSettingPanel);
                        kev.Handled = true;
                        return;
                    }
                }
                if (kev.KeyCode == Keys.Return)
                {
                    if (getFullScreenForm().Controls.Contains(seekSettingPanel))
                    {
                        long time = seekSettingPanel.getTime();
                        long dur = engine.getDurationInSeconds();
                        if (time < dur)
                            engine.seekToSecs(time);

                        kev.Handled = true;
                        return;
                    }
                    else if (getFullScreenForm().Controls.Contains(infoSettingPanel))
                    {
                        getFullScreenForm().removeSettingPanel(infoSettingPanel);
                        kev.Handled = true;
                        return;
                    }
                }
                if (kev.Handled)
                    return;
            }
            if (kev.Handled)
                return;
            if (!kev.Handled)
            {
                if (LetsYoKeysConfig.isFullScreenKey(kev) || (kev.KeyCode == Keys.Escape && !kev.Control && !kev.Alt && !kev.Shift))
                {
                    engine.goWindow();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isMuteKey(kev))
                {
                    if (engine.Mute)
                        getFullScreenForm().ShowMessage("Mute OFF");
                    else
                        getFullScreenForm().ShowMessage("Mute ON");
                    engine.ToggleMute();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isNextKey(kev) || (kev.KeyCode == Keys.Up && !kev.Control && !kev.Alt && !kev.Shift))
                {
                    getFullScreenForm().ShowMessage("Play Next");
                    engine.PlayNext();
                    ExitSettingMode();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isPrevKey(kev) || (kev.KeyCode == Keys.Down && !kev.Control && !kev.Alt && !kev.Shift))
                {
                    getFullScreenForm().ShowMessage("Play Prev");
                    engine.PlayPrev();
                    ExitSettingMode();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isPlayKey(kev))
                {
                    engine.Play();
                    getFullScreenForm().ShowMessage("Play");
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isStopKey(kev))
                {
                    engine.Stop();
                    getFullScreenForm().ShowMessage("Stop");
                    ExitSettingMode();
                    kev.Handled = true;
                }
                else if (LetsYoKeysConfig.isPauseKey(kev) || (!kev.Control && !kev.Alt && !kev.Shift && (kev.KeyCode == Keys.Space || kev.KeyCode == Keys.Return)))
                {
                    if (engine.Paused)
                        getFullScreenForm().ShowMessage("Resume");
                    else
                        getFullScreenForm().ShowMessage("Pause " + MediaEngineHelper.giveCrntDur(engine));
                    engine.TogglePause();
                    kev.Handled = true;
                }
                else
                {
               
                    if (engine.isFullScreened())
                    {
                        if (LetsYoKeysConfig.isShowOpenFileKey(kev))
                        {
                            engine.goWindow();
                            mainForm.showFileBrowserPanel();
                            kev.Handled = true;
                            return;
                        }
                        else if (LetsYoKeysConfig.isShowPlaylistKey(kev))
                        {
                            engine.goWindow();
                            mainForm.showPlaylist();
                            kev.Handled = true;
                            return;
                        }
                        else if (LetsYoKeysConfig.isMediaLibraryKey(kev))
                        {
                            engine.goWindow();
                            mainForm.showMediaLibPanel();
                            kev.Handled = true;
                            return;
                        }
                    }
                    if (LetsYoKeysConfig.isGotoTimeKey(kev))
                    {
                        handleSeekSetting();
                        kev.Handled = true;
                    }
                    else if (LetsYoKeysConfig.isInfoKey(kev))
                    {
                        handleShowInfo(false);
                        kev.Handled = true;
                    }
                    else if (LetsYoKeysConfig.isUpdateKey(kev))
                    {
                       

                    }

                }
            }
        }


        /// <summary>
        /// Returns this form; the handlers reach panels and messages through it.
        /// </summary>
        private FullScreenForm getFullScreenForm()
        {
            return this;
        }

        /// <summary>
        /// Opens the seek panel only while the engine is full screen and no panel is open; it is
        /// opened without auto-hide, so only a key or an engine event closes it.
        /// </summary>
        protected void handleSeekSetting()
        {                        
            if (engine.isFullScreened())
            {
                if (!getFullScreenForm().inSettingMode())
                {
                    getFullScreenForm().setSettingPanel(seekSettingPanel, false);
                }
            }
        }

        /// <summary>
        /// Opens the info panel under the same conditions as the seek panel; every call in this
        /// form passes false for autoHide.
        /// </summary>
        protected void handleShowInfo(bool autoHide)
        {
            if (engine.isFullScreened())
            {
                if (!getFullScreenForm().inSettingMode())
                {
                    getFullScreenForm().setSettingPanel(infoSettingPanel, autoHide);
                }
            }
        }
       /// <summary>
       /// A left double-click (Clicks == 2) or a single right click returns to window mode, but
       /// only while the engine is full screen; a single left click does nothing.
       /// </summary>
       private void goWindow(object sender, MouseEventArgs mev)
        {
            if (mev.Button == MouseButtons.Left)
            {
                if (mev.Clicks == 2)
                    if (engine.isFullScreened()) 
                        engine.goWindow();
            }
            else if (mev.Button == MouseButtons.Right)
                if (engine.isFullScreened()) 
                    engine.goWindow();
        }

        /// <summary>
        /// With no panel open, a pointer at or right of and below the seek panel's top-left corner
        /// opens the info panel. With a panel open and the seek panel visible, a pointer X less
        /// than the form height minus the panel's X closes the panel.
        /// </summary>
        private void doMouseMove(object sender, MouseEventArgs mev)
        {
            if (!inSettingMode())
            {
                if (mev.X >= seekSettingPanel.Location.X && mev.Y >= seekSettingPanel.Location.Y)
                {
                    handleShowInfo(false);
                }

            }
            else
            {
                if (seekSettingPanel.Visible)
                {
                    if (mev.X < this.Height - seekSettingPanel.Location.X)
                        ExitSettingMode();
                }
            }

        }
        /// <summary>
        /// Each wheel event moves the volume one step, whatever the size of the delta: a delta of
        /// 240 still gives one VolUp, and zero or a negative delta gives VolDown.
        /// </summary>
        private void mouseWheelHandler(object o, MouseEventArgs mev)
        {
            if (mev.Delta > 0)
                engine.VolUp();
            else
                engine.VolDown();
            ShowVolume();

        }
        /// <summary>
        /// Intercepts system commands before default handling so the screen saver and monitor
        /// power-off can be refused while this window receives the message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {

            if (m.Msg == WM_SYSCOMMAND)
            {
                    // The low four bits of wParam are the system's own, so they are masked off.
                    if ((m.WParam.ToInt32() & 0xFFF0) == SC_SCREENSAVE || (m.WParam.ToInt32() & 0xFFF0) == SC_MONITORPOWER)
                    {
                        // Returning here with a zero result, without calling the base, swallows
                        // the command.
                        m.Result = IntPtr.Zero;
                        return;
                    }
            }

            // Every other message, including all other system commands, gets default form
            // handling.
            base.WndProc(ref m);
        }
        /// <summary>
        /// Any close request, such as Alt+F4, is cancelled and becomes a return to window mode, so
        /// the form is never closed through this path.
        /// </summary>
        private void cancelHandler(object sender, CancelEventArgs cev)
        {
            cev.Cancel = true;
            engine.goWindow();
        }
 
    }
}
