using System;
using System.Windows.Forms;
using LetsYoControls;
using LetsYoMedia;

namespace LetsYo
{
	public class DisplayPanel : Panel
	{
		public DisplayPanel(string title, YoList list, MainForm mf, MediaEngine engine, string imageFile) { }
		public void addButton(YoButton btn) { }
		public void setInfo(string info, InfoType infoType) { }
		public void layoutComponents() { }
		public void layoutButtons() { }
	}
}
