using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Telnotra.Data
{
    /// <summary>
    /// The provider for MariaDB through MySqlConnector.
    /// </summary>
    public class MySqlProvider : ISqlProvider
    {
        #region Constructors
        /// <summary>
        /// Created by SqlProviderFactory with the params string of the provider element.
        /// </summary>
        public MySqlProvider(string parameters)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Opens a connection on the default connection string.
        /// </summary>
        public DbConnection CreateConnection()
        {
            return (OpenConnection(ConnectionStringFactory.GetDefaultConnectionString()));
        }

        /// <summary>
        /// Opens a connection on the named connection string.
        /// </summary>
        public DbConnection CreateConnection(string connStringName)
        {
            return (OpenConnection(ConnectionStringFactory.GetConnectionString(connStringName)));
        }

        public ISqlHelper CreateHelper()
        {
            return (new DbSqlHelper());
        }

        public DbParameter CreateParameter()
        {
            return (new MySqlParameter());
        }

        public DbParameter CreateParameter(string name)
        {
            return (new MySqlParameter(name, null));
        }

        public DbParameter CreateParameter(string name, object value)
        {
            return (new MySqlParameter(name, value));
        }

        public ISequence CreateSequence(string name)
        {
            return (new MySqlSequence(name));
        }

        public ISequence CreateSequence(string tableName, string fieldName)
        {
            return (new MySqlSequence(tableName, fieldName));
        }

        /// <summary>
        /// Closes the connection, and disposes it when alsoDispose.
        /// </summary>
        public void FreeConnection(DbConnection connection, bool alsoDispose)
        {
            connection.Close();

            if (alsoDispose)
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// BINARY compares byte by byte; LINGUISTIC and ANSI ignore case and accents.
        /// </summary>
        public void SetComparisonOption(DbConnection connection, SqlComparisonOptions option)
        {
            SetCollation(connection, option == SqlComparisonOptions.BINARY ? "utf8mb4_bin" : "utf8mb4_uca1400_ai_ci");
        }

        /// <summary>
        /// BINARY sorts byte by byte, BINARY_CI ignores case, BINARY_AI case and accents.
        /// </summary>
        public void SetSortOption(DbConnection connection, SqlSortOptions option)
        {
            switch (option)
            {
                case SqlSortOptions.BINARY:
                    SetCollation(connection, "utf8mb4_bin");
                    break;
                case SqlSortOptions.BINARY_CI:
                    SetCollation(connection, "utf8mb4_uca1400_as_ci");
                    break;
                default:
                    SetCollation(connection, "utf8mb4_uca1400_ai_ci");
                    break;
            }
        }
        #endregion

        #region Private Methods
        private static DbConnection OpenConnection(string connectionString)
        {
            MySqlConnection connection = new MySqlConnection(connectionString);

            connection.Open();

            return (connection);
        }

        private static void SetCollation(DbConnection connection, string collation)
        {
            SqlHelper.ExecuteNonQuery(connection, CommandType.Text, "SET collation_connection = " + collation);
        }
        #endregion
    }
}
