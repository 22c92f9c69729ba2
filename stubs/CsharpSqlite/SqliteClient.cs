// Stand-in for the C#-SQLite client (Community.CsharpSqlite.SQLiteClient), which no package registry
// serves: the connection, command and reader that Piggy uses, handing on to Microsoft.Data.Sqlite.
// Values come back in the types the old client gave them by the column's declared type: INTEGER as
// int, FLOAT/DOUBLE/REAL as double, BOOLEAN as the text "True" or "False", NULL as DBNull.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Community.CsharpSqlite.SQLiteClient
{
	public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
	{
		/// <summary>
		/// Takes the old client's connection string, e.g. "URI=file::memory:,version=3".
		/// </summary>
		public SqliteConnection(string connectionString) : base(ToDataSource(connectionString))
		{
		}

		private static string ToDataSource(string connectionString)
		{
			string file = ":memory:";
			foreach (string part in connectionString.Split(','))
			{
				string[] pair = part.Split(new[] { '=' }, 2);
				if (pair.Length == 2 && pair[0].Trim().Equals("URI", StringComparison.OrdinalIgnoreCase))
				{
					file = pair[1].Trim();
					if (file.StartsWith("file:"))
					{
						file = file.Substring("file:".Length);
					}
				}
			}
			return "Data Source=" + file;
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqliteCommand { Connection = this };
		}
	}

	public class SqliteCommand : Microsoft.Data.Sqlite.SqliteCommand
	{
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return new SqliteDataReader(ExecuteReader(behavior));
		}
	}

	public class SqliteDataReader : DbDataReader
	{
		private readonly Microsoft.Data.Sqlite.SqliteDataReader _reader;

		public SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader reader)
		{
			_reader = reader;
		}

		public override object GetValue(int ordinal)
		{
			object value = _reader.GetValue(ordinal);
			if (value is DBNull)
			{
				return value;
			}
			string declared = _reader.GetDataTypeName(ordinal).ToUpperInvariant();
			if (declared.Contains("BOOL"))
			{
				return value is long ? ((long)value != 0).ToString() : value.ToString();
			}
			if (declared.Contains("INT"))
			{
				return Convert.ToInt32(value);
			}
			if (declared.Contains("FLOA") || declared.Contains("DOUB") || declared.Contains("REAL"))
			{
				return Convert.ToDouble(value);
			}
			return value;
		}

		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override int FieldCount { get { return _reader.FieldCount; } }
		public override bool HasRows { get { return _reader.HasRows; } }
		public override bool IsClosed { get { return _reader.IsClosed; } }
		public override int RecordsAffected { get { return _reader.RecordsAffected; } }
		public override int Depth { get { return _reader.Depth; } }
		public override bool Read() { return _reader.Read(); }
		public override bool NextResult() { return _reader.NextResult(); }
		public override string GetName(int ordinal) { return _reader.GetName(ordinal); }
		public override int GetOrdinal(string name) { return _reader.GetOrdinal(name); }
		public override string GetDataTypeName(int ordinal) { return _reader.GetDataTypeName(ordinal); }
		public override Type GetFieldType(int ordinal) { return GetValue(ordinal).GetType(); }
		public override bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }
		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = GetValue(i);
			}
			return count;
		}
		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
		public override byte GetByte(int ordinal) { return _reader.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return _reader.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override DateTime GetDateTime(int ordinal) { return _reader.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return _reader.GetDecimal(ordinal); }
		public override double GetDouble(int ordinal) { return _reader.GetDouble(ordinal); }
		public override float GetFloat(int ordinal) { return _reader.GetFloat(ordinal); }
		public override Guid GetGuid(int ordinal) { return _reader.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return _reader.GetInt16(ordinal); }
		public override int GetInt32(int ordinal) { return _reader.GetInt32(ordinal); }
		public override long GetInt64(int ordinal) { return _reader.GetInt64(ordinal); }
		public override string GetString(int ordinal) { return _reader.GetString(ordinal); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_reader.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
