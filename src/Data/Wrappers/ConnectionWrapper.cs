using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Telnotra.Data.Properties;

namespace Telnotra.Data.Wrappers
{
	/// <summary>
	/// Summary description for ConnectionWrapper.
	/// </summary>
	public class ConnectionWrapper : ISqlWrapper, IDisposable
    {
		#region Members

        /// <summary>
        /// Null only when a transaction was given whose Connection is null; the properties below
        /// guard for that, the other members do not.
        /// </summary>
        private DbConnection _Connection = null;
        /// <summary>
        /// True only when this wrapper opened or created the connection, so it alone must hand it
        /// back through FreeConnection on dispose.
        /// </summary>
        private bool _MustCloseConnection = false;
        /// <summary>
        /// True only for connections created here; a connection or transaction passed in stays
        /// owned by the caller and is never disposed here.
        /// </summary>
        private bool _MustDisposeConnection = false;
        /// <summary>
        /// Set only by the transaction constructors; this wrapper never commits, rolls back or
        /// disposes it.
        /// </summary>
        private DbTransaction _Transaction = null;

		#endregion

		#region Constructors / Destructor

        /// <summary>
        /// Creates a new ConnectionWrapper
        /// </summary>
        public ConnectionWrapper()
        {
            // Creates and owns the connection, so Dispose both frees and disposes it.
            CreateConnection();
        }

        /// <summary>
        /// Creates a new ConnectionWrapper
        /// </summary>
        /// <param name="transaction">Transaction to be used within this connection.</param>
        public ConnectionWrapper(DbTransaction transaction)
        {
            // Borrows the transaction's connection without opening, closing or disposing it.
            SetupTransaction(transaction);
        }

        /// <summary>
        /// Creates a new ConnectionWrapper
        /// </summary>
        /// <param name="connection">Connection object to be used as Wrapper source.</param>
        public ConnectionWrapper(DbConnection connection)
        {
            // The caller keeps ownership; a closed connection is opened here and closed again on
            // dispose, an open one is left as found.
            SetupConnection(connection);
        }

        /// <summary>
        /// Creates a new ConnectionWrapper
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        public ConnectionWrapper(string connectionStringName)
        {
            CreateConnection(connectionStringName);
        }

        /// <summary>
        /// Creates a new ConnectionWrapper
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        /// <param name="connection">Connection object to be used as Wrapper source.</param>
        /// <param name="transaction">Transaction to be used within this connection.</param>
        public ConnectionWrapper(string connectionStringName, DbConnection connection = null, DbTransaction transaction = null)
        {
            // A transaction wins over a connection, and a connection over the name; the unused
            // arguments are ignored.
            if (transaction != null)
            {
                SetupTransaction(transaction);
            }
            else
            {
                if (connection == null)
                {
                    CreateConnection(connectionStringName);
                }
                else
                {
                    SetupConnection(connection);
                }
            }
        }

        /// <summary>
        /// Creates a new connection
        /// </summary>
        private void CreateConnection()
        {
            // A created connection is marked for both close and dispose; SqlProviderFactory
            // decides which connection string applies.
            _Connection = SqlProviderFactory.CreateConnection();
            _MustCloseConnection = true;
            _MustDisposeConnection = true;
        }

        /// <summary>
        /// Creates a new connection
        /// </summary>
        /// <param name="connectionStringName">String name representing the connection string.</param>
        private void CreateConnection(string connectionStringName)
        {
            // Checked only in debug builds; in release an empty name goes straight to the factory.
            Debug.Assert(!string.IsNullOrEmpty(connectionStringName), Resources.ConnectionStringNameIsNull);

            _Connection = SqlProviderFactory.CreateConnection(connectionStringName);
            _MustCloseConnection = true;
            _MustDisposeConnection = true;
        }

        #region IDisposable

        // To detect redundant calls
        private bool _disposedValue = false;

        /// <summary>
        /// Runs once; a second Dispose call does nothing. With disposing false nothing is released,
        /// since managed objects may already be gone during finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    bool disposed = false;
                    if (_MustCloseConnection)
                    {
                        // Passing the dispose flag lets the factory dispose too, so disposed
                        // records whether that was done.
                        SqlProviderFactory.FreeConnection(_Connection, _MustDisposeConnection);
                        disposed = _MustDisposeConnection;
                    }
                    // Covers a connection to be disposed that was not marked for closing; no
                    // path sets the flags that way, but the guard keeps a double Dispose from
                    // happening.
                    if (!disposed && _MustDisposeConnection)
                    {
                        _Connection.Dispose();
                    }
                    _disposedValue = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

		#endregion

		#region Methods

        /// <summary>
        /// Sets the SQL string comparison behavior for this session
        /// </summary>
        /// <param name="option">Comparision option to be used on the session</param>
        public void SetComparisonOption(SqlComparisonOptions option)
        {
            // Acts on whatever connection this wrapper holds, including one borrowed from a
            // transaction.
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
        private void SetupConnection(DbConnection connection)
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
        private void SetupTransaction(DbTransaction transaction)
        {
            Debug.Assert(transaction != null, Resources.TransactionIsNull);

            _Transaction = transaction;
            _Connection = transaction.Connection;
            // The transaction's owner controls the connection's lifetime, so this wrapper releases
            // nothing.
            _MustCloseConnection = false;
            _MustDisposeConnection = false;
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
                // Empty rather than null when there is no connection, so callers can log it
                // without a check.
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

        #endregion
    }

    /// <summary>
    /// Same ownership rules as TransactionWrapper, but an own transaction that is still open is
    /// committed on dispose instead of rolled back.
    /// </summary>
    public class AutoCommitTransactionWrapper : TransactionWrapper
    {
        #region Constructors / Destructor

        public AutoCommitTransactionWrapper() : base() { }

        public AutoCommitTransactionWrapper(string connectionStringName) : base(connectionStringName) { }

        public AutoCommitTransactionWrapper(DbConnection connection) : base(connection) { }

        public AutoCommitTransactionWrapper(DbTransaction transaction) : base(transaction) { }

        public AutoCommitTransactionWrapper(string connectionStringName, DbConnection connection, DbTransaction transaction) : base(connectionStringName, connection, transaction) { }

        public AutoCommitTransactionWrapper(string connectionStringName, DbConnection connection, DbTransaction transaction, IsolationLevel level) : base(connectionStringName, connection, transaction, level) { }

        #region IDisposable

        /// <summary>
        /// Hides the base Dispose(bool) rather than overriding it; the override of Dispose() below
        /// is what makes this version run.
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
                            // Reaching dispose without an explicit Rollback commits the work,
                            // including when an exception is leaving a using block.
                            try
                            {
                                if (!_TransactionCommitedOrRollback)
                                {
                                    // If Commit throws, the transaction and connection are
                                    // still released before the exception leaves.
                                    _Transaction.Commit();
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
        /// Overrides the virtual base method so disposal through a TransactionWrapper reference
        /// still commits.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion
    }
}
