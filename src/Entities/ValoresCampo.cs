using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Telnotra.Entities
{
    /// <summary>
    /// Los valores de un campo: VALOR a DESCRIPCION, en el orden leído.
    /// </summary>
    public class ValoresCampo : Dictionary<string, string>, IEntityList
    {
        #region Constructores
        public ValoresCampo()
            : base()
        {
        }

        public ValoresCampo(DbDataReader reader)
            : this()
        {
            Extract(reader);
        }
        #endregion Constructores

        #region Métodos
        /// <summary>
        /// Lee todas las filas (VALOR, DESCRIPCION) del lector.
        /// </summary>
        public void Extract(IDataReader reader)
        {
            while (reader.Read())
            {
                this[Convert.ToString(reader["VALOR"])] = Convert.ToString(reader["DESCRIPCION"]);
            }
        }
        #endregion Métodos
    }
}
