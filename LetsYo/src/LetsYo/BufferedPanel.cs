using System.Windows.Forms;

namespace LetsYo
{
	/// <summary>
	/// Panel that paints itself entirely in WM_PAINT
	/// </summary>
	internal class BufferedPanel : Panel
	{
		/// <summary>
		/// Skips separate background erasing, which reduces flicker.
		/// </summary>
		public BufferedPanel()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
		}
	}
}
