using System.Windows.Forms;

namespace LetsYo
{
	/// <summary>
	/// Panels shown by FullScreenForm in setting mode.
	/// </summary>
	public abstract class SettingControl : Panel
	{
		public abstract void StartWork();
		// to handle key up events in setting mode
		public abstract bool handleKeyUpEvent(KeyEventArgs ev);
		// to handle key down events in setting mode
		public abstract bool handleKeyDownEvent(KeyEventArgs ev);

		// handle keyPressEvent
		public virtual void handleKeyPressEvent(KeyPressEventArgs ev) { }

	}
}
