using System.Drawing;
using System.Windows.Forms;
using LetsYoMedia;

namespace LetsYo
{
	/// <summary>
	/// The volume bar under the display area. The bar runs from the left edge over the engine's
	/// volume (0..1) times the width, e.g. 0.5 on a 480 px control fills 240 px, and is empty while
	/// muted. It repaints on every VolumeChanged event of the engine.
	/// </summary>
	public class VolumeController : Control
	{
		private MediaEngine engine;
		private Brush barBrush;

		public VolumeController(MediaEngine engine, Color bar, Color back)
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.engine = engine;
			barBrush = new SolidBrush(bar);
			BackColor = back;
			this.engine.notify += new MediaEventHandler(doMediaEvents);
		}

		private void doMediaEvents(object sender, MediaEventArgs mev)
		{
			if (mev.Type == MediaEvent.VolumeChanged)
				Invalidate();
		}

		protected override void OnPaint(PaintEventArgs pev)
		{
			base.OnPaint(pev);
			if (engine.Mute)
				return;
			int barWidth = (int)(Width * engine.getVolume());
			pev.Graphics.FillRectangle(barBrush, 0, 0, barWidth, Height);
		}
	}
}
