using System;
using System.Data.SqlClient;
using System.Data;

using Telnotra.Configuration;
using Telnotra.Data.Properties;

namespace Telnotra.Data.Commands
{
    /// <summary>
    /// A helper class to work with <see cref="Command">Command</see> objects.
    /// </summary>
    public class CommandsHelper
    {
        #region Protected Members
        /// <summary>
        /// One provider is shared across the process and created lazily from configuration.
        /// </summary>
        protected static object _SyncRoot;
        protected static ICommandProvider _Provider;
        #endregion

        #region Static Constructor
        static CommandsHelper()
        {
            _SyncRoot = new object();
            _Provider = null;
        }
        #endregion

        #region Creation Methods
        /// <summary>
        /// Creates a database command and adds it to the provider.
        /// </summary>
        /// <param name="name">Command name.</param>
        /// <param name="sql">SQL query.</param>
        /// <param name="type">Query type.</param>
        /// <returns>The created command</returns>
        public static Command CreateCommand(string name, string sql, CommandType type = CommandType.Text)
        {
            // GetCurrentProvider throws ApplicationException if no provider can be loaded, so
            // _Provider is non-null after it.
            if (_Provider == null)
            {
                GetCurrentProvider();
            }

            Command command = _Provider.CreateCommand(name, sql, type);

            // A null result from the provider is turned into ArgumentException carrying the
            // command name.
            if (command == null)
            {
                throw new ArgumentException(
                    string.Format("No ha sido posible crear el comando bajo el nombre \"{0}\".", name), name);
            }

            return (command);
        }
        /// <summary>
        /// Creates a database command and adds it to the provider.
        /// </summary>
        /// <param name="name">Command name.</param>
        /// <param name="sql">SQL query.</param>
        /// <param name="cursors">Result cursors.</param>
        /// <param name="type">Query type.</param>
        /// <returns>The created command</returns>
        public static Command CreateCommand(string name, string sql, string cursors, CommandType type = CommandType.Text)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }

            Command command = _Provider.CreateCommand(name, sql, cursors, type);

            if (command == null)
            {
                throw new ArgumentException(
                    String.Format("No ha sido posible crear el comando bajo el nombre \"{0}\".", name), name);
            }

            return (command);
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Gets the specified command
        /// </summary>
        /// <param name="name">Command tag name</param>
        /// <returns>The specified command</returns>
        public static Command GetCommand(string name)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }

            Command command = _Provider.GetCommand(name);

            if (command == null)
            {
                throw new ArgumentException(
                    string.Format("No se ha encontrado un comando con registrado bajo el nombre \"{0}\".", name), name);
            }

            return (command);
        }

        public static Command GetCommand(string name, params Object[] args)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }

            Command command = _Provider.GetCommand(name, args);

            if (command == null)
            {
                throw new ArgumentException(
                    string.Format("No se ha encontrado un comando con registrado bajo el nombre \"{0}\".", name), name);
            }

            return (command);
        }

        /// <summary>
        /// Gets the current <see cref="ICommandProvider">command provider</see>.
        /// </summary>
        /// <returns>The current provider</returns>
        /// <exception cref="ApplicationException">
        /// The current command provider could not be loaded.
        /// </exception>
        public static ICommandProvider GetCurrentProvider()
        {
            if (_Provider == null)
            {
                LoadProvider();

                if (_Provider == null)
                {
                    throw new ApplicationException(Resources.CommandProviderNotDefined);
                }
            }

            return (_Provider);
        }

        /// <summary>
        /// Load all commands from the command provider
        /// </summary>
        public static void Load()
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }

            _Provider.Load();
        }
        /// <summary>
        /// Load all commands from a group
        /// </summary>
		public static void Load(string name)
		{
			if (_Provider == null)
			{
				GetCurrentProvider();
			}

            // Passing null for the connection string leaves the choice of connection to the
            // provider.
            _Provider.LoadGroup(name, null);
        }
        /// <summary>
        /// Loads the command provider
        /// </summary>
        public static void LoadProvider()
        {
            // Gets configuration section to use in this operation
            TelnotraDataCommandProviderConfigurationElement config = TelnotraDataSectionHandler.Current.CommandsProvider;

			if (config != null)
			{
				if (_Provider == null)
				{
					lock (_SyncRoot)
					{
						if (_Provider == null)
						{
							string providerKey = config.Type;
							ICommandProvider provider = null;

							// Create the provider from the type named in the configuration section
							if (!string.IsNullOrEmpty(providerKey))
							{
								// Type.GetType returns null for an unresolvable name, and
								// Activator.CreateInstance then throws ArgumentNullException. The
								// type needs a constructor taking the single config.Param
								// argument.
								Type providerType = Type.GetType(providerKey);

								// A type that does not implement ICommandProvider yields null here
								// rather than an exception.
								provider = Activator.CreateInstance(providerType, new object[] { config.Param }) as ICommandProvider;
							}

							if (provider != null)
							{
								if (config.Groups != null)
								{
									foreach (TelnotraDataCommandGroupConfigurationElement group in config.Groups)
									{
										// Groups with an empty name are skipped silently.
										if (!String.IsNullOrEmpty(group.Name))
										{
											provider.LoadGroup(group.Name, group.ConnectionString);
										}
									}
								}
								// Published only now, so no other thread finds it without its groups.
								_Provider = provider;
							}
						}
					}
				}
			}
        }
        /// <summary>
        /// Reload all command groups from command provider
        /// </summary>
        private void Reload()
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }

            _Provider.Reload();
        }
        #endregion
    }
}
