/*
 * Draws a media-control button on a Windows Forms label, with one symbol for each ButtonType
 * value, filled with a gradient brush. Drawing goes into a cached 32-bit ARGB bitmap, foreImage.
 * reCreateImage rebuilds it when the size, the type or the pressed state changes, and OnPaint
 * copies it to the screen. A left mouse press, or Return or Space, sets a pressed flag, and while
 * either flag is set the symbol is drawn shifted by two pixels. drawOn creates btnBrush, the
 * symbol and path helpers fill with it, and drawOn disposes it afterwards, so btnBrush is only
 * usable while drawOn runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LetsYo
{
    /// <summary>
    /// The label's own text painting is replaced by the cached symbol image, which is drawn in
    /// OnPaint after base.OnPaint.
    /// </summary>
    public class MediaYoButton : Label
    {
        /// <summary>
        /// DrawSpecialSymbol has a case for each of these 16 values, so a new value draws nothing
        /// until a case is added there.
        /// </summary>
        public enum ButtonType { ArrowLeft, ArrowRight, ArrowUp, ArrowDown, Play, Pause, Stop, Forward, FastForward, Backward, FastBackward, Speaker, NoSpeaker, Repeat, RepeatAll, Shuffle }
        /// <summary>
        /// Gradient brush shared by the drawing helpers. drawOn rebuilds it over Bounds for each
        /// image and disposes it when drawing ends.
        /// </summary>
        protected Brush btnBrush;

        #region Members
        /// <summary>
        /// Initial colours come from LetsYoConfig. drawOn reads these fields through the properties
        /// at each image rebuild.
        /// </summary>
        protected Color _GradientStartColor = LetsYoConfig.MediaButtonStartColor;
        protected Color _GradientEndColor = LetsYoConfig.MediaButtonEndColor;
        protected LinearGradientMode _GradientMode = LinearGradientMode.Horizontal;

        /// <summary>
        /// Only paintBackground uses this brush. It creates it per call from the LetsYoConfig
        /// background colours and disposes it before returning.
        /// </summary>
        protected LinearGradientBrush backgroundBrush;

        /// <summary>
        /// Pixel shift applied by the path helpers while the button is pressed.
        /// </summary>
        private int pressedOffsetX = 2;
        private int pressedOffsetY = 2;

        /// <summary>
        /// Set by the left mouse button and by Return/Space. Either one alone counts as pressed, so
        /// releasing the mouse while the key is held keeps the pressed look.
        /// </summary>
        protected bool mouseDown = false;
        protected bool keyDown = false;

        /// <summary>
        /// Width in pixels by which paintBackground trims the rectangle next to the rounded end of
        /// the FastForward and FastBackward backgrounds.
        /// </summary>
        protected int radius;
        #endregion

        protected ButtonType type;

        /// <summary>
        /// Cached rendering of the whole control. It is disposed and replaced on every rebuild, and
        /// OnPaint creates it lazily if it is still null.
        /// </summary>
        private Bitmap foreImage;

        public MediaYoButton(ButtonType type)
            : base()
        {
            // UserPaint with double buffering lets OnPaint draw the control. Selectable lets the
            // label take keyboard focus, so the Return/Space handlers can receive keys.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            this.type = type;
            // A resize rebuilds the image without invalidating, because a resize already triggers
            // a repaint that uses the new bitmap.
            SizeChanged += delegate(object s, EventArgs ev)
            {
               reCreateImage(false);
            };

            MouseDown += new MouseEventHandler(mouseDownHandler);
            MouseUp += new MouseEventHandler(mouseUpHandler);
            KeyDown += new KeyEventHandler(keyDownHandler);
            KeyUp += new KeyEventHandler(keyUpHandler);
        }

        /// <summary>
        /// Changing the type redraws at once, because the setter rebuilds and invalidates.
        /// </summary>
        public ButtonType Type
        {
            get { return type; }
            set { type = value; reCreateImage(); }
        }

        /// <summary>
        /// Only Return and Space count. Other keys leave the pressed state and the image unchanged.
        /// </summary>
        private void keyDownHandler(object s, KeyEventArgs kev)
        {
            if (kev.KeyCode == Keys.Return || kev.KeyCode == Keys.Space)
            {
                keyDown = true;
                reCreateImage();
            }
        }

        private void keyUpHandler(object s, KeyEventArgs kev)
        {
            if (kev.KeyCode == Keys.Return || kev.KeyCode == Keys.Space)
            {
                keyDown = false;
                reCreateImage();
            }
        }

        /// <summary>
        /// Only the left button presses the button. A right click neither shifts the symbol nor
        /// rebuilds the image.
        /// </summary>
        private void mouseDownHandler(object s, MouseEventArgs mev)
        {
            if (mev.Button == MouseButtons.Left)
            {
                mouseDown = true;
                reCreateImage();
            }
        }

        private void mouseUpHandler(object s, MouseEventArgs mev)
        {
            if (mev.Button == MouseButtons.Left)
            {
                mouseDown = false;
                reCreateImage();
            }
        }
        protected bool isPressed()
        {
            if (mouseDown || keyDown) return true;
            return false;
        }

        #region Properties
        public void resetBrush()
        {
            
        }

        /// <summary>
        /// The setters only store the value. The new colour or mode shows at the next image
        /// rebuild, which follows a resize, a Type change or a press or release.
        /// </summary>
        public Color GradientStartColor
        {
            get { return _GradientStartColor; }
            set { _GradientStartColor = value; resetBrush(); }
        }

        public Color GradientEndColor
        {
            get { return _GradientEndColor; }
            set { _GradientEndColor = value; resetBrush(); }
        }

        public LinearGradientMode GradientMode
        {
            get { return _GradientMode; }
            set { _GradientMode = value; resetBrush(); }
        }
        #endregion

        #region Path Methods

        /// <summary>
        /// The result is not offset by rect.X/rect.Y. The shape is placed relative to the control's
        /// own 0,0 using only its width and height.
        /// </summary>
        private GraphicsPath getPathforPlay(Rectangle rect)
        {
            int x = rect.X,
                    y = rect.Y,
                    w = rect.Width,
                    h = rect.Height;
            GraphicsPath gp = new GraphicsPath();
            if (isPressed())
            {
                // Triangle through the middle third of the control. For example, w = h = 30 gives
                // (10,10), (20,15), (10,20). When pressed, every point moves by
                // pressedOffsetX/pressedOffsetY.
                gp.AddLine(w / 3 + pressedOffsetX, h / 3 + pressedOffsetY, w * 2 / 3 + pressedOffsetX, h / 2 + pressedOffsetY);
                gp.AddLine(w * 2 / 3 + pressedOffsetX, h / 2 + pressedOffsetY, w / 3 + pressedOffsetX, h * 2 / 3 + pressedOffsetY);
            }
            else
            {
                gp.AddLine(w / 3, h / 3, w * 2 / 3, h / 2);
                gp.AddLine(w * 2 / 3, h / 2, w / 3, h * 2 / 3);
            }
            gp.CloseFigure();

            return gp;
        }

        /// <summary>
        /// Square covering the middle third of the control. For example, w = h = 30 gives
        /// (10,10,10,10), or (12,12,10,10) when pressed.
        /// </summary>
        private GraphicsPath getPathforStop(Rectangle rect)
        {
            int x = rect.X,
                    y = rect.Y,
                    w = rect.Width,
                    h = rect.Height;
            GraphicsPath gp = new GraphicsPath();
            if (isPressed())
                gp.AddRectangle(new Rectangle(w / 3 + pressedOffsetX, h / 3 + pressedOffsetY, w / 3, h / 3));
            else gp.AddRectangle(new Rectangle(w / 3, h / 3, w / 3, h / 3));
            gp.CloseFigure();

            return gp;
        }

        /// <summary>
        /// Two right-pointing triangles side by side, spanning w/4 to w/2 and w/2 to 3w/4. For
        /// example, w = 40 gives tips at x = 20 and x = 30.
        /// </summary>
        private void drawFwd(Graphics g, Rectangle rect)
        {
            int x = rect.X,
                y = rect.Y,
                w = rect.Width,
                h = rect.Height;
            GraphicsPath gp = new GraphicsPath();
            int offsetX = 0, offsetY = 0;
            if (isPressed()) { offsetX = pressedOffsetX; offsetY = pressedOffsetY; }

            gp.AddLine(w / 4 + offsetX, h / 4 + offsetY, w * 2 / 4 + offsetX, h / 2 + offsetY);
            gp.AddLine(w * 2 / 4 + offsetX, h / 2 + offsetY, w / 4 + offsetX, h * 3 / 4 + offsetY);
            gp.CloseFigure();
            g.FillPath(btnBrush, gp);

            // CloseAllFigures leaves the first triangle in the path, so the second FillPath fills
            // both triangles.
            gp.CloseAllFigures();
            gp.AddLine(w * 2 / 4 + offsetX, h / 4 + offsetY, w * 3 / 4 + offsetX, h / 2 + offsetY);
            gp.AddLine(w * 3 / 4 + offsetX, h / 2 + offsetY, w * 2 / 4 + offsetX, h * 3 / 4 + offsetY);
            gp.CloseFigure();
            g.FillPath(btnBrush, gp);
        }

        private void drawRwd(Graphics g, Rectangle rect)
        {
            int x = rect.X,
                y = rect.Y,
                w = rect.Width,
                h = rect.Height;
            GraphicsPath gp = new GraphicsPath();
            int offsetX = 0, offsetY = 0;
            if (isPressed()) { offsetX = pressedOffsetX; offsetY = pressedOffsetY; } 

            // AddLine joins each new segment to the end of the previous one. The figure therefore
            // runs (w/4,h/2), (w/2,h/4), (w/2,h/2), (w/2,3h/4) and closes back to its start,
            // giving a left-pointing triangle.
            gp.AddLine(w / 4 + offsetX, h / 2 + offsetY, w * 2 / 4 + offsetX, h / 4 + offsetY);
            gp.AddLine(w * 2 / 4 + offsetX, h / 2 + offsetY, w * 2 / 4 + offsetX, h * 3 / 4 + offsetY);
            gp.CloseFigure();
            g.FillPath(btnBrush, gp);

            gp.CloseAllFigures();
            gp.AddLine(w * 2 / 4 + offsetX, h / 2 + offsetY, w * 3 / 4 + offsetX, h / 4 + offsetY);
            gp.AddLine(w * 3 / 4 + offsetX, h / 4 + offsetY, w * 3 / 4 + offsetX, h * 3 / 4 + offsetY);
            gp.CloseFigure();
            g.FillPath(btnBrush, gp);
            gp.Dispose();
        }

        private void drawNext(Graphics g, Rectangle rect)
        {
            int x = rect.X,
                y = rect.Y,
                w = rect.Width,
                h = rect.Height;
            GraphicsPath gp = new GraphicsPath();
            int offsetX = 0, offsetY = 0;
            if (isPressed()) { offsetX = pressedOffsetX; offsetY = pressedOffsetY; }

            gp.AddLine(w / 4 + offsetX, h / 4 + offsetY, w * 2 / 4 + offsetX, h / 2 + offsetY);
            gp.AddLine(w * 2 / 4 + offsetX, h / 2 + offsetY, w / 4 + offsetX, h * 3 / 4 + offsetY);
            gp.CloseFigure();
            g.FillPath(btnBrush, gp);

            gp.CloseAllFigures();
            // Bar right of the triangle tip. With w = h = 40 it is (20,10,4,20), since w/10 = 4
            // and h*3/6 = 20.
            gp.AddRectangle(new Rectangle(w / 4 + w / 4 + offsetX, h / 4 + offsetY, w / 10, h * 3 / 6));
            g.FillPath(btnBrush, gp);
            gp.Dispose();
        }

        private void drawPrev(Graphics g, Rectangle rect)
        {
            int x = rect.X,
                y = rect.Y,
                w = rect.Width,
                h = rect.Height;
            GraphicsPath gp = new GraphicsPath();
            int offsetX = 0, offsetY = 0;
            if (isPressed()) { offsetX = pressedOffsetX; offsetY = pressedOffsetY; }

            gp.AddLine(w / 4 + offsetX, h / 2 + offsetY, w * 2 / 4 + offsetX, h / 4 + offsetY);
            gp.AddLine(w * 2 / 4 + offsetX, h / 2 + offsetY, w * 2 / 4 + offsetX, h * 3 / 4 + offsetY);
            gp.CloseFigure();
            g.FillPath(btnBrush, gp);

            gp.CloseAllFigures();
            // The bar sits just left of the triangle's point at w/4. With w = 40 it starts at x =
            // 10 - 4 = 6 and ends at x = 10.
            gp.AddRectangle(new Rectangle(w / 4 - w / 10 + offsetX, h / 4 + offsetY, w / 10, h * 3 / 6));
            g.FillPath(btnBrush, gp);
            gp.Dispose();
        }
        #endregion

        /// <summary>
        /// Fills the control with a vertical gradient. FastForward gets a rounded right end,
        /// FastBackward a rounded left end, and every other type a plain rectangle.
        /// </summary>
        protected void paintBackground(Graphics g, Rectangle rc)
        {
            backgroundBrush = new LinearGradientBrush(rc, LetsYoConfig.MediaBackStartColor, LetsYoConfig.MediaBackEndColor,
                LinearGradientMode.Vertical);

            if (type == ButtonType.FastForward)
            {
                int x = rc.X, y = rc.Y, w = rc.Width, h = rc.Height;
                // Halving and doubling rounds h down to an even number, so h = 31 gives size 30.
                // The arc size is then capped by the width, so a narrow control still gets arcs
                // that fit.
                int size = h / 2;
                size <<= 1;
                GraphicsPath gp = new GraphicsPath();

                if (size > h)
                {
                    size = h;
                }
                if (size > w)
                {
                    size = w;
                }

                // Two quarter arcs at the right edge, from 270° (top) and from 0° (right), make
                // the rounded end. The path closes them into one filled shape.
                gp.AddArc(x + w - size, y, size - 1, size, 270f, 90f);
                gp.AddArc(x + w - size, y + h - size, size - 1, size, 0f, 90f);
                gp.CloseFigure();
                g.FillPath(backgroundBrush, gp);

                gp.Dispose();
                gp = new GraphicsPath();
                // The straight part starts at 0 and ends radius pixels short of the right edge.
                // Together with the arcs it covers the full control.
                gp.AddRectangle(new Rectangle(0, 0, w - radius, h));
                gp.CloseFigure();
                g.FillPath(backgroundBrush, gp);
                gp.Dispose();
            }
            else if (type == ButtonType.FastBackward)
            {
                int x = rc.X, y = rc.Y, w = rc.Width, h = rc.Height;
                int size = h / 2;
                size <<= 1;

                GraphicsPath gp = new GraphicsPath();

                if (size > h)
                {
                    size = h;
                }
                if (size > w)
                {
                    size = w;
                }

                // Mirror of the FastForward case: quarter arcs from 180° and 90° round the left
                // edge, and the rectangle starts radius pixels in from the left.
                gp.AddArc(x, y, size, size, 180f, 90f);
                gp.AddArc(x, y + h - size, size, size, 90f, 90f);
                gp.CloseAllFigures();

                g.FillPath(backgroundBrush, gp);
                gp.Dispose();
                gp = new GraphicsPath();
                gp.AddRectangle(new Rectangle(radius, 0, w, h));
                gp.CloseAllFigures();
                g.FillPath(backgroundBrush, gp);
                gp.Dispose();
            }
            else g.FillRectangle(backgroundBrush, new Rectangle(0, 0, Width, Height));
            backgroundBrush.Dispose();
        }

        private void DrawSpecialSymbol(Graphics g)
        {
            // Pen widths, the line width and the font size all scale with Width. lineRatio is
            // Width/15, falling back to Width when Width is under 15, so it is never 0 for a
            // drawable control. For example, Width 30 gives lineRatio 2 and a font of 8.
            int penRatio = 15;
            var lineRatio = Width / penRatio;
            if (lineRatio == 0)
                lineRatio = Width;

            // An ArrowAnchor end cap puts the arrow head at the end point of DrawLine, so each
            // arrow line is drawn from its tail toward its tip.
            Pen arrowPen = new Pen(btnBrush, Width / 8) { EndCap = LineCap.ArrowAnchor };
            Pen bigArrowPen = new Pen(btnBrush, Width / 4) { EndCap = LineCap.ArrowAnchor };
            Pen smallArrowPen = new Pen(btnBrush, Width / 20) { EndCap = LineCap.ArrowAnchor };
            Pen thinPen = new Pen(btnBrush, Width / 20);
            Pen linePen = new Pen(btnBrush, lineRatio);
            Font font = new Font("Arial", lineRatio * 4, FontStyle.Bold);

            switch (type)
            {
                case ButtonType.ArrowLeft:
                    g.DrawLine(bigArrowPen, Width - Width / 5, Height / 2, Width / 8, Height / 2);
                    break;

                case ButtonType.ArrowRight:
                    g.DrawLine(bigArrowPen, Width / 6, Height / 2, Width - Width / 8, Height / 2);
                    break;

                case ButtonType.ArrowUp:
                    g.DrawLine(bigArrowPen, Width / 2, Height - Height / 5, Width / 2, Height / 8);
                    break;

                case ButtonType.ArrowDown:
                    g.DrawLine(bigArrowPen, Width / 2, Height / 5, Width / 2, Height - Height / 8);
                    break;

                case ButtonType.Play:
                    // Triangle moved right by Width/20 so it looks centred. With Width = Height =
                    // 40 the points are (12,10), (32,20), (12,30).
                    g.FillPolygon(btnBrush, new[] { new Point(Width / 4 + Width / 20, Height / 4), new Point(Width - (Width / 4) + Width / 20, Height / 2), new Point(Width / 4 + Width / 20, Height - Height / 4) });
                    break;

                case ButtonType.Pause:
                    // Two bars, each (Width/2 - Width/10)/2 wide. With Width 40 each is 8 wide, at
                    // x = 10 and x = 22, leaving a gap of 4 around the centre.
                    g.FillRectangle(btnBrush, new Rectangle(Width / 4, Height / 4, (Width / 2 - Width / 10) / 2, Height / 2));
                    g.FillRectangle(btnBrush, new Rectangle((Width / 2 + Width / 20), Height / 4, (Width / 2 - Width / 10) / 2, Height / 2));
                    break;

                case ButtonType.Stop:
                    // Square inset by a twentieth on each side. Width 40 gives x = 12 and width
                    // 16.
                    g.FillRectangle(btnBrush, new Rectangle((Width / 4) + Width / 20, (Height / 4) + Height / 20, (Width / 2) - (Width / 10), (Height / 2) - (Height / 10)));
                    break;

                case ButtonType.Forward:
                    g.FillPolygon(btnBrush, new[] { new Point(Width / 4, Height / 4), new Point(Width / 2, Height / 2), new Point(Width / 4, Height - Height / 4) });
                    g.FillPolygon(btnBrush, new[] { new Point(Width / 2, Height / 4), new Point(3 * Width / 4, Height / 2), new Point(Width / 2, Height - Height / 4) });
                    // End bar Width/12 wide, starting at the tip of the second triangle at
                    // 3·Width/4.
                    g.FillRectangle(btnBrush, new Rectangle(3 * Width / 4, Height / 4, Width / 12, Height / 2));
                    break;

                case ButtonType.FastForward:
                    // Same two triangles as Forward but shifted right by Width/12 and without the
                    // end bar.
                    g.FillPolygon(btnBrush, new[] { new Point((Width / 4) + Width / 12, Height / 4), new Point((Width / 2) + Width / 12, Height / 2), new Point((Width / 4) + Width / 12, Height - Height / 4) });
                    g.FillPolygon(btnBrush, new[] { new Point((Width / 2) + Width / 12, Height / 4), new Point((3 * Width / 4) + Width / 12, Height / 2), new Point((Width / 2) + Width / 12, Height - Height / 4) });
                    break;

                case ButtonType.FastBackward:
                    g.FillPolygon(btnBrush, new[] { new Point((Width / 4) - Width / 12, Height / 2), new Point((Width / 2) - Width / 12, Height / 4), new Point((Width / 2) - Width / 12, Height - Height / 4) });
                    g.FillPolygon(btnBrush, new[] { new Point((Width / 2) - Width / 12, Height / 2), new Point((3 * Width / 4) - Width / 12, Height / 4), new Point((3 * Width / 4) - Width / 12, Height - Height / 4) });
                    break;

                case ButtonType.Backward:
                    g.FillPolygon(btnBrush, new[] { new Point(Width / 4, Height / 2), new Point(Width / 2, Height / 4), new Point(Width / 2, Height - Height / 4) });
                    g.FillPolygon(btnBrush, new[] { new Point(Width / 2, Height / 2), new Point(3 * Width / 4, Height / 4), new Point(3 * Width / 4, Height - Height / 4) });
                    g.FillRectangle(btnBrush, new Rectangle((Width / 4) - Width / 12, Height / 4, Width / 12, Height / 2));
                    break;

                case ButtonType.Speaker:
                    // Speaker box and cone, shifted left by Width/penRatio. The following line
                    // draws the seam between box and cone.
                    g.DrawPolygon(thinPen, new[] { new Point((Width / 2) - (Width / 6) - Width / penRatio, Height / 4 + Height / 10), new Point(Width / 2 - Width / penRatio, Height / 4 + Height / 10), new Point((Width / 2) + Width / 5 - Width / penRatio, Height / 4), new Point((Width / 2) + Width / 5 - Width / penRatio, 3 * Height / 4), new Point((Width / 2) - Width / penRatio, 3 * Height / 4 - Height / 10), new Point((Width / 2) - (Width / 6) - Width / penRatio, 3 * Height / 4 - Height / 10) });
                    g.DrawLine(thinPen, (Width / 2) - Width / penRatio, Height / 4 + Height / 10 + Width / 40, Width / 2 - Width / penRatio, Height - (Height / 4 + Height / 10 + Width / 40));
                    break;

                case ButtonType.NoSpeaker:
                    g.DrawPolygon(thinPen, new[] { new Point(Width / 2 - Width / 6 - Width / penRatio, Height / 4 + Height / 10), new Point(Width / 2 - Width / penRatio, Height / 4 + Height / 10), new Point(Width / 2 + Width / 5 - Width / penRatio, Height / 4), new Point(Width / 2 + Width / 5 - Width / penRatio, 3 * Height / 4), new Point(Width / 2 - Width / penRatio, 3 * Height / 4 - Height / 10), new Point(Width / 2 - Width / 6 - Width / penRatio, 3 * Height / 4 - Height / 10) });
                    g.DrawLine(thinPen, (Width / 2) - Width / penRatio, Height / 4 + Height / 10 + Width / 40, (Width / 2) - Width / penRatio, Height - (Height / 4 + Height / 10 + Width / 40));
                    // Diagonal strike-through across the speaker, from lower left to upper right.
                    g.DrawLine(thinPen, (int)(Width / 2 - Width / 3.5 - Width / penRatio), (3 * Height / 4) - Height / 10, (Width / 2 + Width / 3 - Width / penRatio), Height / 4 + Height / 12 + Width / 40);
                    break;

                case ButtonType.Repeat:
                    g.DrawLine(linePen, new Point(Width / 4, Height / 3), new Point((int)(Width - Width / 2.4), Height / 3));
                    // The 180° arc from 270° forms the right-hand turn joining the top line to the
                    // bottom line.
                    g.DrawArc(linePen, (int)(Width - Width * 0.6), Height / 3, Width / 3, Height / 3, 270, 180);
                    g.DrawLine(linePen, new Point((int)(Width - Width / 2.4), Height - Height / 3), new Point((int)(Width / 3.2), Height - Height / 3));
                    // The short arrow on the bottom line points left and ends at Width/4.
                    g.DrawLine(arrowPen, new Point((int)(Width / 3.2), Height - Height / 3), new Point(Width / 4, Height - Height / 3));
                    break;

                case ButtonType.RepeatAll:
                    g.DrawLine(linePen, new Point((int)(Width / 2.4), Height / 3), new Point((int)(Width - Width / 2.4), Height / 3));
                    g.DrawArc(linePen, (int)(Width - Width * 0.6), Height / 3, Width / 3, Height / 3, 270, 180);
                    g.DrawLine(linePen, new Point((int)(Width - Width / 2.4), Height - Height / 3), new Point((int)(Width / 2.4), Height - Height / 3));
                    g.DrawLine(arrowPen, new Point((int)(Width / 2.4), Height - Height / 3), new Point(Width / 3, Height - Height / 3));
                    // A left-hand arc from 90° through 180° closes the loop, where Repeat leaves
                    // it open.
                    g.DrawArc(linePen, Width / 4, Height / 3, Width / 3, Height / 3, 90, 180);
                    break;

                case ButtonType.Shuffle:
                    g.DrawString("1", font, btnBrush, (Width / 2 / 4), Height / 2 - lineRatio * 2);
                    // The measured sizes centre "2" at the bottom and right-align "3", so the
                    // digits keep their layout when the font size changes with Width.
                    var textWidth = (int) g.MeasureString("2", font).Width;
                    var textHeight = (int) g.MeasureString("2", font).Height;
                    g.DrawString("2", font, btnBrush, Width / 2 - textWidth / 2 - Width / (2 * penRatio), Height - lineRatio - textHeight);
                    textWidth = (int) g.MeasureString("3", font).Width;
                    g.DrawString("3", font, btnBrush, Width - Width / 2 / 4 - textWidth - Width / (2 * penRatio), Height / 2 - lineRatio * 2);
                    // The arc with an arrow cap around the three digits sweeps 210° starting at
                    // 170°.
                    g.DrawArc(arrowPen, Width / 2 / 2, Height / 6, Width - Width / 2, (int) (Height / 2.2), 170, 210);
                    break;
            }
            // Every pen and the font are created per call, so each one is disposed here whichever
            // case ran.
            arrowPen.Dispose();
            bigArrowPen.Dispose();
            smallArrowPen.Dispose();
            thinPen.Dispose();
            linePen.Dispose();
            font.Dispose();
        }

        protected override void OnPaint(PaintEventArgs pev)
        {
            base.OnPaint(pev);

            Graphics g = pev.Graphics;
            // Creates the image on the first paint if no resize or state change has built it yet.
            if (foreImage == null)
            {
                reCreateImage();
            }
            // Copies only the invalid area, using the same rectangle for source and destination,
            // because the bitmap matches the control's pixel layout.
            g.DrawImage(foreImage, pev.ClipRectangle, pev.ClipRectangle, GraphicsUnit.Pixel);
        }

        private void drawOn(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The gradient covers Bounds. GradientMode chooses the direction of the blend from
            // GradientStartColor to GradientEndColor.
            btnBrush = new LinearGradientBrush(Bounds, GradientStartColor, GradientEndColor, GradientMode);

            // The pressed look shifts the whole symbol by 2,2 pixels, the same offset as the
            // pressedOffsetX/pressedOffsetY defaults used by the path helpers.
            if (keyDown || mouseDown)
            {
                g.TranslateTransform(2, 2);
                DrawSpecialSymbol(g);
                g.TranslateTransform(0, 0);
            }
            else DrawSpecialSymbol(g);

           
            btnBrush.Dispose();
        }

        private void reCreateImage(bool invalidate)
        {
            // The previous bitmap is disposed before it is replaced, so only one cached image is
            // held at a time.
            if (foreImage != null) foreImage.Dispose();
            int width = Width, height = Height;
            // A Bitmap needs a positive size. A zero width or height falls back to the font
            // height, giving an empty image until the control is sized.
            if (height == 0) height = Font.Height;
            if (width == 0) width = Font.Height;

            foreImage = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(foreImage))
            {
                // The gradient brush throws for an empty control, so nothing is drawn on the
                // image until the control has a width and a height.
                if (Width > 0 && Height > 0)
                    drawOn(g);
            }
            // State changes pass true to repaint at once. The SizeChanged path passes false.
            if (invalidate) Invalidate();
        }

        private void reCreateImage()
        {
            reCreateImage(true);
        }

        private void sizeChangedHandler(object s, EventArgs ev)
        {
            reCreateImage(false);
        }
    }
}
