using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using LetsYoMedia;
using xRay.Toolkit.Utilities;
namespace LetsYo
{
	/// <summary>
	/// Label with a playback position bar along its bottom edge. Left click seeks, and right click
	/// briefly shows the current file name.
	/// </summary>
	public class SeekPosLabel:TimeOutYoLabel
	{
		private MediaEngine engine;
		private Timer posTimer;
		private Brush barBrush,positionBrush;
		private Color seekBarColor;
		private bool paint=false;
		private int seekBarWidth=0;
		private int seekBarHeight=5;
		private double brightness =.7;

		public SeekPosLabel(MediaEngine engine,Color seekBarColor)
		{
			this.engine = engine;
			this.seekBarColor = seekBarColor;
			this.engine.notify+=new MediaEventHandler(doMediaEvents);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(doMouse);
				this.MouseUp+=new MouseEventHandler(doMouse);
			
			posTimer = new Timer();
			posTimer.Interval = 1000;
			posTimer.Tick+=new EventHandler(delegate(object c,EventArgs e){
				long duration = engine.getDurationInSeconds();
				long position = engine.getCurrentPositionInSecs();
				if( duration >0)
					seekBarWidth = (int)(Width*position/duration);
				else seekBarWidth = Width;
				paintBar();
				
			});
			this.Disposed+=delegate(object c,EventArgs e){
				posTimer.Enabled = false;
			};
			recreateBrush();
			this.Resize+=delegate(object o,EventArgs ev)
			{
				recreateBrush();
			};
			this.ForeColorChanged+=delegate(object o,EventArgs ev)
			{
				recreateBrush();
			};
		}
		
		private void doMediaEvents(object sender, MediaEventArgs mev)
		{
			if(mev.Type == MediaEvent.Stopped || mev.Type==MediaEvent.Completed)
			{
				paint = false;
				posTimer.Enabled = false;
				paintBar();
			}
			else
			{
				if(mev.Type== MediaEvent.Playing)
				{
					paint = true;
					// A new Playing event starts the bar from the left edge.
					seekBarWidth =0;
					posTimer.Enabled = true;
					paintBar();
				}
			}
		}
		private void doMouse(object o,MouseEventArgs mev)
		{
			// Mouse input is ignored unless something is playing or paused.
			if(!engine.Playing && !engine.Paused)return;
			if(mev.Button == MouseButtons.Left)
			{
				long duration = engine.getDurationInSeconds();
				// Maps the click X to seconds. Example: X 150 of Width 300 with duration 240 gives
				// 120. MouseMove also arrives here, so dragging with the left button held keeps
				// seeking; a drag past either edge is held to the start or the end.
				long dest=(duration*Math.Max(0,Math.Min(mev.X,Width)))/Width;
				engine.seekToSecs(dest);
			}
			else if(mev.Button == MouseButtons.Right)
			{
				setInfo(MediaEngine.extractOnlyFileName(engine.getCurrentFile()),InfoType.INFO);
			}
		}
		protected override void OnPaint(PaintEventArgs pev)
		{
			base.OnPaint(pev);
			if(paint)
			{
				Graphics g = pev.Graphics;
				int y =this.Height-seekBarHeight;
				if(LetsYoConfig.SeekBarType ==0)
				{
					g.FillRectangle(barBrush,0,y,seekBarWidth,seekBarHeight);
				}
				else
				{
					#region Paint A special Seek Bar
					// Draws a marker at the current position: small triangles at the top and
					// bottom edges, with the left halves in barBrush and the right halves in
					// positionBrush. Each half is Width/70/2 pixels wide, using integer division.
					int x = seekBarWidth;
					int wid = Width/70;
					int h = seekBarHeight;
					GraphicsPath gp = new GraphicsPath();
					gp.AddLine(x,h,x-wid/2,0);
					gp.AddLine(x-wid/2,0,x,0);
					g.FillPath(barBrush,gp);
					gp.Dispose();
					gp = new GraphicsPath();
					gp.AddLine(x,h,x,0);
					gp.AddLine(x,0,x+wid/2,0);
					g.FillPath(positionBrush,gp);
					gp.Dispose();
					gp = new GraphicsPath();
					gp.AddLine(x,Height-h,x-wid/2,Height);
					gp.AddLine(x-wid/2,Height,x,Height);
					g.FillPath(barBrush,gp);
					gp.Dispose();
					gp = new GraphicsPath();
					gp.AddLine(x,Height-h,x+wid/2,Height);
					gp.AddLine(x+wid/2,Height,x,Height);
					g.FillPath(positionBrush,gp);
					gp.Dispose();
					#endregion
				}
			}
		}
		private void recreateBrush()
		{
			if(barBrush!=null) barBrush.Dispose();
			if(positionBrush!=null) positionBrush.Dispose();
			barBrush = new SolidBrush(seekBarColor);
			// positionBrush ignores seekBarColor. It comes from the configured position colour at
			// 0.7 brightness.
			positionBrush = new SolidBrush(RGBHSL.SetBrightness(LetsYoConfig.CurrentPositionColor,brightness));
			
		}

		private void paintBar()
		{
			this.Invalidate();
		}
	}
}
