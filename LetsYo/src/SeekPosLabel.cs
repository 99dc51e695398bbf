/*
 * Draws a playback position marker on a label and seeks when the user clicks or drags on it.
 * Engine events switch drawing on and off: Playing resets the marker and starts a one-second
 * timer, and Stopped or Completed stops it. Each tick recomputes the marker's pixel offset from
 * position and duration, then invalidates so OnPaint draws a bar or arrow marks. Mouse moves and
 * releases with the left button seek while the engine is playing or paused.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using xRay.Toolkit.Utilities;
using LetsYo;

public class SeekPosLabel : TimeOutYoLabel
{
    #region Fields
    private MediaEngine engine;
    private Timer posTimer;
    private Brush barBrush, positionBrush;
    private Color seekBarColor;
    /// <summary>
    /// Gates OnPaint: false before the first Playing event and after a stop or completion.
    /// </summary>
    private bool paint;
    private int seekBarWidth;
    private int seekBarHeight;
    private double brightness = 0.7;
    
    #endregion

    #region Constructor
    public SeekPosLabel(MediaEngine engine, Color seekBarColor)
    {
        this.seekBarColor = seekBarColor;
        this.engine = engine;
        this.engine.notify += new MediaEventHandler(this.doMediaEvents);
        MouseMove += new MouseEventHandler(this.doMouse);
        MouseUp += new MouseEventHandler(this.doMouse);

        posTimer = new Timer();
        paint = false;
        seekBarWidth = 0;
        // Marker thickness in pixels, also the height of each arrow triangle.
        seekBarHeight = 5;
        posTimer.Interval = 1000;
        posTimer.Tick += delegate
        {
            long dur = engine.getDurationInSeconds();
            long crspnt = engine.getCurrentPositionInSecs();
            // E.g. Width 300 at 60 s of 240 s -> 75 px; a zero or unknown duration shows the full
            // width.
            if (dur > 0)
                seekBarWidth = (int)(Width * crspnt / dur);
            else
                seekBarWidth = Width;
            paintBar();
        };
        recreateBrush();
        Resize += delegate { recreateBrush(); };
        ForeColorChanged += delegate { recreateBrush();};
    }

    #endregion

    #region Function

    /// <summary>
    /// Disposes the previous brushes before replacing them, so resizes don't pile up GDI brushes;
    /// positionBrush takes the configured current-position colour at 0.7 brightness.
    /// </summary>
    void recreateBrush()
    {
        if (barBrush != null)
            barBrush.Dispose();

        if (positionBrush != null)
            positionBrush.Dispose();

        barBrush = new SolidBrush(seekBarColor);
        positionBrush = new SolidBrush(RGBHSL.SetBrightness(LetsYoConfig.CurrentPositionColor, brightness));
    }

    #endregion

    #region Event Handlers


    private void doMediaEvents(object sender, MediaEventArgs mev)
    {
        if ((mev.Type == MediaEvent.Stopped || mev.Type == MediaEvent.Completed))
        {
            paint = false;
            posTimer.Enabled = false;
            paintBar();
        }
        else if (mev.Type == MediaEvent.Playing)
        {
            paint = true;
            seekBarWidth = 0;
            posTimer.Enabled = true;
            paintBar();
        }
    }

    private void doMouse(object o, MouseEventArgs mev)
    {
        // MouseMove and MouseUp both land here, so dragging with the left button held seeks
        // continuously; nothing happens when the engine is idle.
        if (!engine.Playing && !engine.Paused())
            return;

        if (mev.Button == MouseButtons.Left)
        {
            long dur = engine.getDurationInSeconds();
            // Maps the pixel to seconds, e.g. X 150 of Width 300 on a 240 s track -> 120. A drag
            // past either edge is held to the start or the end.
            long posCol = (dur * Math.Max(0, Math.Min(mev.X, this.Width))) / this.Width;

            engine.seekToSecs(posCol);
        }
    }
    #endregion

    #region Rendering

    protected override void OnPaint(PaintEventArgs pev)
    {
        base.OnPaint(pev);
        if (paint)
        {
            Graphics g = pev.Graphics;

            // The linear bar sits along the bottom edge, seekBarHeight pixels tall.
            int y = Height - seekBarHeight;
            if (LetsYoConfig.SeekBarType == SeekBarType.Linear)
                g.FillRectangle(barBrush, 0, y, seekBarWidth, seekBarHeight);
            else // Arrow
            {
                int x = seekBarWidth;
                // Triangle width scales with the label, e.g. Width 350 -> 5, and each half is 5 /
                // 2 = 2 px by integer division.
                int xOffset = Width / 70;
                int yOffset = seekBarHeight;
                GraphicsPath gp = new GraphicsPath();
                
                // Draws triangles at the top edge and mirrors them at the bottom edge. The left
                // half uses barBrush and the right half uses positionBrush.
                gp.AddLine(x, yOffset, x - (xOffset / 2), 0);
                gp.AddLine(x - (xOffset / 2), 0, x, 0);
                g.FillPath(barBrush, gp);
                gp.Dispose();

                gp = new GraphicsPath();
                gp.AddLine(x, yOffset, x, 0);
                gp.AddLine(x, 0, x + (xOffset / 2), 0);
                g.FillPath(positionBrush, gp);
                gp.Dispose();

                gp = new GraphicsPath();
                gp.AddLine(x, Height - yOffset, x - (xOffset / 2), Height);
                gp.AddLine(x - (xOffset / 2), Height, x, Height);
                g.FillPath(barBrush, gp);
                gp.Dispose();

                gp = new GraphicsPath();
                gp.AddLine(x, Height - yOffset, x + (xOffset / 2), Height);
                gp.AddLine(x + (xOffset / 2), Height, x, Height);
                g.FillPath(positionBrush, gp);
                gp.Dispose();
            }
        }

    }

    private void paintBar()
    {
        // Invalidate only queues a repaint; OnPaint draws the new state on the next paint message.
        Invalidate();
    }

    #endregion
}
