/*
 * Shows playback time as minutes and seconds, refreshed by a one-second timer that starts on
 * Playing or Resumed and stops on Stopped or Completed, which also clear the text. While paused
 * the timer keeps ticking and the text blinks instead. Clicking during playback or pause flips the
 * shared ShowRemainingTime setting and redraws at once.
 */
using System;
using System.Windows.Forms;
using LetsYoMedia;
namespace LetsYo
{
	public class TimeLabel:LetsYoControls.YoLabel
	{
		protected MediaEngine engine;
		protected Timer labelTimer;
		bool paused=false;
		private string savedText="";
		private Boolean showingEmptyString = false;
		public TimeLabel(MediaEngine engine)
		{
			this.engine = engine;
			this.engine.notify+=new MediaEventHandler(mediaHandler);
			labelTimer = new Timer();
			labelTimer.Interval=1000;
			labelTimer.Tick+=new EventHandler(delegate(object c,EventArgs e){changeHandler();});
			this.Click+=new EventHandler(delegate(object o,EventArgs mev){
				if(engine.Playing || engine.Paused)
				{	
					LetsYoConfig.ShowRemainingTime = !LetsYoConfig.ShowRemainingTime;
					changeHandler();
				}
			});
		}
		
		#region Event Handlers
		protected void mediaHandler(object sender ,MediaEventArgs mev)
		{
			if( mev.Type == MediaEvent.Playing || mev.Type == MediaEvent.Resumed)
			{
				paused = false;
				StartTimer();
			}
			else if(mev.Type == MediaEvent.Paused)
			{
				paused = true;
			}
			else if(mev.Type == MediaEvent.Completed||
				mev.Type == MediaEvent.Stopped)
			{
				Text="";
				StopTimer();
			}
		}
		protected void changeHandler()
		{
			// A blank blink frame never overwrites savedText. Example: paused at 01:23, one tick
			// saves 01:23 and blanks the label, and the next tick restores it.
			if(Text != "") savedText=Text;
            if(paused)
			{
				if (showingEmptyString)
				{
					showingEmptyString = false;
					Text=savedText;
				}
				else
				{
					showingEmptyString= true;
					Text="";
				}
			}
			else showTime();
		}
		#endregion
		private void showTime()
		{
			long secs = 0L;
			long secsPart = 0L;
			long minsPart = 0L;
			if(engine.Playing)
			{
				if(LetsYoConfig.ShowRemainingTime)
					secs = engine.getDurationInSeconds()-engine.getCurrentPositionInSecs();
				else secs = engine.getCurrentPositionInSecs();
				secsPart = MediaEngine.extractSeconds(secs);
				// Hours are folded into minutes, so there is no hours field. When the engine is
				// not Playing, all parts stay 0 and the label reads 00 and 00 around the
				// separator.
				minsPart = MediaEngine.extractHours(secs)*60+MediaEngine.extractMinutes(secs);
			}
			String secsText=""+secsPart;
			String minsText=""+minsPart;
			if (secsPart < 10)
				secsText = "0" + secsPart;
			if (minsPart <10)
				minsText = "0" + minsPart;
			Text = minsText + LetsYoConfig.TimeSeparator + secsText;
			if(LetsYoConfig.ShowRemainingTime)
				Text = "-" + Text;
		}
		protected void StartTimer()
		{
			showTime();
			labelTimer.Enabled = true;
		}
		protected void StopTimer()
		{
			labelTimer.Enabled = false;
		}
	}
}
