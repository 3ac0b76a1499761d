using System;
using System.Data;
using System.Data.Common;
using Telnotra.Data.Wrappers;

namespace Telnotra.Data
{
    /// <summary>
    /// A MariaDB sequence, or the next value of a table's field.
    /// </summary>
    public class MySqlSequence : ISequence
    {
        #region Private Members
        private string _sql;
        #endregion

        #region Constructors
        /// <summary>
        /// The sequence of that name.
        /// </summary>
        public MySqlSequence(string name)
        {
            _sql = "SELECT NEXTVAL(" + name + ")";
        }

        /// <summary>
        /// One more than the largest value of the field, 1 for an empty table.
        /// </summary>
        public MySqlSequence(string tableName, string fieldName)
        {
            _sql = "SELECT COALESCE(MAX(" + fieldName + "), 0) + 1 FROM " + tableName;
        }
        #endregion

        #region Public Methods
        public long GetNextValue()
        {
            using (ConnectionWrapper wrapper = new ConnectionWrapper())
            {
                return (GetNextValue(wrapper));
            }
        }

        public long GetNextValue(string connStringName)
        {
            using (ConnectionWrapper wrapper = new ConnectionWrapper(connStringName))
            {
                return (GetNextValue(wrapper));
            }
        }

        public long GetNextValue(DbConnection connection)
        {
            using (ConnectionWrapper wrapper = new ConnectionWrapper(connection))
            {
                return (GetNextValue(wrapper));
            }
        }

        public long GetNextValue(ISqlWrapper wrapper)
        {
            return (Convert.ToInt64(SqlHelper.ExecuteScalar(wrapper, CommandType.Text, _sql)));
        }
        #endregion
    }
}
