using System.Data;

namespace Telnotra.Entities
{
    /// <summary>
    /// A list of entities that fills itself from every row of a reader.
    /// </summary>
    public interface IEntityList
    {
        void Extract(IDataReader reader);
    }
}
