// Stands in for the framework's System.Data.OracleClient, with only what src/WebDAO.asmx.cs calls:
// each call is handed on to MySqlConnector against the local MariaDB in its Oracle mode (stubs/oradb).
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.OracleClient
{
    public enum OracleType { VarChar = MySqlDbType.VarChar, LongRaw = MySqlDbType.LongBlob }

    public struct OracleString { }

    public class OracleException : Exception
    {
        OracleException(MySqlException e) : base(e.Message, e) { Code = e.Number; }

        /// <summary>
        /// Holds the MySQL error number here, not an Oracle one.
        /// </summary>
        public int Code { get; }

        internal static T Run<T>(Func<T> call)
        {
            try { return call(); }
            catch (MySqlException e) { throw new OracleException(e); }
        }
    }

    public class OracleConnection
    {
        internal readonly MySqlConnection Connection;

        public OracleConnection(string connectionString)
        {
            var oracle = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // Unlike the framework class, which reaches the server named by Data Source, this stub
            // always connects to localhost and uses Data Source as the database name.
            Connection = new MySqlConnection(new MySqlConnectionStringBuilder
            {
                Server = "localhost",
                Database = (string)oracle["Data Source"],
                UserID = (string)oracle["User ID"],
                Password = (string)oracle["Password"],
            }.ConnectionString);
        }

        public void Open() => OracleException.Run(() => { Connection.Open(); return 0; });

        public void Close() => Connection.Close();
    }

    public class OracleParameter
    {
        internal OracleType Type;

        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public object Value { get; set; }
    }

    public class OracleParameterCollection : Dictionary<string, OracleParameter>
    {
        public OracleParameter Add(string name, OracleType type)
        {
            var parameter = new OracleParameter { Type = type };
            Add(name, parameter);
            return parameter;
        }
    }

    public class OracleCommand
    {
        readonly string text;
        readonly OracleConnection connection;

        public OracleCommand(string text, OracleConnection connection)
        {
            this.text = text;
            this.connection = connection;
        }

        public CommandType CommandType { get; set; } = CommandType.Text;

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        internal MySqlCommand ToMySql()
        {
            var command = new MySqlCommand(text, connection.Connection) { CommandType = CommandType };
            foreach (var parameter in Parameters)
            {
                if (CommandType == CommandType.Text)
                    command.CommandText = Regex.Replace(command.CommandText, ":" + Regex.Escape(parameter.Key) + @"\b", "@" + parameter.Key);
                var mySqlParameter = command.Parameters.Add(parameter.Key, (MySqlDbType)parameter.Value.Type);
                mySqlParameter.Direction = parameter.Value.Direction;
                mySqlParameter.Value = parameter.Value.Value;
            }
            return command;
        }

        public int ExecuteNonQuery() => OracleException.Run(ToMySql().ExecuteNonQuery);

        public int ExecuteOracleNonQuery(out OracleString rowid)
        {
            // This stub hands back an empty OracleString, unlike the framework, which returns the
            // row id of the affected row.
            rowid = new OracleString();
            return ExecuteNonQuery();
        }
    }

    public class OracleDataAdapter
    {
        readonly OracleCommand command;

        public OracleDataAdapter(OracleCommand command) => this.command = command;

        public int Fill(DataSet dataSet) => OracleException.Run(() => new MySqlDataAdapter(command.ToMySql()).Fill(dataSet));
    }
}
