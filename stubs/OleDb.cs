// Stand-in for System.Data.OleDb and the Jet (Access) engine behind it: Mono's OleDb is not implemented, so these
// classes hand the site's SQL on to SQLite through Mono.Data.Sqlite. The SQL runs as it is given, except that
// parameters bind by position whatever their names (? or @name), as OleDb binds them; a leading "select top N"
// becomes SQLite's LIMIT N; cstr() is an SQLite function; and a stored procedure runs the saved query of that name,
// which the database keeps in its table SavedQueries, as an Access file keeps its own queries.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        VarChar = 200
    }

    public class OleDbException : Exception
    {
        internal OleDbException(SqliteException error) : base(error.Message, error)
        {
        }

        internal static T Run<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (SqliteException error)
            {
                throw new OleDbException(error);
            }
        }
    }

    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            Sqlite = new SqliteConnection(connectionString);
        }

        public void Open()
        {
            OleDbException.Run(() => { Sqlite.Open(); return 0; });
        }

        public void Close()
        {
            Sqlite.Close();
        }

        // SQLite's transaction holds the whole connection, so every command on it takes part.
        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(OleDbException.Run(() => Sqlite.BeginTransaction()));
        }
    }

    public class OleDbTransaction
    {
        readonly SqliteTransaction sqlite;

        internal OleDbTransaction(SqliteTransaction sqlite)
        {
            this.sqlite = sqlite;
        }

        public void Commit()
        {
            OleDbException.Run(() => { sqlite.Commit(); return 0; });
        }

        public void Rollback()
        {
            OleDbException.Run(() => { sqlite.Rollback(); return 0; });
        }
    }

    public class OleDbParameter
    {
        internal readonly string Name;

        /// <summary>
        /// In this stub dataType and size are ignored, unlike OleDb, which keeps them on the
        /// parameter; values reach SQLite with their own .NET type.
        /// </summary>
        public OleDbParameter(string name, OleDbType dataType, int size)
        {
            Name = name;
        }

        public object Value { get; set; }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter Add(OleDbParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }

        public OleDbParameter Add(string name, OleDbType dataType, int size)
        {
            return Add(new OleDbParameter(name, dataType, size));
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter parameter = Add(name, OleDbType.VarChar, 0);
            parameter.Value = value;
            return parameter;
        }

        public OleDbParameter this[string name]
        {
            // In this stub, a name that was never added gives null, whereas OleDb's indexer throws
            // IndexOutOfRangeException.
            get { return Items.Find(parameter => parameter.Name == name); }
        }
    }

    public class OleDbCommand
    {
        static readonly Regex SelectTop = new Regex(@"^\s*select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
        static readonly Regex LiteralOrName = new Regex(@"'[^']*'|@\w+");

        readonly string commandText;
        readonly OleDbConnection connection;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        /// <summary>
        /// This reads 0 until it is set, not CommandType.Text as in OleDb; only StoredProcedure
        /// changes anything here.
        /// </summary>
        public CommandType CommandType { get; set; }

        public OleDbParameterCollection Parameters { get; }

        /// <summary>
        /// Never read here, unlike OleDb, which throws when a command on a connection with a
        /// pending transaction has no Transaction set.
        /// </summary>
        public OleDbTransaction Transaction { get; set; }

        public int ExecuteNonQuery()
        {
            return OleDbException.Run(() => Sqlite().ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return OleDbException.Run(() => Sqlite().ExecuteScalar());
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(OleDbException.Run(() => Sqlite().ExecuteReader()));
        }

        internal SqliteCommand Sqlite()
        {
            string sql = commandText;
            if (CommandType == CommandType.StoredProcedure)
            {
                SqliteCommand savedQuery = new SqliteCommand("SELECT QuerySql FROM SavedQueries WHERE QueryName = ?", connection.Sqlite);
                savedQuery.Parameters.Add(new SqliteParameter { Value = commandText });
                // A name missing from SavedQueries gives null here, and an ArgumentNullException
                // on the next match, rather than the OleDbException that Access raises for an
                // unknown query.
                sql = (string)savedQuery.ExecuteScalar();
            }
            Match top = SelectTop.Match(sql);
            if (top.Success)
            {
                sql = "select " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            SqliteCommand command = new SqliteCommand(LiteralOrName.Replace(sql, m => m.Value[0] == '@' ? "?" : m.Value), connection.Sqlite);
            foreach (OleDbParameter parameter in Parameters.Items)
            {
                command.Parameters.Add(new SqliteParameter { Value = parameter.Value });
            }
            return command;
        }
    }

    public class OleDbDataReader
    {
        readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return OleDbException.Run(() => reader.Read());
        }

        public object this[string name]
        {
            get { return reader[name]; }
        }

        public void Close()
        {
            reader.Close();
        }
    }

    public class OleDbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return OleDbException.Run(() => Sqlite().Fill(dataSet, srcTable));
        }

        public int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable)
        {
            return OleDbException.Run(() => Sqlite().Fill(dataSet, startRecord, maxRecords, srcTable));
        }

        public int Fill(DataTable dataTable)
        {
            return OleDbException.Run(() => Sqlite().Fill(dataTable));
        }

        SqliteDataAdapter Sqlite()
        {
            return new SqliteDataAdapter(SelectCommand.Sqlite());
        }
    }

    // Access's CStr(), which the site's SQL calls, as an SQLite function (Mono.Data.Sqlite registers it by its attribute).
    [SqliteFunction(Name = "cstr", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class CStrFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return Convert.ToString(args[0], CultureInfo.InvariantCulture);
        }
    }
}
