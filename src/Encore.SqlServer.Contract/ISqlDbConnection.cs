using System.Data;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// One SQL Server database: creates commands and runs them, inside its transaction while one is open.
    /// </summary>
    public interface ISqlDbConnection
    {
        string ConnectionString { get; }

        ISqlCommandWrapper CreateCommand(string storedProcedureName);

        ISqlCommandWrapper CreateCommand(CommandType commandType, string commandText);

        int ExecuteNonQuery(ISqlCommandWrapper command);

        object ExecuteScalar(ISqlCommandWrapper command);

        /// <summary>
        /// The reader keeps its connection until it is closed or Disconnect is called.
        /// </summary>
        IDataReader GetDataReader(ISqlCommandWrapper command);

        DataTable GetDataTable(ISqlCommandWrapper command);

        DataSet GetDataSet(ISqlCommandWrapper command);

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();

        /// <summary>
        /// Closes the readers still open; an open transaction stays.
        /// </summary>
        void Disconnect();

        void Close();
    }
}
