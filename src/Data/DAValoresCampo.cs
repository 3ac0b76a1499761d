/*
 * Loads value lists from the data store. Each method fetches a named command from CommandsHelper,
 * sets its one parameter, and runs it through a ConnectionWrapper built from the configured
 * connection-string setting and the caller's optional connection. It then builds the result object
 * from the reader, which is disposed before the wrapper.
 */
using System.Data.Common;
using Telnotra.Configuration;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;

namespace Telnotra.Data
{
    /// <summary>
    /// Data access class for field value lists.
    /// </summary>
    public class DAValoresCampo
    {
        #region Métodos
        #region Privados o Protegidos
        private static string ConnectionStringName
        {
            // Read from the configuration section on every call, so it needs the telnotra/data
            // section with a provider element.
            get { return TelnotraDataSectionHandler.Current.Provider.ConnectionStringName; }
        }
        #endregion Privados o Protegidos
        #region Públicos
        public static ValoresColeccion ObtenerColeccion(string clave, DbConnection conexion = null)
        {
            ValoresColeccion Retorno = null;

            Command Command = CommandsHelper.GetCommand("ListaValores.ObtenerColeccion");

            Command["P_Clave"] = clave;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(ConnectionStringName, conexion))
            {
                using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, Command))
                {
                    // ValoresColeccion consumes the reader inside the using block, before the
                    // reader and the wrapper are disposed.
                    Retorno = new ValoresColeccion(reader);
                }
            }

            return Retorno;
        }

        public static ValoresCampo ObtenerValores(string campo, DbConnection conexion = null)
        {
            ValoresCampo Retorno = null;

            Command Command = CommandsHelper.GetCommand("ListaValores.ObtenerPorCampo");

            Command["P_TCAMPO"] = campo;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(ConnectionStringName, conexion))
            {
                using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, Command))
                {
                    Retorno = new ValoresCampo(reader);
                }
            }

            return Retorno;
        }
        #endregion Públicos
        #endregion Métodos
    }
}
