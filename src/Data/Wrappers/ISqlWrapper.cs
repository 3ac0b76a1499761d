/*
 * Common view of ConnectionWrapper and TransactionWrapper: session connection, its transaction or
 * null, and sort and comparison setters.
 */
using System.Data.Common;

namespace Telnotra.Data.Wrappers
{
    public interface ISqlWrapper
    {
        DbConnection Connection { get; }
        string ConnectionString { get; }
        string SecureConnectionString { get; }
        DbTransaction Transaction { get; }
        void SetComparisonOption(SqlComparisonOptions option);
        void SetSortOption(SqlSortOptions option);
    }
}
