/*
 * Shows a row of six media buttons that drive a MediaEngine, painted over a rounded gradient
 * background. All six buttons share one click handler, which compares the sender with each field
 * and calls the matching engine method. The play/pause button instead chooses between resuming,
 * starting playback, or sending the user to the main form's file browser when the playlist is
 * empty. The engine's notify event switches that button's Type between Play and Pause, and that
 * Type is what tells a later click whether to pause or play. Resizing lays the buttons out in
 * equal slots.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Resources;
using System.Security.Cryptography;


using LetsYoMedia;
using LetsYoControls;

namespace LetsYo
{
    public class MediaControlButtonBag : Panel
    {
        /// <summary>
        /// Laid out left to right in this order by sizeHandler.
        /// </summary>
        private MediaYoButton rwdBtn, prevBtn, playPauseBtn, stopBtn, nextBtn, fwdBtn;
        protected MediaEngine engine;
        protected MainForm mf;
        private ToolTip toolTip = new ToolTip();
        /// <summary>
        /// Alpha given to Color.FromArgb for both gradient colours; 100 out of 255 leaves the
        /// background partly see-through.
        /// </summary>
        private int Opacity = 100;
        private Color GradientStartColor = LetsYoConfig.MediaBackStartColor; 
        private Color GradientEndColor = LetsYoConfig.MediaBackEndColor;
        private LinearGradientMode GradientMode = LinearGradientMode.Vertical; 

        public MediaControlButtonBag(MainForm mf, MediaEngine engine)
        {
            this.mf = mf;
            this.engine = engine;
            // handleMediaEvents keeps playPauseBtn.Type in step with what the engine reports.
            this.engine.notify += this.handleMediaEvents;

            // Button bounds are set only in sizeHandler, which runs when this panel's size
            // changes.
            this.SizeChanged += this.sizeHandler;

            // A transparent back colour lets the parent show at the rounded corners, outside the
            // gradient path.
            this.BackColor = Color.Transparent;

            this.rwdBtn = new MediaYoButton(MediaYoButton.ButtonType.FastBackward);
            toolTip.SetToolTip(rwdBtn, "Rewind");
            this.rwdBtn.Click += this.mediaButtonHandler;
            this.prevBtn = new MediaYoButton(MediaYoButton.ButtonType.Backward);
            toolTip.SetToolTip(prevBtn, "Previous");
            this.prevBtn.Click += this.mediaButtonHandler;
            // Starts as Play; it becomes Pause once the engine reports Playing or Resumed.
            this.playPauseBtn = new MediaYoButton(MediaYoButton.ButtonType.Play);
            toolTip.SetToolTip(playPauseBtn, "Play/Pause/Resume");
            this.playPauseBtn.Click += this.mediaButtonHandler;
            this.stopBtn = new MediaYoButton(MediaYoButton.ButtonType.Stop);
            toolTip.SetToolTip(stopBtn, "Stop");
            this.stopBtn.Click += this.mediaButtonHandler;
            this.nextBtn = new MediaYoButton(MediaYoButton.ButtonType.Forward);
            toolTip.SetToolTip(nextBtn, "Next");
            this.nextBtn.Click += this.mediaButtonHandler;
            this.fwdBtn = new MediaYoButton(MediaYoButton.ButtonType.FastForward);
            toolTip.SetToolTip(fwdBtn, "Fast Forward");
            this.fwdBtn.Click += this.mediaButtonHandler;
        

            this.Controls.Add(rwdBtn);
            this.Controls.Add(prevBtn);
            this.Controls.Add(playPauseBtn);
            this.Controls.Add(stopBtn);
            this.Controls.Add(nextBtn);
            this.Controls.Add(fwdBtn);
        }
        private void sizeHandler(Object s, EventArgs ev)
        {
            // Integer division gives each button an equal slot, so some pixels can be left over on
            // the right; a width of 400 gives w = 66, and the six buttons cover 0 to 396.
            int w = this.Width / 6;
            int h = this.Height;
            int y = 0;

            this.rwdBtn. Size = new Size(w, h);
            this.rwdBtn. Location = new Point(0, y);
            this.prevBtn.Size = new Size(w, h);
            this.prevBtn.Location = new Point(w * 1, y);
            this.playPauseBtn.Size = new Size(w, h);
            this.playPauseBtn.Location = new Point(w * 2, y);
            this.stopBtn.Size = new Size(w, h);
            this.stopBtn.Location = new Point(w * 3, y);
            this.nextBtn.Size = new Size(w, h);
            this.nextBtn.Location = new Point(w * 4, y);
            this.fwdBtn.Size = new Size(w, h);
            this.fwdBtn.Location = new Point(w * 5, y);
        }
        private void handleMediaEvents(object sender, MediaEventArgs mev)
        {
            // Stopped, Completed and Paused all show Play, while Playing and Resumed show Pause;
            // any other event type leaves the button as it is.
            if (mev.Type == MediaEvent.Playing) playPauseBtn.Type = MediaYoButton.ButtonType.Pause;
            else if (mev.Type == MediaEvent.Stopped || mev.Type == MediaEvent.Completed) playPauseBtn.Type = MediaYoButton.ButtonType.Play;
            else if (mev.Type == MediaEvent.Paused) playPauseBtn.Type = MediaYoButton.ButtonType.Play;
            else if (mev.Type == MediaEvent.Resumed) playPauseBtn.Type = MediaYoButton.ButtonType.Pause;
        }
        private void mediaButtonHandler(object sender, EventArgs ev)
        {
            if      (sender == prevBtn) engine.PlayPrev();
            else if (sender == rwdBtn) engine.Rewind();
            else if (sender == playPauseBtn)
            {
                // The button's Type, set from engine events, decides what to do: Play means start
                // or resume, and Pause means pause.
                if (playPauseBtn.Type == MediaYoButton.ButtonType.Play)
                {
                    // A paused engine is resumed, not restarted; with nothing paused and an empty
                    // playlist, the file browser is shown instead of calling Play.
                    if (engine.Paused) engine.TogglePause();
                    else if (engine.getPlaylist().Count() == 0) { mf.showFileBrowserPanel(); mf.setInfo("Playlist Empty", InfoType.INFO); }
                    else engine.Play();
                }
                else engine.Pause = true;
            }
            else if (sender == stopBtn) engine.Stop();
            else if (sender == nextBtn) engine.PlayNext();
            else if (sender == fwdBtn) engine.FastForward();
            
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            DrawLabelBackground(g);
        }
        protected GraphicsPath GetPath(Rectangle rc, int r)
        {
            int x = rc.X;
            int y = rc.Y;
            int w = rc.Width;
            int h = rc.Height;

            // AddAbs takes the side of the arc's bounding square, so the radius is doubled into a
            // diameter. It is then clamped to the height and width; with a 40 px high panel,
            // DrawLabelBackground passes 20, which becomes 40, and both ends become full
            // semicircles.
            r <<= 1;
            GraphicsPath gp = new GraphicsPath();

            // A radius of zero or less gives a plain rectangle.
            if (r > 0)
            {
                if (r > h) { r = h; }
                if (r > w) { r = w; }

                // Corners go clockwise from the top left; GraphicsPath joins each arc to the next
                // with a straight edge, and CloseFigure adds the last edge.
                gp.AddArc(x, y, r, r, 180, 90);
                gp.AddArc(x + w - r, y, r, r, 270, 90);
                gp.AddArc(x + w - r, y + h - r, r, r, 0, 90);
                gp.AddArc(x, y + h - r, r, r, 90, 90);
                gp.CloseFigure();
            }
            else
            {
                gp.AddRectangle(rc);
            }

            return gp;
        }
        private void DrawLabelBackground(Graphics g)
        {
            Rectangle rc = this.ClientRectangle;

            // Half the height as radius gives the background fully rounded ends.
            int r = this.Height / 2;

            using (GraphicsPath p = GetPath(rc, r))
            {
                using (LinearGradientBrush b = new LinearGradientBrush(this.ClientRectangle,
                    Color.FromArgb(Opacity, GradientStartColor),
                    Color.FromArgb(Opacity, GradientEndColor),
                    GradientMode))
                {
                    g.FillPath(b, p);

                    b.Dispose();
                    p.Dispose();
                }
            }
        }
    }
}
