using System.Drawing;
using System.Windows.Forms;
using LetsYoMedia;

namespace LetsYo
{
	public class VolumeController : Control
	{
		public VolumeController(MediaEngine engine, Color bar, Color back) { }
	}
}
