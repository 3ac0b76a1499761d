/*
 * Holds one lazily created ISqlProvider and forwards every static call to it. The provider's type
 * name and constructor argument come from the provider element of the telnotra/data section.
 * LoadProvider creates it under a lock, and GetCurrentProvider turns a failed load into an
 * ApplicationException. Each forwarding method first makes sure the provider exists, so the first
 * call to any of them triggers loading, and no shown code replaces the instance afterwards.
 */
using System;
using System.Data.Common;
using Telnotra.Configuration;
using Telnotra.Exceptions;
using Telnotra.Data.Properties;

namespace Telnotra.Data
{
    /// <summary>
    /// Provides instances of SqlProvider objects.
    /// </summary>
    public sealed class SqlProviderFactory
    {

        #region /* VARIABLES */
        /// <summary>
        /// Lock object that guards creation of _Provider in LoadProvider.
        /// </summary>
        private static object _SyncRoot = null;
        /// <summary>
        /// Assigned only by the static constructor and LoadProvider; once non-null it stays for the
        /// life of the AppDomain.
        /// </summary>
        private static ISqlProvider _Provider = null;
        #endregion /* VARIABLES */

        #region Constructores
        static SqlProviderFactory()
        {
            _SyncRoot = new object();
            _Provider = null;
        }
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private SqlProviderFactory() { }
        #endregion Constructores

        #region Métodos
        public static System.Data.Common.DbConnection CreateConnection()
        {
            if (_Provider == null)
            {
                // GetCurrentProvider throws when no provider can be loaded, so _Provider is
                // non-null on the next line.
                GetCurrentProvider();
            }
            return _Provider.CreateConnection();
        }
        public static System.Data.Common.DbConnection CreateConnection(string connStringName)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateConnection(connStringName);
        }

        public static ISqlHelper CreateHelper()
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateHelper();
        }

        public static System.Data.Common.DbParameter CreateParameter()
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateParameter();
        }
        public static System.Data.Common.DbParameter CreateParameter(string name)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateParameter(name);
        }
        public static System.Data.Common.DbParameter CreateParameter(string name, object value)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateParameter(name, value);
        }

        public static ISequence CreateSequence(string name)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateSequence(name);
        }
        public static ISequence CreateSequence(string tableName, string fieldName)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            return _Provider.CreateSequence(tableName, fieldName);
        }

        public static void FreeConnection(System.Data.Common.DbConnection connection, bool alsoDispose)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            _Provider.FreeConnection(connection, alsoDispose);
        }

        public static ISqlProvider GetCurrentProvider()
        {
            if (_Provider == null)
            {
                // If the section is missing, the type name is empty, or the created object does
                // not implement ISqlProvider, _Provider stays null and the check below throws.
                LoadProvider();

                if (_Provider == null)
                {
                    throw new ApplicationException(Resources.ProviderNotDefined);
                }
            }

            return _Provider;
        }

        public static void LoadProvider()
        {
            var config = TelnotraDataSectionHandler.Current;

            if (config != null)
            {
                if (_Provider == null)
                {
                    // Double-checked: the outer test skips the lock once loading has happened, and
                    // the inner test stops a thread that waited on the lock from creating a second
                    // instance.
                    lock (_SyncRoot)
                    {
                        if (_Provider == null)
                        {
                            var strType = config.Provider.Type;
                            if (!string.IsNullOrEmpty(strType))
                            {
                                // Type.GetType returns null for a name it cannot resolve, and
                                // Activator.CreateInstance then throws ArgumentNullException
                                // instead of the ApplicationException above.
                                Type t = Type.GetType(strType);

                                // Params is passed as the sole constructor argument, so the
                                // provider type needs a public constructor taking one string. The
                                // as cast leaves null for a type that does not implement
                                // ISqlProvider.
                                _Provider = Activator.CreateInstance(t, config.Provider.Params) as ISqlProvider;
                            }
                        }
                    }
                }
            }
        }

        public static void SetComparisonOption(System.Data.Common.DbConnection connection, SqlComparisonOptions option)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            _Provider.SetComparisonOption(connection, option);
        }
        public static void SetSortOption(System.Data.Common.DbConnection connection, SqlSortOptions option)
        {
            if (_Provider == null)
            {
                GetCurrentProvider();
            }
            _Provider.SetSortOption(connection, option);
        }

        #endregion Métodos
    }
}
