/*
 * Declares the factory surface for provider-specific objects (connections, helpers, parameters and
 * sequences), plus releasing connections and per-session sort and comparison settings chosen from
 * the enums below.
 */
using System.Data.Common;

namespace Telnotra.Data
{
    public interface ISqlProvider
    {
        DbConnection CreateConnection();
        DbConnection CreateConnection(string connStringName);
        ISqlHelper CreateHelper();
        DbParameter CreateParameter();
        DbParameter CreateParameter(string name);
        DbParameter CreateParameter(string name, object value);
        ISequence CreateSequence(string name);
        ISequence CreateSequence(string tableName, string fieldName);
        /// <summary>
        /// The wrappers call a factory FreeConnection of this shape, passing true for alsoDispose
        /// only for connections they created.
        /// </summary>
        void FreeConnection(DbConnection connection, bool alsoDispose);
        void SetComparisonOption(DbConnection connection, SqlComparisonOptions option);
        void SetSortOption(DbConnection connection, SqlSortOptions option);
    }

    public enum SqlComparisonOptions
    {
        BINARY,
        LINGUISTIC,
        ANSI
    }

    /// <summary>
    /// Not referenced by the wrappers, which track ownership with their own flags.
    /// </summary>
    public enum SqlConnectionOwnership
    {
        Internal,
        External
    }

    public enum SqlSortOptions
    {
        BINARY,
        BINARY_CI,
        BINARY_AI
    }
}
