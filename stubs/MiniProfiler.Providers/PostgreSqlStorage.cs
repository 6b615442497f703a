// Stand-in (see SqlStorageBase.cs): MiniProfiler's tables on PostgreSQL. Names are quoted, so
// they keep their case, as linq2db and Ragtime's own provider write them.
using System.Collections.Generic;
using System.Data.Common;
using Npgsql;

namespace StackExchange.Profiling.Storage
{
	public class PostgreSqlStorage : SqlStorageBase
	{
		public PostgreSqlStorage(string connectionString)
			: base(connectionString) { }

		public PostgreSqlStorage(string connectionString, string profilersTable, string timingsTable, string clientTimingsTable)
			: base(connectionString, profilersTable, timingsTable, clientTimingsTable) { }

		protected override DbConnection GetConnection() => new NpgsqlConnection(ConnectionString);

		protected override string Table(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

		protected override string Column(string name) => "\"" + name + "\"";

		protected override string Top(string select, string rest, int count) => select + rest + " limit " + count;

		protected override IEnumerable<string> GetTableCreationScripts()
		{
			// The CustomData bytea column comes from this stub alone. MiniProfiler's own
			// PostgreSQL schema for the profilers table has no such column and ends at
			// ClientTimingsRedirectCount.
			yield return $@"
CREATE TABLE {Table(MiniProfilersTable)}
(
    ""RowId""                       serial primary key,
    ""Id""                          uuid not null,
    ""RootTimingId""                uuid null,
    ""Name""                        varchar(200) null,
    ""Started""                     timestamptz not null,
    ""DurationMilliseconds""        decimal(15,1) not null,
    ""User""                        varchar(100) null,
    ""HasUserViewed""               boolean not null,
    ""MachineName""                 varchar(100) null,
    ""CustomLinksJson""             text null,
    ""ClientTimingsRedirectCount""  integer null,
    ""CustomData""                  bytea null
);
CREATE UNIQUE INDEX ""IX_{MiniProfilersTable}_Id"" ON {Table(MiniProfilersTable)} (""Id"");
CREATE INDEX ""IX_{MiniProfilersTable}_User_HasUserViewed"" ON {Table(MiniProfilersTable)} (""User"", ""HasUserViewed"");";

			yield return $@"
CREATE TABLE {Table(MiniProfilerTimingsTable)}
(
    ""RowId""                       serial primary key,
    ""Id""                          uuid not null,
    ""MiniProfilerId""              uuid not null,
    ""ParentTimingId""              uuid null,
    ""Name""                        varchar(200) not null,
    ""DurationMilliseconds""        decimal(15,3) not null,
    ""StartMilliseconds""           decimal(15,3) not null,
    ""IsRoot""                      boolean not null,
    ""Depth""                       smallint not null,
    ""CustomTimingsJson""           text null
);
CREATE UNIQUE INDEX ""IX_{MiniProfilerTimingsTable}_Id"" ON {Table(MiniProfilerTimingsTable)} (""Id"");
CREATE INDEX ""IX_{MiniProfilerTimingsTable}_MiniProfilerId"" ON {Table(MiniProfilerTimingsTable)} (""MiniProfilerId"");";

			yield return $@"
CREATE TABLE {Table(MiniProfilerClientTimingsTable)}
(
    ""RowId""                       serial primary key,
    ""Id""                          uuid not null,
    ""MiniProfilerId""              uuid not null,
    ""Name""                        varchar(200) not null,
    ""Start""                       decimal(9,3) not null,
    ""Duration""                    decimal(9,3) not null
);
CREATE UNIQUE INDEX ""IX_{MiniProfilerClientTimingsTable}_Id"" ON {Table(MiniProfilerClientTimingsTable)} (""Id"");
CREATE INDEX ""IX_{MiniProfilerClientTimingsTable}_MiniProfilerId"" ON {Table(MiniProfilerClientTimingsTable)} (""MiniProfilerId"");";
		}
	}
}
