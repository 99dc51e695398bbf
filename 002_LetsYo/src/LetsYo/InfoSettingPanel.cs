using System.Windows.Forms;
using LetsYoMedia;

namespace LetsYo
{
	public class InfoSettingPanel : SettingControl
	{
		public InfoSettingPanel(MediaEngine engine) { }
		public override void StartWork() { }
		public override bool handleKeyUpEvent(KeyEventArgs ev) { return false; }
		public override bool handleKeyDownEvent(KeyEventArgs ev) { return false; }
	}
}
