using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LetsYo;
using LetsYoMedia;

/// <summary>
/// The player as MainForm.Main joins it, in-process, in a temporary copy of the output folder
/// (with a database made from the shipped schema): settings loaded, MainForm created, its panels
/// set up, the playlist loaded and the form shown. Main itself can't run here: setCWD would move
/// to the test host's folder.
/// </summary>
public class TestPlayer : IDisposable
{
	public string Dir;
	public MainForm Form;
	public MediaEngine Engine;
	private string cwd;

	public TestPlayer()
	{
		Dir = CopyOfOutput();
		cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(Dir);
		Directory.CreateDirectory("Logs");	// the build makes it beside LetsYo.exe, not in the tests' folder
		Directory.CreateDirectory("Database");
		DBUtils.executeNonQuery(LetsYoConfig.DatabaseFileName, File.ReadAllText("letsyodb.sql"));
		ClearConfigTables();
		LetsYoConfig.loadDefaults();
		Form = new MainForm();
		Engine = Get<MediaEngine>(Form, "engine");
		Call(Form, "setUpPanels");
		Form.showMainPanel(null);
		Call(Form, "loadPlaylistNonThread");
		Form.Show();
		Pump(() => Form.Visible);
	}

	public void Dispose()
	{
		Engine.CleanUp();
		Get<Visualiser>(Form, "visual").CleanUp();
		Form.Dispose();
		Directory.SetCurrentDirectory(cwd);
		ClearConfigTables();
		try { Directory.Delete(Dir, true); } catch (IOException) { }
	}

	/// <summary>
	/// A key released on the main form, as its KeyUp handler gets it (KeyDown for seek and volume).
	/// </summary>
	public void KeyUp(Keys keys)
	{
		Call(Form, "mainFormKeyUpHandler", Form, new KeyEventArgs(keys));
	}

	public void KeyDown(Keys keys)
	{
		Call(Form, "mainFormKeyDownHandler", Form, new KeyEventArgs(keys));
	}

	/// <summary>
	/// The text on the main form's info line.
	/// </summary>
	public string Info
	{
		get { return Get<Control>(Form, "mainInfoLbl").Text; }
	}

	/// <summary>
	/// The panel's button whose label starts with text.
	/// </summary>
	public static YoButton Button(DisplayPanel disp, string text)
	{
		return disp.Controls.OfType<YoButton>().First(b => b.Text.StartsWith(text));
	}

	public static T Get<T>(object o, string field)
	{
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	public static object Call(object o, string method, params object[] args)
	{
		return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
	}

	/// <summary>
	/// Lets timers, BeginInvoke and paints run until done() or the timeout.
	/// </summary>
	public static bool Pump(Func<bool> done, int ms = 5000)
	{
		DateTime end = DateTime.Now.AddMilliseconds(ms);
		while (!done() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		return done();
	}

	public static string CopyOfOutput()
	{
		string src = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), dst = TestMedia.NewDir();
		foreach (string d in Directory.GetDirectories(src, "*", SearchOption.AllDirectories))
			Directory.CreateDirectory(dst + d.Substring(src.Length));
		foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
			File.Copy(f, dst + f.Substring(src.Length));
		return dst;
	}

	/// <summary>
	/// Settings.ini and the theme file fill these private tables; a key read again replaces the value, so keys from an earlier load are cleared.
	/// </summary>
	public static void ClearConfigTables()
	{
		foreach (string name in new string[] { "progTable", "themetable" })
			((Hashtable)typeof(LetsYoConfig).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}
}
