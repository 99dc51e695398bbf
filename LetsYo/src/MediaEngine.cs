using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;
using DCDSPFilter;
using NordaLin;

/// <summary>
/// Summary description for MediaEngine.
/// </summary>
public class MediaEngine
{

    #region members

    protected DsROTEntry rot = null;

    #endregion members

    #region constructor

    public MediaEngine()
    {
        filter = FileFilter.DefaultFileFilter();
        // The hidden panel's handle is the target for graph notifications, and its WndProc
        // forwards them to this engine.
        MessageReceiver = new MyPanel(this);
        DisplayArea = new Panel();
        // The engine listens to its own events through mediaHandler. playlist stays null until
        // setPlaylist, and the playback and playlist methods dereference it.
        notifyHandlers += new MediaEventHandler(mediaHandler);
    }

    #endregion constructor

    #region accessors
    public void setFullScreenControl(Control frm)
    {
        fullScreenControl = frm;
    }

    public Control getFullScreenControl()
    {
        return fullScreenControl;
    }

    public Control getDisplay()
    {
        return DisplayArea;
    }

    public void setDisplay(Control ctrl)
    {
        DisplayArea = ctrl;
        DisplayArea.SizeChanged += new EventHandler(displaysizeHandler);
    }

    protected void displaysizeHandler(object sender, EventArgs ev)
    {
        if ( videoWindow != null)
            videoWindow.SetWindowPosition(0, 0, DisplayArea.Width, DisplayArea.Height);
    }

    #endregion accessors

    #region display

    /// <summary>
    /// Toggles between FullScreen and Regular mode
    /// </summary>
    /// <param name="ctrl">In case of Going Full Screen, this Ctrl gets the focus</param>
    public void ToggleFullScreen(Control ctrl)
    {
        if (isFullScreen)
            goWindow();
        else
            goFullScreen(ctrl);
    }

