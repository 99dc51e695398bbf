// Stand-in for the DC-DSP filter's interop types (not served): the struct and interface that
// MediaEngine.InstallDSP names. Nothing calls InstallDSP, so they have no behaviour.
namespace DCDSPFilter
{
	public struct DSStream
	{
		public int Size;
		public int Frequency;
		public int Channels;
		public int Bits;
		public bool Float;
		public bool SPDIF;
		public bool DTS;
	}

	public interface IDCDSPFilterInterface
	{
		int get_TrayiconVisible(out int visible);
		int TrayiconVisible { set; }
		int get_WinampVisInterval(out int interval);
		int WinampVisInterval { set; }
		int set_WinampVisPlugin(ref string plugin, int index);
	}
}
