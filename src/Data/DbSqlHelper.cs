/*
 * Runs SQL through ADO.NET's provider-neutral types, and every public overload except
 * UpdateDataset ends in one of two private Run methods. Command overloads unpack Type, Sql,
 * Timeout and GetParams() into the params form, and the forms without parameters pass a null array
 * that Run skips. Run builds a DbCommand on the chosen connection, sets its transaction, type,
 * text, timeout and parameters, and then calls a delegate that picks ExecuteNonQuery,
 * ExecuteReader, ExecuteScalar or an adapter fill. DataSet, typed-entity and XML results are
 * layered on those calls, and the helpers that consume a reader dispose it before returning.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml;
using Telnotra.Data.Commands;
using Telnotra.Data.Properties;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;

namespace Telnotra.Data
{
    /// <summary>
    /// ISqlHelper written against DbConnection and DbCommand. The connection string name forms take
    /// a connection from SqlProviderFactory and free it when done; the transaction forms run on the
    /// transaction's connection; the wrapper forms on the wrapper's connection and transaction. The
    /// Command forms hand the command's own parameters to the database, so output values come back
    /// in them.
    /// </summary>
    public class DbSqlHelper : ISqlHelper
    {
        #region ExecuteDataset
        /// <summary>
        /// Each Command overload in this class has this shape: unpack the command and call the
        /// params overload for the same target.
        /// </summary>
        public DataSet ExecuteDataset(string connectionStringName, Command command)
        {
            return (ExecuteDataset(connectionStringName, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public DataSet ExecuteDataset(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            // The explicit null reaches the params overload as a null array, not as an array
            // holding null, so Run adds no parameters.
            return (ExecuteDataset(connectionStringName, commandType, commandText, commandTimeout, null));
        }

        public DataSet ExecuteDataset(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // A fresh DataSet is created per call. Passing null table names leaves the result sets
            // named Table, Table1 and so on.
            DataSet dataSet = new DataSet();
            // The connection string form of FillDataset creates and frees its own connection, so
            // the DataSet returned carries data but no live connection.
            FillDataset(connectionStringName, commandType, commandText, dataSet, null, commandTimeout, commandParameters);
            return (dataSet);
        }

        public DataSet ExecuteDataset(DbConnection connection, Command command)
        {
            return (ExecuteDataset(connection, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteDataset(connection, commandType, commandText, commandTimeout, null));
        }

        public DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet = new DataSet();
            // Runs on the caller's connection, which this method neither creates nor frees.
            FillDataset(connection, commandType, commandText, dataSet, null, commandTimeout, commandParameters);
            return (dataSet);
        }

        public DataSet ExecuteDataset(DbTransaction transaction, Command command)
        {
            return (ExecuteDataset(transaction, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteDataset(transaction, commandType, commandText, commandTimeout, null));
        }

        public DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet = new DataSet();
            // The select command is bound to the transaction, so the fill sees changes made
            // earlier in that same transaction.
            FillDataset(transaction, commandType, commandText, dataSet, null, commandTimeout, commandParameters);
            return (dataSet);
        }

        public DataSet ExecuteDataset(ISqlWrapper wrapper, Command command)
        {
            return (ExecuteDataset(wrapper, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public DataSet ExecuteDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteDataset(wrapper, commandType, commandText, commandTimeout, null));
        }

        public DataSet ExecuteDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            DataSet dataSet = new DataSet();
            // Uses the wrapper's Connection and Transaction as they stand at the moment of the
            // call.
            FillDataset(wrapper, commandType, commandText, dataSet, null, commandTimeout, commandParameters);
            return (dataSet);
        }
        #endregion

        #region ExecuteNonQuery
        public int ExecuteNonQuery(string connectionStringName, Command command)
        {
            return (ExecuteNonQuery(connectionStringName, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public int ExecuteNonQuery(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteNonQuery(connectionStringName, commandType, commandText, commandTimeout, null));
        }

        public int ExecuteNonQuery(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // The delegate returns the provider's affected-row count, which Run passes back
            // unchanged as its generic result. The connection is freed after the count is read.
            return (Run(connectionStringName, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteNonQuery()));
        }

        public int ExecuteNonQuery(DbConnection connection, Command command)
        {
            return (ExecuteNonQuery(connection, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteNonQuery(connection, commandType, commandText, commandTimeout, null));
        }

        public int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // A null transaction leaves the command outside any transaction on this connection.
            return (Run(connection, null, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteNonQuery()));
        }

        public int ExecuteNonQuery(DbTransaction transaction, Command command)
        {
            return (ExecuteNonQuery(transaction, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteNonQuery(transaction, commandType, commandText, commandTimeout, null));
        }

        public int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // The transaction supplies the connection, so the command and the transaction always
            // refer to the same connection.
            return (Run(transaction.Connection, transaction, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteNonQuery()));
        }

        public int ExecuteNonQuery(ISqlWrapper wrapper, Command command)
        {
            return (ExecuteNonQuery(wrapper, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public int ExecuteNonQuery(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteNonQuery(wrapper, commandType, commandText, commandTimeout, null));
        }

        public int ExecuteNonQuery(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // Whatever Transaction the wrapper exposes, null included, is assigned to the command
            // unchanged.
            return (Run(wrapper.Connection, wrapper.Transaction, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteNonQuery()));
        }
        #endregion

        #region ExecuteReader
        /// <summary>
        /// The reader closes the connection that it was given when it is closed.
        /// </summary>
        public DbDataReader ExecuteReader(string connectionStringName, Command command)
        {
            // Leads to the connection string reader below, so the reader returned owns a
            // connection that closes with it.
            return (ExecuteReader(connectionStringName, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        /// <summary>
        /// An IEntityList type gets every row, an IEntity type the first row (null when there is
        /// none); the reader is closed before this returns.
        /// </summary>
        public object ExecuteReader(string connectionStringName, Command command, Type type)
        {
            // Extract disposes the reader. Because this reader was opened with CloseConnection,
            // that also closes the connection created for it.
            return (Extract(ExecuteReader(connectionStringName, command), type));
        }

        public DbDataReader ExecuteReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteReader(connectionStringName, commandType, commandText, commandTimeout, null));
        }

        /// <summary>
        /// This form cannot use the connection string Run, whose finally would free the connection
        /// while the returned reader still needs it.
        /// </summary>
        public DbDataReader ExecuteReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // From here until the reader exists, this method alone is responsible for the
            // connection.
            DbConnection connection = SqlProviderFactory.CreateConnection(connectionStringName);

            try
            {
                // CloseConnection makes closing the reader close this connection, so cleanup
                // passes to whoever closes the reader.
                return (Run(connection, null, commandType, commandText, commandTimeout, commandParameters,
                    command => command.ExecuteReader(CommandBehavior.CloseConnection)));
            }
            catch
            {
                // Only a failure reaches this point. The connection is freed here because no
                // reader exists to close it, and the bare throw keeps the original exception and
                // stack trace.
                SqlProviderFactory.FreeConnection(connection, true);
                throw;
            }
        }

        public DbDataReader ExecuteReader(DbConnection connection, Command command)
        {
            return (ExecuteReader(connection, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteReader(DbConnection connection, Command command, Type type)
        {
            // The caller's connection stays open after Extract disposes the reader.
            return (Extract(ExecuteReader(connection, command), type));
        }

        public DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteReader(connection, commandType, commandText, commandTimeout, null));
        }

        public DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // There is no CloseConnection here, so closing the reader leaves the caller's
            // connection open.
            return (Run(connection, null, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteReader()));
        }

        public DbDataReader ExecuteReader(DbTransaction transaction, Command command)
        {
            return (ExecuteReader(transaction, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteReader(DbTransaction transaction, Command command, Type type)
        {
            return (Extract(ExecuteReader(transaction, command), type));
        }

        public DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteReader(transaction, commandType, commandText, commandTimeout, null));
        }

        public DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // As with the connection form, closing this reader does not close the transaction's
            // connection.
            return (Run(transaction.Connection, transaction, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteReader()));
        }

        public DbDataReader ExecuteReader(ISqlWrapper wrapper, Command command)
        {
            return (ExecuteReader(wrapper, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteReader(ISqlWrapper wrapper, Command command, Type type)
        {
            return (Extract(ExecuteReader(wrapper, command), type));
        }

        public DbDataReader ExecuteReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteReader(wrapper, commandType, commandText, commandTimeout, null));
        }

        public DbDataReader ExecuteReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // The wrapper keeps ownership of its connection, and closing this reader does not
            // close it.
            return (Run(wrapper.Connection, wrapper.Transaction, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteReader()));
        }
        #endregion

        #region ExecuteScalar
        public object ExecuteScalar(string connectionStringName, Command command)
        {
            return (ExecuteScalar(connectionStringName, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteScalar(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteScalar(connectionStringName, commandType, commandText, commandTimeout, null));
        }

        public object ExecuteScalar(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // ExecuteScalar yields the first column of the first row: null when there are no rows,
            // and DBNull.Value for a database null. The connection is freed after the value is
            // read.
            return (Run(connectionStringName, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteScalar()));
        }

        public object ExecuteScalar(DbConnection connection, Command command)
        {
            return (ExecuteScalar(connection, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteScalar(connection, commandType, commandText, commandTimeout, null));
        }

        public object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            return (Run(connection, null, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteScalar()));
        }

        public object ExecuteScalar(DbTransaction transaction, Command command)
        {
            return (ExecuteScalar(transaction, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteScalar(transaction, commandType, commandText, commandTimeout, null));
        }

        public object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            return (Run(transaction.Connection, transaction, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteScalar()));
        }

        public object ExecuteScalar(ISqlWrapper wrapper, Command command)
        {
            return (ExecuteScalar(wrapper, command.Type, command.Sql, command.Timeout, command.GetParams()));
        }

        public object ExecuteScalar(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ExecuteScalar(wrapper, commandType, commandText, commandTimeout, null));
        }

        public object ExecuteScalar(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // Like the other wrapper forms, this runs inside the wrapper's transaction when it has
            // one.
            return (Run(wrapper.Connection, wrapper.Transaction, commandType, commandText, commandTimeout, commandParameters, command => command.ExecuteScalar()));
        }
        #endregion

        #region ExecuteXmlReader
        /// <summary>
        /// The XmlReader reads the text of the first column of every row, joined; fragments are
        /// allowed.
        /// </summary>
        public XmlReader ExecuteXmlReader(string connectionStringName, Command command)
        {
            // ReadXml reads the whole result and disposes the reader before returning. With this
            // form, the connection is therefore already closed when the XmlReader comes back.
            return (ReadXml(ExecuteReader(connectionStringName, command)));
        }

        public XmlReader ExecuteXmlReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ReadXml(ExecuteReader(connectionStringName, commandType, commandText, commandTimeout)));
        }

        public XmlReader ExecuteXmlReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            return (ReadXml(ExecuteReader(connectionStringName, commandType, commandText, commandTimeout, commandParameters)));
        }

        public XmlReader ExecuteXmlReader(DbConnection connection, Command command)
        {
            // On a caller's connection, the connection remains open after ReadXml, since this
            // reader was not opened with CloseConnection.
            return (ReadXml(ExecuteReader(connection, command)));
        }

        public XmlReader ExecuteXmlReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ReadXml(ExecuteReader(connection, commandType, commandText, commandTimeout)));
        }

        public XmlReader ExecuteXmlReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            return (ReadXml(ExecuteReader(connection, commandType, commandText, commandTimeout, commandParameters)));
        }

        public XmlReader ExecuteXmlReader(DbTransaction transaction, Command command)
        {
            return (ReadXml(ExecuteReader(transaction, command)));
        }

        public XmlReader ExecuteXmlReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ReadXml(ExecuteReader(transaction, commandType, commandText, commandTimeout)));
        }

        public XmlReader ExecuteXmlReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // The reader runs inside the transaction, and ReadXml has finished with it before this
            // returns, so the transaction's connection is free for the next command.
            return (ReadXml(ExecuteReader(transaction, commandType, commandText, commandTimeout, commandParameters)));
        }

        public XmlReader ExecuteXmlReader(ISqlWrapper wrapper, Command command)
        {
            return (ReadXml(ExecuteReader(wrapper, command)));
        }

        public XmlReader ExecuteXmlReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0)
        {
            return (ReadXml(ExecuteReader(wrapper, commandType, commandText, commandTimeout)));
        }

        public XmlReader ExecuteXmlReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            return (ReadXml(ExecuteReader(wrapper, commandType, commandText, commandTimeout, commandParameters)));
        }
        #endregion

        #region FillDataset
        /// <summary>
        /// tableNames names the result tables in order; null keeps the adapter's names.
        /// </summary>
        public void FillDataset(string connectionStringName, Command command, DataSet dataSet, string[] tableNames)
        {
            // The Command's timeout and parameters travel with it, and tableNames passes through
            // unchanged to Fill.
            FillDataset(connectionStringName, command.Type, command.Sql, dataSet, tableNames, command.Timeout, command.GetParams());
        }

        public void FillDataset(string connectionStringName, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            FillDataset(connectionStringName, commandType, commandText, dataSet, tableNames, commandTimeout, null);
        }

        public void FillDataset(string connectionStringName, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // Fill's row count becomes Run's result and is discarded here. The connection is freed
            // once the fill ends or throws.
            Run(connectionStringName, commandType, commandText, commandTimeout, commandParameters, command => Fill(command, dataSet, tableNames));
        }

        public void FillDataset(DbConnection connection, Command command, DataSet dataSet, string[] tableNames)
        {
            FillDataset(connection, command.Type, command.Sql, dataSet, tableNames, command.Timeout, command.GetParams());
        }

        public void FillDataset(DbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            FillDataset(connection, commandType, commandText, dataSet, tableNames, commandTimeout, null);
        }

        public void FillDataset(DbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // The adapter runs the command on the caller's connection, and the caller keeps
            // ownership of that connection.
            Run(connection, null, commandType, commandText, commandTimeout, commandParameters, command => Fill(command, dataSet, tableNames));
        }

        public void FillDataset(DbTransaction transaction, Command command, DataSet dataSet, string[] tableNames)
        {
            FillDataset(transaction, command.Type, command.Sql, dataSet, tableNames, command.Timeout, command.GetParams());
        }

        public void FillDataset(DbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            FillDataset(transaction, commandType, commandText, dataSet, tableNames, commandTimeout, null);
        }

        public void FillDataset(DbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // The transaction is set on the select command before the adapter runs it, so the fill
            // takes part in that transaction.
            Run(transaction.Connection, transaction, commandType, commandText, commandTimeout, commandParameters, command => Fill(command, dataSet, tableNames));
        }

        public void FillDataset(ISqlWrapper wrapper, Command command, DataSet dataSet, string[] tableNames)
        {
            FillDataset(wrapper, command.Type, command.Sql, dataSet, tableNames, command.Timeout, command.GetParams());
        }

        public void FillDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0)
        {
            FillDataset(wrapper, commandType, commandText, dataSet, tableNames, commandTimeout, null);
        }

        public void FillDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters)
        {
            // Wrapper form: the fill uses the wrapper's connection and whatever transaction it
            // holds.
            Run(wrapper.Connection, wrapper.Transaction, commandType, commandText, commandTimeout, commandParameters, command => Fill(command, dataSet, tableNames));
        }
        #endregion

        #region UpdateDataset
        /// <summary>
        /// Writes the table's added, deleted and changed rows; a command may be null where the table
        /// has no row of its kind.
        /// </summary>
        public void UpdateDataset(DbCommand insertCommand, DbCommand deleteCommand, DbCommand updateCommand, DataSet dataSet, string tableName)
        {
            // The connection comes from the first non-null of insert, delete and update, in that
            // order. If all three are null, this dereference throws NullReferenceException.
            DbConnection connection = (insertCommand ?? deleteCommand ?? updateCommand).Connection;

            // The adapter is created from that connection's provider, so it matches the provider
            // of the commands.
            using (DbDataAdapter adapter = DbProviderFactories.GetFactory(connection).CreateDataAdapter())
            {
                adapter.InsertCommand = insertCommand;
                adapter.DeleteCommand = deleteCommand;
                adapter.UpdateCommand = updateCommand;
                // Update chooses a command per row by its RowState: Added rows use InsertCommand,
                // Deleted rows DeleteCommand and Modified rows UpdateCommand. Unchanged rows are
                // skipped.
                adapter.Update(dataSet, tableName);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs on a connection of the named connection string, freed when done.
        /// </summary>
        private static T Run<T>(string connectionStringName, CommandType commandType, string commandText, int commandTimeout,
            DbParameter[] commandParameters, Func<DbCommand, T> execute)
        {
            // CreateConnection supplies the connection, and the finally frees it whether execute
            // returns or throws. Nothing returned from here may depend on the connection
            // afterwards, which is why readers do not come through this path.
            DbConnection connection = SqlProviderFactory.CreateConnection(connectionStringName);

            try
            {
                return (Run(connection, null, commandType, commandText, commandTimeout, commandParameters, execute));
            }
            finally
            {
                SqlProviderFactory.FreeConnection(connection, true);
            }
        }

        /// <summary>
        /// A commandTimeout of 0 keeps the driver's default.
        /// </summary>
        private static T Run<T>(DbConnection connection, DbTransaction transaction, CommandType commandType, string commandText,
            int commandTimeout, DbParameter[] commandParameters, Func<DbCommand, T> execute)
        {
            // The command is created from the connection, so it is already tied to that connection
            // and its provider.
            DbCommand command = connection.CreateCommand();

            // Assigned even when null, which runs the command without a transaction.
            command.Transaction = transaction;
            command.CommandType = commandType;
            command.CommandText = commandText;
            // Zero or a negative value leaves the provider's default timeout, while 30 sets thirty
            // seconds. Assigning a negative value to CommandTimeout would throw, and this check
            // keeps such values away from it.
            if (commandTimeout > 0)
            {
                command.CommandTimeout = commandTimeout;
            }
            // Null means no parameters. AddRange attaches the caller's own parameter objects, so
            // output and return values are written back into them.
            if (commandParameters != null)
            {
                command.Parameters.AddRange(commandParameters);
            }

            // The delegate chooses the operation, and whatever it returns, from a row count to a
            // reader, comes back typed as T.
            return (execute(command));
        }

        private static int Fill(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            // The adapter is created from the provider of the command's connection, so it can
            // drive that command.
            using (DbDataAdapter adapter = DbProviderFactories.GetFactory(command.Connection).CreateDataAdapter())
            {
                adapter.SelectCommand = command;

                if (tableNames != null)
                {
                    // Result sets arrive named Table, Table1, Table2 and so on. With tableNames
                    // {"A", "B"}, the first set fills table A and the second fills table B, while
                    // a third would keep the name Table2.
                    for (int index = 0; index < tableNames.Length; index++)
                    {
                        if (string.IsNullOrEmpty(tableNames[index]))
                        {
                            // A null or empty name stops the call before the query runs, with a
                            // message formatted with the offending index.
                            throw new ArgumentException(string.Format(Resources.TableNameMissingInArray, index), "tableNames");
                        }
                        adapter.TableMappings.Add(index == 0 ? "Table" : "Table" + index, tableNames[index]);
                    }
                }

                // Returns the number of rows added or refreshed. DbDataAdapter.Fill opens a closed
                // connection for the duration and restores it afterwards, leaving an open
                // connection open.
                return (adapter.Fill(dataSet));
            }
        }

        /// <summary>
        /// Creates an instance of type through its public parameterless constructor and lets it
        /// read its own data from the reader.
        /// </summary>
        private static object Extract(DbDataReader reader, Type type)
        {
            // The using disposes the reader on every path, including exceptions. For readers
            // opened with CloseConnection, this also closes their connection.
            using (reader)
            {
                object result = Activator.CreateInstance(type);

                // A list receives the reader unread and does its own looping. Otherwise, Read
                // moves to the first row and only that row is extracted.
                if (result is IEntityList)
                {
                    ((IEntityList)result).Extract(reader);
                }
                else if (reader.Read())
                {
                    ((IEntity)result).Extract(reader);
                }
                else
                {
                    // With no rows, the new instance is dropped and null is returned. A type that
                    // is neither IEntityList nor IEntity fails at the IEntity cast only when a row
                    // exists; with no rows it also returns null.
                    result = null;
                }

                return (result);
            }
        }

        private static XmlReader ReadXml(DbDataReader reader)
        {
            // Concatenates column 0 of all rows. For example, rows "<a/>" and "<b/>" give
            // "<a/><b/>", two top-level elements, which the Fragment setting accepts.
            StringBuilder xml = new StringBuilder();

            using (reader)
            {
                while (reader.Read())
                {
                    // GetString throws on a database null or on a column whose value is not a
                    // string.
                    xml.Append(reader.GetString(0));
                }
            }

            // The text is fully buffered and the reader is already disposed, so the returned
            // XmlReader holds no database resources. No rows give an empty string and a reader
            // with no nodes.
            return (XmlReader.Create(new StringReader(xml.ToString()), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }));
        }
        #endregion
    }
}
