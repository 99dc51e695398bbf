// Stand-in for DirectShowLib, the COM wrapper of Windows' DirectShow renderer (not served, and
// DirectShow can't run here): only the types and members LetsYoMedia.MediaEngine uses.
// Times are in 100 ns units. FilterGraph renders nothing: RenderFile reads the file's duration
// and video size with TagLib, a clock gives the position, and at the end of the clip it queues
// EventCode.Complete and hands the notify message to the notify window on its UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DirectShowLib
{
	public enum EventCode { Complete = 0x01 }

	public enum OABool { False = 0, True = -1 }

	[Flags]
	public enum AMSeekingSeekingFlags { NoPositioning = 0, AbsolutePositioning = 1 }

	[Flags]
	public enum WindowStyle { ClipChildren = 0x02000000, ClipSiblings = 0x04000000, Child = 0x40000000 }

	public class DsLong
	{
		private long value;

		public DsLong(long value)
		{
			this.value = value;
		}

		public static implicit operator DsLong(long value)
		{
			return new DsLong(value);
		}

		public static implicit operator long(DsLong value)
		{
			return value.value;
		}
	}

	public static class DsError
	{
		public static void ThrowExceptionForHR(int hr)
		{
			if (hr < 0)
				throw new Exception("DirectShow call failed, HRESULT 0x" + hr.ToString("X8"));
		}
	}

	public struct FilterInfo
	{
		public string achName;
		public IFilterGraph pGraph;
	}

	public interface IFilterGraph
	{
	}

	public interface IBaseFilter
	{
		int QueryFilterInfo(out FilterInfo pInfo);
	}

	public interface IEnumFilters
	{
		int Next(int cFilters, IBaseFilter[] ppFilter, IntPtr pcFetched);
	}

	public interface IGraphBuilder : IFilterGraph
	{
		int RenderFile(string lpcwstrFile, string lpcwstrPlayList);
		int EnumFilters(out IEnumFilters ppEnum);
	}

	public interface IMediaControl
	{
		int Run();
		int Pause();
		int Stop();
	}

	public interface IMediaEventEx
	{
		int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
		int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
		int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
	}

	public interface IMediaSeeking
	{
		int GetCurrentPosition(out long pCurrent);
		int GetDuration(out long pDuration);
		int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);
	}

	public interface IMediaPosition
	{
		int CanSeekForward(out OABool pCanSeekForward);
		int CanSeekBackward(out OABool pCanSeekBackward);
	}

	public interface IVideoWindow
	{
		int put_WindowStyle(WindowStyle windowStyle);
		int put_Visible(OABool visible);
		int get_Visible(out OABool pVisible);
		int put_Owner(IntPtr owner);
		int put_MessageDrain(IntPtr drain);
		int SetWindowPosition(int left, int top, int width, int height);
		int get_Width(out int pWidth);
		int get_Height(out int pHeight);
		int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
	}

	public interface IBasicAudio
	{
		int put_Volume(int lVolume);
	}

	public interface IBasicVideo
	{
	}

	public interface IVideoFrameStep
	{
		int CanStep(int bMultiple, object pStepObject);
	}

	public class DsROTEntry : IDisposable
	{
		public DsROTEntry(IFilterGraph graph)
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The graph object the engine casts to each of its interfaces. The video-window calls answer
	/// E_NOINTERFACE for a file without video.
	/// </summary>
	public class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaSeeking, IMediaPosition,
		IVideoWindow, IBasicAudio, IBasicVideo, IVideoFrameStep
	{
		private const int S_OK = 0;
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int E_NOINTERFACE = unchecked((int)0x80004002);
		private const int E_ABORT = unchecked((int)0x80004004);
		private const int FileNotFound = unchecked((int)0x80070002);
		private const int VFW_E_UNSUPPORTED_STREAM = unchecked((int)0x8004022F);
		private static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

		private readonly object sync = new object();
		private long duration;
		private bool hasVideo;
		private int width, height;
		private OABool visible = OABool.True;
		private int volume;

		// The position is basePosition plus the time run since the last Run or seek, at most the
		// duration.
		private long basePosition;
		private bool running;
		private Stopwatch clock = new Stopwatch();
		private System.Threading.Timer endTimer;
		// Bumped on every reschedule, so a timer callback already under way knows it is stale.
		private int generation;

		private Queue<EventCode> events = new Queue<EventCode>();
		private Control notifyControl;
		private IntPtr notifyWindow, notifyData;
		private int notifyMessage;

		#region IGraphBuilder
		public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
		{
			if (!System.IO.File.Exists(lpcwstrFile))
				return FileNotFound;
			try
			{
				using (TagLib.File file = TagLib.File.Create(lpcwstrFile))
				{
					TagLib.Properties p = file.Properties;
					if (p == null || (p.MediaTypes & (TagLib.MediaTypes.Audio | TagLib.MediaTypes.Video)) == 0)
						return VFW_E_UNSUPPORTED_STREAM;
					duration = p.Duration.Ticks;
					hasVideo = (p.MediaTypes & TagLib.MediaTypes.Video) != 0;
					width = p.VideoWidth;
					height = p.VideoHeight;
				}
			}
			catch (Exception)
			{
				// TagLib can't read it, so neither could a renderer.
				return VFW_E_UNSUPPORTED_STREAM;
			}
			return S_OK;
		}

		public int EnumFilters(out IEnumFilters ppEnum)
		{
			// No filters are built.
			ppEnum = null;
			return E_NOTIMPL;
		}
		#endregion

		#region IMediaControl
		public int Run()
		{
			lock (sync)
			{
				if (!running)
				{
					running = true;
					clock.Restart();
					Reschedule();
				}
			}
			return S_OK;
		}

		public int Pause()
		{
			Hold();
			return S_OK;
		}

		public int Stop()
		{
			Hold();
			return S_OK;
		}

		private void Hold()
		{
			lock (sync)
			{
				basePosition = Position();
				running = false;
				Reschedule();
			}
		}
		#endregion

		#region IMediaSeeking, IMediaPosition
		public int GetCurrentPosition(out long pCurrent)
		{
			lock (sync)
				pCurrent = Position();
			return S_OK;
		}

		public int GetDuration(out long pDuration)
		{
			pDuration = duration;
			return S_OK;
		}

		public int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags)
		{
			// Only the current position moves; the clip always plays to its end.
			if ((dwCurrentFlags & AMSeekingSeekingFlags.AbsolutePositioning) == 0)
				return S_OK;
			lock (sync)
			{
				long pos = pCurrent;
				basePosition = pos < 0 ? 0 : (pos > duration ? duration : pos);
				clock.Restart();
				Reschedule();
			}
			return S_OK;
		}

		public int CanSeekForward(out OABool pCanSeekForward)
		{
			pCanSeekForward = OABool.True;
			return S_OK;
		}

		public int CanSeekBackward(out OABool pCanSeekBackward)
		{
			pCanSeekBackward = OABool.True;
			return S_OK;
		}

		// Called under sync.
		private long Position()
		{
			long pos = basePosition + (running ? clock.Elapsed.Ticks : 0);
			return pos > duration ? duration : pos;
		}

		// Called under sync: drops the pending end of the clip and, while running, sets the new one.
		private void Reschedule()
		{
			generation++;
			if (endTimer != null)
			{
				endTimer.Dispose();
				endTimer = null;
			}
			if (!running)
				return;
			int gen = generation;
			long due = (duration - Position()) / TimeSpan.TicksPerMillisecond;
			endTimer = new System.Threading.Timer(delegate { EndOfClip(gen); }, null, due, Timeout.Infinite);
		}

		private void EndOfClip(int gen)
		{
			Control target;
			lock (sync)
			{
				if (gen != generation || !running)
					return;
				basePosition = duration;
				events.Enqueue(EventCode.Complete);
				target = notifyControl;
			}
			if (target == null)
				return;
			try
			{
				// The message arrives on the window's UI thread, as a posted one would.
				target.BeginInvoke(new MethodInvoker(delegate
				{
					wndProc.Invoke(target, new object[] { Message.Create(notifyWindow, notifyMessage, IntPtr.Zero, notifyData) });
				}));
			}
			catch (InvalidOperationException)
			{
				// The window is gone: the message is lost, as it would be.
			}
		}
		#endregion

		#region IMediaEventEx
		public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
		{
			// Never waits: the engine asks with a timeout of 0.
			lParam1 = IntPtr.Zero;
			lParam2 = IntPtr.Zero;
			lock (sync)
			{
				if (events.Count == 0)
				{
					lEventCode = 0;
					return E_ABORT;
				}
				lEventCode = events.Dequeue();
			}
			return S_OK;
		}

		public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2)
		{
			return S_OK;
		}

		public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
		{
			lock (sync)
			{
				notifyControl = hwnd == IntPtr.Zero ? null : Control.FromHandle(hwnd);
				notifyWindow = hwnd;
				notifyMessage = lMsg;
				notifyData = lInstanceData;
			}
			return S_OK;
		}
		#endregion

		#region IVideoWindow, IVideoFrameStep
		public int put_WindowStyle(WindowStyle windowStyle)
		{
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int put_Visible(OABool visible)
		{
			if (!hasVideo)
				return E_NOINTERFACE;
			this.visible = visible;
			return S_OK;
		}

		public int get_Visible(out OABool pVisible)
		{
			pVisible = visible;
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int put_Owner(IntPtr owner)
		{
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int put_MessageDrain(IntPtr drain)
		{
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int SetWindowPosition(int left, int top, int width, int height)
		{
			if (!hasVideo)
				return E_NOINTERFACE;
			this.width = width;
			this.height = height;
			return S_OK;
		}

		public int get_Width(out int pWidth)
		{
			pWidth = width;
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int get_Height(out int pHeight)
		{
			pHeight = height;
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			return hasVideo ? S_OK : E_NOINTERFACE;
		}

		public int CanStep(int bMultiple, object pStepObject)
		{
			// Nothing is decoded, so there are no frames to step.
			return E_NOTIMPL;
		}
		#endregion

		#region IBasicAudio
		public int put_Volume(int lVolume)
		{
			volume = lVolume;
			return S_OK;
		}
		#endregion
	}
}
