using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Telnotra.Data.Properties;

namespace Telnotra.Data.Wrappers
{
	/// <summary>
	/// Summary description for TransactionWrapper.
	/// </summary>
	public class TransactionWrapper : ISqlWrapper, IDisposable
    {
		#region Members

        /// <summary>
        /// Null only when a transaction was given whose Connection is null.
        /// </summary>
        protected DbConnection _Connection = null;
        /// <summary>
        /// True only when this wrapper opened or created the connection.
        /// </summary>
        protected bool _MustCloseConnection = false;
        /// <summary>
        /// True only for connections created here; one passed in or taken from a transaction stays
        /// the caller's.
        /// </summary>
        protected bool _MustDisposeConnection = false;
        /// <summary>
        /// True only when BeginTransaction ran here; Commit, Rollback and dispose touch only such
        /// transactions.
        /// </summary>
        protected bool _MustDisposeTransaction = false;
        /// <summary>
        /// Set once Commit or Rollback has succeeded; later calls to either are then ignored.
        /// </summary>
        protected bool _TransactionCommitedOrRollback = false;

        protected DbTransaction _Transaction = null;

		#endregion

		#region Constructors / Destructor

        /// <summary>
        /// Creates a new TransactionWrapper
        /// </summary>
        public TransactionWrapper()
        {
            CreateConnection();
            // Own transactions default to ReadUncommitted, so reads in them can see rows other
            // sessions have not yet committed.
            BeginTransaction(IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Creates a new TransactionWrapper
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        public TransactionWrapper(string connectionStringName)
        {
            CreateConnection(connectionStringName);
            BeginTransaction(IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Creates a new TransactionWrapper
        /// </summary>
        /// <param name="connection">Optional connection object to be used as Wrapper source.</param>
        public TransactionWrapper(DbConnection connection)
        {
            SetupConnection(connection);
            BeginTransaction(IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Creates a new TransactionWrapper
        /// </summary>
        /// <param name="transaction">Transaction to be used within this connection.</param>
        public TransactionWrapper(DbTransaction transaction)
        {
            // Borrows the transaction: no new one is begun, and Commit and Rollback on this
            // wrapper do nothing.
            SetupTransaction(transaction);
        }

        /// <summary>
        /// Creates a new TransactionWrapper
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        /// <param name="connection">Connection object to be used as Wrapper source.</param>
        /// <param name="transaction">Transaction to be used within this connection.</param>
        public TransactionWrapper(string connectionStringName, DbConnection connection, DbTransaction transaction)
        {
            // A transaction wins over a connection, and a connection over the name; the unused
            // arguments are ignored.
            if (transaction == null)
            {
                if (connection == null)
                {
                    CreateConnection(connectionStringName);
                }
                else
                {
                    SetupConnection(connection);
                }
                BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            else
            {
                SetupTransaction(transaction);
            }
        }

        /// <summary>
        /// Creates a new TransactionWrapper
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        /// <param name="connection">Connection object to be used as Wrapper source.</param>
        /// <param name="transaction">Transaction to be used within this connection.</param>
        /// <param name="level">Transaction isolation level.</param>
        public TransactionWrapper(string connectionStringName, DbConnection connection, DbTransaction transaction, IsolationLevel level)
        {
            // Same choice as the constructor above, but the isolation level of a new transaction
            // is the caller's.
            if (transaction == null)
            {
                if (connection == null)
                {
                    CreateConnection(connectionStringName);
                }
                else
                {
                    SetupConnection(connection);
                }
                BeginTransaction(level);
            }
            else
            {
                SetupTransaction(transaction);
            }
        }

        /// <summary>
        /// Creates a new Transaction
        /// </summary>
        /// <param name="level">Transaction isolation level.</param>
        protected void BeginTransaction(IsolationLevel level)
        {
            // Checked only in debug builds; every path that reaches here has set the connection
            // first.
            Debug.Assert(_Connection != null, Resources.ConnectionIsNull);

            // Runs on the connection as set up above; the created and factory paths rely on the
            // factory having opened it.
            try
            {
                _Transaction = _Connection.BeginTransaction(level);
            }
            catch
            {
                // The constructor fails, so no wrapper is left to free the connection on dispose.
                if (_MustCloseConnection)
                {
                    SqlProviderFactory.FreeConnection(_Connection, _MustDisposeConnection);
                }
                throw;
            }
            _MustDisposeTransaction = true;
        }

        /// <summary>
        /// Does nothing on a borrowed transaction or after an earlier Commit or Rollback; if Commit
        /// throws, the flag stays false, so dispose will try to roll back.
        /// </summary>
        public void Commit()
        {
            if (!_TransactionCommitedOrRollback)
            {
                if (_MustDisposeTransaction)
                {
                    _Transaction.Commit();
                    _TransactionCommitedOrRollback = true;
                }
            }
        }

        /// <summary>
        /// Creates a new connection
        /// </summary>
        protected void CreateConnection()
        {
            _Connection = SqlProviderFactory.CreateConnection();
            _MustCloseConnection = true;
            _MustDisposeConnection = true;
        }

        /// <summary>
        /// Creates a new connection
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        protected void CreateConnection(string connectionStringName)
        {
            // Checked only in debug builds; in release an empty name goes straight to the factory.
            Debug.Assert(!string.IsNullOrEmpty(connectionStringName), Resources.ConnectionStringNameIsNull);

            _Connection = SqlProviderFactory.CreateConnection(connectionStringName);
            _MustCloseConnection = true;
            _MustDisposeConnection = true;
        }

        #region IDisposable

        // To detect redundant calls
        protected bool _disposedValue = false;

        /// <summary>
        /// Runs once. With disposing false nothing is released, since managed objects may already
        /// be gone during finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Only a transaction begun by this wrapper is ended here; a borrowed one is
                    // left to its owner.
                    try
                    {
                        if (_MustDisposeTransaction)
                        {
                            // Work not committed explicitly is rolled back, so an exception inside a
                            // using block discards it.
                            try
                            {
                                if (!_TransactionCommitedOrRollback)
                                {
                                    // If Rollback throws, the transaction and connection are
                                    // still released before the exception leaves.
                                    _Transaction.Rollback();
                                }
                            }
                            finally
                            {
                                _Transaction.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        bool disposed = false;
                        // The transaction must be finished before the connection is freed, since it
                        // runs on that connection.
                        if (_MustCloseConnection)
                        {
                            // Passing the dispose flag lets the factory dispose too, so disposed
                            // records whether that was done.
                            SqlProviderFactory.FreeConnection(_Connection, _MustDisposeConnection);
                            disposed = _MustDisposeConnection;
                        }
                        if (!disposed && _MustDisposeConnection)
                        {
                            _Connection.Dispose();
                        }
                        _disposedValue = true;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so AutoCommitTransactionWrapper can swap the rollback for a commit.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Does nothing on a borrowed transaction or after an earlier Commit or Rollback.
        /// </summary>
        public void Rollback()
        {
            if (!_TransactionCommitedOrRollback)
            {
                if (_MustDisposeTransaction)
                {
                    _Transaction.Rollback();
                    _TransactionCommitedOrRollback = true;
                }
            }
        }

        /// <summary>
        /// Sets the SQL string comparison behavior for this session
        /// </summary>
        /// <param name="option">Comparision option to be used on the session</param>
        public void SetComparisonOption(SqlComparisonOptions option)
        {
            SqlProviderFactory.SetComparisonOption(_Connection, option);
        }

        /// <summary>
        /// Sets the SQL string sort behavior for this session
        /// </summary>
        /// <param name="option">Sort option to be used on the session</param>
        public void SetSortOption(SqlSortOptions option)
        {
            SqlProviderFactory.SetSortOption(_Connection, option);
        }

        /// <summary>
        /// Setup connection
        /// </summary>
        /// <param name="connection">Database connection.</param>
        protected void SetupConnection(DbConnection connection)
        {
            Debug.Assert(connection != null, Resources.ConnectionIsNull);

            // Only a connection this wrapper opened itself is closed later; one already open stays
            // open after dispose.
            if (connection.State == ConnectionState.Open)
            {
                _MustCloseConnection = false;
            }
            else
            {
                connection.Open();
                _MustCloseConnection = true;
            }
            _Connection = connection;
            _MustDisposeConnection = false;
        }

        /// <summary>
        /// Setup transaction
        /// </summary>
        /// <param name="transaction">Transaction for database operation.</param>
        protected void SetupTransaction(DbTransaction transaction)
        {
            Debug.Assert(transaction != null, Resources.TransactionIsNull);

            _Transaction = transaction;
            // The transaction's owner controls the lifetime of both the transaction and its
            // connection.
            _Connection = transaction.Connection;
            _MustCloseConnection = false;
            _MustDisposeConnection = false;
            _MustDisposeTransaction = false;
        }

		#endregion

		#region Properties

        public DbConnection Connection
        {
            get
            {
                return _Connection;
            }
        }

        public string ConnectionString
        {
            get
            {
                return (_Connection == null) ? string.Empty : _Connection.ConnectionString;
            }
        }

        public string SecureConnectionString
        {
            get
            {
                // Empty when there is no connection; otherwise the text comes from
                // ConnectionStringFactory.SecureConnectionString.
                return (_Connection == null) ? string.Empty : ConnectionStringFactory.SecureConnectionString(_Connection.ConnectionString);
            }
        }

        public DbTransaction Transaction
        {
            get
            {
                return _Transaction;
            }
        }

        /// <summary>
        /// False for a borrowed transaction even after its owner has committed it, since this
        /// wrapper never ends it.
        /// </summary>
        public bool TransactionCommitedOrRollback
        {
            get
            {
                return _TransactionCommitedOrRollback;
            }
        }

        #endregion

    }
}
