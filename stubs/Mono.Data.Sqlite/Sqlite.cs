// Stands in for Mono.Data.Sqlite (Mono's ADO.NET SQLite provider), handing each call on to
// Microsoft.Data.Sqlite and absorbing where the two providers differ.
using System;
using System.Data;
using System.IO;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
	public class SqliteConnection : IDisposable
	{
		internal readonly Ms.SqliteConnection Inner;
		internal Ms.SqliteTransaction Transaction;

		/// <summary>
		/// Mono's "Version=3" keyword is dropped. Pooling is off so that a closed connection
		/// lets go of its file, which Reset deletes and recreates.
		/// </summary>
		public SqliteConnection(string connectionString)
		{
			var builder = new Ms.SqliteConnectionStringBuilder();
			foreach (string part in connectionString.Split(';'))
			{
				int index = part.IndexOf('=');
				if (index > 0 && part.Substring(0, index).Trim() != "Version")
					builder[part.Substring(0, index).Trim()] = part.Substring(index + 1).Trim();
			}
			builder.Pooling = false;
			Inner = new Ms.SqliteConnection(builder.ToString());
		}

		/// <summary>
		/// An empty file is an empty SQLite database.
		/// </summary>
		public static void CreateFile(string databaseFileName)
		{
			File.WriteAllBytes(databaseFileName, new byte[0]);
		}

		public void Open()
		{
			Inner.Open();
		}

		public void Close()
		{
			Inner.Close();
		}

		public SqliteTransaction BeginTransaction()
		{
			Transaction = Inner.BeginTransaction();
			return new SqliteTransaction(this);
		}

		public void Dispose()
		{
			Inner.Dispose();
		}
	}

	/// <summary>
	/// Commands run while it is open join it, as with Mono, whether or not they were made
	/// before it. Disposing it without Commit rolls back.
	/// </summary>
	public class SqliteTransaction : IDisposable
	{
		readonly SqliteConnection _connection;

		internal SqliteTransaction(SqliteConnection connection)
		{
			_connection = connection;
		}

		public void Commit()
		{
			_connection.Transaction.Commit();
		}

		public void Dispose()
		{
			_connection.Transaction.Dispose();
			_connection.Transaction = null;
		}
	}

	public class SqliteParameter
	{
		public SqliteParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; set; }

		public object Value { get; set; }
	}

	public class SqliteParameterCollection
	{
		readonly Ms.SqliteCommand _command;

		internal SqliteParameterCollection(Ms.SqliteCommand command)
		{
			_command = command;
		}

		/// <summary>
		/// Mono bound a null value as NULL; Microsoft's provider wants DBNull.
		/// </summary>
		public void Add(SqliteParameter parameter)
		{
			_command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
		}
	}

	public class SqliteCommand : IDisposable
	{
		readonly SqliteConnection _connection;
		internal readonly Ms.SqliteCommand Inner;

		public SqliteCommand(string commandText, SqliteConnection connection)
		{
			_connection = connection;
			Inner = new Ms.SqliteCommand(commandText, connection.Inner);
			Parameters = new SqliteParameterCollection(Inner);
		}

		public SqliteParameterCollection Parameters { get; private set; }

		public int ExecuteNonQuery()
		{
			Inner.Transaction = _connection.Transaction;
			return Inner.ExecuteNonQuery();
		}

		public SqliteDataReader ExecuteReader()
		{
			Inner.Transaction = _connection.Transaction;
			return new SqliteDataReader(Inner.ExecuteReader());
		}

		public void Dispose()
		{
			Inner.Dispose();
		}
	}

	public class SqliteDataReader : IDisposable
	{
		readonly Ms.SqliteDataReader _inner;

		internal SqliteDataReader(Ms.SqliteDataReader inner)
		{
			_inner = inner;
		}

		public object this[string name]
		{
			get { return _inner[name]; }
		}

		public int FieldCount
		{
			get { return _inner.FieldCount; }
		}

		public bool Read()
		{
			return _inner.Read();
		}

		public string GetName(int i)
		{
			return _inner.GetName(i);
		}

		public bool IsDBNull(int i)
		{
			return _inner.IsDBNull(i);
		}

		public int GetInt32(int i)
		{
			return _inner.GetInt32(i);
		}

		public bool GetBoolean(int i)
		{
			return _inner.GetBoolean(i);
		}

		public float GetFloat(int i)
		{
			return _inner.GetFloat(i);
		}

		public double GetDouble(int i)
		{
			return _inner.GetDouble(i);
		}

		public string GetString(int i)
		{
			return _inner.GetString(i);
		}

		/// <summary>
		/// As Mono did, a DATETIME column gives a DateTime rather than the text it is stored as.
		/// </summary>
		public object GetValue(int i)
		{
			if (!_inner.IsDBNull(i) && _inner.GetDataTypeName(i) == "DATETIME")
				return _inner.GetDateTime(i);
			return _inner.GetValue(i);
		}

		public void Dispose()
		{
			_inner.Dispose();
		}
	}

	public class SqliteDataAdapter : IDisposable
	{
		readonly SqliteCommand _command;

		public SqliteDataAdapter(SqliteCommand command)
		{
			_command = command;
		}

		/// <summary>
		/// Adds a column per result column and a row per result row.
		/// </summary>
		public int Fill(DataTable dataTable)
		{
			using (SqliteDataReader reader = _command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
					dataTable.Columns.Add(reader.GetName(i), typeof(object));

				int rows = 0;
				while (reader.Read())
				{
					object[] values = new object[reader.FieldCount];
					for (int i = 0; i < values.Length; i++)
						values[i] = reader.GetValue(i);
					dataTable.Rows.Add(values);
					rows++;
				}
				return rows;
			}
		}

		public void Dispose()
		{
		}
	}
}
