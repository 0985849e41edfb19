using System;
using System.Data;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// A stored procedure or T-SQL text command with its parameters, run through an ISqlDbConnection.
    /// </summary>
    public interface ISqlCommandWrapper : IDisposable
    {
        int CommandTimeout { get; set; }

        void AddInParameter(string name, SqlDbType dbType, object value);

        /// <summary>
        /// Adds a table-valued parameter of the user-defined table type named.
        /// </summary>
        void AddInParameter(string name, string udtTypeName, DataTable value);

        void AddOutParameter(string name, SqlDbType dbType);

        void AddOutParameter(string name, SqlDbType dbType, int size);

        /// <summary>
        /// The parameter's value, found by its name with or without "@".
        /// </summary>
        object GetParameterValue(string name);

        void SetParameterValue(string name, object value);
    }
}
