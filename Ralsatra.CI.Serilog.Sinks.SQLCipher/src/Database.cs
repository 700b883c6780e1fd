/*
 * Writes Serilog events as rows of a SQLite table over one long-lived connection.
 * VerifyDatabaseConnection must run first: it opens the connection and, on the first successful
 * open, creates the table and adds the correlation and optional extra columns.
 * CreateSqlInsertCommand then builds one parameterized INSERT on that connection. WriteAsync can
 * reuse that command for each event by overwriting its parameter values and executing it. The
 * extra column appears in the schema, the INSERT text and the parameters only when a non-blank
 * column name was given.
 */
using Serilog.Events;
using Microsoft.Data.Sqlite;
using System;
using System.Data;
using System.Text;using System.Threading.Tasks;

namespace Ralsatra.CI.Serilog.Sinks.SQLCipher
{
    internal class Database : IDisposable
    {
        private readonly string _tableName;
        private readonly string _connectionString;
        private readonly string _additionalColumnName;
        private readonly bool _addAdditionalColumn;
        /// <summary>
        /// Set only after the CREATE TABLE and column additions succeed, so later reconnects skip all schema work.
        /// </summary>
        private bool _isInitialized;
        private bool _disposed;

        private SqliteConnection _connection;

        public Database(string connectionString, string tableName, string additionalColumn)
        {
            _tableName = tableName;
            _connectionString = connectionString;
            _additionalColumnName = additionalColumn;
            _addAdditionalColumn = !String.IsNullOrWhiteSpace(additionalColumn);
        }