    /// <summary>
    /// Goes into Full Scree Mode
    /// </summary>
    /// <param name="ctrl">This ctrl gets the focus, the video Gets shown in this ctrl as well</param>
    /// <returns></returns>
    public bool goFullScreen(Control ctrl)
    {

        // Without a video window nothing changes and false is returned.
        if (videoWindow != null)
        {
            ShowVideoIn(fullScreenControl);
            fullScreenControl.Show();
            fullScreenControl.Focus();
            isFullScreen = true;
            // Windows counts Cursor.Hide calls, so this flag makes goWindow call Show exactly once
            // for each Hide.
            if (hideCursorOnFullScreen)
            {
                isCursorHidden = true;
                Cursor.Hide();
            }
            RaiseFullScreen(currentFileName);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Sets the Ctrl as the owner of the Video to be Displayed
    /// </summary>
    /// <param name="ctrl">The Ctrl to set as the owner of the Video, in terms of display</param>
    /// <returns></returns>
    protected bool ShowVideoIn(Control ctrl)
    {
        int hr = 0;
        try
        {
            hr = videoWindow.put_Owner(ctrl.Handle); // put display into yer control
            // The message drain routes mouse and keyboard input on the video window to ctrl, so
            // the control still gets keys while the video covers it.
            hr = videoWindow.put_MessageDrain(ctrl.Handle);
        }
        catch (Exception ex)
        {
            Console.WriteLine("ShowVideoIn Exception changing Video Owner " + ex);
            System.Console.Beep();
            return false;
        }

        try
        {
            Rectangle rect = getVideoBounds(ctrl);
            hr = videoWindow.SetWindowPosition(rect.X, rect.Y, rect.Width, rect.Height);
        }
        catch (Exception ex)
        {
            Console.WriteLine("ShowVideoIn Exception changing Video Dims " + ex);
            System.Console.Beep();
            return false;
        }

        return true;

    }

    /// <summary>
    /// Goes into WIndow Mode
    /// </summary>
    /// <returns></returns>
    public bool goWindow()
    {
        // The full-screen control is hidden and Window is raised even for audio-only clips. Only
        // the re-parenting below needs a video window.
        fullScreenControl.Hide();
        isFullScreen = false;
        if (CursorHidden())
        {
            Cursor.Show();
            isCursorHidden = false;

        }
        RaiseWindow(currentFileName);
        if (videoWindow != null)
        {
            ShowVideoIn(DisplayArea);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Returns whether the Window is FUll Screen
    /// </summary>
    /// <returns></returns>
    public bool isFullScreened()
    {
        return isFullScreen;
    }

    #endregion display

    #region volume

    public int getMaxVolume()
    {
        return VolumeFull;
    }

    public int getMinVolume()
    {
        return VolumeSilence;
    }

    public float getAbsoluteVolume()
    {
        return currentVolume;
    }

    public bool Mute
    {
        get
        {
            return IsMute;
        }

        set
        {
            // Only a change of value toggles, so setting the current value does nothing.
            if (IsMute != value)
                ToggleMute();
        }
    }


    public int ToggleMute()
    {
        // The flag flips even without a graph, and 0 is returned then. PlayMovieInWindow applies
        // the flag to the next file.
        IsMute = !IsMute;
        if (graphBuilder == null || basicAudio == null) return 0;
        bool bMute = Mute;
        int hr = 0;
        if (hr == -1)
        {
            return 0;// not Implemented
        }
        else
        {
            if (hr < 0)
                return hr;// error in return
            else
            {
                // Muting writes VolumeSilence without touching currentVolume, so unmuting restores
                // the previous level.
                if (bMute)
                {
                    hr = basicAudio.put_Volume(VolumeSilence);
                }
                else hr = basicAudio.put_Volume(currentVolume);
            }
        }
        return hr;

    }


    /// <summary>
    /// Returns the volume, between 0 and 1
    /// </summary>
    /// <returns></returns>
    public float getVolume()
    {
        // Maps the attenuation range onto 0..1. Because min+max is -10000, a currentVolume of
        // -2500 gives 1 - 0.25 = 0.75, 0 gives 1 and -10000 gives 0. Anything outside that range
        // is clamped.
        float Vol = (1.0f - (float)getAbsoluteVolume() / (getMinVolume() + getMaxVolume()));
        if (Vol >= 1.0f)
            return 1.0f;
        else if (Vol <= 0.0f)
            return 0.0f;
        else
            return Vol;
    }

    /// <summary>
    /// Sets the Volume to the specific level, Vol has to be between 0 and 1
    /// </summary>
    /// <param name="vol">Vol to which to be set to, has to be between 0 and 1</param>
    public void setVolume(float vol)
    {
        if ((vol < 0.0f) || (vol > 1.0f))
            throw new Exception("Vol Has to be between >= 0 and <= 1");
        // This is the inverse of getVolume: 0.75 gives (1 - 0.75) * -10000 = -2500.
        int volume = (int)((1.0f - vol) * (getMinVolume() + getMaxVolume()));

        // An unchanged level raises no VolumeChanged event.
        if (volume == currentVolume) return; //nothing to do here...
        currentVolume = volume;

        // The level is stored and the event raised even with no graph loaded. The level is applied
        // when the next file starts.
        RaiseVolumeChanged(currentFileName);
        if (graphBuilder == null || basicAudio == null) return;
        int hr;
        hr = basicAudio.put_Volume(currentVolume);
    }

    /// <summary>
    /// Increases the Volume by the Default Unit
    /// </summary>
    public void VolUp()
    {
        int hr = 0;
        // Mute is cleared first so the change is audible.
        if (Mute)
            ToggleMute();

        // Moves up by VolumeUnit, 200 hundredths of a dB. A result above 0, e.g. -100 + 200 = 100,
        // is clamped to VolumeFull.
        int tempVol = currentVolume + VolumeUnit;
        if (tempVol > 0) //overflow failed
            currentVolume = VolumeFull; // 0 is full
        else
            currentVolume = tempVol; // we are ok...

        RaiseVolumeChanged(currentFileName);
        if (graphBuilder == null || basicAudio == null) return;
        hr = basicAudio.put_Volume(currentVolume);
        if (hr == -1) return;
    }

    public void VolDownNew()
    {
        // volume val is logarithmic
        // between 0db and -10000 db
        if (Mute)
            ToggleMute();


        int tempVol = 0;
        tempVol = (int)((double)currentVolume - VolumeUnit);

        if (tempVol < VolumeSilence) //overflow failed
            currentVolume = VolumeSilence;
        else
            currentVolume = tempVol; // we are ok...

        RaiseVolumeChanged(currentFileName);
        if (graphBuilder == null || basicAudio == null) return;

        basicAudio.put_Volume(currentVolume);
    }

    /// <summary>
    /// Reduces the Volume by the Default Amount
    /// </summary>
    public void VolDown()
    {
        if (Mute)
            ToggleMute();

        int tempVol = currentVolume - VolumeUnit;
        // Clamped at VolumeSilence: -9900 - 200 = -10100 becomes -10000.
        if (tempVol < VolumeSilence) //overflow failed
            currentVolume = VolumeSilence;
        else
            currentVolume = tempVol; // we are ok...

        RaiseVolumeChanged(currentFileName);
        if (graphBuilder == null || basicAudio == null) return;

        basicAudio.put_Volume(currentVolume);


    }
    #endregion volume

    #region playEvents

    public bool Playing
    {
        get
        {
            return (currentState == PlayState.Running);
        }
    }

    public bool Pause
    {
        get
        {
            return (currentState == PlayState.Paused);
        }

        set
        {
            // Only a change of value toggles, so setting the current value does nothing.
            if (Pause != value)
                TogglePause();
        }
    }

    /// <summary>
    /// Returns whether the file is Paused
    /// </summary>
    /// <returns></returns>
    public bool Paused()
    {
        return (currentState == PlayState.Paused);
    }


    /// <summary>
    /// Toggles the file into or out of pause mode
    /// </summary>
    public void TogglePause()
    {
        if (mediaControl == null) return;
        // Only Paused and Running switch; Stopped and Init do nothing. The state and the event
        // change only when the graph call succeeds.
        if (currentState == PlayState.Paused)
        {
            if ((mediaControl.Run() >= 0))
            {
                currentState = PlayState.Running;
                RaiseResume(currentFileName);
            }
        }
        else if (currentState == PlayState.Running)
        {
            if ((mediaControl.Pause() >= 0))
            {
                currentState = PlayState.Paused;
                RaisePause(currentFileName);
            }
        }



    }

    /// <summary>
    /// Sequeks ahead by the    Default Unit
    /// </summary>
    public void FastForward()
    {
        if (mediaSeeking == null) return;
        int hr;
        long rtNow;
        hr = mediaSeeking.GetCurrentPosition(out rtNow);
        if (hr < 0)
            return;


        long rtDuration;
        hr = mediaSeeking.GetDuration(out rtDuration);
        // seekUnit is 10 s in 100-ns units. From 95 s in a 100 s clip, the 105 s target is clamped
        // to the duration.
        long seekHere = rtNow + seekUnit;
        if (seekHere > rtDuration)
            mediaSeeking.SetPositions(new DsLong(rtDuration), AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);
        else
            mediaSeeking.SetPositions(new DsLong(seekHere), AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);

    }

    public bool seekToSecs(long secs)
    {
        if (mediaSeeking == null) return false;
        // DirectShow media time is in 100-ns units, so 90 s becomes 900,000,000.
        DsLong x = new DsLong(secs * 10000000L);
        int hr = mediaSeeking.SetPositions(x, AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);
        if (hr < 0) return false;
        return true;
    }

    /// <summary>
    /// Rewinds by the Default Unit
    /// </summary>
    public void Rewind()
    {
        if (mediaSeeking == null) return;
        int hr;
        long rtNow;
        hr = mediaSeeking.GetCurrentPosition(out rtNow);
        if (hr < 0)
            return;


        long rtDuration;
        hr = mediaSeeking.GetDuration(out rtDuration);
        long seekHere = rtNow - seekUnit;
        // A target before the start is clamped to 0.
        if (seekHere < 0)
            mediaSeeking.SetPositions(new DsLong(0), AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);
        else
            mediaSeeking.SetPositions(new DsLong(seekHere), AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning);

    }

    /// <summary>
    /// Plays the Next File in the PlayList
    /// If there is no Next File in the PlayList
    /// Stop - >
    ///            If Fullscreen quit the Fullscreen mode
    /// Play ->    Plays the next file from the start of the playlist...
    ///
    /// </summary>
    public void PlayNext()
    {
        int ID = -1;
        // An empty playlist drops out of full screen before returning.
        if (playlist.Empty())
        {
            if (isFullScreen)
                goWindow();
            return;
        }
        else
        {
            ID = playlist.GetNext();
            // GetNext returns a negative ID when there is no next track, and nothing plays then.
            if (ID >= 0)
                PlayTrackID(ID);
            //if return is < 0, there is no next file
        }
    }

    /// <summary>
    /// Plays the Previous File in the PlayList
    /// If there is no Next File in the PlayList
    /// Stop - >
    ///            If Fullscreen quit the Fullscreen mode
    /// Play ->    Plays the next file from the start of the playlist...
    ///
    /// </summary>
    public void PlayPrev()
    {
        int ID = -1;
        if (playlist.Empty())
        {
            return;
        }

        ID = playlist.GetPrev();
        if (ID >= 0)
            PlayTrackID(ID);
        //if return is < 0, there is no next file
    }


    /// <summary>
    /// Samples the Current File, no name attached.
    /// </summary>
    /// <returns></returns>
    public bool Sample(string fileName)
    {
        currentFileName = fileName;
        bool ret = PlayFile(fileName, true);
        if (ret) isSampling = true;
        return ret;
    }

    /// <summary>
    ///  Plays if there is a file in the playlist, otherwise Samples...
    /// </summary>
    /// <returns></returns>
    public bool Play()
    {

        // A paused clip resumes rather than restarting. A sample replays by name only while
        // isSampling is set, and CloseClip clears that flag, so after Stop, Play uses the
        // playlist.
        if (currentState == PlayState.Paused)
        { TogglePause(); return true; }
        else if (isSampling)
            return Sample(currentFileName);
        else
            return PlayTrackID(playlist.getIDToPlay());
    }

    /// <summary>
    /// Plays the file with the appropiate TrackID
    /// </summary>
    /// <param name="trackID">The Trackid assigned by the plist</param>
    /// <returns></returns>
    public bool PlayTrackID(int trackID)
    {
        if (playlist.Empty()) return false;
        if (!playlist.ContainsID(trackID)) return false;

        // The track is marked current before its name is looked up and before Loading is raised.
        playlist.setPlayID(trackID);
        string fileName = playlist.getFileNameForID(trackID);
        currentFileName = fileName;
        if (notifyHandlers != null)
            notifyHandlers(this, new MediaEventArgs(MediaEvent.Loading, fileName));

        return PlayFile(fileName, false);
    }

    /// <summary>
    /// Plays the file with the appropiate fileName
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool PlayFile(string fileName, bool sample)
    {
        // Starting any file first tears down the current one. CloseClip clears currentFileName,
        // which is set again only after a successful start.
        if (currentState == PlayState.Paused || currentState == PlayState.Running)
            CloseClip();

        try
        {
            filename = fileName;
            // An empty name fails after the previous clip has already been closed.
            if (filename == string.Empty)
                return false;

            bool ret = PlayMovieInWindow(filename);
            if (ret)
            {
                currentState = PlayState.Running;
                if (notifyHandlers != null)
                {
                    notifyHandlers(this, new MediaEventArgs(MediaEvent.Playing, fileName));
                }
                isSampling = sample;
                currentFileName = fileName;

            }
            return ret;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception in PlayFile for " + filename + " Msg " + ex.Message + "\nClosing Clip");
            CloseClip();
            return false;
        }
    }

    /// <summary>
    /// Plays the file in the Window, winw windows inCHarge of controlling the video, and exceptions
    /// if unable to create the needed graphs.
    /// </summary>
    /// <param name="filename">filename that needs to be played</param>
    /// <returns>Returns whether the file is playable</returns>
    protected bool PlayMovieInWindow(string filename)
    {
        int hr = 0;
        if (filename == string.Empty)
            return false;

        // RenderFile builds the whole filter chain for the file. A failing HRESULT is turned into
        // an exception and handled below.
        graphBuilder = new FilterGraph() as IGraphBuilder;
        hr = graphBuilder.RenderFile(filename, null);

        try
        {
            DsError.ThrowExceptionForHR(hr);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Graph Building Failed " + ex.Message);
            CloseInterfaces();
            if (notifyHandlers != null)
            {
                notifyHandlers(this, new MediaEventArgs(MediaEvent.Failed, filename));
            }
            // With auto-advance on, a failing file moves straight on to the next one. This
            // recurses through PlayTrackID, one level for each consecutive unplayable file, and
            // stops once every track has failed.
            if (playlist.AutoAdvance() && ++failsInRow < playlist.Count())
                PlayNext();
            failsInRow = 0;
            return false;
        }
        // All of these come from the one filter graph object. The hard casts throw if an interface
        // is missing, while the video and audio ones may stay null.
        mediaControl = (IMediaControl)graphBuilder;
        mediaEventEx = (IMediaEventEx)graphBuilder;
        mediaSeeking = (IMediaSeeking)graphBuilder;
        mediaPosition = (IMediaPosition)graphBuilder;
        videoWindow = graphBuilder as IVideoWindow;
        basicVideo = graphBuilder as IBasicVideo;
        basicAudio = graphBuilder as IBasicAudio;

        CheckVisibility();


        // Graph events are posted to the hidden panel as WMGraphNotify. This is registered before
        // Run so that the Complete event reaches HandleGraphEvent.
        hr = mediaEventEx.SetNotifyWindow(MessageReceiver.Handle, WMGraphNotify, IntPtr.Zero);
        DsError.ThrowExceptionForHR(hr);

        // CheckVisibility, just above, sets isAudioOnly.
        if (!isAudioOnly)
        {
            Console.WriteLine("Has Video");
            // Set the Video property
            hr = videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren | WindowStyle.ClipSiblings);

            if (isFullScreen)
                ShowVideoIn(fullScreenControl);
            else
                ShowVideoIn(DisplayArea);

            GetFrameStepInterface();
        }

        // The stored mute state and level are applied before Run, so the new clip starts at the
        // engine's level and not the graph's default.
        if (basicAudio != null)
        {
            if (Mute)
                basicAudio.put_Volume(VolumeSilence);
            else
                basicAudio.put_Volume(currentVolume);

        }

        currentPlaybackRate = 1.0f;

        // Registers the graph in the Running Object Table so external graph tools can attach while
        // it plays. CloseInterfaces disposes the entry.
        rot = new DsROTEntry(graphBuilder);

        // start playing
        hr = mediaControl.Run();
        DsError.ThrowExceptionForHR(hr);

        currentState = PlayState.Running;
        return true;
    }

    /// <summary>
    /// Plays the file in the Window, winw windows inCHarge of controlling the video, and exceptions
    /// if unable to create the needed graphs. .... DSP test
    /// </summary>
    /// <param name="filename">filename that needs to be played</param>
    /// <returns>Returns whether the file is playable</returns>
    protected bool PlayMovieInWindowNew(string filename)
    {
        int hr = 0;
        if (filename == string.Empty)
            return false;

        graphBuilder = new FilterGraph() as IGraphBuilder;
        hr = graphBuilder.RenderFile(filename, null);

        try
        {
            DsError.ThrowExceptionForHR(hr);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Graph Building Failed " + ex);
            CloseInterfaces();
            if (notifyHandlers != null)
                notifyHandlers(this, new MediaEventArgs(MediaEvent.Failed, filename));
            if (playlist.AutoAdvance() && ++failsInRow < playlist.Count())
                PlayNext();
            failsInRow = 0;
            return false;
        }
        mediaControl = (IMediaControl)graphBuilder;
        mediaEventEx = (IMediaEventEx)graphBuilder;
        mediaSeeking = (IMediaSeeking)graphBuilder;
        mediaPosition = (IMediaPosition)graphBuilder;
        videoWindow = graphBuilder as IVideoWindow;
        basicVideo = graphBuilder as IBasicVideo;
        basicAudio = graphBuilder as IBasicAudio;

        CheckVisibility();


        hr = mediaEventEx.SetNotifyWindow(MessageReceiver.Handle, WMGraphNotify, IntPtr.Zero);
        DsError.ThrowExceptionForHR(hr);

        if (!isAudioOnly)
        {
            Console.WriteLine("Has Video");
            // Set the Video property
            hr = videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren | WindowStyle.ClipSiblings);

            if (isFullScreen)
                ShowVideoIn(fullScreenControl);
            else
                ShowVideoIn(DisplayArea);

            GetFrameStepInterface();
        }

        if (basicAudio != null)
        {
            if (Mute)
                basicAudio.put_Volume(VolumeSilence);
            else
                basicAudio.put_Volume(currentVolume);

        }

        currentPlaybackRate = 1.0f;

        rot = new DsROTEntry(graphBuilder);

        // The DSP filter can only be found once rendering has built the graph, and it is
        // configured before Run.
        InstallDSP(graphBuilder);
        // start playin
        hr = mediaControl.Run();
        DsError.ThrowExceptionForHR(hr);

        currentState = PlayState.Running;
        return true;
    }

    #endregion playEvents

    #region DSP

    public void Flush()
    {
        Console.WriteLine("Flush");
    }

    public void MediaTypeChanged(ref DSStream stream)
    {
        Console.WriteLine("MediaTypeChanged ");
        printStream(stream);
    }


    public void PCMDataCB(ref int buffer, int Size, ref int newSize, ref DSStream dsStream)
    {
    }

    private void InstallDSP(IGraphBuilder fGraph)
    {
        Console.WriteLine("InstallDSP");
        IBaseFilter dcDspFilter = FindFilterByName(fGraph, "DC-DSP Filter");
        if (dcDspFilter == null)
            Console.WriteLine("DC-DSP NOT Found");
        else
        {
            Console.WriteLine("DC-DSP Found");
            DCDSPFilter.IDCDSPFilterInterface dcDSPFilterInterface = dcDspFilter as DCDSPFilter.IDCDSPFilterInterface;
            int icoVis = 0;
            dcDSPFilterInterface.get_TrayiconVisible(out icoVis);
            Console.WriteLine("Before TrayIco Visible " + icoVis);
            icoVis = -1;
            dcDSPFilterInterface.TrayiconVisible = icoVis;
            dcDSPFilterInterface.get_TrayiconVisible(out icoVis);
            Console.WriteLine("After TrayIco Visible " + icoVis);

            int waRefresh = 0;
            dcDSPFilterInterface.get_WinampVisInterval(out waRefresh);
            Console.WriteLine("Before Interval " + waRefresh);
            dcDSPFilterInterface.WinampVisInterval = 28;
            dcDSPFilterInterface.get_WinampVisInterval(out waRefresh);
            Console.WriteLine("After Interval " + waRefresh);

            string name = "C:\\Program Files\\Winamp\\Plugins\\";
            dcDSPFilterInterface.set_WinampVisPlugin(ref name, 1);
            Console.WriteLine(name);
        }
    }




    /// <summary>
    /// Finds a filter in the graph by its name
    /// </summary>
    /// <param name="graphBuilder"></param>
    /// <param name="filterName"></param>
    /// <returns></returns>
    [System.Security.Permissions.SecurityPermissionAttribute(
     System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
    public static IBaseFilter FindFilterByName(IGraphBuilder graphBuilder, string filterName)
    {
        // Sanity check parameters
        if (graphBuilder == null)
            throw new ArgumentNullException("graphBuilder");

        // set the return parameter to default state (not found)
        IBaseFilter outputFilter = null;
        int hr = 0;

        // enumerate all Filters of the Graph
        IEnumFilters enumFilters = null;
        hr = graphBuilder.EnumFilters(out enumFilters);
        if (hr == 0)
        {
            IBaseFilter[] filters = new IBaseFilter[1];
            // Asks for one filter per call. Next returns 0 only while it has filled that slot.
            while (enumFilters.Next(filters.Length, filters, IntPtr.Zero) == 0)
            {
                FilterInfo filterInfo;
                hr = filters[0].QueryFilterInfo(out filterInfo);
                if (hr == 0)
                {
                    // the FilterInfo contains an unmanaged pointer that has to be
                    // released mnually
                    if (filterInfo.pGraph != null)
                        Marshal.ReleaseComObject(filterInfo.pGraph);

                    // check for Name
                    if (filterInfo.achName.Equals(filterName) == true)
                    {
                        // found what we were looking for, pass pack to
                        // caller (caller becomes owner of this COM memory)
                        outputFilter = filters[0];
                        break;
                    }
                }
                Marshal.ReleaseComObject(filters[0]);
            }

            Marshal.ReleaseComObject(enumFilters);
        }

        // return Filter (caller is owner of the COM memory and must release it later)
        return outputFilter;
    }

    private void printStream(DSStream stream)
    {
        Console.WriteLine("STREAM");
        Console.WriteLine("\tBits " + stream.Bits);
        Console.WriteLine("\tChannels " + stream.Channels);
        Console.WriteLine("\tDTS " + stream.DTS);
        Console.WriteLine("\tFloat " + stream.Float);
        Console.WriteLine("\tFrequency " + stream.Frequency);
        Console.WriteLine("\tSize " + stream.Size);
        Console.WriteLine("\tSPDIF " + stream.SPDIF + "\n\n");
    }

    #endregion DSP

    #region utils

    /// <summary>
    /// Returns the Video Bounds, to be used in Displaying the Video File.
    /// </summary>
    /// <returns>The Rectangle that would best fit the video video window</returns>
    protected Rectangle getVideoBounds(Control ctrl)
    {
        int hr;
        int height = ctrl.Height;
        int width = ctrl.Width;
        int FormHeight = ctrl.Height;
        int FormWidth = ctrl.Width;

        // With no video, the whole control is used.
        if (videoWindow == null || isAudioOnly)
        {
            return new Rectangle(0, 0, ctrl.Width, ctrl.Height);
        }

        hr = videoWindow.get_Height(out height);
        hr = videoWindow.get_Width(out width);
        Rectangle vidbounds = VidBounds(ctrl.Width, ctrl.Height, width, height);

        // The full-screen control is fitted to the primary screen's size, not to its own current
        // size.
        if (ctrl == fullScreenControl)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            vidbounds = VidBounds(screen.Width, screen.Height, width, height);
        }
        return vidbounds;
    }

    /// <summary>
    /// Fits the video to the control width and centres it vertically. Example: a 640x360 video in
    /// an 800x600 control gives height = 800*360/640 = 450 and top = (600-450)/2 = 75, so the
    /// result is (0, 75, 800, 450).
    /// </summary>
    private Rectangle VidBounds(int CtrlWidth, int CtrlHeight, int VideoWidth, int VideoHeight)
    {
        int temp = CtrlWidth;
        int height = CtrlHeight;
        // A zero video width keeps the control height and a top of 0, which avoids dividing by
        // zero.
        if (VideoWidth != 0)
            height = (CtrlWidth * VideoHeight) / VideoWidth;
        int left = 0;
        int top = (CtrlHeight - height) / 2;
        // A video proportionally taller than the control fills the whole control instead. Example:
        // 480x640 in 800x600 gives height 1066 and top -233, so the result is (0, 0, 800, 600).
        if (top < 0)
        {
            height = CtrlHeight;
            temp = CtrlWidth;
            left = 0;
            top = 0;
        }

        return new Rectangle(left, top, temp, height);
    }

    /// <summary>
    /// Checks the visibility of the Video.
    /// </summary>
    protected void CheckVisibility()
    {
        int hr = 0;
        if ((videoWindow == null) || (basicVideo == null))
        {
            // audio-only files have no video interfaces.  This might also
            // be a file whose video component uses an unknown video codec.
            isAudioOnly = true;
           
        }
        else
        {
            // Clear the global flag
            isAudioOnly = false;

            OABool lVisible;
            // Read current visibility setting
            hr = videoWindow.get_Visible(out lVisible);
            if (hr < 0)
            {
                // E_NOINTERFACE from get_Visible is treated as a clip with no usable video, not as
                // an error. Other failures throw.
                if (hr == unchecked((int)0x80004002))
                {
                    // E_NOINTERFACE
                    isAudioOnly = true;
                }
                else
                    DsError.ThrowExceptionForHR(hr);
            }
        }
    }

    protected bool GetFrameStepInterface()
    {
        int hr = 0;
        IVideoFrameStep frameStepTest = null;

        // Get the frame step interface, if supported
        frameStepTest = (IVideoFrameStep)graphBuilder;

        // Check if this decoder can step
        hr = frameStepTest.CanStep(0, null);
        // CanStep(0, null) returns S_OK (0) only if the graph can step frames. Otherwise frameStep
        // stays null.
        if (hr == 0)
        {
            frameStep = frameStepTest;
            return true;
        }
        else
        {
            frameStep = null;
            return false;
        }
    }

    public double getPlaybackRate()
    {
        return currentPlaybackRate;

    }
    /// <summary>
    /// Stops the File, if it is not stopped already, and cleans up all the relevant resources
    /// </summary>
    public void Stop()
    {
        // Stopped is raised and full screen left only when something was playing. CloseClip runs
        // in every state.
        if (currentState == PlayState.Running || currentState == PlayState.Paused)
        {
            if (notifyHandlers != null)
                notifyHandlers(this, new MediaEventArgs(MediaEvent.Stopped, currentFileName));

            if (isFullScreen)
                goWindow();
        }

        CloseClip();
    }

    /// <summary>
    /// Stops the File, if it is not stopped already, and cleans up all the relevant resources
    /// </summary>
    protected void CloseClip()
    {
        int hr = 0;

        // Stop media playback
        if (mediaControl != null) hr = mediaControl.Stop();

        // Closing is raised only when a clip was actually playing or paused.
        if (currentState == PlayState.Running || currentState == PlayState.Paused)
            if (notifyHandlers != null)
        {
            notifyHandlers(this, new MediaEventArgs(MediaEvent.Closing, currentFileName));
        }

        // The state passes through Stopped but ends as Init, which Playing and Pause also report
        // as false.
        currentState = PlayState.Stopped;
        CloseInterfaces();
        isAudioOnly = true;
        isSampling = false;
        filename = String.Empty;
        currentFileName = String.Empty;
        currentState = PlayState.Init;
    }

    /// <summary>
    /// Releases all DirectShow interfaces held by the engine.
    /// </summary>
    protected void CloseInterfaces()
    {
        int hr = 0;

        try
        {
            // This uses the same monitor as the Synchronized add and remove accessors of notify,
            // which also lock on this instance.
            lock (this)
            {
                // Stop receiving events
                // Relinquish ownership (IMPORTANT!) after hiding video window
                if (!isAudioOnly)
                {
                    hr = videoWindow.put_Visible(OABool.False);
                    DsError.ThrowExceptionForHR(hr);
                    hr = videoWindow.put_Owner(IntPtr.Zero);
                    DsError.ThrowExceptionForHR(hr);
                }

                if (mediaEventEx != null)
                {
                    // Detaches the panel so no further WMGraphNotify arrives for a released graph.
                    hr = mediaEventEx.SetNotifyWindow(IntPtr.Zero, 0, IntPtr.Zero);
                    DsError.ThrowExceptionForHR(hr);
                }

                // Release and zero DirectShow interfaces
                if (rot != null)
                {
                    rot.Dispose();
                    rot = null;
                }
                if (mediaEventEx != null) mediaEventEx = null;
                if (mediaSeeking != null) mediaSeeking = null;
                if (mediaPosition != null) mediaPosition = null;
                if (mediaControl != null) mediaControl = null;
                if (basicAudio != null) basicAudio = null;
                if (basicVideo != null) basicVideo = null;
                if (videoWindow != null) videoWindow = null;
                if (frameStep != null) frameStep = null;
                // The other fields are casts of the same runtime-callable wrapper as graphBuilder,
                // so this single ReleaseComObject covers them. The assignment to null on the same
                // line runs whether or not the if matched.
                if (graphBuilder != null)
                    Marshal.ReleaseComObject(graphBuilder); graphBuilder = null;
                GC.Collect();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Excepion while Closing Interfaces... " + ex);
        }
    }

    /// <summary>
    /// CleansUps the media engine... dont touch anything after this...!!!
    /// </summary>

    public void CleanUp()
    {
        // should be called before getting out of this thing...
        if (currentState == PlayState.Running || currentState == PlayState.Paused)
        {
            CloseClip();
        }

        Console.WriteLine("MediaEngine Cleanup Complete...");
    }

    #endregion utils

    #region eventmanager

    /// <summary>
    /// MyPanel calls this for every message it receives, not only graph notifications.
    /// </summary>
    protected void handleWndProc(ref Message m)
    {
        int evCode = m.Msg;
        switch (evCode)
        {
            case (WMGraphNotify):
                {
                    HandleGraphEvent();
                    break;
                }
        }

        // This is checked after the graph event, because handling it may have closed the clip and
        // set videoWindow to null.
        if (videoWindow != null)
            videoWindow.NotifyOwnerMessage(m.HWnd, m.Msg, m.WParam, m.LParam);

    }

    /// <summary>
    /// Called when the message reciever is recieveing a notification. If a Stop is recieved, all todos are followed...
    /// </summary>
    private void HandleGraphEvent()
    {
        int hr = 0;

        // Make sure that we don't access a Released IMediaEvent.
        if (mediaEventEx == null)
            return;

        EventCode evCode;
        IntPtr param1, param2;
        bool plsClose = false;

        // A timeout of 0 reads only events already queued, so the window procedure never blocks.
        // One notify message can carry several events.
        while (mediaEventEx.GetEvent(out evCode, out param1, out param2, 0) == 0)
        {
            // The parameters of every event fetched with GetEvent are freed, whatever its code.
            hr = mediaEventEx.FreeEventParams(evCode, param1, param2);

            if (evCode == EventCode.Complete)
            {

                DsLong pos = new DsLong(0);
                Console.WriteLine("ME BEGIN Sending Complete " + currentFileName);
                if (notifyHandlers != null)
                    notifyHandlers(currentFileName, new MediaEventArgs(MediaEvent.Completed, currentFileName));
                Console.WriteLine("ME END Sending Complete " + currentFileName);
                plsClose = true;
            }

        }
        // Closing waits until the queue is drained, because CloseClip releases mediaEventEx and
        // the loop condition still calls it. With auto-advance off, Play then finds the state
        // reset to Init and isSampling cleared, so it starts the playlist's current ID.
        if (plsClose)
        {
            CloseClip();
            if (playlist.AutoAdvance())
                PlayNext();
            else
                Play();
        }
    }

    /// <summary>
    /// Dummy Class since we need a Msg Drain and no useful functions...
    /// </summary>
    protected class MyPanel : Panel
    {

        MediaEngine engine;
        public MyPanel(MediaEngine engine)
        {
            this.engine = engine;
        }

        [System.ComponentModel.EditorBrowsable]
        protected override void WndProc(ref Message m)
        {
            // The engine sees each message before the panel's default processing.
            engine.handleWndProc(ref m);
            base.WndProc(ref m);
        }
    }

    protected void mediaHandler(Object s, MediaEventArgs mev)
    {
        if (mev.Type == MediaEvent.Failed)
        {
        }
    }

    #endregion eventmanager

    #region playlist

    public int getPlayID()
    {
        return playlist.getPlayID();
    }

    public Playlist getPlaylist()
    {
        return playlist;
    }

    public void setPlaylist(Playlist impl)
    {
        playlist = impl;
    }

    /// <summary>
    /// Returns false only when the top directory is missing. Otherwise it returns the result for
    /// the last directory visited.
    /// </summary>
    public bool AddDirToPlaylist(string dirName, bool recurse)
    {
        bool ret = false;
        if (!Directory.Exists(dirName))
            return false;



        ret = AddDirToPlaylist(dirName);

        if (recurse)
        {
            string[] dirs = Directory.GetDirectories(dirName);
            if (dirs != null && dirs.Length > 0)
            {
                for (int i = 0; i < dirs.Length; i++)
                    ret = AddDirToPlaylist(dirs[i], true);
            }

        }

        return ret;
    }

    public bool AddDirToPlaylist(string dirName)
    {
        if (!Directory.Exists(dirName))
            return false;
        DirectoryInfo inf = new DirectoryInfo(dirName);
        string[] files = Directory.GetFiles(inf.FullName);
        for (int i = 0; i < files.Length; i++)
        {
            String st = files[i];
            // Only files the filter accepts as audio or video are added, in the order GetFiles
            // returns them. Subfolders are handled by the recursive overload.
            if (filter.isAudioFile(st) ||
                filter.isVideoFile(st))
                getPlaylist().Add(st);
        }

        return true;

    }

    #endregion playlist

    #region AddAndPlayFunctions


    public bool AddAndPlay(string fileName)
    {
        // Relies on Add returning the new track's ID. PlayTrackID fails if that ID is not in the
        // list.
        int trackID = playlist.Add(fileName);
        return PlayTrackID(trackID);
    }

    #endregion AddAndPlayFunctions

    #region EventRaisers

    protected void RaiseVolumeChanged(string fname)
    {
        if (notifyHandlers != null)
            notifyHandlers(this, new MediaEventArgs(MediaEvent.VolumeChanged, fname));
    }

    protected void RaiseResume(string fname)
    {

        if (notifyHandlers != null)
            notifyHandlers(this, new MediaEventArgs(MediaEvent.Resumed, fname));
    }

    protected void RaisePause(string fname)
    {

        if (notifyHandlers != null)
            notifyHandlers(this, new MediaEventArgs(MediaEvent.Paused, fname));
    }

    protected void RaiseFullScreen(string fname)
    {

        if (notifyHandlers != null)
            notifyHandlers(this, new MediaEventArgs(MediaEvent.FullScreen, fname));
    }

    protected void RaiseWindow(string fname)
    {

        if (notifyHandlers != null)
            notifyHandlers(this, new MediaEventArgs(MediaEvent.Window, fname));
    }

    public bool CursorHidden()
    {
        return isCursorHidden;
    }

    public void SetFileFilter(FileFilter filter)
    {
        this.filter = filter;
    }

    public FileFilter GetFileFilter()
    {
        return filter;
    }

    #endregion EventRaisers

    #region Misc Accessors
    public bool ContainsAudioOnly()
    {
        return isAudioOnly;
    }

    public string getCurrentFile()
    {
        if (isSampling)
            return currentFileName;
        else
            return currentFileName;
    }

    #endregion Misc Accessors

    #region SeekingMethods


    public long getCurrentPosition()
    {
        if (mediaSeeking == null) return -1L;
        long rpos;
        mediaSeeking.GetCurrentPosition(out rpos);
        return rpos;
    }

    public long getCurrentPositionInSecs()
    {
        // Integer division truncates. With no graph, -1 / 10,000,000 yields 0.
        return (getCurrentPosition() / 10000000L);
    }

    public long getDuration()
    {
        if (mediaSeeking == null) return -1L;

        long dur;
        mediaSeeking.GetDuration(out dur);
        return dur;
    }

    public long getDurationInSeconds()
    {
        // Integer division truncates. With no graph, -1 / 10,000,000 yields 0.
        return (getDuration() / 10000000L);
    }

    public bool canSeekForward()
    {
        OABool val;
        if (mediaPosition == null)
            return false;
        mediaPosition.CanSeekForward(out val);
        // Any value other than OABool.False counts as seekable.
        if (val.Equals(OABool.False))
            return false;
        return true;
    }

    public bool canSeekBackward()
    {
        OABool val;
        if (mediaPosition == null)
            return false;
        mediaPosition.CanSeekBackward(out val);
        if (val.Equals(OABool.False))
            return false;
        return true;
    }

    #endregion Seeking

    #region Statics

    /// <summary>
    /// Hours are not wrapped at 24. Example: 3725 s gives 1 h, 2 min (125 / 60) and 5 s.
    /// </summary>
    public static int extractHours(long seconds)
    {
        return (int)((seconds / (60 * 60)));
    }

    public static int extractMinutes(long seconds)
    {
        return (int)(((seconds % (60 * 60)) / 60));
    }

    public static int extractSeconds(long seconds)
    {
        return (int)(((seconds % (60 * 60)) % 60));
    }



    public static string extractOnlyFileName(string fileName)
    {
        return fileName;
    }

    #endregion Statics

    protected int VolumeUnit = 200;

    #region types

    /// <summary>
    /// Describes the Types of Media Supported
    /// </summary>
    public enum MediaType { Audio, Video, Image };
    /// <summary>
    /// Modes in which the Player Can be
    /// </summary>

    public enum PlayState
    {
        /// <summary>
        /// Playing Has Not Started or Has Ended or Has Been Turned Off...
        /// </summary>
        Stopped,
        /// <summary>
        /// A Playing File is PAused
        /// </summary>
        Paused,
        /// <summary>
        /// File is being played right now, unpaused...
        /// </summary>
        Running,
        /// <summary>
        /// MediaObject Being Inited
        /// </summary>
        Init
    };

    #endregion types

    #region consts

    /// <summary>
    /// WM_USER (0x0400) + 13 is the private message the graph posts to MessageReceiver.
    /// </summary>
    protected const int WMGraphNotify = 0x0400 + 13;		// message from graph

    protected const int VolumeFull = 0; // No Attenuation
    protected const int VolumeSilence = -10000; // Divided by 100, it's -100dB

    #endregion consts

    #region events


    private MediaEventHandler notifyHandlers = null;

    /// <summary>
    /// Event Reciever for Listening to Events such as Loading/Playing/Paused/Finished ....
    /// </summary>
    public event MediaEventHandler notify
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            notifyHandlers += value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            notifyHandlers -= value;
        }
    }

    #endregion events

    #region features

    protected IGraphBuilder graphBuilder = null;
    protected IMediaControl mediaControl = null;
    protected IMediaEventEx mediaEventEx = null;
    protected IVideoWindow videoWindow = null;
    protected IBasicAudio basicAudio = null;
    protected IBasicVideo basicVideo = null;
    protected IMediaSeeking mediaSeeking = null;
    protected IMediaPosition mediaPosition = null;
    protected IVideoFrameStep frameStep = null;
    private string filename = string.Empty; // should be set with the right value whenever the file is played.. and when its not paused...
    #endregion features

    #region states

    protected int currentVolume = 0;
    protected int savedVolume;

    protected string currentFileName = string.Empty;

    protected bool isAudioOnly = true;
    protected bool isFullScreen = false;
    protected bool isSampling = false;
    // Failures in a row while auto-advancing; once every track has failed, advancing stops.
    protected int failsInRow = 0;
    protected bool IsMute = false;
    protected bool hideCursorOnFullScreen = true;
    protected bool isCursorHidden = false;

    protected PlayState currentState = PlayState.Stopped;

    protected double currentPlaybackRate = 1.0;

    #endregion states

    #region playlist

    protected Playlist playlist = null;
    protected FileFilter filter = null;

    #endregion playlist

    #region display

    protected Control DisplayArea;

    protected Control fullScreenControl;

    protected Control MessageReceiver;

    #endregion display

    protected long seekUnit = 100000000L; // 10 seconds in 100-ns units
}
