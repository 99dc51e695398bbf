using LetsYoMedia;

namespace LetsYo
{
	public class Visualiser
	{
		public Visualiser(MediaEngine engine) { }
		public void CleanUp() { }
	}
}
