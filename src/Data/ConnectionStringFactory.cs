/*
 * Reads connection strings from the application configuration, by name or by position, and masks
 * the user and password values in them. Both masking methods run the same two regular expressions
 * in the same order.
 */
using System.Configuration;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Telnotra.Data.Properties;

namespace Telnotra.Data
{
	public sealed class ConnectionStringFactory
	{
		#region Private Static Members
		private static string[] _securityQualifiers;
		#endregion

		#region Static Initializer
		static ConnectionStringFactory()
		{
			_securityQualifiers = new string[] { "user", "uid", "password", "pwd" };
		}
		#endregion

		#region Constructor
		public ConnectionStringFactory()
		{
		}
		#endregion


		#region Public Methods
		public static string GetConnectionString(string name)
		{
			// The assert is removed in release builds, where an unknown name returns null from
			// ConnectionStrings and the next line throws NullReferenceException.
			Debug.Assert(ConfigurationManager.ConnectionStrings[name] != null,
						string.Format(Resources.ConnectionStringNameNotDefined, name));

 			return (ConfigurationManager.ConnectionStrings[name].ConnectionString);		
		}

		public static string GetDefaultConnectionString()
		{
			Debug.Assert(ConfigurationManager.ConnectionStrings.Count > 0, Resources.NoConnectionStrings);

			// Index 0 is the first entry in the merged connection string configuration.
			return (ConfigurationManager.ConnectionStrings[0].ConnectionString);

		}

		public static string SecureConnectionString(string connString)
		{
			// Credentials are masked in two passes, user first, then password. The value match
			// stops before the next semicolon, so "uid=sa;pwd=x" becomes "user=XXXXX;password=XXXXX".
			string masked = Regex.Replace(connString, @"(?<user>user\sid|user|uid)\s*=\s*(?<name>([^;]*)(?=$|;))",
				"user=XXXXX", RegexOptions.IgnoreCase);

			// Runs on the user-masked string and also renames the key, so "Pwd=secret" becomes
			// "password=XXXXX"; an empty value is still replaced.
			return (Regex.Replace(masked, @"(?<pass>password|pwd)\s*=\s*(?<value>([^;]*)(?=$|;))",
				"password=XXXXX", RegexOptions.IgnoreCase));

		}

		public static string SecureConnectionStringByName(string connStringName)
		{
			string connString = GetConnectionString(connStringName);

			// The same masking applied to a configured string; for example, "User
			// ID=app;Password=p" becomes "user=XXXXX;password=XXXXX" because the alternation tries
			// "user id" before "user".
			connString = Regex.Replace(connString, @"(?<user>user\sid|user|uid)\s*=\s*(?<name>([^;]*)(?=$|;))",
				"user=XXXXX", RegexOptions.IgnoreCase);

			return (Regex.Replace(connString, @"(?<pass>password|pwd)\s*=\s*(?<value>([^;]*)(?=$|;))",
				"password=XXXXX", RegexOptions.IgnoreCase));
		}
		#endregion

	}
}
