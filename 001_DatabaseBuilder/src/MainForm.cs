using System.Windows.Forms;

namespace Database_Builder
{
	public class MainForm : Form
	{
	}
}