        public async Task WriteAsync(LogEvent logEvent, SqliteCommand sqlCommand)
        {
            // Fixed-width UTC text with seven fractional digits, so rows sort correctly as
            // strings; an event at 14:30:00 with offset +02:00 becomes ...T12:30:00.0000000Z.
            sqlCommand.Parameters["@timestamp"].Value = logEvent.Timestamp.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
            sqlCommand.Parameters["@level"].Value = logEvent.Level.ToString();
            sqlCommand.Parameters["@exception"].Value = logEvent.Exception?.ToString() ?? String.Empty;
            // Stores the template text with placeholders such as {Name} left unfilled, not the
            // message rendered with its values.
            sqlCommand.Parameters["@renderedMessage"].Value = logEvent.MessageTemplate.Text;
            // An event with no properties stores an empty string rather than an empty JSON object.
            sqlCommand.Parameters["@properties"].Value = logEvent.Properties.Count > 0 ? logEvent.Properties.Json() : string.Empty;
            logEvent.Properties.TryGetValue("Instrument", out var instrument);
            // A string scalar's ToString wraps the value in double quotes, so Trim strips them:
            // "ABC" is stored as ABC. A missing property leaves the value null, which becomes an
            // empty string.
            sqlCommand.Parameters["@instrument"].Value = instrument?.ToString()?.Trim('\"') ?? string.Empty;
            // The @additionalColumn parameter exists only under this same flag in
            // CreateSqlInsertCommand, so the two checks must stay in step.
            if(_addAdditionalColumn)
            {
                logEvent.Properties.TryGetValue(_additionalColumnName, out var additionalColumn);
                sqlCommand.Parameters["@additionalColumn"].Value = additionalColumn?.ToString()?.Trim('\"') ?? string.Empty;
            }
            logEvent.Properties.TryGetValue("Elapsed", out var elapsed);
            sqlCommand.Parameters["@elapsed"].Value = elapsed?.ToString()?.Trim('\"') ?? string.Empty;
            logEvent.Properties.TryGetValue("CorrelationId", out var correlationId);
            sqlCommand.Parameters["@correlationId"].Value = correlationId?.ToString()?.Trim('\"') ?? string.Empty;
            await sqlCommand.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// Uses _connection, so VerifyDatabaseConnection must have succeeded first. Column names
        /// and parameter placeholders are appended in matching order, and the table and column
        /// names are concatenated directly into the SQL.
        /// </summary>
        public SqliteCommand CreateSqlInsertCommand()
        {
            var sqlTextBuilder = new StringBuilder("INSERT INTO ")
                .Append(_tableName)
                .Append(" (Timestamp, Level, Exception, RenderedMessage, Properties, Instrument, Elapsed, CorrelationId");

            if (_addAdditionalColumn)
            {
                sqlTextBuilder.AppendFormat(", {0}", _additionalColumnName);
            }

            sqlTextBuilder.Append(')')
                .AppendFormat(" VALUES (@{0}, @{1}, @{2}, @{3}, @{4}, @{5}, @{6}, @{7}",
                "timestamp", "level", "exception", "renderedMessage",
                "properties", "instrument", "elapsed", "correlationId");

            if (_addAdditionalColumn)
            {
                sqlTextBuilder.AppendFormat(", @{0}", "additionalColumn");
            }

            var sqlText = sqlTextBuilder.Append(')').ToString();

            SqliteCommand sqlCommand = _connection.CreateCommand();
            sqlCommand.CommandText = sqlText;

            // The value later assigned to this parameter is a string, not a DateTime.
            sqlCommand.Parameters.Add(new SqliteParameter("@timestamp", DbType.DateTime2));
            sqlCommand.Parameters.Add(new SqliteParameter("@level", DbType.String));
            sqlCommand.Parameters.Add(new SqliteParameter("@exception", DbType.String));
            sqlCommand.Parameters.Add(new SqliteParameter("@renderedMessage", DbType.String));
            sqlCommand.Parameters.Add(new SqliteParameter("@properties", DbType.String));
            sqlCommand.Parameters.Add(new SqliteParameter("@instrument", DbType.String));
            sqlCommand.Parameters.Add(new SqliteParameter("@elapsed", DbType.String));
            sqlCommand.Parameters.Add(new SqliteParameter("@correlationId", DbType.String));
            if (_addAdditionalColumn)
            {
                sqlCommand.Parameters.Add(new SqliteParameter("@additionalColumn", DbType.String));
            }

            return sqlCommand;
        }

        public bool VerifyDatabaseConnection()
        {
            // A null connection compares unequal to Open, so the first call also takes this
            // branch; a connection in any state other than Open is replaced by a new one.
            if (_connection?.State != ConnectionState.Open)
            {
                try
                {
                    _connection?.Dispose();
                    _connection = new SqliteConnection(_connectionString);
                    _connection.Open();

                    if(!_isInitialized)
                    {
                        Initialize();
                        // The CREATE TABLE statement has no correlation column, so it is always
                        // added here.
                        AddAdditionalColumn(true, "correlationId");
                        AddAdditionalColumn(_addAdditionalColumn, _additionalColumnName);
                        _isInitialized = true;
                    }
                }
                catch (Exception e)
                {
                    // The failure goes to the global static logger, and the false result tells the
                    // caller not to write.
                    global::Serilog.Log.Error(e, "Serilog SQLCipherSink couldn't open connection to the database");
                    return false;
                }
            }
            return true;
        }

        private void Initialize()
        {
            var createTableString = new StringBuilder("CREATE TABLE IF NOT EXISTS ").Append(_tableName)
                .Append(" (id INTEGER PRIMARY KEY AUTOINCREMENT,")
                .Append("Timestamp TEXT,")
                .Append("Level VARCHAR(10),")
                .Append("Exception TEXT,")
                .Append("RenderedMessage TEXT,")
                .Append("Properties TEXT,")
                .Append("Elapsed TEXT,")
                .Append("Instrument TEXT)").ToString();
            using var command = _connection.CreateCommand();
            command.CommandText = createTableString;
            // The statement returns no rows; ExecuteScalar only runs it and the result is ignored.
            command.ExecuteScalar();
        }

        private void AddAdditionalColumn(bool addColumn, string columnName)
        {
            // Skipping an existing column keeps repeated initialization from issuing a duplicate
            // ALTER TABLE, which would throw.
            if (!addColumn || CheckIfColumnExists(columnName))
                return;

            var addColumnString = new StringBuilder("ALTER TABLE ")
                .Append(_tableName)
                .Append(" ADD ")
                .Append(columnName)
                .Append(" TEXT")
                .ToString();
            using var command = _connection.CreateCommand();
            command.CommandText = addColumnString;
            command.ExecuteScalar();
        }

        private bool CheckIfColumnExists(string columnName)
        {
            using var command = _connection.CreateCommand();
            command.CommandText = $"PRAGMA table_info({_tableName})";
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                var row = reader.GetValue(1);
                if (columnName.Equals(row))
                    return true;
            }
            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The non-short-circuit & evaluates both operands, but the outcome matches &&.
            if (!_disposed & disposing)
            {
                _connection?.Close();
                _connection?.Dispose();
            }
            // The flag is set even when disposing is false, so a later call will not close the
            // connection.
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
