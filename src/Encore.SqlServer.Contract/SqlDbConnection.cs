/*
 * Each run goes through Prepare, which picks the thread's transaction connection or opens a fresh
 * one. Unless the run returns a reader, it then goes through Release, which disposes only a fresh
 * connection. Transactions live in a thread-static map shared by all instances on the thread. Each
 * instance counts its own Begin calls and keeps the readers it returned, which Disconnect, Close
 * and Rollback dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// ISqlDbConnection over System.Data.SqlClient. Outside a transaction each command opens its own
    /// connection (readers keep theirs until closed or Disconnect). A transaction belongs to the thread
    /// and the database: every command run on that thread against that database while it is open joins
    /// it on its connection, from whichever data-access object it comes, unless a reader still holds that
    /// connection; then the command runs on a connection of its own.
    /// </summary>
    public class SqlDbConnection : ISqlDbConnection
    {
        /// <summary>
        /// ThreadStatic fields take no per-thread initializer, so BeginTransaction creates this
        /// dictionary lazily. Keys are exact connection strings, so two spellings of one database
        /// get separate transactions.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, OpenTransaction> _openTransactions;

        private readonly List<IDataReader> _openReaders = new List<IDataReader>();
        /// <summary>
        /// This instance's uncommitted Begin calls. At zero, Commit and Rollback do nothing, so
        /// DALBase.Dispose's Rollback cannot end a transaction another object began.
        /// </summary>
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
            return Execute(command, sqlCommand => sqlCommand.ExecuteNonQuery());
        }

        public object ExecuteScalar(ISqlCommandWrapper command)
        {
            return Execute(command, sqlCommand => sqlCommand.ExecuteScalar());
        }

        public IDataReader GetDataReader(ISqlCommandWrapper command)
        {
            SqlCommand sqlCommand = Prepare(command);
            try
            {
                // Outside a transaction, the reader owns its fresh connection and closes it when
                // the reader closes, so Release is skipped on success. Inside a transaction,
                // Default leaves the shared connection open.
                IDataReader reader = sqlCommand.ExecuteReader(sqlCommand.Transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                _openReaders.Add(reader);
                if (sqlCommand.Transaction != null)
                {
                    // Lets Prepare route later commands elsewhere while this reader holds the
                    // transaction's connection.
                    Current.Readers.Add(reader);
                }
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
            // Fill leaves an already open connection open; the Release in Execute closes a fresh
            // one afterwards.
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
            OpenTransaction open = Current;
            // The first Begin for this database on this thread opens the connection that the
            // transaction holds until EndTransaction.
            if (open == null)
            {
                SqlConnection connection = new SqlConnection(ConnectionString);
                connection.Open();
                open = new OpenTransaction { Connection = connection, Transaction = connection.BeginTransaction() };
                (_openTransactions ?? (_openTransactions = new Dictionary<string, OpenTransaction>()))[ConnectionString] = open;
            }

            // For example: A begins (Depth 1), then B begins (Depth 2). B commits (Depth 1,
            // nothing sent), then A commits (Depth 0), so CommitTransaction sends the commit.
            open.Depth++;
            _transactionDepth++;
        }

        public void CommitTransaction()
        {
            OpenTransaction open = Current;
            if (open != null && _transactionDepth > 0)
            {
                _transactionDepth--;
                if (--open.Depth == 0)
                {
                    open.Transaction.Commit();
                    EndTransaction(open);
                }
            }
        }

        public void RollbackTransaction()
        {
            OpenTransaction open = Current;
            // Unlike Commit, one Rollback from any instance that began the transaction ends all of
            // it, whatever Depth is, and only this instance's counter is reset.
            if (open != null && _transactionDepth > 0)
            {
                CloseReaders();
                open.Transaction.Rollback();
                EndTransaction(open);
            }
        }

        public void Disconnect()
        {
            CloseReaders();
        }

        public void Close()
        {
            // Ends no transaction; DALBase.Dispose calls RollbackTransaction before this.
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

        /// <summary>
        /// Null when this thread has no transaction open on this exact connection string.
        /// </summary>
        private OpenTransaction Current
        {
            get
            {
                OpenTransaction open = null;
                if (_openTransactions != null)
                {
                    _openTransactions.TryGetValue(ConnectionString, out open);
                }

                return open;
            }
        }

        private void EndTransaction(OpenTransaction open)
        {
            open.Transaction.Dispose();
            open.Connection.Dispose();
            _openTransactions.Remove(ConnectionString);
            _transactionDepth = 0;
        }

        private int Fill(ISqlCommandWrapper command, Func<SqlDataAdapter, int> fill)
        {
            return Execute(command, sqlCommand =>
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand))
                {
                    return fill(adapter);
                }
            });
        }

        /// <summary>
        /// Runs the command on its connection (the thread's transaction's, or one of its own that is closed after).
        /// </summary>
        private T Execute<T>(ISqlCommandWrapper command, Func<SqlCommand, T> run)
        {
            SqlCommand sqlCommand = Prepare(command);
            try
            {
                return run(sqlCommand);
            }
            finally
            {
                // This is in finally, so a fresh connection is disposed even when run throws.
                Release(sqlCommand);
            }
        }

        private SqlCommand Prepare(ISqlCommandWrapper command)
        {
            // Any other ISqlCommandWrapper throws InvalidCastException here.
            SqlCommand sqlCommand = ((SqlCommandWrapper)command).Command;
            OpenTransaction open = Current;
            // Without MARS, a connection with an open reader takes no other command, so the
            // command gets a fresh connection. Its work is then outside the transaction and is not
            // rolled back with it.
            if (open != null && !open.Readers.Exists(reader => !reader.IsClosed))
            {
                sqlCommand.Connection = open.Connection;
                sqlCommand.Transaction = open.Transaction;
            }
            else
            {
                sqlCommand.Connection = new SqlConnection(ConnectionString);
                // Cleared so a reused command drops an ended transaction; Release reads a null
                // Transaction as meaning the command owns its connection.
                sqlCommand.Transaction = null;
                sqlCommand.Connection.Open();
            }

            return sqlCommand;
        }

        private void Release(SqlCommand sqlCommand)
        {
            if (sqlCommand.Transaction == null)
            {
                sqlCommand.Connection.Dispose();
            }
        }

        private sealed class OpenTransaction
        {
            public SqlConnection Connection;

            public SqlTransaction Transaction;

            /// <summary>
            /// Begin calls still uncommitted across all instances on the thread; the commit is sent
            /// when this reaches zero.
            /// </summary>
            public int Depth;

            /// <summary>
            /// Never pruned, so Prepare checks each reader's IsClosed.
            /// </summary>
            public readonly List<IDataReader> Readers = new List<IDataReader>();
        }
    }
}
