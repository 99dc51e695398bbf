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
			{
				// Every row as it comes, as SQLiteWrapper gives it: DataTable.Load would merge rows
				// that repeat a key column (a join).
				for (int i = 0; i < reader.FieldCount; i++)
					table.Columns.Add("", typeof(object));
				while (reader.Read())
				{
					object[] values = new object[reader.FieldCount];
					reader.GetValues(values);
					table.Rows.Add(values);
				}
			}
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
