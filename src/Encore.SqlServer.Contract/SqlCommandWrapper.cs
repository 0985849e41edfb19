/*
 * Wraps a SqlCommand whose connection and transaction SqlDbConnection sets just before each run.
 * Every parameter name goes through ParameterName on add, get and set, so callers may write it
 * with or without "@".
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// ISqlCommandWrapper over a System.Data.SqlClient command.
    /// </summary>
    public class SqlCommandWrapper : ISqlCommandWrapper
    {
        public SqlCommandWrapper(CommandType commandType, string commandText)
        {
            Command = new SqlCommand(commandText) { CommandType = commandType };
        }

        /// <summary>
        /// SqlDbConnection casts back to this class to reach the command, so only this
        /// ISqlCommandWrapper can run there.
        /// </summary>
        public SqlCommand Command { get; private set; }

        public int CommandTimeout
        {
            get { return Command.CommandTimeout; }
            set { Command.CommandTimeout = value; }
        }

        public void AddInParameter(string name, SqlDbType dbType, object value)
        {
            if (value is Enum)
            {
                // A text parameter gets the enum's name, a numeric one its number.
                bool text = dbType == SqlDbType.NVarChar || dbType == SqlDbType.VarChar || dbType == SqlDbType.NChar || dbType == SqlDbType.Char;
                // For example, ValueFormatTypes.Float sent as NVarChar goes as "Float", and sent
                // as Int goes as the int 2.
                value = text ? value.ToString() : Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }

            // Null goes as DBNull.Value, since SqlClient treats a parameter with a null Value as
            // not supplied.
            Command.Parameters.Add(new SqlParameter(ParameterName(name), dbType) { Value = value ?? DBNull.Value });
        }

        public void AddInParameter(string name, string udtTypeName, DataTable value)
        {
            Command.Parameters.Add(new SqlParameter(ParameterName(name), SqlDbType.Structured) { TypeName = udtTypeName, Value = value });
        }

        public void AddOutParameter(string name, SqlDbType dbType)
        {
            // Text and binary outputs need a size; without one they take the largest.
            AddOutParameter(name, dbType, -1);
        }

        public void AddOutParameter(string name, SqlDbType dbType, int size)
        {
            // Output values are filled when the command finishes; when a reader is used, only once
            // that reader is closed.
            SqlParameter parameter = new SqlParameter(ParameterName(name), dbType) { Direction = ParameterDirection.Output, Value = DBNull.Value };
            switch (dbType)
            {
                case SqlDbType.NVarChar:
                case SqlDbType.VarChar:
                case SqlDbType.NChar:
                case SqlDbType.Char:
                case SqlDbType.VarBinary:
                case SqlDbType.Binary:
                    // Other types take their size from the type, so the size passed is ignored for
                    // them.
                    parameter.Size = size;
                    break;
            }

            Command.Parameters.Add(parameter);
        }

        public object GetParameterValue(string name)
        {
            // A name that was never added throws from the collection's indexer.
            return Command.Parameters[ParameterName(name)].Value;
        }

        public void SetParameterValue(string name, object value)
        {
            Command.Parameters[ParameterName(name)].Value = value ?? DBNull.Value;
        }

        public void Dispose()
        {
            // The connection is not disposed here; SqlDbConnection releases it, or its transaction
            // owns it.
            Command.Dispose();
        }

        private static string ParameterName(string name)
        {
            name = name.Trim();
            // For example, " PatientID " and "@PatientID" both become "@PatientID".
            return name.StartsWith("@") ? name : "@" + name;
        }
    }
}
