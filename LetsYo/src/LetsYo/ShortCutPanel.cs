/*
 * Builds a row of four square shortcut buttons for fullscreen, playlist, file browser and media
 * library, and puts them in the container handed to the constructor instead of in this panel. Each
 * button's Selection event goes to a handler that either asks the media engine to go fullscreen or
 * asks the main form to show a panel. Placement is chained: each button's X comes from the
 * previous button's location and width, so the buttons must be placed in the order shown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LetsYoMedia;
namespace LetsYo
{
	public class ShortCutPanel:Panel
	{
        protected MainForm mainForm;
		protected MediaEngine engine;
		protected Panel container;
		protected int width;
		protected int height;
		protected int xLoc;
		protected int yLoc;
		public YoButton fsBtn = new YoButton("F","Toggle FullScreen",LetsYoConfig.ShortCutButtonShineColor,2);
		public YoButton plBtn = new YoButton("P","Open Playlist",LetsYoConfig.ShortCutButtonShineColor,0);
	    public YoButton ofBtn = new YoButton("B","Open File",LetsYoConfig.ShortCutButtonShineColor,1);
		public YoButton yoBtn = new YoButton("L","Open Database",LetsYoConfig.ShortCutButtonShineColor);
		public ShortCutPanel(MainForm mf,MediaEngine engine,Panel container,int width,int height,int x,int y)
		{
            mainForm = mf;
			this.engine = engine;
			this.container = container;
			this.width = width;
			this.height = height;
			this.xLoc = x;
			this.yLoc = y;
			// xGap is the horizontal gap. The first button is inset 10 px, then the gap becomes 0
			// so the rest touch. Example: width 200 gives 50 px squares at x 10, 60, 110, 160.
			int xGap = 10;
			// This local hides the yLoc field, so all four buttons sit 10 px below the container's
			// top whatever y was passed in; the field keeps the passed value.
			int yLoc=10;
			ForeColor = LetsYoConfig.MessageForeColor;
			BackColor = Color.Transparent;
			ToolTip tt = new ToolTip();
			// Squares of width/4 on each side; the height argument plays no part in sizing.
			Size btnSize = new Size(width/4,width/4);
				 yoBtn.Size =
				ofBtn.Size =
				plBtn.Size =
				fsBtn.Size = btnSize;
			
				 yoBtn.ByPassRightKey = 
				ofBtn.ByPassRightKey =
				plBtn.ByPassRightKey =
				fsBtn.ByPassRightKey =false;
			fsBtn.ByPassLeftKey = true;

				 yoBtn.Font = 
				ofBtn.Font =
				plBtn.Font =
				fsBtn.Font = LetsYoConfig.ButtonFont;

			 yoBtn.OuterBorderColor =
			ofBtn.OuterBorderColor =
			plBtn.OuterBorderColor =
			fsBtn.OuterBorderColor = Color.Transparent;

			//FullScreen
			fsBtn.Selection+=new EventHandler(fsHandler);
			fsBtn.Location = new Point(xGap,yLoc);
			tt.SetToolTip(fsBtn,"FullScreen");
			xGap = 0;
			//ShowPlayList
			plBtn.Selection+=new EventHandler(plHandler);
			plBtn.Location =  new Point(fsBtn.Width+fsBtn.Location.X+xGap,yLoc);
			tt.SetToolTip(plBtn,"Open Playlist");
			//OpenFilePanel
			ofBtn.Selection += new EventHandler(ofHandler);
			ofBtn.Location = new Point(plBtn.Width+plBtn.Location.X+xGap,yLoc);
			tt.SetToolTip(ofBtn,"Open File Browser");
			//Open MediaLibraryPanel
			yoBtn.Selection += new EventHandler(yoHandler);
			yoBtn.Location = new Point(ofBtn.Width+ofBtn.Location.X+xGap,yLoc);
			tt.SetToolTip(yoBtn,"Open Media Library");


			// Only the container receives the buttons; this constructor adds nothing to the
			// panel's own Controls.
			this.container.Controls.Add(fsBtn);
			this.container.Controls.Add(plBtn);
			this.container.Controls.Add(ofBtn);
			this.container.Controls.Add(yoBtn);
		}

		/// <summary>
		/// Hard-coded to the four buttons created above.
		/// </summary>
		public int Count
		{
			get
			{
				return 4;
			}
		}
		
		protected void fsHandler(object sender,EventArgs ev)
		{
			this.engine.goFullScreen(fsBtn);
		}
		protected void plHandler(object sender,EventArgs ev)
		{
			this.mainForm.showPlaylist();
		}

		protected void ofHandler(object sender,EventArgs ev)
		{
			mainForm.showFileBrowserPanel();
		}
		protected void yoHandler(object sender,EventArgs ev)
		{
			mainForm.showMediaLibPanel();
		}
	}
}
