/*
 * Declares one helper for running SQL through ADO.NET base types, laid out as a grid. Each
 * operation (dataset, non-query, reader, scalar, XML reader and dataset fill) is offered against
 * four sources: a connection string name, a DbConnection, a DbTransaction or an ISqlWrapper. Each
 * source comes in three shapes: a prepared Command, raw command text with an optional timeout, and
 * raw text with a timeout plus DbParameter values. UpdateDataset stands apart, taking prebuilt
 * DbCommand objects and no source at all.
 */
using System.Data;
using System.Data.Common;
using System.Xml;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;

namespace Telnotra.Data
{
    public interface ISqlHelper
    {
        /// <summary>
        /// The Command-based overloads have no commandTimeout parameter; only the text-based
        /// overloads let the caller pass one.
        /// </summary>
        DataSet ExecuteDataset(string connectionStringName, Command command);
        /// <summary>
        /// With commandTimeout omitted, a call such as ExecuteDataset(name, CommandType.Text, sql)
        /// binds here rather than to the next overload, because C# prefers a method that applies in
        /// normal form over one that matches only by expanding an empty params array.
        /// </summary>
        DataSet ExecuteDataset(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0);
        /// <summary>
        /// Because commandTimeout sits before the params array, positional parameters need an
        /// explicit timeout first: ExecuteDataset(name, type, sql, 30, p1, p2) fills the array with
        /// two values, while ExecuteDataset(name, type, sql, p1) does not compile, since p1 would
        /// land on the int.
        /// </summary>
        DataSet ExecuteDataset(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        DataSet ExecuteDataset(DbConnection connection, Command command);
        DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0);
        DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// A DbTransaction source also carries its connection in DbTransaction.Connection, which is
        /// the same property the wrappers' SetupTransaction reads to get theirs.
        /// </summary>
        DataSet ExecuteDataset(DbTransaction transaction, Command command);
        DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0);
        DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// An ISqlWrapper source bundles both a Connection and a Transaction; a ConnectionWrapper
        /// not built from a transaction reports a null Transaction, while a TransactionWrapper
        /// built from a connection or name has begun one.
        /// </summary>
        DataSet ExecuteDataset(ISqlWrapper wrapper, Command command);
        DataSet ExecuteDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0);
        DataSet ExecuteDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// Returns an int, the same type that DbCommand.ExecuteNonQuery uses for its affected-row
        /// count.
        /// </summary>
        int ExecuteNonQuery(string connectionStringName, Command command);
        int ExecuteNonQuery(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0);
        int ExecuteNonQuery(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        int ExecuteNonQuery(DbConnection connection, Command command);
        int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0);
        int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        int ExecuteNonQuery(DbTransaction transaction, Command command);
        int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0);
        int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        int ExecuteNonQuery(ISqlWrapper wrapper, Command command);
        int ExecuteNonQuery(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0);
        int ExecuteNonQuery(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// DbDataReader is IDisposable, so the caller receiving one must dispose it; with a
        /// connection string name as source, the caller holds no other handle to whatever
        /// connection backs the reader.
        /// </summary>
        DbDataReader ExecuteReader(string connectionStringName, Command command);
        /// <summary>
        /// This overload and its three siblings take a System.Type and return object instead of
        /// DbDataReader, so callers must cast the result; only the Command-based shape has this
        /// variant.
        /// </summary>
        object ExecuteReader(string connectionStringName, Command command, System.Type type);
        DbDataReader ExecuteReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0);
        DbDataReader ExecuteReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        DbDataReader ExecuteReader(DbConnection connection, Command command);
        object ExecuteReader(DbConnection connection, Command command, System.Type type);
        DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0);
        DbDataReader ExecuteReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        DbDataReader ExecuteReader(DbTransaction transaction, Command command);
        object ExecuteReader(DbTransaction transaction, Command command, System.Type type);
        DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0);
        DbDataReader ExecuteReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        DbDataReader ExecuteReader(ISqlWrapper wrapper, Command command);
        object ExecuteReader(ISqlWrapper wrapper, Command command, System.Type type);
        DbDataReader ExecuteReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0);
        DbDataReader ExecuteReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// Returns object, as DbCommand.ExecuteScalar does, so callers receive a boxed or null
        /// value and must cast it themselves.
        /// </summary>
        object ExecuteScalar(string connectionStringName, Command command);
        object ExecuteScalar(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0);
        object ExecuteScalar(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        object ExecuteScalar(DbConnection connection, Command command);
        object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0);
        object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        object ExecuteScalar(DbTransaction transaction, Command command);
        object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0);
        object ExecuteScalar(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        object ExecuteScalar(ISqlWrapper wrapper, Command command);
        object ExecuteScalar(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0);
        object ExecuteScalar(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// XmlReader is IDisposable as well, and each of the twelve overloads hands it to the
        /// caller to dispose.
        /// </summary>
        XmlReader ExecuteXmlReader(string connectionStringName, Command command);
        XmlReader ExecuteXmlReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0);
        XmlReader ExecuteXmlReader(string connectionStringName, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        XmlReader ExecuteXmlReader(DbConnection connection, Command command);
        XmlReader ExecuteXmlReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0);
        XmlReader ExecuteXmlReader(DbConnection connection, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        XmlReader ExecuteXmlReader(DbTransaction transaction, Command command);
        XmlReader ExecuteXmlReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0);
        XmlReader ExecuteXmlReader(DbTransaction transaction, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        XmlReader ExecuteXmlReader(ISqlWrapper wrapper, Command command);
        XmlReader ExecuteXmlReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0);
        XmlReader ExecuteXmlReader(ISqlWrapper wrapper, CommandType commandType, string commandText, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// FillDataset returns nothing and writes into the caller's DataSet; tableNames is a plain
        /// array rather than params, so even one table needs new[] { "Name" }.
        /// </summary>
        void FillDataset(string connectionStringName, Command command, DataSet dataSet, string[] tableNames);
        /// <summary>
        /// In the text-based fill overloads dataSet and tableNames come before commandTimeout,
        /// unlike the other operations where commandTimeout follows commandText directly, so
        /// argument lists cannot be moved between operations unchanged.
        /// </summary>
        void FillDataset(string connectionStringName, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0);
        /// <summary>
        /// Parameters again follow an explicit timeout: FillDataset(name, type, sql, ds, names, 0,
        /// p1) passes one parameter and writes the default timeout out.
        /// </summary>
        void FillDataset(string connectionStringName, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters);
        void FillDataset(DbConnection connection, Command command, DataSet dataSet, string[] tableNames);
        void FillDataset(DbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0);
        void FillDataset(DbConnection connection, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters);
        void FillDataset(DbTransaction transaction, Command command, DataSet dataSet, string[] tableNames);
        void FillDataset(DbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0);
        void FillDataset(DbTransaction transaction, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters);
        void FillDataset(ISqlWrapper wrapper, Command command, DataSet dataSet, string[] tableNames);
        void FillDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0);
        void FillDataset(ISqlWrapper wrapper, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, int commandTimeout = 0, params DbParameter[] commandParameters);
        /// <summary>
        /// The only member with no connection source and no return value; it takes DbCommand rather
        /// than Command, in the order insert, delete, update, so swapping deleteCommand and
        /// updateCommand still compiles.
        /// </summary>
        void UpdateDataset(DbCommand insertCommand, DbCommand deleteCommand, DbCommand updateCommand, DataSet dataSet, string tableName);
    }
}
