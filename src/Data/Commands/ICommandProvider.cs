/*
 * Declares a store of named Command objects: commands are created or fetched by name, optionally
 * with arguments or cursors, and loaded all at once, by group or again.
 */
using System;
using System.Data;

namespace Telnotra.Data.Commands
{
    public interface ICommandProvider
    {
        Command CreateCommand(string name, string sql, CommandType type = CommandType.Text);
        Command CreateCommand(string name, string sql, string cursors, CommandType type = CommandType.Text);
        Command GetCommand(string name);
        Command GetCommand(string name, params Object[] args);
        void Load();
        void LoadGroup(string groupName, string connectionString = null);
        void Reload();
    }
}
