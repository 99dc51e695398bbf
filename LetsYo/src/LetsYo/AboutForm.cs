using System;
using System.Drawing;
using System.Windows.Forms;
using LetsYoControls;

namespace LetsYo
{
	/// <summary>
	/// Borderless modal box with the program name and LetsYoConfig.ContactInfo. Any key released
	/// or a click closes it; the key is taken on key up so the F1 that opens it is not seen again.
	/// </summary>
	public class AboutForm : Form
	{
		private YoLabel nameLbl = new YoLabel();
		private YoLabel contactLbl = new YoLabel();

		public AboutForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "LetsYo";
			BackColor = LetsYoConfig.MainFormBackColor;
			Size = new Size(Screen.PrimaryScreen.Bounds.Width / 3, Screen.PrimaryScreen.Bounds.Height / 5);
			KeyPreview = true;

			nameLbl.Text = "LetsYo";
			nameLbl.Font = LetsYoConfig.ButtonFont;
			nameLbl.Size = new Size(Width, Height / 2);
			nameLbl.Location = new Point(0, 0);
			setUpLabel(nameLbl);

			contactLbl.Text = LetsYoConfig.ContactInfo;
			contactLbl.Font = new Font(LetsYoConfig.infoFontName, 12);
			contactLbl.Size = new Size(Width, Height / 2);
			contactLbl.Location = new Point(0, Height / 2);
			contactLbl.ScrollOnNeed = true;
			setUpLabel(contactLbl);

			KeyUp += delegate(object o, KeyEventArgs kev) { DialogResult = DialogResult.OK; };
			Click += closeHandler;
			nameLbl.Click += closeHandler;
			contactLbl.Click += closeHandler;
			Controls.Add(nameLbl);
			Controls.Add(contactLbl);
		}

		private void setUpLabel(YoLabel lbl)
		{
			lbl.ForeColor = LetsYoConfig.titleForeColor;
			lbl.GradientStartColor = LetsYoConfig.titleGradientColor1;
			lbl.GradientEndColor = LetsYoConfig.titleGradientColor2;
			lbl.GradientMode = LetsYoConfig.MessageGradientMode;
			lbl.ShowShadow = LetsYoConfig.titleShowShadow;
		}

		private void closeHandler(object o, EventArgs ev)
		{
			DialogResult = DialogResult.OK;
		}
	}
}
