using System.Windows.Forms;

namespace LetsYo
{
	/// <summary>
	/// Panels shown by FullScreenForm in setting mode; implementers must be Controls.
	/// </summary>
	public interface SettingControl
	{
		void StartWork();
		void BringToFront();
		// to handle key up events in setting mode
		void handleKeyUpEvent(KeyEventArgs ev);
		// to handle key down events in setting mode
		void handleKeyDownEvent(KeyEventArgs ev);

		// handle keyPressEvent
		void handleKeyPressEvent(KeyPressEventArgs ev);

	}
}
