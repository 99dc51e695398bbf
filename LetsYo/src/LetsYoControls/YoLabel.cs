/*
 * Draws a label over a cached, semi-transparent gradient background with optionally rounded
 * corners, painting its text with a drop shadow. When ScrollOnNeed is set and the text is wider
 * than the clip area, the text is shown as a marquee: a timer moves it one pixel left per tick,
 * and a second copy is drawn one caption width to the right so the loop has no gap. Text changes
 * decide whether to scroll and build Caption, which is what gets painted; size and colour changes
 * rebuild the cached background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace LetsYoControls
{
	public class YoLabel : Label
	{
		protected Timer timerControl;
		protected bool _ScrollOnNeed=false;
		protected bool shouldScroll=false;
		protected bool autoSetRadius=false;
		protected bool showShadow=true;
		protected bool _AddMarker=true;
		protected int _Speed=100;
		protected int _Opacity=125;
		protected int _radius=0;
		protected Color _GradientStartColor=Color.Black;
		protected Color _GradientEndColor=Color.Gray;	
		protected LinearGradientMode _GradientMode=LinearGradientMode.Vertical;
		protected Color shadowColor=Color.Black;
		private string Caption="";
		private string startTerm="*";
		private string endTerm="*";
		private Brush writeBrush, shadowBrush;
		private int xShift=0;
		private Bitmap backImage;
		private StringFormat strFmt;

		private void StyleSet()
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.Opaque, false);
		}

		public YoLabel()
		{
			StyleSet();
			this.SetStyle(ControlStyles.ResizeRedraw,true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor,true);
			ForeColor = Color.Peru;
			timerControl = new Timer();
			timerControl.Enabled = false;
			timerControl.Interval=Speed;
			timerControl.Tick+=new EventHandler(tickHandler);
			// Start enables the timer, overriding the line above, so it ticks from construction;
			// ticks do nothing until shouldScroll is set.
			timerControl.Start();
			strFmt = new StringFormat(StringFormatFlags.LineLimit);
			this.Disposed+=delegate(object c,EventArgs e)
			{
				timerControl.Enabled = false;				
			};
			this.TextChanged+=new EventHandler(doTextChange);
			this.Resize+=delegate(object c,EventArgs e)
			{
				RecreateBackground();
			};
		}

		/// <summary>
		/// Runs on every Text change: resets the scroll offset and rebuilds Caption, wrapping it in
		/// the markers only when it will scroll.
		/// </summary>
		public void doTextChange(object o,EventArgs ev)
		{
			string str=Text;
			xShift = 0;
			shouldScroll=false;
			Rectangle rect=getClipRect();
			if(ScrollOnNeed)
			{
				Graphics g = CreateGraphics();
				if( isScrollable(str,g,rect))
				{
					shouldScroll = true;
					if(AddMarker)
						Caption = startTerm + str + endTerm;
					else Caption = str;
				}
				else Caption=str;
				g.Dispose();
			}
			else Caption=str;
			
		}
		
		#region Thread Control Methods
		protected void tickHandler(object sender,EventArgs tev)
		{
			if(shouldScroll)
			{
				xShift++;
				Graphics g = CreateGraphics();
				// Wraps when the offset reaches one caption width, the point where the second copy
				// has moved into the first copy's place. Example: a 180 px caption at 100 ms per
				// tick loops every 18 seconds.
				if(xShift==(int)g.MeasureString(Caption,Font).Width)xShift=0;
				g.Dispose();
				Invalidate();
			}
		}
		public void Start()
		{
			timerControl.Enabled = true;			
		}
		public void Stop()
		{
			timerControl.Enabled = false;
		}
		public void Reset()
		{
			Console.WriteLine("xShift " + xShift);
			xShift=0;
		}
		public bool isScrolling()
		{
			return shouldScroll && this.timerControl.Enabled;
		}
		#endregion

		#region Exposed Interfaces

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				setText(value);
			}
		}
		private void setText(string text)
		{
			// Setting Text off the UI thread is re-run there through Invoke, which blocks the
			// caller until done.
			if(this.InvokeRequired)
			{
				TextChangeDelegate d=new TextChangeDelegate(setText);
				this.Invoke(d,new object[] {text});
			}
			else base.Text = text;
		}

		delegate void TextChangeDelegate(string text);
		
		public bool AddMarker
		{
			set
			{
				_AddMarker=value;
			}
			get
			{
				return _AddMarker;
			}
		}

		public bool AutoSetRadius
		{
			set
			{
				autoSetRadius =value;
				// Radius is set once from the current height; later background rebuilds use
				// Height/2 directly, but getClipRect still reads this stored value.
				if(value)Radius = this.Height/2;
			}
			get
			{
				return autoSetRadius;
			}
		}

		public int Speed
		{
			set
			{
				_Speed = value;
				// A WinForms Timer rejects intervals below 1, so Speed must be positive.
				timerControl.Interval = _Speed;
				this.Invalidate();
			}
			get
			{
				return _Speed;
			}
		}
		public int Opacity
		{
			set
			{
				// The value is the alpha applied to both gradient colours, 0 transparent and 255
				// opaque.
				if(value<0 ||value>255)
					throw new System.Exception("Opacity Value has to be >=0 And <= 255");
				_Opacity = value;
				RecreateBackground();
				this.Invalidate();
			}
			get
			{
				return _Opacity;
			}
		}

		public bool ShowShadow
		{
			set
			{
				showShadow = value;
				this.Invalidate();
			}
			get
			{
				return showShadow;
			}
		}

		public Color ShadowColor
		{
			set
			{
				shadowColor=value;
				if(shadowBrush!=null) shadowBrush.Dispose();
				shadowBrush = new SolidBrush(shadowColor);
				this.Invalidate();
			}
			get
			{
				return shadowColor;
			}
		}

		public override Color ForeColor
		{
			set
			{
				base.ForeColor = value;
				if(writeBrush!=null) writeBrush.Dispose();
				writeBrush = new SolidBrush(ForeColor);
				this.Invalidate();
			}
			get
			{
				return base.ForeColor;
			}
		}

		public int Radius
		{
			set
			{
				_radius = value;
				RecreateBackground();
				this.Invalidate();
			}
			get
			{
				return _radius;
			}
		}
		
		public bool ScrollOnNeed
		{
			set
			{
				_ScrollOnNeed = value;
				this.Invalidate();
			}
			get
			{
				return _ScrollOnNeed;
			}
		}
		public Color GradientStartColor
		{
			set
			{
				_GradientStartColor = value;
				RecreateBackground();
				this.Invalidate();
			}
			get
			{
				return _GradientStartColor;
			}
		}
		public Color GradientEndColor
		{
			set
			{
				_GradientEndColor = value;
				RecreateBackground();
				this.Invalidate();
			}
			get
			{
				return _GradientEndColor;
			}
		}
		public LinearGradientMode GradientMode
		{
			set
			{
				_GradientMode = value;
				RecreateBackground();
				this.Invalidate();
			}
			get
			{
				return _GradientMode;
			}
		}
		#endregion

		#region Helper methods

		private void RecreateBackground()
		{
			if(backImage!=null) backImage.Dispose();
			backImage = new Bitmap(this.Width,this.Height,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(backImage);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			DrawLabelBackground(g);
			g.Dispose();
		}

		protected GraphicsPath GetPath(Rectangle rc , int r)
		{
			int x = rc.X;
			int y = rc.Y;
			int w = rc.Width;
			int h = rc.Height;
			// AddArc takes a bounding box, so the radius becomes a diameter, clamped to the
			// rectangle's height and width. Example: a 100 by 20 rectangle with r 15 gives
			// diameter 30, clamped to 20, so both ends are full semicircles.
			r<<=1;
				GraphicsPath gp   = (new GraphicsPath());
			if (r > 0)
			{
				if (r > h)
				{
					r = h;
				}
				if (r > w)
				{
					r = w;
				}
				gp.AddArc(x,y,r , r , 180 , 90);
				gp.AddArc(x + w - r , y , r , r , 270 , 90);
				gp.AddArc(x + w - r ,y +  h - r ,r , r , 0 , 90);
				gp.AddArc(x ,y +  h - r , r , r , 90 , 90);
				gp.CloseFigure();
			}
			else
			{
				// A zero or negative radius gives a plain rectangle.
				gp.AddRectangle(rc);
			}
			return gp;
		}

		private void DrawLabelBackground(Graphics g)
		{
			Rectangle rc = this.ClientRectangle;
			int r = Radius;
			if(autoSetRadius)
				r = this.Height/2;
			using(GraphicsPath p = GetPath(rc,r))
			{
				using( LinearGradientBrush lb = new LinearGradientBrush(this.ClientRectangle , Color.FromArgb(Opacity,GradientStartColor) , 
							   Color.FromArgb(Opacity,GradientEndColor) , GradientMode))
				{
					g.FillPath(lb , p);
					lb.Dispose();
				}
			}
		}

		private bool isScrollable(string str,Graphics g, Rectangle rect)
		{
			// Only text strictly wider than the clip rectangle scrolls; an exact fit does not.
			if(g.MeasureString(str,Font).Width>rect.Width)
				return true;
			else return false;
		}

		private Rectangle getClipRect()
		{
			// Only the right side is inset by Radius; the left edge is not.
			return new Rectangle(0,0,(Width-Radius),this.Height);
		}

		private Point getWriteLoc(Graphics g,Rectangle rect)
		{
			SizeF size = g.MeasureString(Caption,Font);
			int x_loc = 0;
			int y_loc = 0;
			if(rect.Width>size.Width)
				x_loc = (int)(rect.Width-size.Width);
			else x_loc=0;
			if(rect.Height>size.Height)
				y_loc = (int)(rect.Height-size.Height);
			else y_loc = 0;
			// Centres the caption when it fits, otherwise starts at 0, then shifts left by the
			// scroll offset. Example: width 200 and caption 120 give x 40.
			return new Point(x_loc/2-xShift,y_loc/2);
		}

		#endregion

		#region Event Handlers and OnPaint
		protected override void OnPaint(PaintEventArgs pev)
		{
			// base.OnPaint is not called, so Label's own text painting does not run and only
			// Caption is drawn.
			Graphics g = pev.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			if(backImage==null)
				RecreateBackground();
			g.DrawImage(backImage,0,0,this.Width,this.Height);
			using(Region clip = new Region(getClipRect()))
				g.Clip = clip;
			// Only the size of Bounds is used; its X and Y are replaced by the computed text
			// position.
			Rectangle rect = this.Bounds;
			Point p  =  getWriteLoc(g,rect);
			rect.X = p.X;
			rect.Y = p.Y;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			paintText(g,rect);			
		}

		private void paintText(Graphics g,Rectangle rect)
		{
			// Shadow first so the text lands on top of it.
			drawShadowCaption(g,rect);
			drawCaption(g,rect);
			if(shouldScroll)
			{
				Rectangle r=rect;
				r.X+=(int)g.MeasureString(Caption,Font).Width;
				// The second copy is skipped once it starts past the right edge.
				if(r.X>this.Width)
					return;
				drawShadowCaption(g,r);
				drawCaption(g,r);
			}
		}

		private void drawCaption(Graphics g,Rectangle rect)
		{
			if(writeBrush==null)
				writeBrush = new SolidBrush(ForeColor);
			g.DrawString(Caption,Font,writeBrush,rect.X,rect.Y,strFmt);
		}

		private void drawShadowCaption(Graphics g,Rectangle rect)
		{
			// The shadow sits 2 px right of and below the text.
			Rectangle shadow = new Rectangle(rect.X+2,rect.Y+2,rect.Width,rect.Height);
			if(shadowBrush==null)
				shadowBrush = new SolidBrush(ShadowColor);
			if(showShadow)g.DrawString(Caption,Font,shadowBrush,shadow.X,shadow.Y,strFmt);
		}
		#endregion
	}
}
