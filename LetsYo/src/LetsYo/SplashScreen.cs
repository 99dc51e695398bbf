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
			// fails. Where User32 is missing (Mono on Linux) the call throws and is skipped.
			try { LockWindowUpdate(Handle); } catch (TypeLoadException) { }
			try
			{
				// White is both the back colour and the transparency key, so white pixels in the
				// image show through.
				BackColor =TransparencyKey = Color.White;
				Bitmap bitmap = new Bitmap(im);
				im.Dispose();
				BackgroundImage = splashImage = bitmap;
			}
			finally
			{
				try { LockWindowUpdate(IntPtr.Zero); } catch (TypeLoadException) { }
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
