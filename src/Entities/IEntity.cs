using System.Data;

namespace Telnotra.Entities
{
    /// <summary>
    /// An entity that fills itself from the current row of a reader.
    /// </summary>
    public interface IEntity
    {
        void Extract(IDataReader reader);
    }
}
