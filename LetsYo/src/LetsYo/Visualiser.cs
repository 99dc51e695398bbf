using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LetsYoMedia;

namespace LetsYo
{
	/// <summary>
	/// Shows pictures in the engine's display while an audio-only file plays: the image files
	/// (LetsYoConfig.isSupportedImageFile) of the playing file's folder, one after the other every
	/// ImageChangeTimeOut ms when AutoChangeImages is on. With ShowImages off, for video, for a
	/// folder without images, and once playback stops or completes, the display shows
	/// LetsYoConfig.DefaultImage.
	/// </summary>
	public class Visualiser
	{
		private MediaEngine engine;
		private Timer imageTimer = new Timer();
		private ArrayList images = new ArrayList();
		private int imageIndex = 0;
		/// <summary>
		/// The image this class last put in the display. It is disposed when replaced, because
		/// both Image.FromFile and DefaultImage hand over a new image that nobody else holds.
		/// </summary>
		private Image shownImage;

		public Visualiser(MediaEngine engine)
		{
			this.engine = engine;
			this.engine.notify += new MediaEventHandler(doMediaEvents);
			imageTimer.Tick += new EventHandler(nextImage);
		}

		/// <summary>
		/// The sender is not used: for Completed it is the file name, not the engine.
		/// </summary>
		private void doMediaEvents(object sender, MediaEventArgs mev)
		{
			if (mev.Type == MediaEvent.Playing)
			{
				imageTimer.Enabled = false;
				images.Clear();
				imageIndex = 0;
				if (LetsYoConfig.ShowImages && engine.ContainsAudioOnly())
					findImages(mev.fileName);
				if (images.Count == 0)
				{
					showImage(LetsYoConfig.DefaultImage);
					return;
				}
				showImage(loadImage((string)images[0]));
				// A single image needs no timer.
				if (LetsYoConfig.AutoChangeImages && images.Count > 1)
				{
					imageTimer.Interval = LetsYoConfig.ImageChangeTimeOut;
					imageTimer.Enabled = true;
				}
			}
			else if (mev.Type == MediaEvent.Stopped || mev.Type == MediaEvent.Completed)
			{
				imageTimer.Enabled = false;
				images.Clear();
				showImage(LetsYoConfig.DefaultImage);
			}
		}

		private void findImages(string fileName)
		{
			string dir = Path.GetDirectoryName(fileName);
			if (dir == null || !Directory.Exists(dir))
				return;
			foreach (string file in Directory.GetFiles(dir))
				if (LetsYoConfig.isSupportedImageFile(file))
					images.Add(file);
		}

		/// <summary>
		/// Shows the images in turn and starts again after the last one.
		/// </summary>
		private void nextImage(object o, EventArgs ev)
		{
			if (images.Count == 0)
				return;
			imageIndex = (imageIndex + 1) % images.Count;
			showImage(loadImage((string)images[imageIndex]));
		}

		/// <summary>
		/// A file with an image extension that does not load shows the default image instead.
		/// </summary>
		private Image loadImage(string file)
		{
			try
			{
				return Image.FromFile(file);
			}
			catch (Exception e)
			{
				Console.WriteLine("Cannot show image " + file + " " + e.Message);
				return LetsYoConfig.DefaultImage;
			}
		}

		private void showImage(Image img)
		{
			engine.getDisplay().BackgroundImage = img;
			if (shownImage != null)
				shownImage.Dispose();
			shownImage = img;
		}

		/// <summary>
		/// Stops the timer and lets go of the engine. Called once at exit.
		/// </summary>
		public void CleanUp()
		{
			imageTimer.Enabled = false;
			imageTimer.Dispose();
			engine.notify -= new MediaEventHandler(doMediaEvents);
			engine = null;
		}
	}
}
