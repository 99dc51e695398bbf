using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using LetsYoMedia;
using LetsYoControls;

namespace LetsYo
{
	/// <summary>
	/// Details of the playing file, shown in full screen on the info key: title (the file name
	/// when there is no title tag), artists, album, genres, rating and "position/length". The
	/// text is read once per StartWork, when FullScreenForm shows the panel.
	/// </summary>
	public class InfoSettingPanel : SettingControl
	{
		private YoLabel title = new YoLabel();
		private YoLabel artists = new YoLabel();
		private YoLabel album = new YoLabel();
		private YoLabel genres = new YoLabel();
		private YoLabel rating = new YoLabel();
		private YoLabel position = new YoLabel();
		private Rectangle screenRect;
		private MediaEngine engine;

		public InfoSettingPanel(MediaEngine engine)
		{
			this.engine = engine;

			screenRect = Screen.PrimaryScreen.Bounds;

			// Same width and bottom-centre place as the seek panel, three tenths of the screen
			// high, one row per line. For example, a 1920x1080 screen gives 1728x324 and rows
			// of 54 pixels.
			Size = new Size((screenRect.Width * 9)/10, (int) (screenRect.Height * 0.3));
			Location = new Point((screenRect.Width - Width)/2, screenRect.Height - Height);

			YoLabel[] rows = { title, artists, album, genres, rating, position };
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].Location = new Point(0, (Height * i)/rows.Length);
				rows[i].Size = new Size(Width, Height/rows.Length);
				setUpLabels(rows[i]);
				Controls.Add(rows[i]);
			}
		}

		protected void setUpLabels(YoLabel lbl)
		{
			lbl.GradientStartColor = LetsYoConfig.MessageGradientColor1;
			lbl.GradientEndColor = LetsYoConfig.MessageGradientColor2;
			lbl.GradientMode = LetsYoConfig.MessageGradientMode;
			lbl.ForeColor = LetsYoConfig.MessageForeColor;
			lbl.Font = LetsYoConfig.MessageFont;
			lbl.Opacity = 255;
			lbl.ShowShadow = LetsYoConfig.MessageShowShadow;
		}

		/// <summary>
		/// Runs on the UI thread from FullScreenForm.setSettingPanel.
		/// </summary>
		public override void StartWork()
		{
			string file = engine.getCurrentFile();
			string titleText = MediaEngineHelper.getTitle(file);
			if (titleText == null)
				titleText = Path.GetFileName(file);
			title.Text = titleText;
			artists.Text = "Artists: " + join(MediaEngineHelper.getArtists(file));
			string albumName = MediaEngineHelper.getAlbum(file);
			album.Text = "Album: " + (albumName == null ? "" : albumName);
			genres.Text = "Genres: " + join(MediaEngineHelper.getGenres(file));
			rating.Text = "Rating: " + MediaEngineHelper.GetRating(file) + " / 5";
			position.Text = MediaEngineHelper.giveCrntDur(engine);
		}

		/// <summary>
		/// The helpers give null for no tags, which shows as an empty list.
		/// </summary>
		private string join(string[] list)
		{
			if (list == null)
				return "";
			return String.Join(", ", list);
		}

		/// <summary>
		/// The panel takes no keys. Escape, Return and the info key reach FullScreenForm, which
		/// closes the panel, and the other keys keep their full-screen meaning.
		/// </summary>
		public override bool handleKeyUpEvent(KeyEventArgs kev)
		{
			return false;
		}

		public override bool handleKeyDownEvent(KeyEventArgs kev)
		{
			return false;
		}
	}
}
