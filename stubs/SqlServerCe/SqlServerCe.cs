// Stand-in for System.Data.SqlServerCe (SQL Server CE), the song database of Rennoro/Database.cs,
// handed on to SQLite through Mono.Data.Sqlite. Only the members Database.cs calls. The schema is
// src/Rennoro/SongsDb.sql. Translated for SQLite: the CE path in Data Source, INFORMATION_SCHEMA.INDEXES,
// DROP INDEX table.index, and 64-bit integers (COUNT, SUM) read back as Int32 as in SQL CE.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeConnection
	{
		internal SqliteConnection inner;

		public SqlCeConnection(string connectionString)
		{
			// Only the Data Source counts: \Temp\SongsDb.sdf becomes /Temp/SongsDb.sdf. Password and
			// buffer size mean nothing to SQLite. As in SQL CE, a missing file is an error.
			string file = "";
			foreach (string part in connectionString.Split(';')) {
				int eq = part.IndexOf('=');
				if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
					file = part.Substring(eq + 1).Trim().Replace('\\', '/');
			}
			inner = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
		}

		public ConnectionState State { get { return inner.State; } }
		public void Open() { inner.Open(); }
		public void Close() { inner.Close(); }
		public void Dispose() { inner.Dispose(); }
		public SqlCeCommand CreateCommand() { return new SqlCeCommand(this); }
	}

	public class SqlCeParameter
	{
		public string ParameterName { get; set; }
		public object Value { get; set; }
	}

	public class SqlCeCommand
	{
		private SqlCeConnection conn;
		public string CommandText { get; set; }
		public List<SqlCeParameter> Parameters { get; } = new List<SqlCeParameter>();

		internal SqlCeCommand(SqlCeConnection c) { conn = c; }

		public SqlCeParameter CreateParameter() { return new SqlCeParameter(); }

		public int ExecuteNonQuery()
		{
			using (SqliteCommand c = Make())
				return c.ExecuteNonQuery();
		}

		public object ExecuteScalar()
		{
			using (SqliteCommand c = Make())
				return Int32Of(c.ExecuteScalar());
		}

		public SqlCeDataReader ExecuteReader() { return new SqlCeDataReader(Make()); }

		// Each execution gets its own SQLite command, so nothing is held between them.
		public void Dispose() { }

		private SqliteCommand Make()
		{
			SqliteCommand c = conn.inner.CreateCommand();
			c.CommandText = Translate(CommandText);
			foreach (SqlCeParameter p in Parameters)
				c.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
			return c;
		}

		// SQL CE's integers here are INT; SQLite's COUNT and SUM are 64-bit.
		internal static object Int32Of(object v) { return v is long ? (object)Convert.ToInt32(v) : v; }

		private static readonly Regex infoIndexes = new Regex(@"\bINFORMATION_SCHEMA\.INDEXES\b", RegexOptions.IgnoreCase);
		private static readonly Regex dropIndex = new Regex(@"^\s*DROP\s+INDEX\s+\w+\.", RegexOptions.IgnoreCase);

		private static string Translate(string sql)
		{
			// SQL CE lists index columns in INFORMATION_SCHEMA.INDEXES; SQLite in sqlite_master and index_info.
			sql = infoIndexes.Replace(sql, "(SELECT m.name AS INDEX_NAME, i.name AS COLUMN_NAME, m.tbl_name AS TABLE_NAME"
				+ " FROM sqlite_master m, pragma_index_info(m.name) i WHERE m.type='index')");
			// SQL CE names an index with its table (DROP INDEX songs.paths); SQLite by itself.
			sql = dropIndex.Replace(sql, "DROP INDEX ");
			return sql;
		}
	}

	public class SqlCeDataReader : IDisposable
	{
		private SqliteCommand cmd;
		private SqliteDataReader reader;

		internal SqlCeDataReader(SqliteCommand c)
		{
			cmd = c;
			reader = c.ExecuteReader();
		}

		public bool Read() { return reader.Read(); }
		public object this[string name] { get { return SqlCeCommand.Int32Of(reader[name]); } }

		public void Dispose()
		{
			reader.Dispose();
			cmd.Dispose();
		}
	}
}
