using System.Windows.Forms;

namespace LetsYo
{
	public class AboutForm : Form
	{
	}
}
