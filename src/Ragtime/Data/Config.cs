/*
 * Binds the "ragtime:data" configuration section into named database settings. Each entry either
 * takes an explicit connection string or builds one on first read from whichever of server,
 * database, user and password are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;

namespace Ragtime.Data
{
	public class Config
	{
		public const string Section = "ragtime:data";
		public static Config Get () => Configuration.Current.Get<Config> ( Section );

		/// <summary>
		/// Keys compare case-insensitively, so "Main" and "main" name the same entry.
		/// </summary>
		public Dictionary<string, DbSettings> Db { get; set; } = new Dictionary<string, DbSettings> ( StringComparer.InvariantCultureIgnoreCase );
		public class DbSettings
		{
			public string Server { get; set; }
			public string Database { get; set; }
			public string User { get; set; }
			public string Password { get; set; }
			// Bound before ConnectionString, whose first read depends on it.
			public string ProviderName { get; set; } = "SqlServer";
			private string _ConnectionString;
			public string ConnectionString
			{
				get
				{
					// Built once and cached, so later changes to Server or the other parts are not
					// seen after the first read.
					if ( _ConnectionString == null )
					{
						var items = new List<String> ();
						if ( Server != null ) items.Add ( "Server=" + Server );
						if ( Database != null ) items.Add ( "Database=" + Database );
						if ( User != null ) items.Add ( "User Id=" + User );
						if ( Password != null ) items.Add ( "Password=" + Password );
						// The prefix test also matches longer SqlServer provider names, and
						// ProviderName must be non-null here.
						if ( ProviderName.StartsWith ( "SqlServer" ) ) items.Add ( "MultipleActiveResultSets=true" );
						_ConnectionString = items.Join ( ";" );
					}
					return _ConnectionString;
				}
				set => _ConnectionString = value;
			}
		}
	}
}
