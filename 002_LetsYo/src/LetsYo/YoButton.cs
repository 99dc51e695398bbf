using System;
using System.Drawing;
using System.Windows.Forms;

namespace LetsYo
{
	public class YoButton : Button
	{
		public event EventHandler Selection;
		public Color ShineColor;
		public Color GlowColor;
		public Color OuterBorderColor;
		public bool ByPassRightKey;
		public bool ByPassLeftKey;

		public YoButton(string text, string help) { Text = text; }
		public YoButton(string text, string help, Color shine) : this(text, help) { ShineColor = shine; }
		public YoButton(string text, string help, Color shine, int index) : this(text, help, shine) { }
	}
}
