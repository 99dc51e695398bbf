using System.Windows.Forms;

namespace LetsYo
{
	/// <summary>
	/// Window shown on Ctrl+Alt+D. Closing it by the user only hides it, so it can be shown again;
	/// MainForm disposes it at exit.
	/// </summary>
	public class DebugWindow : Form
	{
		public DebugWindow()
		{
			Text = "LetsYo Debug";
			FormClosing += delegate(object o, FormClosingEventArgs fev)
			{
				if (fev.CloseReason == CloseReason.UserClosing)
				{
					fev.Cancel = true;
					Hide();
				}
			};
		}
	}
}
