/*
 * Describes a SQL command by name, text, command type, version and cursor names, with the values
 * fixed at construction since there are no setters. A definition is built either from arguments or
 * from one row of a data reader. The shorter constructors chain to the five-argument one with
 * version 1 and DEFAULT_CURSOR. CommandDefinitionMap reads every row of a reader into definitions
 * keyed by their name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data;

namespace Telnotra.Data.Commands
{
    public class CommandDefinition
    {
        #region Private Members
        /// <summary>
        /// Cursor name used when a constructor receives none; the reader constructor instead turns
        /// a null column into an empty string.
        /// </summary>
        private const string DEFAULT_CURSOR = "CMDRESULT";

        private string _name;
        private string _sql;
        private decimal _version;
        private CommandType _type;
        private string _cursors;
        #endregion

        #region Public Properties
        public string Cursors
        {
            get { return (_cursors); }
        }
        /// <summary>
        /// The name of the command
        /// </summary>
        public string Name 
        { 
            get { return (_name); }
        }
        /// <summary>
        /// The command SQL definition.
        /// </summary>
        public string Sql 
        { 
            get { return (_sql); }
        }
        /// <summary>
        /// The command type such as Query, TableDirect or StoredProcedure.
        /// <remarks>Not all .NET data providers support the TableDirect type.</remarks>
        /// </summary>
        public CommandType Type 
        { 
            get { return( _type); }
        }
        /// <summary>
        /// The current command version
        /// </summary>
        public decimal Version 
        { 
            get { return (_version); }
        }
        #endregion

        #region Constructors

        public CommandDefinition(string name, String sql)
            : this(name, sql, CommandType.Text, 1, DEFAULT_CURSOR)
        {
        }

        public CommandDefinition(string name, String sql, CommandType type)
            : this(name, sql, type, 1, DEFAULT_CURSOR)
        {
        }

        public CommandDefinition(string name, String sql, CommandType type, decimal version)
            : this(name, sql, type, version, DEFAULT_CURSOR)
        {

        }

        public CommandDefinition(string name, string sql, CommandType type, decimal version, string cursors)
        {
            _name = name;
            _sql = sql;
            _type = type;
            _version = version;
            _cursors = cursors;
        }

        public CommandDefinition(DbDataReader reader)
        {
            // Each column may be DBNull and falls back to an empty string, version 0 or
            // CommandType.Text. Otherwise version must arrive as a decimal and type as a boxed
            // int, or the unboxing casts throw InvalidCastException.
            _name = Convert.IsDBNull(reader["name"]) ? string.Empty : reader["name"] as string;
            _sql = Convert.IsDBNull(reader["sql"]) ? string.Empty : reader["sql"] as string;
            _version = Convert.IsDBNull(reader["version"]) ? 0 : (decimal)reader["version"];
            _type = Convert.IsDBNull(reader["type"]) ? CommandType.Text : (CommandType)reader["type"];
            _cursors = Convert.IsDBNull(reader["cursors"]) ? string.Empty : reader["cursors"] as string;
        }
        #endregion
    }

    public class CommandDefinitionMap : Dictionary<string, CommandDefinition>
    {
        public CommandDefinitionMap()
            : base()
        {
        }

        public CommandDefinitionMap(int capacity)
            : base(capacity)
        {
        }

        public CommandDefinitionMap(Dictionary<string, CommandDefinition> map)
            : base(map)
        {
        }

        /// <summary>
        /// Consumes the whole reader during construction.
        /// </summary>
        public CommandDefinitionMap(DbDataReader reader)
        {
            Extract(reader);
        }

        public void Extract(DbDataReader reader)
        {
            while (reader.Read())
            {
                CommandDefinition command = new CommandDefinition(reader);
                // Rows are read until Read returns false; a second row with the same name makes
                // Dictionary.Add throw ArgumentException, so names must be unique.
                Add(command.Name, command);
            }
        }
    }
}
