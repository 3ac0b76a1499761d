using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Telnotra.Entities
{
    /// <summary>
    /// Los valores de una clave agrupados por campo (TCAMPO).
    /// </summary>
    public class ValoresColeccion : Dictionary<string, ValoresCampo>, IEntityList
    {
        #region Constructores
        public ValoresColeccion()
            : base()
        {
        }

        public ValoresColeccion(DbDataReader reader)
            : this()
        {
            Extract(reader);
        }
        #endregion Constructores

        #region Métodos
        /// <summary>
        /// Cada fila (TCAMPO, VALOR, DESCRIPCION) va a los valores de su campo.
        /// </summary>
        public void Extract(IDataReader reader)
        {
            while (reader.Read())
            {
                string campo = Convert.ToString(reader["TCAMPO"]);
                ValoresCampo valores;

                if (!TryGetValue(campo, out valores))
                {
                    valores = new ValoresCampo();
                    Add(campo, valores);
                }

                valores[Convert.ToString(reader["VALOR"])] = Convert.ToString(reader["DESCRIPCION"]);
            }
        }
        #endregion Métodos
    }
}
