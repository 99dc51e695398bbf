/*
 * Builds a real SQLite database with the database builder and reads it back through DBUtils. Each
 * build test generates a folder of media, runs MainForm.Build inside a fresh program folder made
 * by InProgramFolder, and then queries the database file that folder ends up holding. The last
 * test skips the builder and loads the bundled schema straight into an empty file, to check the id
 * lookups.
 */
using System;
using System.IO;
using Xunit;

public class DatabaseBuilderTests
{
	// Runs in a fresh program folder holding the schema, as the builder runs beside letsyodb.sql.
	static string InProgramFolder(Func<string> work)
	{
		// The current directory belongs to the whole process, so it is restored in finally even if
		// work throws; otherwise later tests would run inside this temporary folder.
		string prog = TestMedia.NewDir(), old = Directory.GetCurrentDirectory();
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "letsyodb.sql"), Path.Combine(prog, "letsyodb.sql"));
		Directory.SetCurrentDirectory(prog);
		try { work(); }
		finally { Directory.SetCurrentDirectory(old); }
		// The return value of work is discarded; callers get the database path under the program
		// folder instead.
		return Path.Combine(prog, "Database", "letsyodb.s3db");
	}

	static string[] Sorted(string[] a)
	{
		// Sorts in place and returns the same array, so the order in which tags come back does not
		// matter to the assertions.
		Array.Sort(a);
		return a;
	}

	[Fact]
	public void BuildAddsTaggedAndUntaggedFilesOnce()
	{
		string music = TestMedia.NewDir();
		Directory.CreateDirectory(Path.Combine(music, "sub"));
		string a = TestMedia.TaggedWav(Path.Combine(music, "a.wav"), 1, "Ta", "Al", new[] { "A1, A2" }, new[] { "Rock;Pop" });
		string b = TestMedia.TaggedWav(Path.Combine(music, "sub", "b.wav"), 1, "Tb", "Al", new[] { "B1/A1" }, new[] { "Jazz" });
		string c = TestMedia.Wav(Path.Combine(music, "c.wav"), 1);
		File.WriteAllText(Path.Combine(music, "notes.txt"), "not media");
		// Pictures TagLib opens as photos are no media.
		TestMedia.Picture(Path.Combine(music, "cover.jpg"), System.Drawing.Color.Red);
		TestMedia.Picture(Path.Combine(music, "sub", "back.png"), System.Drawing.Color.Blue);

		string db = InProgramFolder(delegate
		{
			using (Database_Builder.MainForm form = new Database_Builder.MainForm())
			{
				// The first build counts a, b and c; notes.txt and the pictures are skipped. A
				// second build counts 0 because all three are already stored, and a missing folder
				// gives -1.
				Assert.Equal(3, form.Build(music));
				Assert.Equal(0, form.Build(music));
				Assert.Equal(-1, form.Build(Path.Combine(music, "missing")));
			}
			return null;
		});

		Assert.Equal(3, DBUtils.executeQuery(db, "select Path from File").Count);
		Assert.Equal(new[] { "A1", "A2" }, Sorted(DBUtils.GetArtists(db, a)));
		Assert.Equal(new[] { "Pop", "Rock" }, Sorted(DBUtils.GetGenres(db, a)));
		Assert.Equal(new[] { "A1", "B1" }, Sorted(DBUtils.GetArtists(db, b)));
		Assert.Equal(new[] { "Jazz" }, DBUtils.GetGenres(db, b));
		// Adding c's Unknown Artist, the names are A1, A2, B1 and Unknown Artist, which is where
		// the count of four Artist rows comes from.
		Assert.Equal(new[] { "Unknown Artist" }, DBUtils.GetArtists(db, c));
		Assert.Equal(new[] { "Unknown Genre" }, DBUtils.GetGenres(db, c));
		// One Artist row per name, however many files name it.
		Assert.Equal(4, DBUtils.executeQuery(db, "select Name from Artist").Count);
	}

	[Fact]
	public void BuildStoresPopularimeterRatingsAsHalfStars()
	{
		string music = TestMedia.NewDir();
		foreach (byte b in new byte[] { 1, 64, 128, 196, 255 })
			TestMedia.RatedMp3(Path.Combine(music, b + ".mp3"), b);

		string db = InProgramFolder(delegate
		{
			using (Database_Builder.MainForm form = new Database_Builder.MainForm())
				Assert.Equal(5, form.Build(music));
			return null;
		});

		// The query sorts by Rating, so the expected values follow the byte order: 1 gives 0.5, 64
		// gives 1.5, 128 gives 2.5, 196 gives 4 and 255 gives 5.
		Assert.Equal(new object[] { 0.5f, 1.5f, 2.5f, 4f, 5f }, DBUtils.executeQuery(db, "select Rating from File order by Rating").ToArray());
	}

	[Fact]
	public void IdLookupsGiveMinusOneForAMissingRow()
	{
		string db = Path.Combine(TestMedia.NewDir(), "t.s3db");
		// This database has the schema's tables but no rows, so every lookup below misses.
		DBUtils.executeNonQuery(db, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "letsyodb.sql")));
		Assert.Equal(-1, DBUtils.getID(db, "File", "File_ID", "path", "/no/such.wav", false));
		Assert.Equal(-1, DBUtils.GetIDField(db, "Artist", "Artist_ID", "Name", "Nobody"));
	}
}
