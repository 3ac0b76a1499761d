/*
 * Yields the next long value of a sequence, read through a default, named, DbConnection or wrapper
 * source.
 */
using System.Data.Common;

namespace Telnotra.Data
{
    public interface ISequence
    {
        long GetNextValue();
        long GetNextValue(string connStringName);
        long GetNextValue(DbConnection connection);
        long GetNextValue(Wrappers.ISqlWrapper wrapper);
    }
}
