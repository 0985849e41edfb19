using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// ISqlDbConnection over System.Data.SqlClient. Outside a transaction each command opens its own
    /// connection (readers keep theirs until closed or Disconnect); commands run while a transaction
    /// is open join it on its connection.
    /// </summary>
    public class SqlDbConnection : ISqlDbConnection
    {
        private readonly List<IDataReader> _openReaders = new List<IDataReader>();
        private SqlConnection _transactionConnection;
        private SqlTransaction _transaction;
        private int _transactionDepth;

        public SqlDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        public ISqlCommandWrapper CreateCommand(string storedProcedureName)
        {
            return new SqlCommandWrapper(CommandType.StoredProcedure, storedProcedureName);
        }

        public ISqlCommandWrapper CreateCommand(CommandType commandType, string commandText)
        {
            return new SqlCommandWrapper(commandType, commandText);
        }

        public int ExecuteNonQuery(ISqlCommandWrapper command)
        {
            SqlCommand sqlCommand = Prepare(command);
            try
            {
                return sqlCommand.ExecuteNonQuery();
            }
            finally
            {
                Release(sqlCommand);
            }
        }

        public object ExecuteScalar(ISqlCommandWrapper command)
        {
            SqlCommand sqlCommand = Prepare(command);
            try
            {
                return sqlCommand.ExecuteScalar();
            }
            finally
            {
                Release(sqlCommand);
            }
        }

        public IDataReader GetDataReader(ISqlCommandWrapper command)
        {
            SqlCommand sqlCommand = Prepare(command);
            try
            {
                IDataReader reader = sqlCommand.ExecuteReader(_transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                _openReaders.Add(reader);
                return reader;
            }
            catch
            {
                Release(sqlCommand);
                throw;
            }
        }

        public DataTable GetDataTable(ISqlCommandWrapper command)
        {
            DataTable table = new DataTable();
            Fill(command, adapter => adapter.Fill(table));
            return table;
        }

        public DataSet GetDataSet(ISqlCommandWrapper command)
        {
            DataSet dataSet = new DataSet();
            Fill(command, adapter => adapter.Fill(dataSet));
            return dataSet;
        }

        public void BeginTransaction()
        {
            if (_transactionDepth++ == 0)
            {
                _transactionConnection = new SqlConnection(ConnectionString);
                _transactionConnection.Open();
                _transaction = _transactionConnection.BeginTransaction();
            }
        }

        public void CommitTransaction()
        {
            if (_transaction != null && --_transactionDepth == 0)
            {
                _transaction.Commit();
                EndTransaction();
            }
        }

        public void RollbackTransaction()
        {
            if (_transaction != null)
            {
                CloseReaders();
                _transaction.Rollback();
                EndTransaction();
            }
        }

        public void Disconnect()
        {
            CloseReaders();
        }

        public void Close()
        {
            Disconnect();
        }

        private void CloseReaders()
        {
            foreach (IDataReader reader in _openReaders)
            {
                reader.Dispose();
            }

            _openReaders.Clear();
        }

        private void EndTransaction()
        {
            _transaction.Dispose();
            _transactionConnection.Dispose();
            _transaction = null;
            _transactionConnection = null;
            _transactionDepth = 0;
        }

        private void Fill(ISqlCommandWrapper command, System.Action<SqlDataAdapter> fill)
        {
            SqlCommand sqlCommand = Prepare(command);
            try
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand))
                {
                    fill(adapter);
                }
            }
            finally
            {
                Release(sqlCommand);
            }
        }

        private SqlCommand Prepare(ISqlCommandWrapper command)
        {
            SqlCommand sqlCommand = ((SqlCommandWrapper)command).Command;
            if (_transaction != null)
            {
                sqlCommand.Connection = _transactionConnection;
                sqlCommand.Transaction = _transaction;
            }
            else
            {
                sqlCommand.Connection = new SqlConnection(ConnectionString);
                sqlCommand.Transaction = null;
                sqlCommand.Connection.Open();
            }

            return sqlCommand;
        }

        private void Release(SqlCommand sqlCommand)
        {
            if (sqlCommand.Connection != _transactionConnection)
            {
                sqlCommand.Connection.Dispose();
            }
        }
    }
}
