// Stand-in (see SqlStorageBase.cs): MiniProfiler's tables on Microsoft SQL Server.
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace StackExchange.Profiling.Storage
{
	/// <summary>
	/// Gives SqlStorageBase its SQL Server dialect: SqlConnection connections, bracketed names, TOP
	/// row limits and the scripts that create the profilers, timings and client timings tables.
	/// </summary>
	public class SqlServerStorage : SqlStorageBase
	{
		public SqlServerStorage(string connectionString)
			: base(connectionString) { }

		public SqlServerStorage(string connectionString, string profilersTable, string timingsTable, string clientTimingsTable)
			: base(connectionString, profilersTable, timingsTable, clientTimingsTable) { }

		protected override DbConnection GetConnection() => new SqlConnection(ConnectionString);

		protected override string Table(string name) => "[" + name.Replace("]", "]]") + "]";

		protected override string Column(string name) => "[" + name + "]";

		protected override string Top(string select, string rest, int count)
			=> "select top " + count + select.Substring("select".Length) + rest;

		protected override IEnumerable<string> GetTableCreationScripts()
		{
			// Unlike the MiniProfiler package's own SQL Server script, this profilers table adds a
			// CustomData varbinary(max) column, where the profiler's CustomData bytes are kept.
			yield return $@"
CREATE TABLE {Table(MiniProfilersTable)}
(
    RowId                       integer not null identity constraint PK_{MiniProfilersTable} primary key clustered,
    Id                          uniqueidentifier not null,
    RootTimingId                uniqueidentifier null,
    Name                        nvarchar(200) null,
    Started                     datetime2 not null,
    DurationMilliseconds        decimal(15,1) not null,
    [User]                      nvarchar(100) null,
    HasUserViewed               bit not null,
    MachineName                 nvarchar(100) null,
    CustomLinksJson             nvarchar(max) null,
    ClientTimingsRedirectCount  int null,
    CustomData                  varbinary(max) null
);
CREATE UNIQUE NONCLUSTERED INDEX IX_{MiniProfilersTable}_Id ON {Table(MiniProfilersTable)} (Id);
CREATE NONCLUSTERED INDEX IX_{MiniProfilersTable}_User_HasUserViewed ON {Table(MiniProfilersTable)} ([User], HasUserViewed) INCLUDE (Id, Started);";

			yield return $@"
CREATE TABLE {Table(MiniProfilerTimingsTable)}
(
    RowId                       integer not null identity constraint PK_{MiniProfilerTimingsTable} primary key clustered,
    Id                          uniqueidentifier not null,
    MiniProfilerId              uniqueidentifier not null,
    ParentTimingId              uniqueidentifier null,
    Name                        nvarchar(200) not null,
    DurationMilliseconds        decimal(15,3) not null,
    StartMilliseconds           decimal(15,3) not null,
    IsRoot                      bit not null,
    Depth                       smallint not null,
    CustomTimingsJson           nvarchar(max) null
);
CREATE UNIQUE NONCLUSTERED INDEX IX_{MiniProfilerTimingsTable}_Id ON {Table(MiniProfilerTimingsTable)} (Id);
CREATE NONCLUSTERED INDEX IX_{MiniProfilerTimingsTable}_MiniProfilerId ON {Table(MiniProfilerTimingsTable)} (MiniProfilerId);";

			yield return $@"
CREATE TABLE {Table(MiniProfilerClientTimingsTable)}
(
    RowId                       integer not null identity constraint PK_{MiniProfilerClientTimingsTable} primary key clustered,
    Id                          uniqueidentifier not null,
    MiniProfilerId              uniqueidentifier not null,
    Name                        nvarchar(200) not null,
    Start                       decimal(9,3) not null,
    Duration                    decimal(9,3) not null
);
CREATE UNIQUE NONCLUSTERED INDEX IX_{MiniProfilerClientTimingsTable}_Id ON {Table(MiniProfilerClientTimingsTable)} (Id);
CREATE NONCLUSTERED INDEX IX_{MiniProfilerClientTimingsTable}_MiniProfilerId ON {Table(MiniProfilerClientTimingsTable)} (MiniProfilerId);";
		}
	}
}
