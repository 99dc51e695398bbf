/*
 * Lets the user pick a seek position in hours, minutes and seconds with the arrow keys, and shows
 * a live countdown of the time left in the media. StartWork reads the position and duration from
 * the engine, and setTime splits them into the three labels. Up and Down go through the increment
 * and decrement methods. These rebuild a total in seconds, drop any step outside 0..Dur, and
 * rewrite all three labels through resetLabels. Left and Right move the highlight, and getTime
 * turns the labels back into seconds. Engine events start or stop a one-second timer whose ticks
 * refresh RemainingTime.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LetsYoMedia;
using LetsYoControls;

namespace LetsYo
{
	/// <summary>
	/// Seek-position picker. The hr, min and sec labels hold the chosen position and are clamped to
	/// 0..Dur seconds. TotalTime shows the length of the media and RemainingTime shows the time
	/// remaining.
	/// </summary>
	public class SeekSettingControl : SettingControl
	{
		private YoLabel hr = new YoLabel();
		private YoLabel min = new YoLabel();
		private YoLabel sec = new YoLabel();
		private YoLabel TotalTime = new YoLabel();
		private YoLabel RemainingTime = new YoLabel();
		private Font writeFont = new Font(LetsYoConfig.timeFontName, 40);
		/// <summary>
		/// Holds one of Hour, Min or Sec; the Left and Right handlers step it with ++ and --, which
		/// works because the three constants are 0, 1 and 2 in order.
		/// </summary>
		private int selectedTimeUnit = Sec;
		private const int Hour = 0;
		private const int Min = 1;
		private const int Sec = 2;
		private Rectangle screenRect;
		/// <summary>
		/// Upper bound in seconds for every increment. It stays 0 until setTime(long, long) runs,
		/// so before StartWork every upward step is dropped.
		/// </summary>
		private long Dur = 0;
		private MediaEngine engine;
		
		private Timer remainingTimer = new Timer();

		public SeekSettingControl(MediaEngine engine)
		{
			this.engine = engine;
			// The handler is attached for the engine's lifetime; it starts and stops the countdown
			// timer.
			engine.notify += new MediaEventHandler(doMediaEvents);
			
			// 1000 ms, so while enabled the remaining-time text changes once per second.
			remainingTimer.Interval = 1000;
			remainingTimer.Tick += new EventHandler(changeHandler);
            
			screenRect = Screen.PrimaryScreen.Bounds;
			
			
			// The strip is 90% of the screen width and 9% of its height; on a 1920x1080 screen
			// that gives 1728x97, since 97.2 is truncated by the cast.
			Size = new Size ((screenRect.Width * 9)/10, (int) (screenRect.Height * 0.09));

			// Centred horizontally and flush with the bottom edge; for the 1728x97 example it sits
			// at (96, 983).
			Location = new  Point ((screenRect.Width - Width)/2, screenRect.Height - Height);

			// Columns: TotalTime takes ninths 0-3, hr ninth 3, min ninth 4, sec ninth 5, and
			// RemainingTime ninths 6-9.
			hr.Location = new Point((Width*3)/9 ,0);
			min.Location = new Point((Width*4)/9 , 0);
			sec.Location = new Point((Width*5)/9 , 0);

			TotalTime.Location = new Point(0,0);
			TotalTime.Size = new Size((Width*3)/9, Height);
			RemainingTime.Size = TotalTime.Size; RemainingTime.Location = new Point((Width*6)/9, 0);

			// Each time-unit label is one ninth of the width, 192 pixels in the 1728-pixel
			// example.
			hr.Size = min.Size = sec.Size = new Size(Width/9, Height);

			TotalTime.Font = hr.Font = min.Font = sec.Font = writeFont;

			TotalTime.Opacity = hr.Opacity = min.Opacity = sec.Opacity = 255;
			
			TotalTime.TextAlign = hr.TextAlign = min.TextAlign = sec.TextAlign  = ContentAlignment.MiddleRight;
			
			deselectLabel (TotalTime);
			deselectLabel (RemainingTime);
			
			// setUpLabels gives all five labels the gradient, font, opacity and shadow settings,
			// so RemainingTime gets the large font here as well.
			setUpLabels(hr);
			setUpLabels(min);
			setUpLabels(sec);
			setUpLabels(TotalTime);
			setUpLabels(RemainingTime);
			
			Controls.Add (hr);
			Controls.Add (min);
			Controls.Add (sec);
			Controls.Add (TotalTime);
			Controls.Add (RemainingTime);
		}
		
		protected void setUpLabels (YoLabel lbl)
		{
			lbl.GradientStartColor = LetsYoConfig.MessageGradientColor1;
			lbl.GradientEndColor = LetsYoConfig.MessageGradientColor2;
			lbl.GradientMode = LetsYoConfig.MessageGradientMode;
			
			lbl.Font = writeFont ;
			lbl.Opacity = 255;
			
			lbl.ShowShadow = LetsYoConfig.MessageShowShadow;
		}
		
		/// <summary>
		/// Timer tick: remaining seconds are duration minus position, for example 3725 - 125 =
		/// 3600. They are formatted as hours, minutes and seconds with a leading minus sign.
		/// </summary>
		protected void changeHandler (Object o, EventArgs ev)
		{
			long totalTime = engine.getDurationInSeconds();
			long crntTime = engine.getCurrentPositionInSecs();
			
			long remainingTime = totalTime - crntTime;

			RemainingTime.Text = "-" +  ToDoubleDigit (MediaEngine.extractHours(remainingTime)) + LetsYoConfig.TimeSeparator + ToDoubleDigit (MediaEngine.extractMinutes(remainingTime )) + LetsYoConfig.TimeSeparator + ToDoubleDigit(MediaEngine.extractSeconds(remainingTime));
		}

		/// <summary>
		/// Playing starts the countdown, Completed or Stopped blanks it and stops the timer, and
		/// any other event type is ignored.
		/// </summary>
		private void doMediaEvents (object sender , MediaEventArgs mev)
		{
			if (mev.Type == MediaEvent.Playing)
				StartTimer();
			else if (mev.Type == MediaEvent.Completed || mev.Type == MediaEvent.Stopped)
			{
				RemainingTime.Text = "";
				StopTimer();
			}
		}

		protected void StartTimer()
		{
			remainingTimer.Enabled = true;
		}

		protected void StopTimer()
		{
			remainingTimer.Enabled = false;
		}

		/// <summary>
		/// Marks unmodified arrow-key releases as handled so they are consumed here along with the
		/// key presses. It returns kev.Handled, which may already be true for other keys.
		/// </summary>
		public override bool handleKeyUpEvent(KeyEventArgs kev)
		{
			if (!kev.Alt && !kev.Control && !kev.Shift)
				if (kev.KeyCode == Keys.Up || kev.KeyCode == Keys.Down || kev.KeyCode == Keys.Left || kev.KeyCode == Keys.Right)
					kev.Handled = true;
			return kev.Handled;
		}
		
		/// <summary>
		/// Returns true and sets Handled only for the four unmodified arrow keys; any key with Alt,
		/// Control or Shift gives false.
		/// </summary>
		public override bool handleKeyDownEvent(KeyEventArgs kev)
		{
			if (!kev.Alt && !kev.Control && !kev.Shift)
			{	
				if (kev.KeyCode == Keys.Up)
				{
					switch (selectedTimeUnit)
					{
						case Hour:
							incrementHour();
							break;
						case Min:
							incrementMinute();
							break;
						case Sec:
							incrementSecond();
							break;
					}
					kev.Handled = true;
					return true;
				}
				if (kev.KeyCode == Keys.Right)
				{
					// Right cycles the highlight Hour -> Min -> Sec and wraps back to Hour.
					switch (selectedTimeUnit)
					{
						case Hour:
							selectedTimeUnit++;
							selectLabel (min);
							deselectLabel (hr);
							break;
						case Min:
							selectLabel (sec);
							deselectLabel (min);
							selectedTimeUnit++;
							break;
						case Sec:
							selectLabel (hr);
							deselectLabel (sec);
							selectedTimeUnit =Hour;
							break;
					}
					kev.Handled = true;
					return true;
				}	
				if (kev.KeyCode == Keys.Left)
				{
					// Left cycles the other way, Sec -> Min -> Hour, and wraps back to Sec.
					switch (selectedTimeUnit)
					{
						case Hour:
							selectLabel (sec);
							deselectLabel (hr);
							selectedTimeUnit =Sec;
							break;
						case Min:
							selectLabel (hr);
							deselectLabel (min);
							selectedTimeUnit --;
							break;
						case Sec:
							selectLabel (min);
							deselectLabel (sec);
							selectedTimeUnit --;
							break;
					}
					kev.Handled = true;
					return true;
				}
				if (kev.KeyCode == Keys.Down)
				{
					switch (selectedTimeUnit)
					{
						case Hour:
							decrementHour();
							break;
						case Min:
							decrementMinute();
							break;
						case Sec:
							decrementSecond();
							break;
					}
					kev.Handled = true;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Writes the labels, then resets the highlight. Because selectedTimeUnit is set to Sec
		/// just before the switch, the seconds label is the one highlighted after every call.
		/// </summary>
		public void setTime (int hour , int minute , int second, int totalHours, int totalMinutes, int totalSeconds)
		{
			hr.Text = ToDoubleDigit(hour);
			min.Text ="" + ToDoubleDigit(minute) ;
			sec.Text ="" + ToDoubleDigit (second);

			TotalTime.Text = ToDoubleDigit(totalHours) + LetsYoConfig.TimeSeparator + ToDoubleDigit (totalMinutes) + LetsYoConfig.TimeSeparator + ToDoubleDigit (totalSeconds);
			
			deselectLabel(hr);
			deselectLabel (min);
			deselectLabel (sec);

			selectedTimeUnit = Sec;
			switch (selectedTimeUnit)
			{
				case Hour:
					selectLabel(hr);
					break;
				case Min:
					selectLabel (min);
					break;
				case Sec:
					selectLabel (sec);
					break;
			}
		}
		
		/// <summary>
		/// Splits both values into h:m:s; for example crntTime 3725 gives h=1, m=125/60=2,
		/// s=125%60=5. It also stores dur as the bound for later increments.
		/// </summary>
		public void setTime (long crntTime, long dur)
		{
			this.Dur = dur;
			int h = (int) (crntTime / 3600);
			int m = (int) ((crntTime % 3600)/ 60);
			int s = (int) ((crntTime % 3600)% 60);
			
			int totalHours = (int) (dur / 3600);
			int totalMinutes = (int) (dur % 3600/ 60);
			int totalSeconds = (int) (dur % 3600% 60);
			
			setTime (h , m, s, totalHours, totalMinutes, totalSeconds);
		}
		
		/// <summary>
		/// Reads the labels back as seconds, for example "01","02","05" gives 3725. int.Parse
		/// throws if a label holds anything but digits.
		/// </summary>
		public long getTime()
		{
			int h = int.Parse (hr.Text);
			int m = int.Parse (min.Text);
			int s = int.Parse (sec.Text);

			return ( h*3600 + m*60 + s);
		}

		/// <summary>
		/// Reloads from the engine each time it is called, so earlier edits to the labels are
		/// replaced by the current position.
		/// </summary>
		public override void StartWork ()
		{
			long crntTime = engine.getCurrentPositionInSecs();
			long dur = engine.getDurationInSeconds();
			setTime (crntTime , dur);
		}

		/// <summary>
		/// Pads values below 10 with one zero: 7 becomes "07" and 12 stays "12".
		/// </summary>
		private String ToDoubleDigit (int num)
		{
			if (num < 10)
				return "0" + num; 
			return "" + num;
		}
		
		private int getHour()
		{
			return int.Parse (hr.Text);
		}
		private int getMin()
		{
			return int.Parse (min.Text);
		}
		private int getSec()
		{
			return int.Parse (sec.Text);
		}

		/// <summary>
		/// For example, with Dur 5400 (1:30:00), adding an hour to 00:45:00 gives 6300 &gt; 5400,
		/// so the labels are left unchanged.
		/// </summary>
		private void incrementHour()
		{
			
			int hour = getHour();
			hour ++;
			// A step that would pass the duration is ignored. Otherwise resetLabels carries over, so
			// 00:00:59 plus one second shows 00:01:00.
			long totalTime = hour * 3600 + getMin() * 60 + getSec();
			if (totalTime > Dur)
				return ;
			resetLabels(totalTime);
		}
		
		private void incrementMinute()
		{
			int minute = getMin();
			minute++;
			// A minute past 59 is carried by resetLabels: 00:59:10 plus one minute is 3610
			// seconds, which shows as 01:00:10.
			long totalTime = getHour() * 3600 + (minute*60) + getSec();
			if (totalTime > Dur)
				return;
			resetLabels (totalTime);
		}

		private void incrementSecond()
		{
			int second = getSec();
			second++;
			long totalTime = getHour()*3600 + getMin() * 60 + (second);
			if (totalTime > Dur)
				return ;
			resetLabels(totalTime);
		}

		/// <summary>
		/// Rewrites all three labels from one total, which normalises any unit that went past 59 or
		/// below 0 before the bounds check.
		/// </summary>
		private void resetLabels (long totalTime)
		{
			sec.Text = ToDoubleDigit(MediaEngine.extractSeconds(totalTime));
			min.Text = ToDoubleDigit(MediaEngine.extractMinutes(totalTime));
			hr.Text = ToDoubleDigit(MediaEngine.extractHours(totalTime));
		}
		
		private void decrementSecond()
		{
			int second = getSec();
			second--;
			long totalTime = getHour() * 3600 + getMin()*60 + second;
			// A step below zero is ignored. Borrowing goes through resetLabels, so 01:00:00 minus
			// one minute shows 00:59:00.
			if (totalTime < 0)
				return ;
			resetLabels (totalTime);
		}
		
		private void decrementMinute()
		{
			int minute = getMin();
			minute--;
			// The step is dropped rather than clamped: 00:00:30 minus one minute is -30, so the
			// labels stay at 00:00:30.
			long totalTime = getHour()*3600 + minute*60 + getSec();
			if (totalTime < 0)
				return ;
			resetLabels (totalTime);
		}
		
		private void decrementHour()
		{
			
			int hour = getHour();
			hour--;
			// 00:30:00 minus one hour is -1800 and is ignored in the same way.
			long totalTime = hour*3600 + getMin()*60 + getSec();
			if (totalTime < 0)
				return ;
			resetLabels (totalTime);
		}
		
		/// <summary>
		/// Selection is shown only through ForeColor; the highlight state itself lives in
		/// selectedTimeUnit.
		/// </summary>
		private void selectLabel (Label lbl)
		{
			lbl.ForeColor = LetsYoConfig.SeekSelectColor;
		}

		private void deselectLabel (Label lbl)
		{
			lbl.ForeColor = LetsYoConfig.SeekDeselectColor;
		}
	}
}
