// Stand-in for DirectShowLib, the COM wrapper of Windows' DirectShow renderer (not served, and
// DirectShow can't run here): only the types and members LetsYoMedia.MediaEngine uses.
// Times are in 100 ns units.
using System;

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

	public class FilterGraph
	{
	}
}
