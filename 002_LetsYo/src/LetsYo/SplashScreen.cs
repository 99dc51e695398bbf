using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
namespace LetsYo
{
	/// <summary>
	/// Borderless, topmost window showing the splash image, centred on screen.
	/// </summary>
	internal class SplashScreen:Form
	{
		[DllImport("User32")]
		public static extern bool LockWindowUpdate(IntPtr hWndLock);
		private Image splashImage;
		public SplashScreen()
		{
			TopMost=true;
			ShowInTaskbar=false;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			Image im = Image.FromFile(LetsYoConfig.SplashFileName);
			Size = im.Size;
			// Reading Handle creates the window. Redraw is locked while the background and
			// transparency key are set, and the finally block releases the lock even if loading
			// fails.
			LockWindowUpdate(Handle);
			try
			{
				// White is both the back colour and the transparency key, so white pixels in the
				// image show through.
				BackColor =TransparencyKey = Color.White;
				Bitmap tmpg = new Bitmap(im);
				BackgroundImage = splashImage = tmpg;
			}
			finally
			{
				LockWindowUpdate(IntPtr.Zero);
			}
		}
		private void SetSplashScreenPosition(int w,int h)
		{
			StartPosition = FormStartPosition.Manual;
			Rectangle rect = Screen.PrimaryScreen.Bounds;
			Location = new Point((rect.Width-w)/2,(rect.Height-h)/2);
		}
	}
}
