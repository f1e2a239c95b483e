// Stand-in for System.Data.SqlServerCe (SQL Server Compact), whose engine is Windows-only native
// code. Only the members that MonitorLogDatabase calls are here; they hand on to SQLite through
// Mono.Data.Sqlite, so an .sdf file is an SQLite database. The dialect of the given statements
// is accepted as written: GetDate() is an SQL function, and "SELECT TOP n ..." runs as
// "SELECT ... LIMIT n".
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection
    {
        internal readonly SqliteConnection Inner;
        private readonly string file;

        static SqlCeConnection()
        {
            // Bound to each connection as it opens.
            SqliteFunction.RegisterFunction(typeof(GetDateFunction));
        }

        public SqlCeConnection(string connectionString)
        {
            file = SqlCeEngine.DataSource(connectionString);
            Inner = new SqliteConnection("Data Source=" + file);
        }

        public void Open()
        {
            // SQLite would create a missing file; SQL Server Compact refuses it.
            if (!File.Exists(file))
                throw new FileNotFoundException("The database file cannot be found.", file);
            Inner.Open();
            // Several testers record at once: wait for another writer's lock instead of failing.
            using (SqliteCommand command = new SqliteCommand("PRAGMA busy_timeout = 30000", Inner))
                command.ExecuteNonQuery();
        }

        public void Close()
        {
            Inner.Close();
        }
    }

    public class SqlCeCommand
    {
        private static readonly Regex top = new Regex(@"^(\s*SELECT\s+)TOP\s+(\S+)\s+(.*)$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private readonly SqliteCommand inner;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            inner = new SqliteCommand(top.Replace(commandText, "$1$3 LIMIT $2"), connection.Inner);
            Parameters = new SqlCeParameterCollection(inner);
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return inner.ExecuteNonQuery();
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(inner.ExecuteReader());
        }
    }

    public class SqlCeParameterCollection
    {
        private readonly SqliteCommand command;

        internal SqlCeParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        public void Add(string parameterName, object value)
        {
            command.Parameters.AddWithValue(parameterName, value);
        }
    }

    public class SqlCeDataReader
    {
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public int FieldCount { get { return inner.FieldCount; } }

        public DataTable GetSchemaTable()
        {
            return inner.GetSchemaTable();
        }

        public bool Read()
        {
            return inner.Read();
        }

        public object GetValue(int ordinal)
        {
            return inner.GetValue(ordinal);
        }
    }

    public class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// An SQLite file is always in the current format, so an upgrade only checks that the file
        /// opens as a database.
        /// </summary>
        public void Upgrade(string destinationConnectionString)
        {
            SqlCeConnection connection = new SqlCeConnection(connectionString);
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("PRAGMA schema_version", connection.Inner))
                command.ExecuteScalar();
            connection.Close();
        }

        internal static string DataSource(string connectionString)
        {
            Data.Common.DbConnectionStringBuilder builder = new Data.Common.DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            // The callers build Windows paths; SQLite opens the file by the path as it stands.
            return ((string)builder["Data Source"]).Replace('\\', Path.DirectorySeparatorChar);
        }
    }

    [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now;
        }
    }
}
