/*
 * Gives callers one static set of Execute, Fill and Update calls, each of which forwards the
 * request to a single shared ISqlHelper that SqlProviderFactory creates on first use. Every
 * forwarding method first checks the shared _Helper field. If the field is still null, it calls
 * GetCurrentHelper, which builds the helper under a lock so that concurrent first calls create
 * only one instance. The call then goes to the matching ISqlHelper method with the same arguments,
 * and the result is returned unchanged. Any exception on that path is caught and rethrown as
 * TelnotraDataException with the connection source and query attached. UpdateDataset is the one
 * method that skips this wrapping.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using Telnotra.Exceptions;
using Telnotra.Data.Wrappers;
using Telnotra.Data.Commands;

namespace Telnotra.Data
{
    /// <summary>
    /// Static entry point for all data access. Each operation comes in overloads for four
    /// connection sources: a connection string name, an open DbConnection, a DbTransaction, or an
    /// ISqlWrapper. Each source has three forms: a Command object, bare text, or text plus
    /// parameters. Every overload passes the work to the shared ISqlHelper and turns any failure
    /// into TelnotraDataException.
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// Lock target for helper creation; within this class only GetCurrentHelper locks on it. It
        /// is created in the static constructor, which runs before any static method can execute,
        /// so the lock statement never sees a null object.
        /// </summary>
        protected static object _SyncRoot;

        /// <summary>
        /// The shared helper that every method forwards to. It stays null until the first call that
        /// needs it, then holds the factory's instance; nothing in this class sets it back to null.
        /// Because it is static, every thread and every connection source uses the same instance.
        /// </summary>
        protected static ISqlHelper _Helper;

        /// <summary>
        /// Runs once, before the first access to any static member, so both fields are set before
        /// any Execute, Fill or Update call reaches its null check on _Helper. Assigning null to
        /// _Helper only restates the default value of a static reference field.
        /// </summary>
        static SqlHelper()
        {
            _SyncRoot = new object();
            _Helper = null;
        }

        /// <summary>
        /// Runs a prepared Command against the connection that connectionStringName refers to and
        /// returns the DataSet the helper builds. This method does nothing with the name except
        /// pass it to the helper and record it in the exception if the call fails.
        /// </summary>
        public static DataSet ExecuteDataset(string connectionStringName, Command command)
        {
            DataSet dataSet;
            try
            {
                // Unlocked fast check: once the helper exists, calls skip GetCurrentHelper and its
                // lock entirely. GetCurrentHelper is called only for its side effect of filling
                // _Helper, so its return value is discarded and the field is read again on the
                // next line.
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                // If GetCurrentHelper threw, control never reaches this line; its exception goes
                // straight to the catch below, like a failure from the helper itself.
                dataSet = _Helper.ExecuteDataset(connectionStringName, command);
            }
            catch (Exception exception)
            {
                // Every exception, including a provider-not-defined failure, is rethrown as
                // TelnotraDataException. The original exception is kept as the inner cause, and
                // the connection name and command are attached so the failing query can be
                // identified.
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
            // dataSet is assigned only on the success path inside try, and the catch always
            // throws, so C#'s definite-assignment rule holds: every path that reaches this return
            // has set it.
            return dataSet;
        }

        /// <summary>
        /// Bare-text form. commandType tells the helper whether commandText holds SQL text, a
        /// stored procedure name or a table name. The value is not checked here. commandTimeout
        /// passes through untouched, so leaving the default hands the helper a 0 to interpret.
        /// </summary>
        public static DataSet ExecuteDataset(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DataSet dataSet;
            try
            {
                // This is the same lazy check as in every other forwarding method. The first call
                // in a process may therefore pay the cost of creating the provider, and a failure
                // there is reported as this query's failure.
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(connectionStringName, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                // The exception gets the command text and type but not the timeout, so the timeout
                // value is not among the recorded query details.
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType);
            }
            return dataSet;
        }

        /// <summary>
        /// A call with no DbParameter arguments, such as ExecuteDataset("Main", CommandType.Text,
        /// sql), resolves to the previous overload, because C# prefers a method applicable in
        /// normal form over one needing params expansion. commandParameters follows commandTimeout,
        /// so to reach this overload positionally the timeout must come first, as in
        /// ExecuteDataset("Main", CommandType.StoredProcedure, "GetOrders", 30, p1, p2).
        /// </summary>
        public static DataSet ExecuteDataset(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(connectionStringName, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                // Only the parameterised forms hand the exception the parameter array as well, so
                // a failure here carries more of the query than the two shorter forms can.
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType, commandParameters);
            }
            return dataSet;
        }

        /// <summary>
        /// Connection form. The caller's DbConnection is given to the helper as it is, and this
        /// method neither opens nor closes it. Whether the connection must already be open, and
        /// what state it is left in, is decided by the helper.
        /// </summary>
        public static DataSet ExecuteDataset(DbConnection connection, Command command)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                // This class keeps no reference to the connection after the call, so the caller
                // keeps full ownership and may reuse it for further calls.
                dataSet = _Helper.ExecuteDataset(connection, command);
            }
            catch (Exception exception)
            {
                // The exception receives the connection object itself in place of a connection
                // string name.
                throw new TelnotraDataException(exception, connection, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Same bare-text path as the named-connection form; only the source handed to the helper
        /// and to the exception differs.
        /// </summary>
        public static DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(connection, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType);
            }
            return dataSet;
        }

        /// <summary>
        /// A call with a timeout but no parameters, such as (conn, CommandType.Text, sql, 15),
        /// still resolves to the previous overload. This overload receives an empty array only if
        /// the caller passes one explicitly, and receives null if the caller passes null. Either
        /// value is forwarded without a check.
        /// </summary>
        public static DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(connection, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType, commandParameters);
            }
            return dataSet;
        }

        /// <summary>
        /// Transaction form. The helper receives the DbTransaction, which carries its own
        /// connection. For the failure record only transaction.Connection is used, so the exception
        /// has the same shape as one from the connection overloads and holds no reference to the
        /// transaction.
        /// </summary>
        public static DataSet ExecuteDataset(DbTransaction transaction, Command command)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(transaction, command);
            }
            catch (Exception exception)
            {
                // The transaction's connection is read here, inside the catch, to fill the
                // connection slot of the three-argument exception constructor.
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Bare-text query inside the caller's transaction; the helper gets the text, its type, the
        /// timeout and the transaction together.
        /// </summary>
        public static DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(transaction, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType);
            }
            return dataSet;
        }

        /// <summary>
        /// Parameterised query inside a transaction. The array goes to the helper and, on failure,
        /// to the exception along with the transaction's connection.
        /// </summary>
        public static DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(transaction, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType, commandParameters);
            }
            return dataSet;
        }

        /// <summary>
        /// Wrapper form. The ISqlWrapper is passed as it is to both the helper and the exception.
        /// This class never reads any member of it, so what it carries is decided entirely by the
        /// wrapper type and the helper.
        /// </summary>
        public static DataSet ExecuteDataset(ISqlWrapper wrapper, Command command)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(wrapper, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Text form through a wrapper. On failure, the wrapper, text and command type are
        /// recorded; the timeout is not.
        /// </summary>
        public static DataSet ExecuteDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(wrapper, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType);
            }
            return dataSet;
        }

        /// <summary>
        /// Parameterised form through a wrapper. As with every params overload here, it is reached
        /// positionally only after an explicit timeout argument.
        /// </summary>
        public static DataSet ExecuteDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dataSet = _Helper.ExecuteDataset(wrapper, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType, commandParameters);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the integer the helper reports for the statement. No check is made on it: 0 or a
        /// negative value is returned just as the helper gives it, and zero affected rows raises no
        /// exception.
        /// </summary>
        public static int ExecuteNonQuery(string connectionStringName, Command command)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(connectionStringName, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
            return rowsAffected;
        }

        /// <summary>
        /// The commandType must match what commandText holds, such as CommandType.StoredProcedure
        /// with a procedure name or CommandType.Text with a SQL statement. A mismatch is not
        /// detected here; it surfaces only as a helper failure wrapped in TelnotraDataException.
        /// </summary>
        public static int ExecuteNonQuery(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(connectionStringName, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType);
            }
            return rowsAffected;
        }

        /// <summary>
        /// The params array holds references to the caller's DbParameter objects, not copies. Any
        /// value the helper or provider writes back into an output or return-value parameter is
        /// therefore visible afterwards through the same instances the caller built.
        /// </summary>
        public static int ExecuteNonQuery(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(connectionStringName, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType, commandParameters);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Non-query on a caller-supplied connection. The count comes back directly, and the
        /// connection remains the caller's to close.
        /// </summary>
        public static int ExecuteNonQuery(DbConnection connection, Command command)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(connection, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, command);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Bare-text non-query on a caller-supplied connection; the arguments reach the helper in
        /// the same order they arrive.
        /// </summary>
        public static int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(connection, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Parameterised non-query on a caller-supplied connection. On failure, the connection,
        /// text, type and parameter array all go to the exception.
        /// </summary>
        public static int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(connection, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType, commandParameters);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Runs inside the caller's transaction, and this method neither commits nor rolls back.
        /// After a TelnotraDataException, the caller decides what to do with the transaction, and
        /// it can still reach it through its own reference.
        /// </summary>
        public static int ExecuteNonQuery(DbTransaction transaction, Command command)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(transaction, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Bare-text non-query within a transaction; the transaction is forwarded, and only its
        /// connection is recorded on failure.
        /// </summary>
        public static int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(transaction, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Parameterised non-query within a transaction, with the same positional rule: the timeout
        /// comes before any DbParameter arguments.
        /// </summary>
        public static int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(transaction, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType, commandParameters);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Non-query through a wrapper. The wrapper object is forwarded unchanged and becomes part
        /// of the failure record.
        /// </summary>
        public static int ExecuteNonQuery(ISqlWrapper wrapper, Command command)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(wrapper, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Bare-text non-query through a wrapper; the timeout is forwarded but not recorded on
        /// failure.
        /// </summary>
        public static int ExecuteNonQuery(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(wrapper, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType);
            }
            return rowsAffected;
        }

        /// <summary>
        /// Parameterised non-query through a wrapper; the parameter array is both forwarded and
        /// recorded on failure.
        /// </summary>
        public static int ExecuteNonQuery(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            int rowsAffected;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                rowsAffected = _Helper.ExecuteNonQuery(wrapper, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType, commandParameters);
            }
            return rowsAffected;
        }

        /// <summary>
        /// The reader is returned without being read, closed or disposed, so the caller owns it
        /// from here and must dispose it once finished.
        /// </summary>
        public static DbDataReader ExecuteReader(string connectionStringName, Command command)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(connectionStringName, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Typed-reader form. The helper receives the Type and produces the result, which is typed
        /// only as object here. This method does no cast or check, so the caller must cast to the
        /// type it asked for. This form exists only with a Command, once for each of the four
        /// connection sources.
        /// </summary>
        public static object ExecuteReader(string connectionStringName, Command command, Type type)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteReader(connectionStringName, command, type);
            }
            catch (Exception exception)
            {
                // The Type argument is not part of the failure record. The exception is built
                // exactly as in the untyped Command overload.
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
            return result;
        }

        /// <summary>
        /// Text form of the reader by connection name; like the Command form, it hands back a
        /// reader the caller still has to read and dispose.
        /// </summary>
        public static DbDataReader ExecuteReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(connectionStringName, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType);
            }
            return dbDataReader;
        }

        /// <summary>
        /// On success, the caller holds both the returned reader and the same DbParameter instances
        /// it passed in.
        /// </summary>
        public static DbDataReader ExecuteReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(connectionStringName, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType, commandParameters);
            }
            return dbDataReader;
        }

        /// <summary>
        /// The reader depends on the caller's connection, so the connection has to stay open while
        /// the reader is in use. This method does not tie the two lifetimes together.
        /// </summary>
        public static DbDataReader ExecuteReader(DbConnection connection, Command command)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(connection, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, command);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Typed form on a caller-supplied connection. The Type goes to the helper, and the result
        /// comes back as an uncast object.
        /// </summary>
        public static object ExecuteReader(DbConnection connection, Command command, Type type)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteReader(connection, command, type);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text reader on a caller-supplied connection; neither the reader nor the connection
        /// is closed here.
        /// </summary>
        public static DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(connection, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Parameterised reader on a caller-supplied connection. The parameters reach the helper as
        /// the same instances the caller holds.
        /// </summary>
        public static DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(connection, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType, commandParameters);
            }
            return dbDataReader;
        }

        /// <summary>
        /// The reader is returned while the caller's transaction is still open. Committing or
        /// rolling back is left to the caller, after it has finished with the reader.
        /// </summary>
        public static DbDataReader ExecuteReader(DbTransaction transaction, Command command)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(transaction, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Typed form within a transaction. The result is returned as object, and only the
        /// transaction's connection is recorded on failure.
        /// </summary>
        public static object ExecuteReader(DbTransaction transaction, Command command, Type type)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteReader(transaction, command, type);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text reader within a transaction; the transaction itself is forwarded so that the
        /// helper can run the text inside it.
        /// </summary>
        public static DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(transaction, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Parameterised reader within a transaction, with the timeout placed before the
        /// DbParameter arguments.
        /// </summary>
        public static DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(transaction, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType, commandParameters);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Reader through a wrapper. The wrapper is forwarded as it is, and the reader is returned
        /// unread.
        /// </summary>
        public static DbDataReader ExecuteReader(ISqlWrapper wrapper, Command command)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(wrapper, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Typed form through a wrapper; as in the other typed forms, the result is an uncast
        /// object and the Type is not recorded on failure.
        /// </summary>
        public static object ExecuteReader(ISqlWrapper wrapper, Command command, Type type)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteReader(wrapper, command, type);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text reader through a wrapper; the failure record holds the wrapper, text and
        /// command type.
        /// </summary>
        public static DbDataReader ExecuteReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(wrapper, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Parameterised reader through a wrapper; the failure record additionally holds the
        /// parameter array.
        /// </summary>
        public static DbDataReader ExecuteReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DbDataReader dbDataReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                dbDataReader = _Helper.ExecuteReader(wrapper, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType, commandParameters);
            }
            return dbDataReader;
        }

        /// <summary>
        /// Returns the single value the helper produces, as object. No conversion is attempted, so
        /// null or DBNull.Value, if the helper returns either, reaches the caller as it is. The
        /// caller should test for both before casting.
        /// </summary>
        public static object ExecuteScalar(string connectionStringName, Command command)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(connectionStringName, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text scalar by connection string name; the value is returned uncast, like every
        /// ExecuteScalar overload here.
        /// </summary>
        public static object ExecuteScalar(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(connectionStringName, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType);
            }
            return result;
        }

        /// <summary>
        /// Parameterised scalar by connection string name. Output parameters, if any, are read back
        /// from the caller's own DbParameter instances.
        /// </summary>
        public static object ExecuteScalar(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(connectionStringName, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType, commandParameters);
            }
            return result;
        }

        /// <summary>
        /// Scalar on a caller-supplied connection; the connection is neither opened nor closed by
        /// this method.
        /// </summary>
        public static object ExecuteScalar(DbConnection connection, Command command)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(connection, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text scalar on a caller-supplied connection, forwarding the timeout unchanged.
        /// </summary>
        public static object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(connection, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType);
            }
            return result;
        }

        /// <summary>
        /// Parameterised scalar on a caller-supplied connection; the parameter array is both
        /// forwarded and recorded on failure.
        /// </summary>
        public static object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(connection, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType, commandParameters);
            }
            return result;
        }

        /// <summary>
        /// Scalar inside the caller's transaction. This method neither commits nor rolls back,
        /// whether the call succeeds or fails.
        /// </summary>
        public static object ExecuteScalar(DbTransaction transaction, Command command)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(transaction, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text scalar within a transaction; only the transaction's connection appears in the
        /// failure record.
        /// </summary>
        public static object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(transaction, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType);
            }
            return result;
        }

        /// <summary>
        /// Parameterised scalar within a transaction, reached positionally only when a timeout
        /// precedes the parameters.
        /// </summary>
        public static object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(transaction, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType, commandParameters);
            }
            return result;
        }

        /// <summary>
        /// Scalar through a wrapper; the wrapper is forwarded and recorded without being inspected.
        /// </summary>
        public static object ExecuteScalar(ISqlWrapper wrapper, Command command)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(wrapper, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
            return result;
        }

        /// <summary>
        /// Bare-text scalar through a wrapper; the timeout is forwarded but not recorded on
        /// failure.
        /// </summary>
        public static object ExecuteScalar(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(wrapper, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType);
            }
            return result;
        }

        /// <summary>
        /// Parameterised scalar through a wrapper; the parameter array is recorded with the wrapper
        /// on failure.
        /// </summary>
        public static object ExecuteScalar(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            object result;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                result = _Helper.ExecuteScalar(wrapper, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType, commandParameters);
            }
            return result;
        }

        /// <summary>
        /// Returns the helper's XmlReader without reading or closing it. As with ExecuteReader, the
        /// caller is responsible for disposing it.
        /// </summary>
        public static XmlReader ExecuteXmlReader(string connectionStringName, Command command)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(connectionStringName, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
            return xmlReader;
        }

        /// <summary>
        /// Bare-text XML query by connection string name. commandType and commandText reach the
        /// helper in the order given.
        /// </summary>
        public static XmlReader ExecuteXmlReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(connectionStringName, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType);
            }
            return xmlReader;
        }

        /// <summary>
        /// Parameterised XML query by connection string name, with the timeout required before any
        /// DbParameter arguments.
        /// </summary>
        public static XmlReader ExecuteXmlReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(connectionStringName, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType, commandParameters);
            }
            return xmlReader;
        }

        /// <summary>
        /// XML reader on a caller-supplied connection. The connection has to stay usable while the
        /// XmlReader is consumed, and this method does not manage that.
        /// </summary>
        public static XmlReader ExecuteXmlReader(DbConnection connection, Command command)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(connection, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, command);
            }
            return xmlReader;
        }

        /// <summary>
        /// Bare-text XML query on a caller-supplied connection; the reader is returned unread.
        /// </summary>
        public static XmlReader ExecuteXmlReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(connection, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType);
            }
            return xmlReader;
        }

        /// <summary>
        /// Parameterised XML query on a caller-supplied connection; the parameters are recorded on
        /// failure.
        /// </summary>
        public static XmlReader ExecuteXmlReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(connection, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType, commandParameters);
            }
            return xmlReader;
        }

        /// <summary>
        /// XML reader inside the caller's transaction. The transaction is left open for the caller
        /// to finish.
        /// </summary>
        public static XmlReader ExecuteXmlReader(DbTransaction transaction, Command command)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(transaction, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
            return xmlReader;
        }

        /// <summary>
        /// Bare-text XML query within a transaction; the failure record uses the transaction's
        /// connection.
        /// </summary>
        public static XmlReader ExecuteXmlReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(transaction, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType);
            }
            return xmlReader;
        }

        /// <summary>
        /// Parameterised XML query within a transaction, with the same positional order of timeout
        /// and then parameters.
        /// </summary>
        public static XmlReader ExecuteXmlReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(transaction, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType, commandParameters);
            }
            return xmlReader;
        }

        /// <summary>
        /// XML reader through a wrapper; the wrapper is forwarded and recorded without being
        /// inspected.
        /// </summary>
        public static XmlReader ExecuteXmlReader(ISqlWrapper wrapper, Command command)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(wrapper, command);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
            return xmlReader;
        }

        /// <summary>
        /// Bare-text XML query through a wrapper; the timeout is forwarded but not recorded.
        /// </summary>
        public static XmlReader ExecuteXmlReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(wrapper, commandType, commandText, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType);
            }
            return xmlReader;
        }

        /// <summary>
        /// Parameterised XML query through a wrapper; the parameter array is forwarded and recorded
        /// on failure.
        /// </summary>
        public static XmlReader ExecuteXmlReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            XmlReader xmlReader;
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                xmlReader = _Helper.ExecuteXmlReader(wrapper, commandType, commandText, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType, commandParameters);
            }
            return xmlReader;
        }

        /// <summary>
        /// Fills a DataSet the caller already owns instead of returning a new one, so nothing is
        /// returned. dataSet and tableNames go to the helper unchanged, and how the names map to
        /// result sets is up to the helper.
        /// </summary>
        public static void FillDataset(string connectionStringName, Command command, DataSet dataSet, string[] tableNames)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(connectionStringName, command, dataSet, tableNames);
            }
            catch (Exception exception)
            {
                // Neither dataSet nor tableNames goes to the exception. After a failure, the
                // caller has to inspect dataSet itself to see what, if anything, was loaded.
                throw new TelnotraDataException(exception, connectionStringName, command);
            }
        }

        /// <summary>
        /// In the text forms, dataSet and tableNames come before commandTimeout so that the timeout
        /// can stay optional. A call such as FillDataset("Main", CommandType.Text, sql, ds, new[] {
        /// "Orders" }) therefore runs with a timeout of 0.
        /// </summary>
        public static void FillDataset(string connectionStringName, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(connectionStringName, commandType, commandText, dataSet, tableNames, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType);
            }
        }

        /// <summary>
        /// As in the other params forms, parameters can follow only an explicit timeout, as in
        /// FillDataset("Main", CommandType.StoredProcedure, "LoadAll", ds, names, 60, p1). Omitting
        /// the 60 makes p1 an argument for an int parameter, which does not compile.
        /// </summary>
        public static void FillDataset(string connectionStringName, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(connectionStringName, commandType, commandText, dataSet, tableNames, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connectionStringName, commandText, commandType, commandParameters);
            }
        }

        /// <summary>
        /// Fill on a caller-supplied connection; the same DataSet can be passed to several calls,
        /// since this method only forwards it.
        /// </summary>
        public static void FillDataset(DbConnection connection, Command command, DataSet dataSet, string[] tableNames)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(connection, command, dataSet, tableNames);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, command);
            }
        }

        /// <summary>
        /// Bare-text fill on a caller-supplied connection, with the same argument order: dataSet
        /// and tableNames before the timeout.
        /// </summary>
        public static void FillDataset(DbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(connection, commandType, commandText, dataSet, tableNames, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType);
            }
        }

        /// <summary>
        /// Parameterised fill on a caller-supplied connection; the failure record holds the
        /// parameters but not the DataSet.
        /// </summary>
        public static void FillDataset(DbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(connection, commandType, commandText, dataSet, tableNames, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, connection, commandText, commandType, commandParameters);
            }
        }

        /// <summary>
        /// Fill inside the caller's transaction. The DataSet is populated within that transaction,
        /// and committing is left to the caller.
        /// </summary>
        public static void FillDataset(DbTransaction transaction, Command command, DataSet dataSet, string[] tableNames)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(transaction, command, dataSet, tableNames);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, command);
            }
        }

        /// <summary>
        /// Bare-text fill within a transaction; the transaction's connection is recorded on
        /// failure.
        /// </summary>
        public static void FillDataset(DbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(transaction, commandType, commandText, dataSet, tableNames, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType);
            }
        }

        /// <summary>
        /// Parameterised fill within a transaction, with the timeout placed before the DbParameter
        /// arguments.
        /// </summary>
        public static void FillDataset(DbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(transaction, commandType, commandText, dataSet, tableNames, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, transaction.Connection, commandText, commandType, commandParameters);
            }
        }

        /// <summary>
        /// Fill through a wrapper; the wrapper is forwarded and recorded without being inspected.
        /// </summary>
        public static void FillDataset(ISqlWrapper wrapper, Command command, DataSet dataSet, string[] tableNames)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(wrapper, command, dataSet, tableNames);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, command);
            }
        }

        /// <summary>
        /// Bare-text fill through a wrapper; the timeout is forwarded but not recorded.
        /// </summary>
        public static void FillDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(wrapper, commandType, commandText, dataSet, tableNames, commandTimeout);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType);
            }
        }

        /// <summary>
        /// Parameterised fill through a wrapper; the parameter array is forwarded and recorded on
        /// failure.
        /// </summary>
        public static void FillDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            try
            {
                if (_Helper == null)
                {
                    GetCurrentHelper();
                }
                _Helper.FillDataset(wrapper, commandType, commandText, dataSet, tableNames, commandTimeout, commandParameters);
            }
            catch (Exception exception)
            {
                throw new TelnotraDataException(exception, wrapper, commandText, commandType, commandParameters);
            }
        }

        /// <summary>
        /// Being public, this can be called directly to create the helper before the first query.
        /// Called that way, a missing provider surfaces as the bare ApplicationException, because
        /// no wrapping try surrounds it. It returns the shared instance that all forwarding methods
        /// use.
        /// </summary>
        public static ISqlHelper GetCurrentHelper()
        {
            // The first check, made without the lock, keeps the common case (helper already built)
            // free of any locking.
            if (_Helper == null)
            {
                // Threads that all saw null at the outer check queue here, and only one at a time
                // enters the block.
                lock (_SyncRoot)
                {
                    // Second check inside the lock. Suppose threads A and B both pass the outer
                    // check. A takes the lock, creates the helper and leaves. B then enters, sees
                    // a non-null _Helper and skips creation, so only one instance ever exists.
                    if (_Helper == null)
                    {
                        // If CreateHelper throws, the assignment never happens, _Helper stays
                        // null, and the lock statement still releases the lock. The next call then
                        // tries the factory again.
                        _Helper = SqlProviderFactory.CreateHelper();
                        // A null result is stored first and then rejected, so _Helper is left null
                        // and later calls retry creation instead of reusing a failed result.
                        if (_Helper == null)
                        {
                            // This exception is raised inside the caller's try block. The Execute
                            // and Fill wrappers therefore pass it on wrapped in
                            // TelnotraDataException along with the query details, not as a bare
                            // ApplicationException.
                            throw new ApplicationException(Telnotra.Data.Properties.Resources.ProviderNotDefined);
                        }
                    }
                }
            }
            // Every path that reaches this line has a non-null _Helper: either it was already set,
            // or it was just created and checked.
            return _Helper;
        }

        /// <summary>
        /// Pushes DataSet changes for tableName back through the three supplied commands. Unlike
        /// every other method here, exceptions from the helper reach the caller as thrown, without
        /// TelnotraDataException or query details.
        /// </summary>
        public static void UpdateDataset(DbCommand insertCommand, DbCommand deleteCommand, DbCommand updateCommand, DataSet dataSet, string tableName)
        {
            // Here a missing provider reaches the caller as the bare ApplicationException from
            // GetCurrentHelper, because no try block surrounds this call.
            if (_Helper == null)
            {
                GetCurrentHelper();
            }
            // The three commands are forwarded in the order received: insert, delete, update. All
            // three share the DbCommand type, so a call site that swaps two of them still compiles
            // while handing the helper the wrong statement.
            _Helper.UpdateDataset(insertCommand, deleteCommand, updateCommand, dataSet, tableName);
        }
    }
}
