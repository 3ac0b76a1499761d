using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using Telnotra.Data;
using Telnotra.Data.Commands;
using Telnotra.Data.Properties;
using Telnotra.Data.Wrappers;

namespace Telnotra.Exceptions
{
    /// <summary>
    /// La Excepción personalizada: TelnotraDataException
    /// </summary>
    [Serializable()]
    public class TelnotraDataException : TelnotraException
    {
        /// <summary>
        /// El Comando asociado a la exceppción.
        /// </summary>
        protected Command _command = null;
        /// <summary>
        /// Keys under which the command details are stored in Exception.Data; each one is also the
        /// name used in GetObjectData and in the deserializing constructor, so renaming one changes
        /// the serialized form.
        /// </summary>
        protected String COMMAND_PROPERTYNAME = "TelnotraDataException:Command";
        protected String COMMANDTYPE_PROPERTYNAME = "TelnotraDataException:Type";
        protected String SQL_PROPERTYNAME = "TelnotraDataException:Sql";
        protected String CONNSTRING_PROPERTYNAME = "TelnotraDataException:ConnectionString";
        /// <summary>
        /// Prefix only; the parameter name is appended, so a parameter "P_Clave" is stored under
        /// "TelnotraDataException:Param:P_Clave". Two parameters with the same name keep only the
        /// last value.
        /// </summary>
        protected String PARAM_PROPERTYNAME = "TelnotraDataException:Param:";
        #region Propiedades Públicas de acceso Readonly
        /// <summary>
        /// El Comando asociado a la exceppción.
        /// </summary>
        public Command Command
        {
            get
            {
                return _command;
            }
        }
        /// <summary>
        /// Id del comando al que está asociada la exceppción.
        /// </summary>
        public String CommandName
        {
            get
            {
                // Returns an empty string, never null, when no command was recorded; a stored
                // value that is not a string also reads as null here.
                string n = string.Empty;
                if (this.Data.Contains(COMMAND_PROPERTYNAME))
                    n = Data[COMMAND_PROPERTYNAME] as string;
                return n;
            }
        }
        /// <summary>
        /// Sql del comando al que está asociada la exceppción.
        /// </summary>
        public string CommandSql
        {
            get
            {
                string n = string.Empty;
                if (this.Data.Contains(SQL_PROPERTYNAME))
                    n = Data[SQL_PROPERTYNAME] as string;
                return n;
            }
        }
        /// <summary>
        /// El Tipo de comando al que está asociada la exceppción.
        /// </summary>
        public String CommandType
        {
            get
            {
                string n = String.Empty;
                if (this.Data.Contains(COMMANDTYPE_PROPERTYNAME))
                    n = Data[COMMANDTYPE_PROPERTYNAME] as string;
                return n;
            }
        }
        /// <summary>
        /// El Connection String utilizado al que está asociada la exceppción.
        /// </summary>
        public String ConnectionString
        {
            get
            {
                string n = String.Empty;
                if (this.Data.Contains(CONNSTRING_PROPERTYNAME))
                    n = Data[CONNSTRING_PROPERTYNAME] as string;
                return n;
            }
        }
        #endregion Propiedades Públicas de acceso Readonly
        #region Constructores
        #region Setters básicos
        /// <summary>
        /// Records the command's name, Sql, type and parameters, then the masked connection string
        /// looked up by connection name.
        /// </summary>
        public TelnotraDataException(String connectionName, Command command)
            : base(Resources.ExceptionMessage)
        {
            // The message always comes from Resources.ExceptionMessage; the details live only in
            // Data.
            Init(connectionName, command);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data.
        /// </summary>
        /// <param name="connection">DbConnection.</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(System.Data.Common.DbConnection connection, Command command)
            : base(Resources.ExceptionMessage)
        {
            Init(connection, command);
        }
        public TelnotraDataException(ISqlWrapper wrapper, Command command)
            : base(Resources.ExceptionMessage)
        {
            Init(wrapper, command);
        }
        #endregion Setters básicos
        #region Setters comando + parámetros
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo los componentes de un Comando como información complementaria.
        /// Incluye el nombre del proveedor asociado.
        /// </summary>
        /// <param name="connectionName">Connection name.</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(String connectionName, String command, System.Data.CommandType type)
            : base(Resources.ExceptionMessage)
        {
            Init(connectionName, command, type);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo los componentes de un Comando como información complementaria.
        /// </summary>
        /// <param name="connection">DbConnection.</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(System.Data.Common.DbConnection connection, System.String command, System.Data.CommandType type)
            : base(Resources.ExceptionMessage)
        {
            Init(connection, command, type);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo los componentes de un Comando como información complementaria.
        /// </summary>
        /// <param name="wrapper">ISqlWrapper.</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(ISqlWrapper wrapper, System.String command, System.Data.CommandType type)
            : base(Resources.ExceptionMessage)
        {
            Init(wrapper, command, type);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo los componentes de un Comando como información complementaria.
        /// Incluye el nombre del proveedor asociado, el Sql del Comando y sus Parámetros de entrada.
        /// </summary>
        public TelnotraDataException(String connectionName, System.String command, System.Data.CommandType type, params DbParameter[] parameters)
            : base(Resources.ExceptionMessage)
        {
            Init(connectionName, command, type, parameters);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo los componentes de un Comando como información complementaria.
        /// Incluye la conexión asociada, el Sql del Comando y sus Parámetros de entrada.
        /// </summary>
        public TelnotraDataException(DbConnection connection, System.String command, System.Data.CommandType type, params DbParameter[] parameters)
            : base(Resources.ExceptionMessage)
        {
            Init(connection, command, type, parameters);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo los componentes de un Comando como información complementaria.
        /// Incluye el nombre del proveedor asociado, el Sql del Comando y sus Parámetros de entrada.
        /// </summary>
        public TelnotraDataException(ISqlWrapper wrapper, System.String command, System.Data.CommandType type, params DbParameter[] parameters)
            : base(Resources.ExceptionMessage)
        {
            Init(wrapper, command, type, parameters);
        }
        #endregion Setters comando + parámetros
        #region Setters básicos (Excepción interna)
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="connectionName">Nombre de la conexión.</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(System.Exception innerException, String connectionName, Command command)
            : base(innerException)
        {
            // Same as the constructors above, but the base receives the inner exception instead of
            // the resource message.
            Init(connectionName, command);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="connection">DbConnection</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(System.Exception innerException, DbConnection connection, Command command)
            : base(innerException)
        {
            Init(connection, command);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="wrapper">ISqlWrapper.</param>
        /// <param name="command">Command.</param>
        public TelnotraDataException(System.Exception innerException, ISqlWrapper wrapper, Command command)
            : base(innerException)
        {
            Init(wrapper, command);
        }
        #endregion Setters básicos (Excepción interna)
        #region Setters comando + parámetros (Excepción interna)
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="connectionName">Nombre de la conexión.</param>
        /// <param name="command">Command.</param>
        /// <param name="type">CommandType.</param>
        public TelnotraDataException(System.Exception innerException, String connectionName, System.String command, System.Data.CommandType type)
            : base(innerException)
        {
            Init(connectionName, command, type);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="connection">DbConnection</param>
        /// <param name="command">Command.</param>
        /// <param name="type">CommandType.</param>
        public TelnotraDataException(System.Exception innerException, DbConnection connection, System.String command, System.Data.CommandType type)
            : base(innerException)
        {
            Init(connection, command, type);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="wrapper">ISqlWrapper.</param>
        /// <param name="command">Command.</param>
        /// <param name="type">CommandType.</param>
        public TelnotraDataException(System.Exception innerException, ISqlWrapper wrapper, System.String command, System.Data.CommandType type)
            : base(innerException)
        {
            Init(wrapper, command, type);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="connectionName">Nombre de la conexión.</param>
        /// <param name="command">Command.</param>
        /// <param name="type">CommandType.</param>
        /// <param name="parameters">Un arreglo de clases DbParameters</param>
        public TelnotraDataException(System.Exception innerException, String connectionName, System.String command, System.Data.CommandType type, params DbParameter[] parameters)
            : base(innerException)
        {
            Init(connectionName, command, type, parameters);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="connection">DbConnection</param>
        /// <param name="command">Command.</param>
        /// <param name="type">CommandType.</param>
        /// <param name="parameters">Un arreglo de clases DbParameters</param>
        public TelnotraDataException(System.Exception innerException, DbConnection connection, System.String command, System.Data.CommandType type, params DbParameter[] parameters)
            : base(innerException)
        {
            Init(connection, command, type, parameters);
        }
        /// <summary>
        /// Constructor para Excepción de tipo Data, estableciendo la excepción interna.
        /// </summary>
        /// <param name="innerException">La excepción interna</param>
        /// <param name="wrapper">ISqlWrapper.</param>
        /// <param name="command">Command.</param>
        /// <param name="type">CommandType.</param>
        /// <param name="parameters">Un arreglo de clases DbParameters</param>
        public TelnotraDataException(System.Exception innerException, ISqlWrapper wrapper, System.String command, System.Data.CommandType type, params DbParameter[] parameters)
            : base(innerException)
        {
            Init(wrapper, command, type, parameters);
        }
        #endregion Setters comando + parámetros (Excepción interna)
        #endregion Constructores
        #region ISerializable
        /// <summary>
        /// Constructor para deserializar los datos de la Excepción TelnotraDataException.
        /// </summary>
        /// <param name="info">La información de la serialización.</param>
        /// <param name="context">El Contexto de la serialización.</param>
        public TelnotraDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Only the command name, type and Sql are restored; the connection string and
            // parameter values are not written by GetObjectData, so they are absent after a
            // serialization round trip.
            this.Data[COMMAND_PROPERTYNAME] = info.GetString(COMMAND_PROPERTYNAME);
            this.Data[COMMANDTYPE_PROPERTYNAME] = info.GetString(COMMANDTYPE_PROPERTYNAME);
            this.Data[SQL_PROPERTYNAME] = info.GetString(SQL_PROPERTYNAME);
        }
        /// <summary>
        /// Permite serializar une Instancia de serialización.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The property getters are used so that a missing entry is written as an empty string
            // rather than failing the lookup on deserialization.
            info.AddValue(COMMAND_PROPERTYNAME, this.CommandName, typeof(String));
            info.AddValue(COMMANDTYPE_PROPERTYNAME, this.CommandType, typeof(String));
            info.AddValue(SQL_PROPERTYNAME, this.CommandSql, typeof(String));
        }
        #endregion ISerializable
        #region Métodos heredados
        /// <summary>
        /// A null command leaves Data untouched, so CommandName, CommandSql and CommandType then
        /// read as empty strings.
        /// </summary>
        protected void Init(Command command)
        {
            if (command != null)
            {
                Data[COMMAND_PROPERTYNAME] = command.Name;
                Data[SQL_PROPERTYNAME] = command.Sql;
                // Stored as a short label: StoredProcedure becomes "Procedure", TableDirect
                // becomes "Direct", and any other type becomes "Text".
                Data[COMMANDTYPE_PROPERTYNAME] = (command.Type == System.Data.CommandType.StoredProcedure ? "Procedure" : command.Type == System.Data.CommandType.TableDirect ? "Direct" : "Text");
                if (command.Parameters != null)
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, DbParameter> par in command.Parameters)
                    {
                        // Parameter values are stored as their raw objects; for binary
                        // serialization they would need to be serializable.
                        Data[PARAM_PROPERTYNAME + par.Value.ParameterName] = par.Value.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Command details are written first, then the connection string; a null or empty name
        /// simply leaves the connection string out.
        /// </summary>
        protected void Init(String connectionName, Command command)
        {
            Init(command);
            if (!string.IsNullOrEmpty(connectionName))
                Data[CONNSTRING_PROPERTYNAME] = ConnectionStringFactory.SecureConnectionStringByName(connectionName);
        }
        protected void Init(DbConnection connection, Command command)
        {
            Init(command);
            // A null connection is allowed and just omits the connection string entry.
            if (connection != null)
                Data[CONNSTRING_PROPERTYNAME] = ConnectionStringFactory.SecureConnectionString(connection.ConnectionString);
        }
        protected void Init(ISqlWrapper wrapper, Command command)
        {
            Init(command);
            if (wrapper != null)
                Data[CONNSTRING_PROPERTYNAME] = wrapper.SecureConnectionString;
        }
        protected void Init(String command, System.Data.CommandType type)
        {
            // Raw Sql has no command name, so "Unnamed" is recorded to keep CommandName non-empty.
            Data[COMMAND_PROPERTYNAME] = "Unnamed";
            Data[SQL_PROPERTYNAME] = command;
            Data[COMMANDTYPE_PROPERTYNAME] = (type == System.Data.CommandType.StoredProcedure ? "Procedure" : type == System.Data.CommandType.TableDirect ? "Direct" : "Text");
        }
        protected void Init(String connectionName, String command, System.Data.CommandType type)
        {
            Init(command, type);
            if (!string.IsNullOrEmpty(connectionName))
                Data[CONNSTRING_PROPERTYNAME] = ConnectionStringFactory.SecureConnectionStringByName(connectionName);
        }
        protected void Init(DbConnection connection, String command, System.Data.CommandType type)
        {
            Init(command, type);
            if (connection != null)
                Data[CONNSTRING_PROPERTYNAME] = ConnectionStringFactory.SecureConnectionString(connection.ConnectionString);
        }
        protected void Init(ISqlWrapper wrapper, String command, System.Data.CommandType type)
        {
            Init(command, type);
            if (wrapper != null)
                Data[CONNSTRING_PROPERTYNAME] = wrapper.SecureConnectionString;
        }
        protected void Init(String command, System.Data.CommandType type, params DbParameter[] parameters)
        {
            Init(command, type);
            // A null params array is skipped; a null element inside it would fail on
            // ParameterName.
            if (parameters != null)
                foreach (DbParameter par in parameters)
                {
                    Data[PARAM_PROPERTYNAME + par.ParameterName] = par.Value;
                }
        }
        protected void Init(String connectionName, String command, System.Data.CommandType type, params DbParameter[] parameters)
        {
            Init(command, type, parameters);
            if (!string.IsNullOrEmpty(connectionName))
                Data[CONNSTRING_PROPERTYNAME] = ConnectionStringFactory.SecureConnectionStringByName(connectionName);
        }
        protected void Init(DbConnection connection, String command, System.Data.CommandType type, params DbParameter[] parameters)
        {
            Init(command, type, parameters);
            if (connection != null)
                Data[CONNSTRING_PROPERTYNAME] = ConnectionStringFactory.SecureConnectionString(connection.ConnectionString);
        }
        protected void Init(ISqlWrapper wrapper, String command, System.Data.CommandType type, params DbParameter[] parameters)
        {
            Init(command, type, parameters);
            if (wrapper != null)
                Data[CONNSTRING_PROPERTYNAME] = wrapper.SecureConnectionString;
        }
        #endregion Métodos heredados
    }
}
