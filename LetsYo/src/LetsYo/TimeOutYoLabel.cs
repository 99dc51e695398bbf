/*
 * Adds timed messages to the scrolling label. An INFO message shows at once, and a background
 * thread restores the last SCROLL text after TimeOut milliseconds, also restarting the scroll
 * timer; a newer INFO, SCROLL or CLEAR aborts a pending restore. Text changes from that thread are
 * marshalled to the UI thread through Invoke.
 */
using System;
using System.Threading;
namespace LetsYo
{
	public class TimeOutYoLabel:LetsYoControls.YoLabel
	{
		protected Thread captionThread;
		private delegate void TextChangeDelegate(string text);
		private string savedMsg="";
		protected int _TimeOut=2000;

		#region Constructor and Destructor
		public TimeOutYoLabel()
		{
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			if(captionThread!=null)
				if(captionThread.IsAlive)
					captionThread.Abort();
			captionThread=null;
		}
		#endregion

		#region Exposed Interface
		public int TimeOut
		{
			get
			{
				return _TimeOut;
			}
			set
			{
				// Negative values are ignored and the old timeout stays; zero restores at once.
				if(value > -1)
					_TimeOut = value;
			}
		}
		#endregion

		#region Thread Control

		private void changeText(string text)
		{
			if(this.InvokeRequired)
			{
				TextChangeDelegate d=new TextChangeDelegate(changeText);
				this.Invoke(d,new object[] {text});
			}
			else base.Text = text;
		}

		private void captionChanger()
		{
			try
			{
				// Any exception, including the abort from a newer message, ends the thread without
				// restoring text.
				Thread.Sleep(TimeOut);
				Start();
				changeText(savedMsg);
			}
			catch (Exception)
			{
			}
		}
	
		private void AbortThread()
		{
			if(captionThread!=null)
			{
				if(captionThread.IsAlive)
					captionThread.Abort();
			}
		}
		#endregion

		#region Public Methods
		public void setInfo(string info, InfoType infoType)
		{
			if(infoType==InfoType.INFO)
			{
				AbortThread();
				changeText(info);
				captionThread = new Thread(new ThreadStart(captionChanger));
				captionThread.Start();
			}
			if(infoType==InfoType.SCROLL)
			{
				AbortThread();
				changeText(info);
				savedMsg = Text;
			}
			if(infoType == InfoType.CLEAR)
			{
				if(captionThread!=null)
					if(captionThread.IsAlive)
						captionThread.Abort();
				changeText("");
				savedMsg = "";
			}
		}
		#endregion
	}
}
