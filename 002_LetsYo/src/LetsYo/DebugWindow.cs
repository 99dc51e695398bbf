using System.Windows.Forms;

namespace LetsYo
{
	public class DebugWindow : Form
	{
	}
}
