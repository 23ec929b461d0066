// Stand-in for SQL Server (see Program.cs): the databases of the stand-in. Each catalog is an
// SQLite file in the data folder; master.sqlite lists them in its table "databases", which every
// connection attaches as schema "sys", so "sys.databases" reads it.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SQLitePCL;

namespace SqlServerStandIn
{
	/// <summary>
	/// An error to hand back to the client as a TDS ERROR token.
	/// </summary>
	public class SqlError : Exception
	{
		public int m_nNumber;
		public byte m_nClass;

		public SqlError(int nNumber, byte nClass, string sMessage)
			: base(sMessage)
		{
			m_nNumber = nNumber;
			m_nClass = nClass;
		}
	}

	public class Catalog
	{
		public const string Master = "master";
		private string m_sDir;
		private string m_sMasterFile;

		public Catalog(string sDir)
		{
			m_sDir = sDir;
			Directory.CreateDirectory(sDir);
			m_sMasterFile = Path.Combine(sDir, "master.sqlite");
			Database master = new Database(m_sMasterFile, Master, null);
			try
			{
				master.Exec("CREATE TABLE IF NOT EXISTS databases(name NVARCHAR(128) COLLATE NOCASE PRIMARY KEY NOT NULL, database_id INTEGER NOT NULL, create_date DATETIME NOT NULL)");
				master.Exec("INSERT OR IGNORE INTO databases VALUES('master', 1, '" + DateTime.Now.ToString(Database.DateFormat) + "')");
			}
			finally
			{
				master.Close();
			}
		}

		/// <summary>
		/// the stored name of a catalog (names compare without case), or null
		/// </summary>
		public string Find(string sName)
		{
			Database master = new Database(m_sMasterFile, Master, null);
			try
			{
				return master.QueryString("SELECT name FROM databases WHERE name = @name", sName);
			}
			finally
			{
				master.Close();
			}
		}

