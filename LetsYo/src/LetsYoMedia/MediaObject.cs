/*
 * Holds a file name and an integer duration, set once by the constructor and exposed read-only.
 */
namespace LetsYoMedia
{
	public class MediaObject
	{
		private string fname;
		public string FileName
		{
			get
			{
				return fname;
			}
		}
		private int dur;
		public int Duration
		{
			get
			{
				return dur;
			}
		}
		public MediaObject(string fname,int dur)
		{
			this.fname = fname;
			this.dur = dur;
		}
	}
}
