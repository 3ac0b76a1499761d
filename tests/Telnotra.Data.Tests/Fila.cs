using System.Data;
using Telnotra.Entities;

namespace Telnotra.Data.Tests
{
    /// <summary>
    /// A test entity: the first column of a row.
    /// </summary>
    public class Fila : IEntity
    {
        public string Nombre;

        public void Extract(IDataReader reader)
        {
            Nombre = reader.GetString(0);
        }
    }
}
