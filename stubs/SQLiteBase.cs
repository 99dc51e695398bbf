// Stand-in for the SQLiteWrapper library (not served by any registry): only the members that
// DBUtils calls. The work is handed to Mono.Data.Sqlite.
using System.Data;
using Mono.Data.Sqlite;

namespace SQLiteWrapper
{
	public class SQLiteBase
	{
		private SqliteConnection connection;

		public SQLiteBase()
		{
		}

		public SQLiteBase(string file)
		{
			OpenDatabase(file);
		}

		public void OpenDatabase(string file)
		{
			connection = new SqliteConnection("Data Source=" + file);
			connection.Open();
		}

		public DataTable ExecuteQuery(string query)
		{
			DataTable table = new DataTable();
			using (SqliteCommand command = new SqliteCommand(query, connection))
			using (SqliteDataReader reader = command.ExecuteReader())
				table.Load(reader);
			return table;
		}

		public void ExecuteNonQuery(string query)
		{
			using (SqliteCommand command = new SqliteCommand(query, connection))
				command.ExecuteNonQuery();
		}

		public void CloseDatabase()
		{
			connection.Close();
		}
	}
}
