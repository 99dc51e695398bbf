// Stand-in for xRay.Toolkit.Utilities (not served): only RGBHSL.SetBrightness, which
// LetsYo.SeekPosLabel calls.
using System.Drawing;

namespace xRay.Toolkit.Utilities
{
	public class RGBHSL
	{
		/// <summary>
		/// The same hue and saturation at the given lightness (0..1).
		/// </summary>
		public static Color SetBrightness(Color color, double brightness)
		{
			double h = color.GetHue() / 360.0;
			double s = color.GetSaturation();
			double l = brightness < 0 ? 0 : (brightness > 1 ? 1 : brightness);
			double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
			double p = 2 * l - q;
			return Color.FromArgb(color.A, ToRGB(p, q, h + 1.0 / 3), ToRGB(p, q, h), ToRGB(p, q, h - 1.0 / 3));
		}

		private static int ToRGB(double p, double q, double t)
		{
			if (t < 0) t += 1;
			if (t > 1) t -= 1;
			double c;
			if (t < 1.0 / 6) c = p + (q - p) * 6 * t;
			else if (t < 0.5) c = q;
			else if (t < 2.0 / 3) c = p + (q - p) * (2.0 / 3 - t) * 6;
			else c = p;
			return (int)System.Math.Round(c * 255);
		}
	}
}
