/*
 * Wraps a CommandDefinition together with a named, ordered parameter set, and runs it through
 * SqlHelper, shaping the result as an entity, an entity list, a scalar, an output parameter value
 * or a row-count flag. Most operations come in pairs. The connection-string overload builds a
 * ConnectionWrapper or TransactionWrapper from the string and the optional connection and
 * transaction inside a using block, then does the same work as the ISqlWrapper overload, so the
 * wrapper is disposed when it returns. SqlHelper receives the whole Command, so parameters must be
 * set through the indexer or AddParameter before any execution. The typed getters turn a DBNull
 * result into 0 or an empty string.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.Common;

using Telnotra.Data.Properties;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;

namespace Telnotra.Data.Commands
{
	public class Command
	{
		#region Private Members
		/// <summary>
		/// Supplies Name, Sql, Type and Version; it is assigned only in the constructors.
		/// </summary>
		private CommandDefinition _command;
		/// <summary>
		/// Holds the parameters by name and in insertion order; that order drives the positional
		/// substitution in GetQuery and the array returned by GetParams.
		/// </summary>
		private DBParameterDictionary _params;
		/// <summary>
		/// Seconds to wait, 0 until set; within this class only the Timeout property reads it.
		/// </summary>
		private int _timeout = 0;
		#endregion

		#region Public Properties
		/// <summary>
		/// <see cref="CommandDefinition">Command definition</see>
		/// </summary>
		public CommandDefinition Definition { get { return (_command); } }
		/// <summary>
		/// Returns/sets the value for a parameter given its name.
		/// </summary>
		/// <param name="paramName">The name of the parameter</param>
		public Object this[string paramName]
		{
			get
			{
				// The assert exists only in debug builds; in release an unknown name makes the
				// base dictionary indexer throw KeyNotFoundException.
				Debug.Assert(_params.ContainsKey(paramName), Resources.InvalidParameter);

				return (_params[paramName].Value);
			}
			set
			{
				if (!_params.ContainsKey(paramName))
				{
					// Assigning to an unknown name creates and appends a new parameter, so the
					// order of first assignments sets the positions used by GetQuery.
					_params.Add(SqlProviderFactory.CreateParameter(paramName, value));
				}
				else
				{
					// For an existing name only Value changes; the parameter object, its direction
					// and its position stay as they were.
					_params[paramName].Value = value;
				}
			}
		}
		/// <summary>
		/// Returns the parameter given its position in the parameter list.
		/// </summary>
		/// <param name="index">The position of the parameter in the parameter list</param>
		public Object this[int index]
		{
			get
			{
				Debug.Assert(_params.Count > index, Resources.InvalidParameter);
				// Returns the DbParameter object itself rather than its Value, unlike the name
				// indexer; in release an index past the end throws ArgumentOutOfRangeException
				// from the list.
				return (_params[index]);
			}
		}
        /// <summary>
        /// Command name
        /// </summary>
        public string Name { get { return (_command.Name); } }
		/// <summary>
		/// Command parameters collection
		/// </summary>
		public DBParameterDictionary Parameters { get { return (_params); } }
		/// <summary>
		/// The command SQL definition.
		/// </summary>
		public string Sql { get { return (_command.Sql); } }
		/// <summary>
		/// The time in seconds to wait for the command to execute.
		/// </summary>
		public int Timeout
		{
			set
			{
				_timeout = value;
			}
			get
			{
				return (_timeout);
			}
		}
		/// <summary>
		/// Command type
		/// </summary>
		public CommandType Type { get { return (_command.Type); } }
		/// <summary>
		/// Command version
		/// </summary>
		public decimal Version { get { return (_command.Version); } }
		#endregion

		#region Constructor
		public Command(CommandDefinition command)
		{
			_command = command;
			_params = new DBParameterDictionary();
		}

		/// <summary>
		/// Each argument is cast to string and used as a parameter name, in argument order, which
		/// fixes the positions; a repeated name makes the underlying Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		public Command(CommandDefinition command, params object[] values) 
			: this(command)
		{
			foreach (var item in values)
			{
				_params.Add(SqlProviderFactory.CreateParameter(item as string));
			}
		}

		public Command(string name, string sql, CommandType type = CommandType.Text)
		{
			// Chains to the three-argument CommandDefinition constructor, so the definition gets
			// version 1 and the default cursor name.
			_command = new CommandDefinition(name, sql, type);
			_params = new DBParameterDictionary();
		}

		public Command(string name, string sql, string cursors, CommandType type = CommandType.Text)
		{
			// Same as above but with the caller's cursor names; the version is still fixed at 1.
			_command = new CommandDefinition(name, sql, type, 1, cursors);
			_params = new DBParameterDictionary();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Adiciona el parámetro a la colección del comando
		/// </summary>
		/// <param name="param">Parámetro SQL</param>
		public void AddParameter(DbParameter param)
		{
			// Replacing an existing name puts the new parameter in the old one's place in both the
			// dictionary and the positional list that GetQuery and GetParams read.
			if (!_params.ContainsKey(param.ParameterName))
			{
				_params.Add(param);
			}
			else
			{
				_params.Replace(param);
			}
		}

		/// <summary>
		/// Fills the given entity from the first row only; with no row it returns false and leaves
		/// the entity untouched, and the reader and wrapper are disposed on both paths.
		/// </summary>
		public bool Execute(string connectionString, IEntity entity,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
				{
					if (reader.Read())
					{
						entity.Extract(reader);

						return (true);
					}
				}
			}

			return (false);
		}

		/// <summary>
		/// Same as the overload above, but the caller owns the wrapper and disposes it.
		/// </summary>
		public bool Execute(ISqlWrapper wrapper, IEntity entity)
		{
			using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
			{
				if (reader.Read())
				{
					entity.Extract(reader);

					return (true);
				}
			}

			return (false);
		}

		/// <summary>
		/// The whole reader goes to the list, which decides how many rows to consume; reader and
		/// wrapper are disposed afterwards.
		/// </summary>
		public void Execute(string connectionString, IEntityList list,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
				{
					list.Extract(reader);
				}
			}
		}

		public void Execute(ISqlWrapper wrapper, IEntityList list)
		{
			using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
			{
				list.Extract(reader);
			}
		}

		/// <summary>
		/// True when ExecuteNonQuery reports at least one affected row; a count of 0 gives false.
		/// </summary>
		public bool GetBoolean(string connectionString, 
			DbConnection connection = null, DbTransaction transaction = null)
		{
			bool result;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				result = (SqlHelper.ExecuteNonQuery(wrapper, this) > 0);
			}

			return (result);
		}

		public bool GetBoolean(ISqlWrapper wrapper)
		{
			return (SqlHelper.ExecuteNonQuery(wrapper, this) > 0);
		}

		public IEntityList GetCollection(string connectionString, Type type,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				// The list is returned from inside the using block, so it is completely filled
				// before the wrapper is disposed.
				return (GetCollection(wrapper, type));
			}
		}

		public IEntityList GetCollection(ISqlWrapper wrapper, Type type)
		{
			// The type needs a public parameterless constructor; if the instance is not an
			// IEntityList the as-cast yields null and the method returns null without running the
			// command.
			IEntityList list = Activator.CreateInstance(type) as IEntityList;

			if (list != null)
			{
				using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
				{
					list.Extract(reader);
				}

				return (list);
			}

			return (null);
		}

		public decimal GetDecimal(string connectionString,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			decimal retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetDecimal(wrapper);
			}

			return (retValue);
		}

		public decimal GetDecimal(ISqlWrapper wrapper)
		{
			Object retValue = GetValue(wrapper);

			// Any non-DBNull value goes through Convert.ToDecimal, so integer or string results
			// are converted rather than cast, and a plain null also becomes 0.
			return Convert.IsDBNull(retValue) ? 0 : Convert.ToDecimal(retValue);
		}

		public decimal GetDecimal(string connectionString, string paramName,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			decimal retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetDecimal(wrapper, paramName);
			}

			return (retValue);
		}

		public decimal GetDecimal(ISqlWrapper wrapper, string paramName)
		{
			// Reads an output parameter instead of the scalar; see GetValue(wrapper, paramName)
			// for how the parameter is prepared.
			Object retValue = GetValue(wrapper, paramName);

			return (Convert.IsDBNull(retValue) ? 0 : Convert.ToDecimal(retValue));
		}

		public IEntity GetEntity(string connectionString, Type type,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				return (GetEntity(wrapper, type));
			}
		}

		public IEntity GetEntity(ISqlWrapper wrapper, Type type)
		{
			// Unlike GetCollection, the command runs before the type is instantiated; with no row,
			// or a type that is not an IEntity, the result is null.
			using (IDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
			{
				if (reader.Read())
				{
					IEntity entity = Activator.CreateInstance(type) as IEntity;

					if (entity != null)
					{
						entity.Extract(reader);
					}

					return (entity);
				}
			}

			return (null);
		}

		public DbParameter[] GetParams()
		{
			return (_params.ToArray());
		}

		/// <summary>
		/// Regresa el query con todos los parámetros en su posición. 
		/// </summary>
		/// <returns>Un string con el query.</returns>
		public string GetQuery()
		{
			string retValue;
			string query = _command.Sql;

			// With no parameters the SQL is returned unchanged, so any braces in it are not parsed
			// as placeholders.
			if (_params.Count <= 0)
			{
				retValue = query;
			}
			else
			{
				// The SQL is a composite format string filled in parameter insertion order. For
				// example, "SELECT * FROM t WHERE id = {0}" with one parameter valued 7 gives
				// "SELECT * FROM t WHERE id = 7". Literal braces must be doubled, and a
				// placeholder beyond the parameter count throws FormatException.
				retValue = String.Format(query, _params.GetValues());
			}

			return (retValue);
		}

		public string GetString(string connectionString,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			string retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetString(wrapper);
			}

			return (retValue);
		}

		public string GetString(ISqlWrapper wrapper)
		{
			Object retValue = GetValue(wrapper);

			// DBNull becomes String.Empty; any other value, including non-string types, goes
			// through Convert.ToString.
			return (Convert.IsDBNull(retValue) ? String.Empty : Convert.ToString(retValue));
		}

		public string GetString(string connectionString, string paramName,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			string retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetString(wrapper, paramName);
			}

			return (retValue);
		}

		public string GetString(ISqlWrapper wrapper, string paramName)
		{
			Object retValue = GetValue(wrapper, paramName);

			return (Convert.IsDBNull(retValue) ? String.Empty : Convert.ToString(retValue));
		}


		public uint GetUInt(string connectionString, string paramName,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			uint retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetUInt(wrapper, paramName);
			}

			return (retValue);
		}

		public uint GetUInt(ISqlWrapper wrapper, string paramName)
		{
			uint retValue;
			Object value = GetValue(wrapper, paramName);

			if (Convert.IsDBNull(value))
			{
				retValue = 0;
			}
			else
			{
				// Convert.ToUInt32 throws OverflowException for values outside 0 to 4294967295;
				// for example, a result of -1 fails here instead of wrapping.
				retValue = Convert.ToUInt32(value);
			}

			return retValue;
		}

		public uint GetUInt(string connectionString,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			uint retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetUInt(wrapper);
			}

			return (retValue);
		}

		public uint GetUInt(ISqlWrapper wrapper)
		{
			uint retValue;
			Object value = GetValue(wrapper);

			if (Convert.IsDBNull(value))
			{
				retValue = 0;
			}
			else
			{
				retValue = Convert.ToUInt32(value);
			}

			return retValue;
		}

		public ulong GetUInt64(string connectionString, string paramName,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			ulong retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetUInt64(wrapper, paramName);
			}

			return (retValue);
		}

		public ulong GetUInt64(ISqlWrapper wrapper, string paramName)
		{
			Object value = GetValue(wrapper, paramName);

			// Same rule with the UInt64 range; negative results throw OverflowException.
			return (Convert.IsDBNull(value) ? 0 : Convert.ToUInt64(value));
		}

		public ulong GetUInt64(string connectionString,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			ulong retValue;

			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				retValue = GetUInt64(wrapper);
			}

			return (retValue);
		}

		public ulong GetUInt64(ISqlWrapper wrapper)
		{
			Object value = GetValue(wrapper);

			return (Convert.IsDBNull(value) ? 0 : Convert.ToUInt64(value));
		}

		public uint GetUIntWithCommit(string connectionString, string paramName,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			uint retValue;
			Object value = null;

			// Commit follows GetValue inside the using block, so it is reached only when the
			// execution did not throw; the conversion runs after the wrapper is disposed.
			using (var wrapper = new TransactionWrapper(connectionString, connection, transaction))
			{
				value = GetValue(wrapper, paramName);

				wrapper.Commit();
			}

			if (Convert.IsDBNull(value))
			{
				retValue = 0;
			}
			else
			{
				retValue = Convert.ToUInt32(value);
			}

			return (retValue);
		}

		public Object GetValue(string connectionString, string paramName,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				return (GetValue(wrapper, paramName));
			}
		}

		public Object GetValue(ISqlWrapper wrapper, string paramName)
		{
			// The parameter must already exist, otherwise KeyNotFoundException is thrown.
			// Switching it to InputOutput makes the provider send its current value and write the
			// returned value back into the same object, which is read after the call. The
			// direction change stays on the parameter for later runs.
			Parameters[paramName].Direction = ParameterDirection.InputOutput;

			SqlHelper.ExecuteNonQuery(wrapper, this);

			return (Parameters[paramName].Value);
		}

		public Object GetValue(string connectionString,
			DbConnection connection = null, DbTransaction transaction = null)
		{
			using (var wrapper = new ConnectionWrapper(connectionString, connection, transaction))
			{
				return (GetValue(wrapper));
			}
		}

		public Object GetValue(ISqlWrapper wrapper)
		{
			// Returns SqlHelper's scalar unconverted; the typed getters apply their DBNull rules
			// on top of this.
			return (SqlHelper.ExecuteScalar(wrapper, this));
		}

		public object[] GetValues()
		{
			// Returns the values in insertion order, the same array GetQuery formats with.
			return (_params.GetValues());
		}

		public bool TryCommit(TransactionWrapper wrapper)
		{
			// The row count is taken before Commit, so the commit happens even when no row was
			// affected; if execution throws, Commit is not reached, and the caller keeps ownership
			// of the wrapper.
			bool retValue = (SqlHelper.ExecuteNonQuery(wrapper, this) > 0);

			wrapper.Commit();

			return (retValue);
		}

		public bool TryCommit(string connectionString, 
			DbConnection connection = null, DbTransaction transaction = null)
		{
			var retValue = false;

			// Same as the overload above, with the transaction wrapper created and disposed here.
			using (var wrapper = new TransactionWrapper(connectionString, connection, transaction))
			{
				retValue = (SqlHelper.ExecuteNonQuery(wrapper, this) > 0);

				wrapper.Commit();
			}

			return (retValue);
		}

		#endregion
	}
}