		/// <summary>
		/// opens a catalog, or throws the error SQL Server gives for a login to a missing one
		/// </summary>
		public Database Open(string sName)
		{
			string sStored = Find(sName);
			if(sStored == null)
			{
				throw new SqlError(4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", sName));
			}
			return new Database(FileOf(sStored), sStored, m_sMasterFile);
		}

		/// <summary>
		/// CREATE DATABASE: a new empty file and its row in master
		/// </summary>
		public void Create(string sName)
		{
			if(sName.Length == 0 || sName.Length > 128 || sName.IndexOfAny(new char[] {'/', '\\', '\0'}) >= 0 || sName.StartsWith("."))
			{
				throw new SqlError(102, 15, string.Format("Incorrect syntax near '{0}'.", sName));
			}
			lock(this)
			{
				if(Find(sName) != null)
				{
					throw new SqlError(1801, 16, string.Format("Database '{0}' already exists. Choose a different database name.", sName));
				}
				string sFile = FileOf(sName);
				File.Delete(sFile);
				new Database(sFile, sName, null).Close();
				Database master = new Database(m_sMasterFile, Master, null);
				try
				{
					master.Exec("INSERT INTO databases SELECT @name, MAX(database_id) + 1, '" + DateTime.Now.ToString(Database.DateFormat) + "' FROM databases", sName);
				}
				finally
				{
					master.Close();
				}
			}
		}

		private string FileOf(string sStoredName)
		{
			if(string.Compare(sStoredName, Master, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return m_sMasterFile;
			}
			return Path.Combine(m_sDir, sStoredName + ".sqlite");
		}
	}

	/// <summary>
	/// one open SQLite connection to a catalog
	/// </summary>
	public class Database
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
		public sqlite3 m_db;
		public string m_sName;

		public Database(string sFile, string sName, string sMasterFile)
		{
			m_sName = sName;
			int rc = raw.sqlite3_open_v2(sFile, out m_db, raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE, null);
			if(rc != raw.SQLITE_OK)
			{
				throw new SqlError(5120, 16, "Unable to open the physical file \"" + sFile + "\".");
			}
			raw.sqlite3_busy_timeout(m_db, 10000);
			if(sMasterFile != null)
			{
				Exec("ATTACH DATABASE @file AS sys", sMasterFile);
			}
		}

		public void Close()
		{
			raw.sqlite3_close_v2(m_db);
		}

		public SqlError LastError(string sSql)
		{
			return Errors.FromSqlite(raw.sqlite3_errmsg(m_db).utf8_to_string(), sSql);
		}

		public sqlite3_stmt Prepare(string sSql)
		{
			sqlite3_stmt stmt;
			if(raw.sqlite3_prepare_v2(m_db, sSql, out stmt) != raw.SQLITE_OK)
			{
				SqlError err = LastError(sSql);
				stmt.Dispose();
				throw err;
			}
			return stmt;
		}

		/// <summary>
		/// DECIMAL(p,s) columns keep s decimals, as in SQL Server: after each INSERT or UPDATE of
		/// the table a trigger rounds them (SQLite would keep the value as it came)
		/// </summary>
		public void RoundDecimals(string sTable)
		{
			StringBuilder sbSet = new StringBuilder();
			using(sqlite3_stmt stmt = Prepare("SELECT name, type FROM pragma_table_info(@table)"))
			{
				raw.sqlite3_bind_text(stmt, 1, sTable);
				while(raw.sqlite3_step(stmt) == raw.SQLITE_ROW)
				{
					string sColumn = "[" + raw.sqlite3_column_text(stmt, 0).utf8_to_string().Replace("]", "]]") + "]";
					Match m = Regex.Match(raw.sqlite3_column_text(stmt, 1).utf8_to_string() ?? "", @"^\s*(DECIMAL|NUMERIC)\s*(\(\s*\d+\s*(,\s*(\d+)\s*)?\))?\s*$", RegexOptions.IgnoreCase);
					if(m.Success)
					{
						sbSet.AppendFormat("{0}{1} = ROUND({1}, {2})", sbSet.Length > 0 ? ", " : "", sColumn, m.Groups[4].Success ? m.Groups[4].Value : "0");
					}
				}
			}
			if(sbSet.Length == 0)
			{
				return;
			}
			string sName = sTable.Replace("]", "]]");
			foreach(string sEvent in new string[] {"INSERT", "UPDATE"})
			{
				Exec(string.Format("CREATE TRIGGER [{0}_Round{1}] AFTER {1} ON [{0}] BEGIN UPDATE [{0}] SET {2} WHERE rowid = NEW.rowid; END", sName, sEvent, sbSet));
			}
		}

		public void Exec(string sSql, string sParam = null)
		{
			QueryString(sSql, sParam);
		}

		/// <summary>
		/// runs one statement with an optional single text parameter, returns the first column of
		/// the first row as text
		/// </summary>
		public string QueryString(string sSql, string sParam = null)
		{
			using(sqlite3_stmt stmt = Prepare(sSql))
			{
				if(sParam != null)
				{
					raw.sqlite3_bind_text(stmt, 1, sParam);
				}
				int rc = raw.sqlite3_step(stmt);
				if(rc == raw.SQLITE_ROW)
				{
					return raw.sqlite3_column_text(stmt, 0).utf8_to_string();
				}
				if(rc != raw.SQLITE_DONE)
				{
					throw LastError(sSql);
				}
				return null;
			}
		}
	}

	/// <summary>
	/// SQLite's messages in the numbers SQL Server gives for the same faults
	/// </summary>
	public static class Errors
	{
		public static SqlError FromSqlite(string sMessage, string sSql)
		{
			string sName = sMessage.Substring(sMessage.LastIndexOf(' ') + 1);
			if(sMessage.StartsWith("no such table") || sMessage.StartsWith("no such view"))
			{
				if(sSql.TrimStart().StartsWith("DROP", StringComparison.OrdinalIgnoreCase))
				{
					return new SqlError(3701, 11, string.Format("Cannot drop the table '{0}', because it does not exist or you do not have permission.", sName));
				}
				return new SqlError(208, 16, string.Format("Invalid object name '{0}'.", sName));
			}
			if(sMessage.StartsWith("table ") && sMessage.EndsWith("already exists"))
			{
				return new SqlError(2714, 16, string.Format("There is already an object named '{0}' in the database.", sMessage.Split(' ')[1]));
			}
			if(sMessage.StartsWith("UNIQUE constraint failed"))
			{
				return new SqlError(2627, 14, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key. (" + sMessage + ")");
			}
			if(sMessage.StartsWith("no such column"))
			{
				return new SqlError(207, 16, string.Format("Invalid column name '{0}'.", sName));
			}
			if(sMessage.Contains("syntax error"))
			{
				return new SqlError(102, 15, "Incorrect syntax. (" + sMessage + ")");
			}
			return new SqlError(50000, 16, sMessage);
		}
	}
}
