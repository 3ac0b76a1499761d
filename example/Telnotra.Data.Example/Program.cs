/*
 * Inserts four value-list rows under one key in a single transaction, prints them back through two
 * DAValoresCampo queries, and then deletes every row with that key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;

namespace Telnotra.Data.Example
{
    /// <summary>
    /// Writes a few value-list rows for one key, prints them through DAValoresCampo, and removes them.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Every inserted row carries this key, and the final DELETE removes rows by it. Rows
        /// already stored under the same key are therefore removed as well.
        /// </summary>
        private const string Clave = "EJEMPLO";

        public static void Main()
        {
            // The four inserts share this wrapper and are committed together by the single Commit
            // call below.
            using (TransactionWrapper wrapper = new TransactionWrapper("Telnotra"))
            {
                Guardar(wrapper, "EJEMPLO_ESTADO", "A", "Activo");
                Guardar(wrapper, "EJEMPLO_ESTADO", "I", "Inactivo");
                Guardar(wrapper, "EJEMPLO_TIPO", "F", "Fijo");
                Guardar(wrapper, "EJEMPLO_TIPO", "M", "Móvil");
                wrapper.Commit();
            }

            // The try begins only after the commit. A failed insert throws before it, so the
            // cleanup DELETE does not run. Once the rows are committed, the DELETE runs even if
            // printing throws.
            try
            {
                Console.WriteLine("ObtenerColeccion(\"{0}\"):", Clave);
                // Each entry's key is printed as a heading, and its ValoresCampo is printed
                // beneath it one indent level deeper.
                foreach (KeyValuePair<string, ValoresCampo> campo in DAValoresCampo.ObtenerColeccion(Clave))
                {
                    Console.WriteLine("  {0}", campo.Key);
                    Imprimir(campo.Value, "    ");
                }

                Console.WriteLine("ObtenerValores(\"EJEMPLO_TIPO\"):");
                Imprimir(DAValoresCampo.ObtenerValores("EJEMPLO_TIPO"), "  ");
            }
            finally
            {
                // Runs on the named connection string rather than the wrapper, which has already
                // been disposed at this point.
                SqlHelper.ExecuteNonQuery("Telnotra", CommandType.Text, "DELETE FROM LISTA_VALORES WHERE CLAVE = @P_Clave", 0,
                    SqlProviderFactory.CreateParameter("P_Clave", Clave));
            }
        }

        /// <summary>
        /// Takes the caller's wrapper rather than a connection string, so the insert is part of the
        /// work that Main commits once.
        /// </summary>
        private static void Guardar(ISqlWrapper wrapper, string campo, string valor, string descripcion)
        {
            SqlHelper.ExecuteNonQuery(wrapper, CommandType.Text,
                "INSERT INTO LISTA_VALORES (CLAVE, TCAMPO, VALOR, DESCRIPCION) VALUES (@P_Clave, @P_Campo, @P_Valor, @P_Descripcion)", 0,
                SqlProviderFactory.CreateParameter("P_Clave", Clave), SqlProviderFactory.CreateParameter("P_Campo", campo),
                SqlProviderFactory.CreateParameter("P_Valor", valor), SqlProviderFactory.CreateParameter("P_Descripcion", descripcion));
        }

        /// <summary>
        /// Writes one line per pair as sangria, key, " = ", value. For example, key A, value Activo
        /// and a four-space sangria print "    A = Activo".
        /// </summary>
        private static void Imprimir(ValoresCampo valores, string sangria)
        {
            foreach (KeyValuePair<string, string> valor in valores)
            {
                Console.WriteLine("{0}{1} = {2}", sangria, valor.Key, valor.Value);
            }
        }
    }
}
