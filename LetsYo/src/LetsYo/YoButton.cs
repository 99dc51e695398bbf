using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LetsYo
{
	/// <summary>
	/// Rounded button painted in its own colours: the upper half shines in ShineColor and the focused
	/// button glows in GlowColor. Selection is raised once for every click, whether it comes
	/// from the mouse, Enter, Space or PerformClick.
	/// </summary>
	public class YoButton : Button
	{
		public event EventHandler Selection;
		protected Color shineColor = LetsYoConfig.ButtonShineColor;
		protected Color glowColor = LetsYoConfig.ButtonGlowColor;
		protected Color outerBorderColor = LetsYoConfig.ButtonForeColor;
		/// <summary>
		/// A bypassed arrow key is taken as an input key, so it does not move the focus. Right is
		/// bypassed unless a row of buttons (dialogs, shortcuts) turns it off.
		/// </summary>
		public bool ByPassRightKey = true;
		public bool ByPassLeftKey = false;

		public YoButton(string text, string help)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			Text = text;
			AccessibleDescription = help;
			Font = LetsYoConfig.ButtonFont;
			ForeColor = LetsYoConfig.ButtonForeColor;
			BackColor = LetsYoConfig.ButtonBackColor;
			GotFocus += delegate(object o, EventArgs ev) { Invalidate(); };
			LostFocus += delegate(object o, EventArgs ev) { Invalidate(); };
		}

		public YoButton(string text, string help, Color shine) : this(text, help)
		{
			ShineColor = shine;
		}

		/// <summary>
		/// The index the shortcut buttons pass is not used by the button.
		/// </summary>
		public YoButton(string text, string help, Color shine, int index) : this(text, help, shine)
		{
		}

		public Color ShineColor
		{
			get { return shineColor; }
			set { shineColor = value; Invalidate(); }
		}

		public Color GlowColor
		{
			get { return glowColor; }
			set { glowColor = value; Invalidate(); }
		}

		public Color OuterBorderColor
		{
			get { return outerBorderColor; }
			set { outerBorderColor = value; Invalidate(); }
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (Selection != null)
				Selection(this, e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			if ((keyData == Keys.Right && ByPassRightKey) || (keyData == Keys.Left && ByPassLeftKey))
				return true;
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// An arrow key that is not an input key moves the focus among the parent's controls, Up and
		/// Left back, Down and Right on, wrapping, as Windows Forms does; Mono leaves it unmoved.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (Parent != null && (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right))
				return Parent.SelectNextControl(this, keyData == Keys.Down || keyData == Keys.Right, false, false, true);
			return base.ProcessDialogKey(keyData);
		}

		protected GraphicsPath GetPath(Rectangle rc, int r)
		{
			GraphicsPath gp = new GraphicsPath();
			// The corner square is twice the radius, capped so opposite corners never overlap.
			r <<= 1;
			if (r > rc.Height) r = rc.Height;
			if (r > rc.Width) r = rc.Width;
			if (r > 0)
			{
				gp.AddArc(rc.X, rc.Y, r, r, 180, 90);
				gp.AddArc(rc.Right - r, rc.Y, r, r, 270, 90);
				gp.AddArc(rc.Right - r, rc.Bottom - r, r, r, 0, 90);
				gp.AddArc(rc.X, rc.Bottom - r, r, r, 90, 90);
				gp.CloseFigure();
			}
			else
				gp.AddRectangle(rc);
			return gp;
		}

		protected override void OnPaint(PaintEventArgs pev)
		{
			Graphics g = pev.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			if (Width < 2 || Height < 2)
				return;
			Rectangle rc = new Rectangle(0, 0, Width - 1, Height - 1);
			int r = Height / 4;
			using (GraphicsPath p = GetPath(rc, r))
			{
				using (Brush b = new SolidBrush(BackColor))
					g.FillPath(b, p);
				if (Focused)
					using (Brush b = new SolidBrush(Color.FromArgb(90, GlowColor)))
						g.FillPath(b, p);
				using (Pen pen = new Pen(OuterBorderColor))
					g.DrawPath(pen, p);
			}
			Rectangle top = new Rectangle(2, 2, Width - 5, Height / 2 - 2);
			if (top.Width > 0 && top.Height > 0)
				using (GraphicsPath p = GetPath(top, r))
				using (Brush b = new LinearGradientBrush(top, Color.FromArgb(150, ShineColor), Color.FromArgb(30, ShineColor), LinearGradientMode.Vertical))
					g.FillPath(b, p);
			TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
		}
	}
}
