using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Telnotra.Configuration;
using Telnotra.Data.Wrappers;

namespace Telnotra.Data.Commands
{
    /// <summary>
    /// A catalog of commands read from the database through the procedures named in the
    /// configuration section. Several threads may read it at once.
    /// </summary>
    public class DbCommandProvider : ICommandProvider
    {
        #region Private Members
        private object _syncRoot = new object();
        private CommandDefinitionMap _commands = new CommandDefinitionMap();
        /// <summary>
        /// The name of the connection string that holds the catalog; empty for the provider's
        /// default connection.
        /// </summary>
        private string _connectionStringName;
        /// <summary>
        /// What Reload reads again: whether Load ran, and each group loaded with its connection
        /// string name.
        /// </summary>
        private bool _loaded = false;
        private Dictionary<string, string> _groups = new Dictionary<string, string>();
        #endregion

        #region Constructor
        public DbCommandProvider(string connectionStringName)
        {
            _connectionStringName = connectionStringName;
        }
        #endregion

        #region ICommandProvider
        /// <summary>
        /// Puts a new definition into the catalog, in place of one of the same name.
        /// </summary>
        public Command CreateCommand(string name, string sql, CommandType type = CommandType.Text)
        {
            return (Add(new CommandDefinition(name, sql, type)));
        }

        public Command CreateCommand(string name, string sql, string cursors, CommandType type = CommandType.Text)
        {
            return (Add(new CommandDefinition(name, sql, type, 1, cursors)));
        }

        /// <summary>
        /// Null where the catalog has no such name.
        /// </summary>
        public Command GetCommand(string name)
        {
            CommandDefinition definition = Find(name);

            return (definition == null ? null : new Command(definition));
        }

        /// <summary>
        /// The args are the names of the parameters that the command declares.
        /// </summary>
        public Command GetCommand(string name, params Object[] args)
        {
            CommandDefinition definition = Find(name);

            return (definition == null ? null : new Command(definition, args));
        }

        /// <summary>
        /// Reads every command through the getCommandsProcedure of the section.
        /// </summary>
        public void Load()
        {
            Read(_connectionStringName, TelnotraDataSectionHandler.Current.CommandsProvider.GetCommandsProcedureName);

            lock (_syncRoot)
            {
                _loaded = true;
            }
        }

        /// <summary>
        /// Reads the commands of one group through the getCommandsForGroupProcedure of the section,
        /// on the connection string that connectionString names (null or empty: the catalog's own).
        /// </summary>
        public void LoadGroup(string groupName, string connectionString = null)
        {
            Read(string.IsNullOrEmpty(connectionString) ? _connectionStringName : connectionString,
                TelnotraDataSectionHandler.Current.CommandsProvider.GetCommandsForGroupProcedureName,
                SqlProviderFactory.CreateParameter("P_Group", groupName));

            lock (_syncRoot)
            {
                _groups[groupName] = connectionString;
            }
        }

        /// <summary>
        /// Reads again all that Load and LoadGroup have read so far.
        /// </summary>
        public void Reload()
        {
            bool loaded;
            Dictionary<string, string> groups;

            lock (_syncRoot)
            {
                loaded = _loaded;
                groups = new Dictionary<string, string>(_groups);
            }

            if (loaded)
            {
                Load();
            }
            foreach (KeyValuePair<string, string> group in groups)
            {
                LoadGroup(group.Key, group.Value);
            }
        }
        #endregion

        #region Private Methods
        private Command Add(CommandDefinition definition)
        {
            lock (_syncRoot)
            {
                _commands[definition.Name] = definition;
            }

            return (new Command(definition));
        }

        private CommandDefinition Find(string name)
        {
            CommandDefinition definition;

            lock (_syncRoot)
            {
                _commands.TryGetValue(name, out definition);
            }

            return (definition);
        }

        /// <summary>
        /// Runs the procedure and puts every definition it returns into the catalog.
        /// </summary>
        private void Read(string connectionStringName, string procedureName, params DbParameter[] parameters)
        {
            CommandDefinitionMap map;

            using (ConnectionWrapper wrapper = string.IsNullOrEmpty(connectionStringName) ? new ConnectionWrapper() : new ConnectionWrapper(connectionStringName))
            {
                using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, CommandType.StoredProcedure, procedureName, 0, parameters))
                {
                    map = new CommandDefinitionMap(reader);
                }
            }

            lock (_syncRoot)
            {
                foreach (KeyValuePair<string, CommandDefinition> pair in map)
                {
                    _commands[pair.Key] = pair.Value;
                }
            }
        }
        #endregion
    }
}
