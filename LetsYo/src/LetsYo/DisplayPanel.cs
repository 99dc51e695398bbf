using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LetsYoControls;
using LetsYoMedia;

namespace LetsYo
{
	/// <summary>
	/// The screen the file browser, the playlist and the library share: their buttons in a column
	/// on the left as on the home panel, the title and the list to the right, and an info line
	/// under the list. MainForm puts its display area at (10, 0.6H) and its info and time labels
	/// in the bottom H/15, so those areas stay free.
	/// </summary>
	public class DisplayPanel : Panel
	{
		private YoLabel titleLbl = new YoLabel();
		private TimeOutYoLabel infoLbl = new TimeOutYoLabel();
		private YoList list;
		/// <summary>
		/// Buttons in the order added, which is their order from top to bottom.
		/// </summary>
		private ArrayList buttons = new ArrayList();

		public DisplayPanel(string title, YoList list, MainForm mf, MediaEngine engine, string imageFile)
		{
			this.list = list;
			DoubleBuffered = true;
			BackColor = LetsYoConfig.DisplayPanelBackColor;
			// Drawn 1:1 from the top left, like the home image. Without the file the panel keeps
			// its plain back color.
			if (imageFile != null && File.Exists(imageFile))
			{
				BackgroundImage = Image.FromFile(imageFile);
				BackgroundImageLayout = ImageLayout.None;
			}

			titleLbl.Text = title;
			titleLbl.ForeColor = LetsYoConfig.titleForeColor;
			titleLbl.GradientStartColor = LetsYoConfig.titleGradientColor1;
			titleLbl.GradientEndColor = LetsYoConfig.titleGradientColor2;
			titleLbl.GradientMode = LetsYoConfig.MessageGradientMode;
			titleLbl.ShowShadow = LetsYoConfig.titleShowShadow;

			list.Font = LetsYoConfig.listFont;
			list.ForeColor = LetsYoConfig.listForeColor;
			list.BackColor = Color.FromArgb(LetsYoConfig.listBackTransparency, LetsYoConfig.listBackColor);
			list.ItemGradientMode = LetsYoConfig.ListGradientMode;
			list.ItemSelectStartColor = Color.FromArgb(LetsYoConfig.ListSelectStartTransparency, LetsYoConfig.ListItemSelectStartColor);
			list.ItemSelectEndColor = Color.FromArgb(LetsYoConfig.ListSelectEndTransparency, LetsYoConfig.ListItemSelectEndColor);
			list.ItemDeSelectStartColor = Color.FromArgb(LetsYoConfig.ListDeSelectStartTransparency, LetsYoConfig.ListItemDeSelectStartColor);
			list.ItemDeSelectEndColor = Color.FromArgb(LetsYoConfig.ListDeSelectEndTransparency, LetsYoConfig.ListItemDeSelectEndColor);

			infoLbl.ScrollOnNeed = true;
			infoLbl.Speed = LetsYoConfig.MessageScrollSpeed;
			infoLbl.TimeOut = LetsYoConfig.MessageTimeout;
			infoLbl.ForeColor = LetsYoConfig.infoForeColor;
			infoLbl.BackColor = LetsYoConfig.infoBackColor;
			infoLbl.GradientStartColor = LetsYoConfig.infoGradientColor1;
			infoLbl.GradientEndColor = LetsYoConfig.infoGradientColor2;
			infoLbl.GradientMode = LetsYoConfig.MessageGradientMode;
			infoLbl.ShowShadow = LetsYoConfig.infoShowShadow;

			Controls.Add(titleLbl);
			Controls.Add(list);
			Controls.Add(infoLbl);
		}

		public void addButton(YoButton btn)
		{
			buttons.Add(btn);
			Controls.Add(btn);
			layoutButtons();
		}

		/// <summary>
		/// INFO shows for the message timeout, SCROLL stays (scrolling when too long) and CLEAR
		/// empties the line. Safe from worker threads, as TimeOutYoLabel marshals the text.
		/// </summary>
		public void setInfo(string info, InfoType infoType)
		{
			infoLbl.setInfo(info, infoType);
		}

		/// <summary>
		/// On a 1280x1024 panel the right side starts at x=344 and is 924 wide: the title takes
		/// y=0..102, the list y=112..868 and the info line y=878..946, above MainForm's bottom
		/// strip at y=956.
		/// </summary>
		public void layoutComponents()
		{
			int h = Height / 10;
			int margin = Width / 100;
			int x = 2 * margin + Width / 4;
			int w = Width - x - margin;
			int infoH = Height / 15;
			int infoY = Height - Height / 15 - infoH - Height / 100;

			titleLbl.Location = new Point(x, 0);
			titleLbl.Size = new Size(w, h);
			titleLbl.Font = new Font(LetsYoConfig.titleFontName, titleLbl.Height / 2);
			titleLbl.AutoSetRadius = true;

			list.Location = new Point(x, h + Height / 100);
			list.Size = new Size(w, infoY - Height / 100 - list.Top);

			infoLbl.Location = new Point(x, infoY);
			infoLbl.Size = new Size(w, infoH);
			infoLbl.Font = new Font(LetsYoConfig.infoFontName, infoLbl.Height / 2);
			infoLbl.AutoSetRadius = true;
			// The text may have been set at the label's first size; whether it must scroll is
			// decided again for this one.
			infoLbl.doTextChange(infoLbl, EventArgs.Empty);

			layoutButtons();
		}

		/// <summary>
		/// The same column as the home panel's buttons: Width/4 by Height/10 at x=Width/100, the
		/// first at y=Height/10 and each next one below it.
		/// </summary>
		public void layoutButtons()
		{
			int h = Height / 10;
			int w = Width / 4;
			int x = Width / 100;
			for (int i = 0; i < buttons.Count; i++)
			{
				YoButton btn = (YoButton) buttons[i];
				btn.Location = new Point(x, (i + 1) * h);
				btn.Size = new Size(w, h);
			}
		}
	}
}
