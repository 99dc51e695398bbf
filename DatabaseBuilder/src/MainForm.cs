using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Database_Builder
{
	/// <summary>
	/// Builds the music library the player reads: the user picks a folder and presses Build. The
	/// tables are created when missing, then every file under the folder that TagLib reads as audio
	/// or video and that is not in the database yet is added with its genres and artists.
	/// </summary>
	public class MainForm : Form
	{
		// Relative to the program's folder, as the player's LetsYoConfig.DatabaseFileName.
		public static string DatabasePath = ".\\Database\\";
		public static string DatabaseFileName = DatabasePath + "letsyodb.s3db";
		public static string SchemaFileName = ".\\letsyodb.sql";

		private TextBox folderBox = new TextBox();
		private Button browse = new Button();
		private Button build = new Button();
		private Label status = new Label();

		public MainForm()
		{
			Text = "Database Builder";
			ClientSize = new Size(460, 110);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;

			folderBox.SetBounds(10, 12, 340, 24);
			browse.SetBounds(360, 10, 90, 26);
			browse.Text = "Browse...";
			browse.Click += new EventHandler(browseClick);
			build.SetBounds(360, 42, 90, 26);
			build.Text = "Build";
			build.Click += new EventHandler(buildClick);
			status.SetBounds(10, 76, 440, 30);
			status.Text = "Pick a music folder and press Build.";

			Controls.Add(folderBox);
			Controls.Add(browse);
			Controls.Add(build);
			Controls.Add(status);
		}

		private void browseClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.SelectedPath = folderBox.Text;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				folderBox.Text = dlg.SelectedPath;
			dlg.Dispose();
		}

		private void buildClick(object sender, EventArgs e)
		{
			build.Enabled = false;
			Cursor = Cursors.WaitCursor;
			status.Text = "Building...";
			status.Refresh();
			Build(folderBox.Text);
			Cursor = Cursors.Default;
			build.Enabled = true;
		}

		/// <summary>
		/// Adds the folder's files, subfolders included, and shows the count or the error in the
		/// form. Returns the number of files added, or -1 on an error (the files added before it
		/// stay).
		/// </summary>
		public int Build(string folder)
		{
			int added = 0;
			try
			{
				Directory.CreateDirectory(DatabasePath);
				DBUtils.executeNonQuery(DatabaseFileName, File.ReadAllText(SchemaFileName));

				string[] names = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
				for (int i = 0; i < names.Length; ++i)
				{
					if (DBUtils.GetIDField(DatabaseFileName, "File", "File_ID", "path", DBUtils.normalize(names[i])) != -1)
						continue;
					TagLib.File f = null;
					try
					{
						f = TagLib.File.Create(names[i]);
					}
					catch (Exception)
					{
						continue;
					}
					if ((f.Properties.MediaTypes & (TagLib.MediaTypes.Audio | TagLib.MediaTypes.Video)) == 0)
					{
						f.Dispose();
						continue;
					}
					int fileID = DBUtils.WriteToFile(DatabaseFileName, f);
					DBUtils.WriteToGenre(DatabaseFileName, DBUtils.GetGenres(f), names[i], fileID);
					DBUtils.WriteToArtist(DatabaseFileName, DBUtils.GetArtists(f), names[i], fileID);
					f.Dispose();
					++added;
				}
			}
			catch (Exception e)
			{
				status.Text = "Error: " + e.Message + " (" + added + " files added)";
				return -1;
			}
			status.Text = added + " files added to " + DatabaseFileName;
			return added;
		}
	}
}
