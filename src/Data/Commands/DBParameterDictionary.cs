using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;

namespace Telnotra.Data.Commands
{
    /// <summary>
    /// Keeps parameters both by name and in insertion order. The ordered list is maintained only by
    /// the Add(DbParameter) overload and Replace, so other base methods (Remove, indexer set) leave
    /// the two views out of step.
    /// </summary>
    public class DBParameterDictionary : Dictionary<string, DbParameter>
    {
        #region Data Members
        private List<DbParameter> _list;
        #endregion

        #region Indexers
        public DbParameter this[int index]
        {
            get { return _list[index]; }
        }
        #endregion

        #region Constructors
        public DBParameterDictionary() : base()
        {
            _list = new List<DbParameter>();
        }

        public DBParameterDictionary(int capacity) : base(capacity)
        {
            _list = new List<DbParameter>(capacity);
        }

        public DBParameterDictionary(Dictionary<string, DbParameter> map) : base(map)
        {
            _list = new List<DbParameter>(map.Count);

            foreach (KeyValuePair<string, DbParameter> pair in map)
            {
                _list.Add(pair.Value);
            }
        }
        #endregion

        #region Default Contract
        public void Add(DbParameter param)
        {
            // Throws ArgumentException on a duplicate name before the list is touched, which keeps
            // the two views consistent.
            base.Add(param.ParameterName, param);
            _list.Add(param);
        }

        /// <summary>
        /// Puts param in the place of the parameter of the same name, in both views.
        /// </summary>
        public void Replace(DbParameter param)
        {
            _list[_list.IndexOf(this[param.ParameterName])] = param;
            base[param.ParameterName] = param;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Values come out in insertion order, matching the {n} positions used by Command.GetQuery.
        /// </summary>
        public object[] GetValues()
        {
            List<Object> values = new List<object>(_list.Count);

            foreach (DbParameter param in _list)
            {
                values.Add(param.Value);
            }

            return (values.ToArray());
        }

        public DbParameter[] ToArray()
        {
            return (_list.ToArray());
        }
        #endregion
    }
}
